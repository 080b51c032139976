// Stand-in for DevExpress.XtraBars menus and bars (not served): the bar manager builds a MenuStrip from
// the main-menu bar and a StatusStrip from the status bar of its form; bar items are menu items that raise
// ItemClick; a popup menu is a context menu.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    [Flags] public enum BarCanDockStyle { None = 0, Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, object link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public object Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo : List<LinkPersistInfo>
    {
        public void AddRange(LinkPersistInfo[] links) { base.AddRange(links); }
    }

    /// <summary>A bar item; its menu item is made on first use and follows its caption, state and visibility.</summary>
    public class BarItem : Component
    {
        private string _caption;
        private bool _enabled = true;
        private BarItemVisibility _visibility;
        private readonly List<ToolStripItem> _shown = new List<ToolStripItem>();

        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public BarManager Manager { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public dynamic ImageOptions { get; } = new OptionsBag();
        public string Caption { get { return _caption; } set { _caption = value; foreach (var i in _shown) i.Text = value; } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; foreach (var i in _shown) i.Enabled = value; } }
        public BarItemVisibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; foreach (var i in _shown) i.Visible = value != BarItemVisibility.Never && value != BarItemVisibility.OnlyInCustomizing; }
        }

        public event ItemClickEventHandler ItemClick;

        public void PerformClick() { OnClick(); }
        protected virtual void OnClick() { ItemClick?.Invoke(this, new ItemClickEventArgs(this, null)); }

        internal virtual ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripMenuItem(Caption) { Name = Name, Enabled = Enabled, Tag = this };
            item.Visible = Visibility != BarItemVisibility.Never;
            item.Click += (s, e) => OnClick();
            _shown.Add(item);
            return item;
        }

        internal void Track(ToolStripItem item) { _shown.Add(item); }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonStyle ButtonStyle { get; set; }
    }
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }

    public class BarStaticItem : BarItem { }
    public class SkinBarSubItem : BarSubItem { }
    public class SkinPaletteDropDownButtonItem : BarButtonItem { }

    public class BarCheckItem : BarItem
    {
        private bool _checked;
        private readonly List<ToolStripMenuItem> _items = new List<ToolStripMenuItem>();
        public bool Checked
        {
            get { return _checked; }
            set { if (_checked == value) return; _checked = value; foreach (var i in _items) i.Checked = value; CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null)); }
        }
        public bool BindableChecked { get { return Checked; } set { Checked = value; } }
        public event ItemClickEventHandler CheckedChanged;
        protected override void OnClick() { Checked = !Checked; base.OnClick(); }
        internal override ToolStripItem CreateToolStripItem()
        {
            var item = (ToolStripMenuItem)base.CreateToolStripItem();
            item.Checked = Checked;
            _items.Add(item);
            return item;
        }
    }

    public class BarSubItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public event EventHandler Popup;
        internal override ToolStripItem CreateToolStripItem()
        {
            var item = (ToolStripMenuItem)base.CreateToolStripItem();
            item.DropDownOpening += (s, e) => Popup?.Invoke(this, EventArgs.Empty);
            foreach (var link in LinksPersistInfo)
            {
                if (link.BeginGroup) item.DropDownItems.Add(new ToolStripSeparator());
                item.DropDownItems.Add(link.Item.CreateToolStripItem());
            }
            return item;
        }
    }

    public class Bar
    {
        public string BarName { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public dynamic OptionsBar { get; } = new OptionsBag();
    }

    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    public class BarItems : List<BarItem>
    {
        public void AddRange(BarItem[] items) { base.AddRange(items); }
    }

    public class Bars : List<Bar>
    {
        public void AddRange(Bar[] bars) { base.AddRange(bars); }
    }

    /// <summary>Builds the form's menu strip (main menu) and status strip (status bar) at EndInit.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        private Bar _statusBar;
        private ToolStripStatusLabel _statusLabel;

        public BarManager() { }
        public BarManager(IContainer container) { container?.Add(this); }

        public Bars Bars { get; } = new Bars();
        public BarItems Items { get; } = new BarItems();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public Control Form { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get { return _statusBar; } set { _statusBar = value; } }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; }
        public bool AllowQuickCustomization { get; set; }
        public bool ShowFullMenus { get; set; }
        public object Controller { get; set; }
        public dynamic LookAndFeel { get; } = new OptionsBag();
        public MenuStrip MenuStrip { get; private set; }
        public StatusStrip StatusStrip { get; private set; }

        public void BeginInit() { }

        /// <summary>
        /// Builds Windows Forms strips from MainMenu and StatusBar only. The other bars in Bars and
        /// the DockControls are not shown, whereas the library draws every bar in its bar dock
        /// controls. Nothing happens if Form is null, and a second call adds another strip.
        /// </summary>
        public void EndInit()
        {
            if (Form == null) return;
            if (MainMenu != null)
            {
                MenuStrip = new MenuStrip { Name = "barMenuStrip" };
                foreach (var link in MainMenu.LinksPersistInfo) MenuStrip.Items.Add(link.Item.CreateToolStripItem());
                Form.Controls.Add(MenuStrip);
                if (Form is Form f) f.MainMenuStrip = MenuStrip;
            }
            if (StatusBar != null)
            {
                StatusStrip = new StatusStrip { Name = "barStatusStrip" };
                _statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
                StatusStrip.Items.Add(_statusLabel);
                Form.Controls.Add(StatusStrip);
                var timer = new Timer { Interval = 250 };
                // The status text is the bar's Text, polled every 250 ms. In the library, Text is
                // the bar's caption and the status bar's content comes from its item links, which
                // are not shown here.
                timer.Tick += (s, e) => { if (_statusLabel.Text != (StatusBar.Text ?? "")) _statusLabel.Text = StatusBar.Text ?? ""; };
                timer.Start();
                Form.Disposed += (s, e) => timer.Dispose();
            }
        }
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu() { }
        public PopupMenu(IContainer container) { container?.Add(this); }
        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public DefaultBoolean DrawMenuSideStrip { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public event EventHandler Popup;
        public ContextMenuStrip Menu { get; private set; }
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// Each call raises Popup and builds a new ContextMenuStrip from the links, so every
        /// showing adds another tracked menu item to each bar item. Manager and DrawMenuSideStrip
        /// are ignored, while in the library they tie the menu to a bar manager and turn its side
        /// strip on or off.
        /// </summary>
        public void ShowPopup(Point screenPoint)
        {
            Popup?.Invoke(this, EventArgs.Empty);
            Menu = new ContextMenuStrip();
            foreach (var link in LinksPersistInfo)
            {
                if (link.BeginGroup) Menu.Items.Add(new ToolStripSeparator());
                Menu.Items.Add(link.Item.CreateToolStripItem());
            }
            Menu.Show(screenPoint);
        }
    }
}

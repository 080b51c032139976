// Stand-in for DevExpress.XtraLayout (not served): a layout control on a plain panel. The controls keep the
// places the Designer gives them; the panel draws each item's caption beside its control, hides the items
// and groups set to LayoutVisibility.Never, and shows a row of tab buttons for each tabbed group.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.Utils
{
    public enum Locations { Default, Top, Bottom, Left, Right }
}

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }
    public enum LayoutMode { Regular, Flow, Table }

    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all) { }
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }
    public enum TextAlignMode { UseParentOptions, AlignInGroups, AlignInGroupsRecursive, AlignInLayoutControl, CustomSize, AutoSize }
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize }

    public class ColumnDefinition
    {
        public ColumnDefinition() { }
        public double Width { get; set; }
        public SizeType SizeType { get; set; }
    }

    public class RowDefinition
    {
        public RowDefinition() { }
        public RowDefinition(LayoutControlGroup owner) { }
        public double Height { get; set; } = 28;
        public SizeType SizeType { get; set; } = SizeType.AutoSize;
    }

    public abstract class BaseLayoutItem : ISupportInitialize
    {
        private LayoutVisibility _visibility;
        private string _text;

        public string Name { get; set; }
        public virtual string Text { get { return _text; } set { _text = value; Owner?.Invalidate(); } }
        public string CustomizationFormText { get; set; }
        /// <summary>
        /// Stored only: apart from placing a tabbed group's tab strip, the stub never moves or
        /// sizes controls from an item's Location and Size, whereas DevExpress arranges every
        /// control from its layout items.
        /// </summary>
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public Locations TextLocation { get; set; }
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Utils.Padding Padding { get; set; }
        public Utils.Padding Spacing { get; set; }
        public bool AllowHotTrack { get; set; }
        public bool Enabled { get; set; } = true;
        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get; set; } = 5;
        public dynamic OptionsPrint { get; } = new OptionsBag();
        public dynamic OptionsTableLayoutItem { get; } = new OptionsBag();
        public dynamic AppearanceItemCaption { get; } = new OptionsBag();
        public LayoutControlGroup Parent { get; internal set; }

        public LayoutVisibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; Owner?.ApplyVisibility(); }
        }

        public bool Visible => IsShown;

        internal LayoutControl Owner
        {
            get
            {
                BaseLayoutItem i = this;
                while (i.Parent != null) i = i.Parent;
                return (i as LayoutControlGroup)?.LayoutControl;
            }
        }

        internal bool IsShown
        {
            get
            {
                if (_visibility == LayoutVisibility.Never || _visibility == LayoutVisibility.OnlyInCustomization) return false;
                if (Parent == null) return true;
                if (Parent.ParentTabbedGroup != null && Parent.ParentTabbedGroup.SelectedTabPage != Parent) return false;
                return Parent.IsShown;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        private Control _control;
        public LayoutControlItem() { }
        public LayoutControlItem(LayoutControl layoutControl, Control control) { Control = control; }
        public Control Control { get { return _control; } set { _control = value; Owner?.ApplyVisibility(); } }
        public HorzAlignment ContentHorzAlignment { get; set; }
        public VertAlignment ContentVertAlignment { get; set; }
        public ContentAlignment ControlAlignment { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem { }
    public class SimpleSeparator : BaseLayoutItem { }
    public class SplitterItem : BaseLayoutItem { }
    public class SimpleLabelItem : BaseLayoutItem { }

    public class LayoutItemCollection : List<BaseLayoutItem>
    {
        private readonly LayoutControlGroup _owner;
        internal LayoutItemCollection(LayoutControlGroup owner) { _owner = owner; }
        public new void Add(BaseLayoutItem item) { item.Parent = _owner; base.Add(item); _owner.Owner?.ApplyVisibility(); }
        public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) Add(i); }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutControlGroup() { Items = new LayoutItemCollection(this); }
        public LayoutItemCollection Items { get; }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
        public LayoutMode LayoutMode { get; set; }
        public dynamic OptionsItemText { get; } = new OptionsBag();
        public OptionsTableLayoutGroup OptionsTableLayoutGroup { get; } = new OptionsTableLayoutGroup();
        internal LayoutControl LayoutControl { get; set; }
        internal TabbedControlGroup ParentTabbedGroup { get; set; }

        /// <summary>Adds an item for a control; in a table group the item goes into the row that its options name.</summary>
        public LayoutControlItem AddItem(string text, Control control)
        {
            var item = new LayoutControlItem { Text = text, Control = control };
            var lc = Owner;
            if (lc != null && control.Parent != lc) lc.Controls.Add(control);
            Items.Add(item);
            lc?.PerformLayout();
            return item;
        }

        internal IEnumerable<BaseLayoutItem> AllItems()
        {
            foreach (var i in Items)
            {
                yield return i;
                if (i is LayoutControlGroup g) foreach (var c in g.AllItems()) yield return c;
                if (i is TabbedControlGroup t) foreach (var p in t.TabPages) { yield return p; foreach (var c in p.AllItems()) yield return c; }
            }
        }
    }

    public class OptionsTableLayoutGroup
    {
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    }

    public class TabbedControlGroup : BaseLayoutItem
    {
        private LayoutControlGroup _selected;
        public TabbedControlGroup() { TabPages = new TabPageCollection(this); }
        public TabPageCollection TabPages { get; }
        public int SelectedTabPageIndex { get { return TabPages.IndexOf(SelectedTabPage); } set { SelectedTabPage = TabPages[value]; } }
        public LayoutControlGroup SelectedTabPage
        {
            get { return _selected ?? TabPages.FirstOrDefault(); }
            set { _selected = value; Owner?.ApplyVisibility(); SelectedPageChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler SelectedPageChanged;

        public class TabPageCollection : List<LayoutControlGroup>
        {
            private readonly TabbedControlGroup _owner;
            internal TabPageCollection(TabbedControlGroup owner) { _owner = owner; }
            public new void Add(LayoutControlGroup g) { g.Parent = _owner.Parent; g.ParentTabbedGroup = _owner; base.Add(g); }
            public void AddRange(BaseLayoutItem[] groups) { foreach (var g in groups) Add((LayoutControlGroup)g); }
        }
    }

    public class LayoutControl : Panel, ISupportInitialize
    {
        private LayoutControlGroup _root;
        private readonly Dictionary<TabbedControlGroup, FlowLayoutPanel> _tabStrips = new Dictionary<TabbedControlGroup, FlowLayoutPanel>();
        private StyleControllerAdapter _style;

        public LayoutControl() { AutoScroll = true; Root = new LayoutControlGroup(); }

        public LayoutControlGroup Root
        {
            get { return _root; }
            set { _root = value; if (value != null) value.LayoutControl = this; ApplyVisibility(); }
        }
        /// <summary>
        /// Ignored here; in DevExpress it lets the user rearrange the layout at runtime.
        /// </summary>
        public bool AllowCustomization { get; set; }
        public dynamic OptionsCustomizationForm { get; } = new OptionsBag();
        public dynamic OptionsItemText { get; } = new OptionsBag();
        public dynamic OptionsPrint { get; } = new OptionsBag();
        public dynamic OptionsView { get; } = new OptionsBag();

        /// <summary>The layout control as the style controller of its editors.</summary>
        public static implicit operator XtraEditors.StyleController(LayoutControl lc) { return lc._style ?? (lc._style = new StyleControllerAdapter()); }
        private class StyleControllerAdapter : XtraEditors.StyleController { }

        public void BeginInit() { }
        public void EndInit() { ApplyVisibility(); }
        public void BeginUpdate() { SuspendLayout(); }
        public void EndUpdate() { ResumeLayout(); ApplyVisibility(); }

        public LayoutControlItem GetItemByControl(Control control)
        {
            return Root?.AllItems().OfType<LayoutControlItem>().FirstOrDefault(i => i.Control == control);
        }

        internal void ApplyVisibility()
        {
            if (Root == null) return;
            foreach (var item in Root.AllItems())
            {
                if (item is LayoutControlItem li && li.Control != null)
                {
                    if (li.Control.Parent == null) Controls.Add(li.Control);
                    li.Control.Visible = li.IsShown;
                }
                if (item is TabbedControlGroup tg) ShowTabStrip(tg);
            }
            LayoutTableGroups();
            Invalidate();
        }

        private void ShowTabStrip(TabbedControlGroup tg)
        {
            if (!_tabStrips.TryGetValue(tg, out var strip))
            {
                strip = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Location = tg.Location, Name = tg.Name + "_tabs" };
                _tabStrips[tg] = strip;
                Controls.Add(strip);
            }
            strip.Controls.Clear();
            foreach (var page in tg.TabPages)
            {
                var b = new RadioButton { Appearance = Appearance.Button, AutoSize = true, Text = page.Text, Name = page.Name, Checked = page == tg.SelectedTabPage, Tag = page };
                b.Click += (s, e) => tg.SelectedTabPage = (LayoutControlGroup)((Control)s).Tag;
                strip.Controls.Add(b);
            }
            strip.Visible = tg.IsShown;
            strip.BringToFront();
        }

        /// <summary>
        /// Places each control of a table group on a fixed 28-pixel row chosen by its RowIndex
        /// option, ignoring the column and row definitions that DevExpress uses to size the cells.
        /// </summary>
        private void LayoutTableGroups()
        {
            foreach (var g in Root.AllItems().OfType<LayoutControlGroup>().Concat(new[] { Root }).Where(g => g.LayoutMode == LayoutMode.Table))
            {
                foreach (var li in g.Items.OfType<LayoutControlItem>().Where(i => i.Control != null))
                {
                    int row = li.OptionsTableLayoutItem.RowIndex is int r ? r : 0;
                    li.Control.Location = new Point(g.Location.X + 8, g.Location.Y + 8 + row * 28);
                    li.Control.Width = Math.Max(li.Control.Width, ClientSize.Width - 16);
                }
            }
        }

        /// <summary>
        /// Only captions of LayoutControlItems are drawn here; group captions, borders and
        /// SimpleLabelItem text, which DevExpress paints, do not appear. Any TextLocation other
        /// than Top puts the caption at the left.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Root == null) return;
            foreach (var li in Root.AllItems().OfType<LayoutControlItem>())
            {
                if (!li.TextVisible || string.IsNullOrEmpty(li.Text) || li.Control == null || !li.Control.Visible) continue;
                var size = TextRenderer.MeasureText(li.Text, Font);
                var c = li.Control;
                var at = li.TextLocation == Locations.Top
                    ? new Point(c.Left, c.Top - size.Height - 2)
                    : new Point(c.Left - size.Width - 4, c.Top + Math.Max(0, (c.Height - size.Height) / 2));
                TextRenderer.DrawText(e.Graphics, li.Text, Font, at, li.Enabled ? ForeColor : SystemColors.GrayText);
            }
        }
    }
}

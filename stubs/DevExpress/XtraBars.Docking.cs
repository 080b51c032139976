// Stand-in for DevExpress.XtraBars docking (not served): the dock manager, dock panels with a caption,
// auto-hide containers that fold a panel to a strip on the form's edge, the bar-and-docking controller,
// and a layout kept as panel id, visibility and size.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) { container?.Add(this); }
        public BarAndDockingAppearances AppearancesDocking { get; } = new BarAndDockingAppearances();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public BarProperties PropertiesBar { get; } = new BarProperties();
        public DockingProperties PropertiesDocking { get; } = new DockingProperties();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class BarAndDockingAppearances
    {
        public AppearanceObject HideContainer { get; } = new AppearanceObject();
    }

    public class BarProperties
    {
        public bool AllowLinkLighting { get; set; }
    }

    public class DockingProperties
    {
        public Docking2010.Views.DockingViewStyle ViewStyle { get; set; }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public enum DockingViewStyle { Classic, Default, Light }
}

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }

    public enum DockVisibility { Visible, Hidden, AutoHide }

    public class DockPanelCancelEventArgs : CancelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel) { Panel = panel; }
        public DockPanel Panel { get; private set; }
    }

    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);

    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
    }

    public class AutoHideContainerCollection : Collection<AutoHideContainer>
    {
        public void AddRange(AutoHideContainer[] items) { foreach (var i in items) Add(i); }
    }

    public class DockPanelCollection : Collection<DockPanel>
    {
        public void AddRange(DockPanel[] items) { foreach (var i in items) Add(i); }
    }

    public class StringList : Collection<string>
    {
        public void AddRange(string[] items) { foreach (var i in items) Add(i); }
    }

    /// <summary>Keeps the form's dock panels and saves or restores their layout.</summary>
    public class DockManager : Component, ISupportInitialize
    {
        public DockManager() { }
        public DockManager(IContainer container) { container?.Add(this); }

        public AutoHideContainerCollection AutoHideContainers { get; } = new AutoHideContainerCollection();
        public DockPanelCollection RootPanels { get; } = new DockPanelCollection();
        public StringList TopZIndexControls { get; } = new StringList();
        public BarAndDockingController Controller { get; set; }
        public ContainerControl Form { get; set; }
        public string LayoutVersion { get; set; } = string.Empty;

        public event LayoutUpgradeEventHandler LayoutUpgrade;

        private readonly List<DockPanel> _registered = new List<DockPanel>();

        internal void Register(DockPanel panel)
        {
            if (!_registered.Contains(panel)) _registered.Add(panel);
        }

        /// <summary>Every panel the manager knows: root panels, auto-hidden ones and registered ones.</summary>
        public IList<DockPanel> Panels
        {
            get
            {
                var all = new List<DockPanel>(RootPanels);
                foreach (var c in AutoHideContainers)
                    foreach (Control p in c.Controls)
                        if (p is DockPanel dp && !all.Contains(dp)) all.Add(dp);
                foreach (var p in _registered)
                    if (!all.Contains(p)) all.Add(p);
                return all;
            }
        }

        /// <summary>
        /// Writes a binary record of the version, the panel count and each panel's id, visibility,
        /// width and height, whereas the library saves the full dock layout as XML. Only this
        /// stub's restore method can read it back.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            var w = new BinaryWriter(stream);
            w.Write(LayoutVersion ?? string.Empty);
            var panels = Panels;
            w.Write(panels.Count);
            foreach (var p in panels)
            {
                w.Write(p.ID.ToString());
                w.Write((int)p.Visibility);
                w.Write(p.Width);
                w.Write(p.Height);
            }
            w.Flush();
        }

        /// <summary>
        /// Reads only this stub's binary format. A panel is matched by id and unknown ids are
        /// skipped. A panel in an auto-hide container gets its visibility but not its size. Unlike
        /// the library, panels are not re-docked or moved between containers.
        /// </summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            var r = new BinaryReader(stream);
            string version = r.ReadString();
            int count = r.ReadInt32();
            var panels = Panels;
            for (int i = 0; i < count; i++)
            {
                var id = new Guid(r.ReadString());
                var visibility = (DockVisibility)r.ReadInt32();
                int width = r.ReadInt32(), height = r.ReadInt32();
                foreach (var p in panels)
                {
                    if (p.ID != id) continue;
                    p.Visibility = visibility;
                    if (p.Parent is AutoHideContainer) break;
                    if (p.Dock == DockingStyle.Left || p.Dock == DockingStyle.Right) p.Width = width;
                    else if (p.Dock == DockingStyle.Top || p.Dock == DockingStyle.Bottom) p.Height = height;
                }
            }
            if (version != (LayoutVersion ?? string.Empty))
                LayoutUpgrade?.Invoke(this, new LayoutUpgradeEventArgs(version));
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>The client area of a dock panel.</summary>
    public class ControlContainer : Panel
    {
    }

    /// <summary>
    /// A strip on the form's edge holding auto-hidden panels: folded it shows their captions;
    /// a click on a caption unfolds the panel, a click on the panel's caption folds it again.
    /// </summary>
    public class AutoHideContainer : Panel
    {
        private const int StripWidth = 19;

        public AutoHideContainer()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            UpdateState();
        }

        internal void UpdateState()
        {
            DockPanel shown = null;
            foreach (Control c in Controls)
                if (c is DockPanel p && p.Visibility == DockVisibility.Visible) shown = p;
            foreach (Control c in Controls)
                c.Visible = c == shown;
            if (shown != null)
            {
                shown.SetBaseDock(DockStyle.Fill);
                Width = Math.Max(shown.OriginalSize.Width, 100);
            }
            else
            {
                Width = StripWidth;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = 4;
            foreach (Control c in Controls)
            {
                if (!(c is DockPanel p) || p.Visibility != DockVisibility.AutoHide) continue;
                var size = e.Graphics.MeasureString(p.Text, Font);
                var state = e.Graphics.Save();
                e.Graphics.TranslateTransform(StripWidth - 2, y);
                e.Graphics.RotateTransform(90);
                e.Graphics.DrawString(p.Text, Font, SystemBrushes.ControlText, 0, 0);
                e.Graphics.Restore(state);
                y += (int)size.Width + 12;
            }
        }

        /// <summary>
        /// A click anywhere on the strip unfolds the first auto-hidden panel it holds, not the one
        /// whose caption lies under the pointer, as a per-panel tab in the library would.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (Control c in Controls)
            {
                if (c is DockPanel p && p.Visibility == DockVisibility.AutoHide)
                {
                    p.Show();
                    break;
                }
            }
        }
    }

    /// <summary>A panel with a caption, docked to a side of the form or held in an auto-hide container.</summary>
    public class DockPanel : Panel
    {
        private readonly Label _caption = new Label();
        private DockingStyle _dock = DockingStyle.Float;
        private DockVisibility _visibility = DockVisibility.Visible;

        public DockPanel()
        {
            _caption.Dock = DockStyle.Top;
            _caption.Height = 20;
            _caption.TextAlign = ContentAlignment.MiddleLeft;
            _caption.BackColor = SystemColors.ActiveCaption;
            _caption.ForeColor = SystemColors.ActiveCaptionText;
            _caption.Click += (s, e) => { if (Parent is AutoHideContainer) Visibility = DockVisibility.AutoHide; };
            Controls.Add(_caption);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public Size FloatSize { get; set; }
        public bool FloatVertical { get; set; }
        public Guid ID { get; set; }
        public Size OriginalSize { get; set; }
        public DockingStyle SavedDock { get; set; }
        public int SavedIndex { get; set; }

        /// <summary>
        /// Nothing in this stub raises ClosingPanel because its panels have no close button, unlike
        /// the library, which raises it before a panel is closed.
        /// </summary>
        public event DockPanelCancelEventHandler ClosingPanel;

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; _caption.Text = value; Parent?.Invalidate(); }
        }

        public new DockingStyle Dock
        {
            get { return _dock; }
            set
            {
                _dock = value;
                if (Parent is AutoHideContainer) return;
                switch (value)
                {
                    case DockingStyle.Top: base.Dock = DockStyle.Top; break;
                    case DockingStyle.Bottom: base.Dock = DockStyle.Bottom; break;
                    case DockingStyle.Left: base.Dock = DockStyle.Left; break;
                    case DockingStyle.Right: base.Dock = DockStyle.Right; break;
                    case DockingStyle.Fill: base.Dock = DockStyle.Fill; break;
                    default: base.Dock = DockStyle.None; break;
                }
            }
        }

        internal void SetBaseDock(DockStyle style) { base.Dock = style; }

        public DockVisibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                if (Parent is AutoHideContainer ahc) ahc.UpdateState();
                else Visible = value != DockVisibility.Hidden;
            }
        }

        public void Register(DockManager manager) { manager.Register(this); }

        public void DockTo(DockingStyle style) { Dock = style; }

        public new void Show()
        {
            Visibility = DockVisibility.Visible;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is ControlContainer)
            {
                e.Control.Dock = DockStyle.Fill;
                e.Control.BringToFront();
            }
        }
    }
}

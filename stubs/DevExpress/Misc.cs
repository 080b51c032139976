// Stand-in for smaller DevExpress pieces (not served): paint arguments, input masks, the wait form's
// progress panel and the splash screen manager, the wizard control and the chart control, on plain
// Windows Forms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.Utils
{
    public class GraphicsCache
    {
        public GraphicsCache(Graphics g) { Graphics = g; }
        public Graphics Graphics { get; }
        public int DeviceDpi => (int)Graphics.DpiX;
        public void FillRectangle(Brush brush, int x, int y, int width, int height) { Graphics.FillRectangle(brush, x, y, width, height); }
        public void DrawRectangle(int x, int y, int width, int height, Color color, int thickness)
        {
            using (var pen = new Pen(color, thickness)) Graphics.DrawRectangle(pen, x, y, width, height);
        }
        public void DrawString(string s, Font font, Brush brush, float x, float y) { Graphics.DrawString(s, font, brush, x, y); }
    }

    public class XtraPaintEventArgs : PaintEventArgs
    {
        public XtraPaintEventArgs(Graphics g, Rectangle clip) : base(g, clip) { Cache = new GraphicsCache(g); }
        public GraphicsCache Cache { get; }
    }
    public delegate void XtraPaintEventHandler(object sender, XtraPaintEventArgs e);
}

namespace DevExpress.Data.Mask
{
    /// <summary>
    /// This class is empty and edits nothing, unlike the DevExpress mask manager, which checks and
    /// formats typed text against a regular expression.
    /// </summary>
    public class RegExpMaskManager { }
}

namespace DevExpress.XtraWaitForm
{
    public class ProgressPanel : Label, ISupportInitialize
    {
        private string _caption, _description;
        /// <summary>The panel shows its caption over its description; its own Text (set by designers) is not shown.</summary>
        public string Caption { get { return _caption; } set { _caption = value; base.Text = _caption + "\r\n" + _description; } }
        public string Description { get { return _description; } set { _description = value; base.Text = _caption + "\r\n" + _description; } }
        public override string Text { get { return base.Text; } set { } }
        public object StyleController { get; set; }
        public dynamic Appearance { get; } = new OptionsBag();
        public dynamic AppearanceCaption { get; } = new OptionsBag();
        public dynamic AppearanceDescription { get; } = new OptionsBag();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreen : Form { }

    /// <summary>Shows the splash form type it is given while the owner form loads, and closes it when the owner is shown.</summary>
    public class SplashScreenManager : Component
    {
        /// <summary>
        /// The fade flags are ignored and ClosingDelay is only stored, so the splash form appears
        /// and closes at once, where DevExpress can fade it in and out.
        /// </summary>
        public SplashScreenManager(Form owner, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            if (owner == null || splashFormType == null) return;
            Form splash = null;
            owner.Load += (s, e) =>
            {
                splash = (Form)Activator.CreateInstance(splashFormType);
                splash.Show();
                splash.Refresh();
            };
            owner.Shown += (s, e) => { splash?.Close(); splash = null; };
        }
        public int ClosingDelay { get; set; }
    }
}

namespace DevExpress.XtraWizard
{
    public class BaseWizardPage : Panel
    {
        public BaseWizardPage() { Dock = DockStyle.Fill; }
        public bool AllowNext { get; set; } = true;
        public bool AllowBack { get; set; } = true;
        public bool AllowCancel { get; set; } = true;
        public bool AllowFinish { get; set; } = true;
    }

    public class WizardPage : BaseWizardPage
    {
        public string DescriptionText { get; set; }
    }

    public class WelcomeWizardPage : BaseWizardPage
    {
        public string IntroductionText { get; set; }
    }

    public class CompletionWizardPage : BaseWizardPage
    {
        public string FinishText { get; set; }
    }

    public class WizardCommandButtonClickEventArgs : CancelEventArgs
    {
        public WizardCommandButtonClickEventArgs(BaseWizardPage page) { Page = page; }
        public BaseWizardPage Page { get; }
        public bool Handled { get { return Cancel; } set { Cancel = value; } }
    }
    public delegate void WizardCommandButtonClickEventHandler(object sender, WizardCommandButtonClickEventArgs e);

    public class WizardPageChangedEventArgs : EventArgs
    {
        public WizardPageChangedEventArgs(BaseWizardPage prev, BaseWizardPage page) { PrevPage = prev; Page = page; }
        public BaseWizardPage PrevPage { get; }
        public BaseWizardPage Page { get; }
    }
    public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);

    public class WizardPageCollection : List<BaseWizardPage>
    {
        private readonly WizardControl _owner;
        internal WizardPageCollection(WizardControl owner) { _owner = owner; }
        public new void Add(BaseWizardPage p) { base.Add(p); _owner.Host.Controls.Add(p); _owner.ShowSelected(); }
        public void AddRange(BaseWizardPage[] pages) { foreach (var p in pages) Add(p); }
    }

    /// <summary>One page at a time above a row of Back / Next / Cancel buttons.</summary>
    public class WizardControl : Control, ISupportInitialize
    {
        internal readonly Panel Host = new Panel { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
        private readonly Button _back = new Button { Text = "< Back", Name = "wizardBack" };
        private readonly Button _next = new Button { Text = "Next >", Name = "wizardNext" };
        private readonly Button _cancel = new Button { Text = "Cancel", Name = "wizardCancel" };
        private int _index;

        public WizardControl()
        {
            Pages = new WizardPageCollection(this);
            _buttons.Controls.AddRange(new Control[] { _cancel, _next, _back });
            Controls.Add(Host);
            Controls.Add(_buttons);
            _next.Click += (s, e) => Next();
            // Back moves one page without raising PrevClick, which is never raised here;
            // DevExpress raises it first and lets a handler keep the page.
            _back.Click += (s, e) => { if (_index > 0) SelectedPageIndex = _index - 1; };
            _cancel.Click += (s, e) => { var a = new CancelEventArgs(); CancelClick?.Invoke(this, a); if (!a.Cancel) FindForm()?.Close(); };
        }

        public WizardPageCollection Pages { get; }
        public dynamic ImageOptions { get; } = new OptionsBag();
        public string NextText { get { return _next.Text; } set { _next.Text = value; } }
        public string FinishText { get; set; } = "Finish";
        public string CancelText { get { return _cancel.Text; } set { _cancel.Text = value; } }
        public event WizardCommandButtonClickEventHandler NextClick;
        public event WizardCommandButtonClickEventHandler PrevClick;
        public event CancelEventHandler FinishClick;
        public event CancelEventHandler CancelClick;
        public event WizardPageChangedEventHandler SelectedPageChanged;

        public BaseWizardPage SelectedPage
        {
            get { return Pages.Count == 0 ? null : Pages[_index]; }
            set { int i = Pages.IndexOf(value); if (i >= 0) SelectedPageIndex = i; }
        }

        public int SelectedPageIndex
        {
            get { return _index; }
            set
            {
                var prev = SelectedPage;
                _index = Math.Max(0, Math.Min(value, Pages.Count - 1));
                ShowSelected();
                if (prev != SelectedPage) SelectedPageChanged?.Invoke(this, new WizardPageChangedEventArgs(prev, SelectedPage));
            }
        }

        /// <summary>Next: raises NextClick (which may keep the page), then goes on; on the last page it finishes.</summary>
        public void Next()
        {
            var page = SelectedPage;
            if (page == null) return;
            if (_index == Pages.Count - 1)
            {
                var f = new CancelEventArgs();
                FinishClick?.Invoke(this, f);
                if (!f.Cancel) { var form = FindForm(); if (form != null) { form.DialogResult = DialogResult.OK; form.Close(); } }
                return;
            }
            var a = new WizardCommandButtonClickEventArgs(page);
            NextClick?.Invoke(this, a);
            if (!a.Handled && SelectedPage == page) SelectedPageIndex = _index + 1;
        }

        internal void ShowSelected()
        {
            for (int i = 0; i < Pages.Count; i++) Pages[i].Visible = i == _index;
            _back.Enabled = _index > 0;
            _next.Text = _index == Pages.Count - 1 ? FinishText : (NextText == FinishText ? "Next >" : _next.Text);
        }

        public void BeginInit() { }
        public void EndInit() { ShowSelected(); }
    }
}

namespace DevExpress.XtraCharts
{
    public enum ViewType { Line, SwiftPlot, Bar, Area }
    public enum ScaleType { Auto, Qualitative, Numerical, DateTime }
    public enum LegendMarkerMode { None, Marker, CheckBox, MarkerAndCheckBox }

    public class WholeRange
    {
        public bool Auto { get; set; } = true;
        public object MaxValue { get; set; }
        public bool AutoSideMargins { get; set; } = true;
        public bool AlwaysShowZeroLevel { get; set; }
    }

    public class AxisLabel { public bool Visible { get; set; } = true; }

    public class Axis
    {
        public AxisLabel Label { get; } = new AxisLabel();
        public WholeRange WholeRange { get; } = new WholeRange();
    }

    public class LineStyle { public int Thickness { get; set; } = 1; }

    public class SwiftPlotSeriesView
    {
        public Color Color { get; set; } = Color.Blue;
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public LineStyle LineStyle { get; } = new LineStyle();
    }

    public class Series
    {
        /// <summary>
        /// The view type is ignored: every series gets a SwiftPlotSeriesView and is drawn as a
        /// line, where DevExpress builds the view that matches the type.
        /// </summary>
        public Series(string name, ViewType viewType) { Name = name; View = new SwiftPlotSeriesView(); }
        public string Name { get; }
        public object View { get; }
        public string ArgumentDataMember { get; set; }
        public List<string> ValueDataMembers { get; } = new List<string>();
        public ScaleType ArgumentScaleType { get; set; }
        public ScaleType ValueScaleType { get; set; }
        public bool CheckedInLegend { get; set; } = true;
        public bool Visible { get { return CheckedInLegend; } set { CheckedInLegend = value; } }
    }

    public class SeriesCollection : List<Series>
    {
        public Series this[string name] => this.FirstOrDefault(s => s.Name == name);
    }

    /// <summary>Draws each visible series of its data table as a line, with a legend whose entries toggle the series.</summary>
    public class ChartControl : Control, ISupportInitialize
    {
        public ChartControl() { DoubleBuffered = true; BackColor = Color.White; }
        public SeriesCollection Series { get; } = new SeriesCollection();
        public object DataSource { get; set; }
        public Series[] SeriesSerializable { set { Series.Clear(); Series.AddRange(value); } get { return Series.ToArray(); } }
        public dynamic CrosshairOptions { get; } = new OptionsBag();
        public dynamic Legend { get; } = new OptionsBag();
        public void RefreshData() { Invalidate(); }
        public void BeginInit() { }
        public void EndInit() { }

        private Rectangle LegendBox(int i) => new Rectangle(Width - 170, 8 + i * 18, 160, 16);

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            for (int i = 0; i < Series.Count; i++)
                if (LegendBox(i).Contains(e.Location)) { Series[i].CheckedInLegend = !Series[i].CheckedInLegend; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            // The axes' WholeRange and Label settings, ArgumentDataMember, CrosshairOptions and
            // Legend are not read. Y runs from 0 to the largest visible value, or to 100 when none
            // is above 0, and rows are spaced evenly along X: row 2 of 5 gives 2 / 4, so it lands
            // halfway across.
            var plot = new Rectangle(40, 10, Math.Max(10, Width - 230), Math.Max(10, Height - 30));
            g.DrawRectangle(Pens.Gray, plot);
            var table = DataSource as DataTable;
            var visible = Series.Where(s => s.Visible).ToList();
            double max = 0;
            if (table != null)
                foreach (DataRow r in table.Rows)
                    foreach (var s in visible)
                        foreach (var m in s.ValueDataMembers) max = Math.Max(max, Convert.ToDouble(r[m]));
            if (max <= 0) max = 100;
            g.DrawString(max.ToString("0"), Font, Brushes.Black, 2, plot.Top);
            g.DrawString("0", Font, Brushes.Black, 2, plot.Bottom - 12);
            for (int i = 0; i < Series.Count; i++)
            {
                var s = Series[i];
                var view = (SwiftPlotSeriesView)s.View;
                var box = LegendBox(i);
                g.DrawRectangle(Pens.Gray, box.X, box.Y + 3, 10, 10);
                if (s.Visible) g.FillRectangle(new SolidBrush(view.Color), box.X + 2, box.Y + 5, 7, 7);
                g.DrawString(s.Name, Font, Brushes.Black, box.X + 14, box.Y + 1);
                if (!s.Visible || table == null || table.Rows.Count < 2) continue;
                using (var pen = new Pen(view.Color, view.LineStyle.Thickness))
                {
                    var pts = new List<PointF>();
                    for (int r = 0; r < table.Rows.Count; r++)
                    {
                        // Only the first of a series' ValueDataMembers is plotted, and only a
                        // DataTable data source is drawn, where DevExpress charts take other
                        // sources too.
                        double v = Convert.ToDouble(table.Rows[r][s.ValueDataMembers[0]]);
                        pts.Add(new PointF(plot.Left + plot.Width * r / (float)(table.Rows.Count - 1), (float)(plot.Bottom - plot.Height * v / max)));
                    }
                    g.DrawLines(pen, pts.ToArray());
                }
            }
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    [Flags] public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

    public class ObjectPainter { }
    public class SortedShapeObjectPainter : ObjectPainter { }

    public class DrawElementInfo
    {
        public ObjectPainter ElementPainter { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class HeaderObjectInfoArgs
    {
        public System.Collections.Generic.List<DrawElementInfo> InnerElements { get; } = new System.Collections.Generic.List<DrawElementInfo>();
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    /// <summary>
    /// This class derives from GridView, while the DevExpress LayoutView derives from ColumnView,
    /// so code that casts a layout view to GridView works only with this stub.
    /// </summary>
    public class LayoutView : Grid.GridView { }
}

namespace DevExpress.XtraGrid.Views.Layout.ViewInfo
{
    public class LayoutViewHitInfo : Grid.ViewInfo.GridHitInfo { }
}

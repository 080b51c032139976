// Stand-in for DevExpress.Utils (not served): tooltips, SVG images, alignment enums and menu items
// that the console and the browser controls use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum SvgImageColorizationMode { Default, None, Full, CommonPalette }

    public class ToolTipItem
    {
        public string Text { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
    }
    public class ToolTipTitleItem : ToolTipItem { }
    public class ToolTipSeparatorItem : ToolTipItem { }

    public class SuperToolTip
    {
        public List<ToolTipItem> Items { get; } = new List<ToolTipItem>();
        public override string ToString() { return string.Join(Environment.NewLine, Items.ConvertAll(i => i.Text)); }
    }

    public class DefaultToolTipController : Component
    {
        public DefaultToolTipController() { }
        public DefaultToolTipController(IContainer container) { container?.Add(this); }
        public ToolTipController DefaultController { get; } = new ToolTipController();
        /// <summary>
        /// An empty body here, so the setting is dropped, whereas the library's controller turns on
        /// HTML formatting of tooltip text for that control.
        /// </summary>
        public void SetAllowHtmlText(Control control, DefaultBoolean value) { }
    }

    /// <summary>The controller of the tool tips; the stand-in shows no hyperlinks in them, so HyperlinkClick is never raised.</summary>
    public class ToolTipController : Component
    {
        public event HyperlinkClickEventHandler HyperlinkClick;
    }

    /// <summary>A named collection of SVG images (an entry may be null where the art is missing).</summary>
    public class SvgImageCollection : Component, ISupportInitialize
    {
        private readonly Dictionary<string, Svg.SvgImage> _images = new Dictionary<string, Svg.SvgImage>();
        private readonly List<string> _keys = new List<string>();
        public SvgImageCollection() { }
        public SvgImageCollection(IContainer container) { container?.Add(this); }
        public Size ImageSize { get; set; } = new Size(16, 16);
        public object ImageColorizationMode { get; set; }
        public void Add(string key, Svg.SvgImage image) { if (!_images.ContainsKey(key)) _keys.Add(key); _images[key] = image; }
        /// <summary>
        /// The uri is ignored and the key gets a null image, whereas the library loads the SVG from
        /// the given resource uri.
        /// </summary>
        public void Add(string key, string uri) { Add(key, (Svg.SvgImage)null); }
        public int Count => _keys.Count;
        public Svg.SvgImage this[string key] => _images.TryGetValue(key, out var i) ? i : null;
        public Svg.SvgImage this[int index] => _images[_keys[index]];
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public string Text { get; set; }
        public string Link { get; set; }
        public MouseEventArgs MouseArgs { get; set; }
    }
    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);
}

namespace DevExpress.Utils.Svg
{
    public class SvgImage
    {
        /// <summary>
        /// Returns an empty image without reading the stream, whereas the library's method parses
        /// the SVG data from it.
        /// </summary>
        public static SvgImage FromStream(System.IO.Stream stream) { return new SvgImage(); }
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem() { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) { Caption = caption; Click += click; }
        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }
        public dynamic ImageOptions { get; } = new OptionsBag();
        public event EventHandler Click;
        public void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class DXMenuItemCollection : List<DXMenuItem> { }

    public class DXPopupMenu : DXMenuItem
    {
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();
    }
}

// Stand-in for DevExpress.Utils and DevExpress.LookAndFeel (not served): appearance and look-and-feel
// settings the forms set, and the layout-upgrade event of the dock manager.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        public AppearanceObject() { Options = new AppearanceOptions(); }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Font Font { get; set; }
        public AppearanceOptions Options { get; private set; }
    }

    public class LayoutUpgradeEventArgs : EventArgs
    {
        public LayoutUpgradeEventArgs(string previousVersion) { PreviousVersion = previousVersion; }
        public string PreviousVersion { get; private set; }
    }

    public delegate void LayoutUpgradeEventHandler(object sender, LayoutUpgradeEventArgs e);
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
        public LookAndFeelStyle Style { get; set; }
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        public string ActiveSvgPaletteName { get; set; }
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public bool CompactUIModeForced { get; private set; }
        public static void ForceCompactUIMode(bool compact, bool updateOpenForms) { Default.CompactUIModeForced = compact; }
        /// <summary>
        /// Only records the skin name, whereas the library also applies the skin to the controls
        /// that use this look and feel.
        /// </summary>
        public void SetSkinStyle(string skinName) { SkinName = skinName; }
        public void SetSkinStyle(string skinName, string paletteName) { SkinName = skinName; ActiveSvgPaletteName = paletteName; }
    }
}

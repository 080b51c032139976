/*
 * Builds two fixed windows in code: an about dialog with the product name, the running assembly's
 * version and the about text, closed by OK or Enter, and a borderless splash that shows the
 * product name centred on the screen.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Aldator.Console
{
    /// <summary>The product name, the console's version and the about text.</summary>
    public class AboutBox : XtraForm
    {
        public AboutBox()
        {
            Text = "About " + Properties.Resources.PRODUCT_NAME;
            ClientSize = new Size(380, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            // The version is read from the executing assembly's name, so it follows the built
            // assembly rather than any resource text; the CR-LF pairs put the name, the version
            // and the about text on separate lines.
            var text = new Label
            {
                Name = "lblAbout", Dock = DockStyle.Fill, Padding = new Padding(12),
                Text = Properties.Resources.PRODUCT_NAME + " Management Console\r\nVersion " +
                       Assembly.GetExecutingAssembly().GetName().Version + "\r\n\r\n" + Properties.Resources.ABOUT_BOX_TEXT,
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // Docking is laid out in reverse z-order, so adding the fill label before the
            // bottom-docked button lets the button take its strip first and the label fill what is
            // left.
            Controls.Add(text);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }

    /// <summary>The splash shown while the main window loads: the product name.</summary>
    public class SplashScreen1 : DevExpress.XtraSplashScreen.SplashScreen
    {
        public SplashScreen1()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 120);
            BackColor = Color.White;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 16f),
                Text = Properties.Resources.PRODUCT_NAME + " Management Console",
            });
        }
    }
}

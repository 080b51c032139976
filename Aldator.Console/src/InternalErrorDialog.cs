/*
 * Dialog that shows a caption from resources and the error details in a scrollable read-only text
 * box, closed with an OK button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Aldator.Console
{
    /// <summary>Shows the details of an unexpected error.</summary>
    public class InternalErrorDialog : DevExpress.XtraEditors.XtraForm
    {
        public InternalErrorDialog(string details)
        {
            Text = Properties.Resources.PRODUCT_NAME;
            ClientSize = new Size(560, 320);
            StartPosition = FormStartPosition.CenterParent;
            var label = new Label { Text = Properties.Resources.ERR_INTERNAL_ERROR, Dock = DockStyle.Top, Height = 40 };
            // A read-only multiline box still lets the user select and copy the details.
            var text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = details, Name = "txtDetails" };
            // With ShowDialog, DialogResult OK closes the dialog, and AcceptButton maps Enter to
            // this button.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The Fill text box is added first, so the label and button claim their edges before
            // it fills the rest.
            Controls.Add(text);
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}

/*
 * Asks for a store name in a fixed-size dialog that the caller shows modally and reads back
 * through StoreName; OK and Cancel set the dialog result themselves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Aldator.Console
{
    /// <summary>Asks for the local store's name. OK stays disabled while the name is empty.</summary>
    public class frmLocalStoreName : XtraForm
    {
        private readonly TextEdit txtStoreName = new TextEdit { Name = "txtStoreName", Location = new Point(12, 32), Width = 320 };
        private readonly SimpleButton btnOK = new SimpleButton { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(176, 70) };
        private readonly SimpleButton btnCancel = new SimpleButton { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(257, 70) };

        public frmLocalStoreName(string storeName)
        {
            Text = "Local Store Name";
            ClientSize = new Size(344, 106);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            Controls.Add(new Label { Text = "Store name:", Location = new Point(12, 12), AutoSize = true });
            Controls.Add(txtStoreName);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            // Typed input is capped at MGTI_DEF_MAX_REM_NAMELEN from the management library's
            // literals.
            txtStoreName.Properties.MaxLength = Sydavan.ClientMgt.PInvoke.mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN;
            // OK is enabled only when the trimmed text is non-empty, so input made only of spaces
            // keeps it off.
            txtStoreName.TextChanged += (s, e) => btnOK.Enabled = StoreName.Length > 0;
            txtStoreName.Text = storeName ?? string.Empty;
            // Setting Text above raises no TextChanged when the value stays empty, so the button
            // state is set here as well.
            btnOK.Enabled = StoreName.Length > 0;
        }

        public string StoreName
        {
            // Leading and trailing spaces are dropped from the name that is returned.
            get { return txtStoreName.Text.Trim(); }
        }
    }
}

/*
 * Looks up an object in a caller-supplied ListView by name or by a typed hex key. A hex key is
 * normalised through SortableSydavanKey, then passed to the list's text search; a match is kept in
 * FindResult and closes the dialog with OK, while a miss keeps it open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DotNetBrowser.UserControls;

namespace DotNetBrowser
{
    /// <summary>
    /// Finds an object of the object list by its name, or by its key in hex (0x...), through the
    /// list's own search; says so when no object matches.
    /// </summary>
    public class frmFind : Form
    {
        private readonly ListView _listView;
        private Label lblKey;
        private TextBox txtKey;
        private Button btnFind;
        private Button btnCancel;

        public frmFind(ListView listView)
        {
            _listView = listView;
            InitializeComponent();
        }

        /// <summary>The list item found, or null.</summary>
        public ListViewItem FindResult { get; private set; }

        /// <summary>
        /// Two nulls count as equal and one null as unequal; otherwise the lengths must match and
        /// the bytes are compared in order, so {1,2} against {1,3} fails at index 1.
        /// </summary>
        public static bool AreByteArraysEqual(byte[] a, byte[] b)
        {
            if (a == null || b == null) return a == b;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i]) return false;
            }
            return true;
        }

        private void btnFind_Click(object sender, EventArgs e)
        {
            string text = txtKey.Text.Trim();
            // Blank input does nothing and leaves the dialog open.
            if (text.Length == 0) return;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // The round trip rewrites the key in the form BytesToHexString produces; any
                    // exception from parsing shows a warning instead.
                    text = SortableSydavanKey.BytesToHexString(SortableSydavanKey.HexStringToBytes(text));
                }
                catch (Exception)
                {
                    MessageBox.Show(Properties.Resources.ERR_INVALID_HEX_KEY,
                        Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            // The search runs only if the list has items, whether it is in virtual mode or not;
            // FindItemWithText matches items whose text starts with the string.
            FindResult = _listView.VirtualListSize > 0 || _listView.Items.Count > 0 ? _listView.FindItemWithText(text) : null;
            if (FindResult == null)
            {
                // The message quotes the trimmed text as typed, not the normalised key.
                MessageBox.Show(string.Format(Properties.Resources.INFO_FIND_NO_OBJ, txtKey.Text.Trim()),
                    Properties.Resources.INFO_FIND_NO_OBJ_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblKey = new System.Windows.Forms.Label();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.btnFind = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new System.Drawing.Point(12, 15);
            this.lblKey.Name = "lblKey";
            this.lblKey.Text = "Object name or key (0x...):";
            // 
            // txtKey
            // 
            this.txtKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtKey.Location = new System.Drawing.Point(12, 35);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(356, 20);
            // 
            // btnFind
            // 
            this.btnFind.Location = new System.Drawing.Point(212, 66);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(75, 23);
            this.btnFind.Text = "&Find";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(293, 66);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // frmFind
            // 
            this.AcceptButton = this.btnFind;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(380, 100);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFind";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Find Object";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

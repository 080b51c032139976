/*
 * Edits the list of AWS connections in a dialog. The constructor copies the settings' connection
 * list into a working list and fills the region box from the configured endpoints. Add and Remove
 * change only that working list, and ShowList redraws the list box from it after each change. Only
 * OK writes the working list back to the settings object, so Cancel or closing the window leaves
 * the settings as they were.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Aldator.Console.Aws
{
    /// <summary>
    /// Manages the AWS connections kept in the settings: each is an access key, its secret key and a region
    /// (an EC2 endpoint from the AwsEndpoints setting, or a region name typed in).
    /// </summary>
    public class frmAwsCredentials : XtraForm
    {
        /// <summary>
        /// The settings object; only btnOK_Click writes to it.
        /// </summary>
        private readonly Config _config;
        private readonly ListBox lbConnections = new ListBox { Name = "lbConnections", Location = new Point(12, 12), Size = new Size(200, 200) };
        private readonly TextEdit txtAccessKey = new TextEdit { Name = "txtAccessKey", Location = new Point(320, 12), Width = 220 };
        private readonly TextEdit txtSecretKey = new TextEdit { Name = "txtSecretKey", Location = new Point(320, 44), Width = 220, UseSystemPasswordChar = true };
        private readonly ComboBoxEdit cbRegion = new ComboBoxEdit { Name = "cbRegion", Location = new Point(320, 76), Width = 220 };
        private readonly SimpleButton btnAdd = new SimpleButton { Name = "btnAdd", Text = "Add", Location = new Point(320, 110) };
        private readonly SimpleButton btnRemove = new SimpleButton { Name = "btnRemove", Text = "Remove", Location = new Point(12, 220) };
        private readonly SimpleButton btnOK = new SimpleButton { Name = "btnOK", Text = "OK", Location = new Point(384, 260) };
        private readonly SimpleButton btnCancel = new SimpleButton { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(465, 260) };
        /// <summary>
        /// A new list over the same connection objects, so Add and Remove do not touch the
        /// settings' own list until OK.
        /// </summary>
        private readonly List<AwsConnection> _connections;

        public frmAwsCredentials(Config config)
        {
            _config = config;
            // A missing list in the settings is taken as empty, so the dialog opens with no
            // connections instead of failing.
            _connections = new List<AwsConnection>(config.AwsConnections ?? new List<AwsConnection>());
            Text = "AWS Connections";
            ClientSize = new Size(552, 296);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label { Text = "Access key:", Location = new Point(224, 14), AutoSize = true });
            Controls.Add(new Label { Text = "Secret key:", Location = new Point(224, 46), AutoSize = true });
            Controls.Add(new Label { Text = "Region:", Location = new Point(224, 78), AutoSize = true });
            Controls.AddRange(new Control[] { lbConnections, txtAccessKey, txtSecretKey, cbRegion, btnAdd, btnRemove, btnOK, btnCancel });
            foreach (var ep in config.AwsEndpoints ?? new List<AwsEndpoint>()) cbRegion.Items.Add(ep);
            CancelButton = btnCancel;
            btnAdd.Click += btnAdd_Click;
            // Removes the selected connection by reference; with nothing selected the click does
            // nothing.
            btnRemove.Click += (s, e) => { if (lbConnections.SelectedItem is AwsConnection c) { _connections.Remove(c); ShowList(); } };
            btnOK.Click += btnOK_Click;
            ShowList();
        }

        /// <summary>
        /// Clears and refills rather than updating in place; each item is shown through
        /// AwsConnection.ToString as region/access key.
        /// </summary>
        private void ShowList()
        {
            lbConnections.Items.Clear();
            foreach (var c in _connections) lbConnections.Items.Add(c);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string access = txtAccessKey.Text.Trim(), secret = txtSecretKey.Text.Trim();
            // A picked endpoint is used as it is; typed text that matches no item becomes a new
            // endpoint whose URL is built from the name, e.g. eu-west-1 gives
            // ec2.eu-west-1.amazonaws.com. Blank text gives null.
            var endpoint = cbRegion.SelectedItem as AwsEndpoint ?? (cbRegion.Text.Trim().Length > 0 ? new AwsEndpoint(cbRegion.Text.Trim()) : null);
            // All three parts are required after trimming; if any is missing the message is shown
            // and nothing is added.
            if (access.Length == 0 || secret.Length == 0 || endpoint == null)
            {
                XtraMessageBox.Show(this, "Enter an access key, its secret key and a region.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            _connections.Add(new AwsConnection { AccessKey = access, SecretKey = secret, Endpoint = endpoint });
            // Both keys are cleared after adding, but the region stays selected for the next
            // entry.
            txtAccessKey.Text = txtSecretKey.Text = string.Empty;
            ShowList();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Kept in the settings, which the main window saves on closing (saving encrypts the keys in place).
            _config.AwsConnections = _connections.ToList();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

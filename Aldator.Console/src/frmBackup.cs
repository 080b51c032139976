/*
 * Two dialogs gather the arguments for a BackupRestore call: frmBackup for a backup, and
 * frmRestore, which reuses its folder, backup id and application fields, for a restore. The
 * protected constructor builds the shared layout and wires OK. The public backup constructor adds
 * the size limit and the named applications, and frmRestore puts an overwrite check box in the
 * same spot. OK checks that a folder was given, then calls the virtual Run under a wait cursor; on
 * success the dialog closes with OK, and any exception is shown in a message box while the dialog
 * stays open.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Sydavan.ClientMgt;

namespace Aldator.Console
{
    /// <summary>
    /// Starts a backup of the store's objects: all applications, the default one or one by name, to a
    /// folder (on the host that runs the backup), under a backup id, with an optional maximum file size.
    /// In remote-client mode the folder is on the remote host, so it cannot be browsed for.
    /// </summary>
    public class frmBackup : XtraForm
    {
        private readonly BackupRestore _backRest;
        protected readonly TextEdit txtPath = new TextEdit { Name = "txtPath", Location = new Point(130, 12), Width = 300 };
        protected readonly SimpleButton btnBrowse = new SimpleButton { Name = "btnBrowse", Text = "...", Location = new Point(436, 11), Width = 30 };
        protected readonly TextEdit txtBackupId = new TextEdit { Name = "txtBackupId", Location = new Point(130, 44), Width = 300 };
        protected readonly ComboBoxEdit cbApps = new ComboBoxEdit { Name = "cbApps", Location = new Point(130, 76), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Whole megabytes from 0 to 1048576; Run converts the value to bytes.
        /// </summary>
        private readonly NumericUpDown spinMaxFileMB = new NumericUpDown { Name = "spinMaxFileMB", Location = new Point(130, 108), Width = 100, Maximum = 1048576 };
        protected readonly SimpleButton btnOK = new SimpleButton { Name = "btnOK", Text = "OK", Location = new Point(310, 146) };
        private readonly SimpleButton btnCancel = new SimpleButton { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(391, 146) };

        /// <summary>
        /// These entries always come first in cbApps, and GetApp maps them by exact text to the All
        /// and Default id types.
        /// </summary>
        internal const string AllApps = "<All applications>";
        internal const string DefaultApp = "<Default application>";

        /// <summary>
        /// The chained protected constructor runs first, so application names go after the two
        /// fixed entries and index 0 stays selected.
        /// </summary>
        public frmBackup(BackupRestore backRest, StringCollection appNames, bool isRemClientMode) : this(backRest, isRemClientMode, "Backup")
        {
            Controls.Add(new Label { Text = "Maximum file size (MB, 0 = none):", Location = new Point(12, 110), Width = 118, Height = 30 });
            Controls.Add(spinMaxFileMB);
            if (appNames != null)
                foreach (string name in appNames) cbApps.Items.Add(name);
        }

        protected frmBackup(BackupRestore backRest, bool isRemClientMode, string title)
        {
            _backRest = backRest;
            Text = title;
            ClientSize = new Size(480, 180);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label { Text = "Folder:", Location = new Point(12, 14), AutoSize = true });
            Controls.Add(new Label { Text = "Backup id:", Location = new Point(12, 46), AutoSize = true });
            Controls.Add(new Label { Text = "Applications:", Location = new Point(12, 78), AutoSize = true });
            Controls.AddRange(new Control[] { txtPath, btnBrowse, txtBackupId, cbApps, btnOK, btnCancel });
            cbApps.Items.Add(AllApps);
            cbApps.Items.Add(DefaultApp);
            cbApps.SelectedIndex = 0;
            btnBrowse.Enabled = !isRemClientMode;
            // Browsing starts from the typed path and writes back only when the user confirms.
            btnBrowse.Click += (s, e) =>
            {
                using (var dlg = new FolderBrowserDialog { SelectedPath = txtPath.Text })
                    if (dlg.ShowDialog(this) == DialogResult.OK) txtPath.Text = dlg.SelectedPath;
            };
            btnOK.Click += btnOK_Click;
            CancelButton = btnCancel;
        }

        protected BackupRestore BackRest => _backRest;

        /// <summary>
        /// Any text other than the two fixed entries is taken as an application name; appName stays
        /// null for All and Default.
        /// </summary>
        protected void GetApp(out BackRestAppIdType type, out string appName)
        {
            string sel = cbApps.Text;
            appName = null;
            if (sel == AllApps) type = BackRestAppIdType.All;
            else if (sel == DefaultApp) type = BackRestAppIdType.Default;
            else { type = BackRestAppIdType.UseAppName; appName = sel; }
        }

        protected virtual void Run()
        {
            GetApp(out var type, out var appName);
            // The size goes from MB to bytes as a ulong, for example 5 MB gives 5 × 1024 × 1024 =
            // 5242880. At the 1048576 MB maximum the result is 2^40, which still fits, and 0
            // passes 0, shown as no limit.
            _backRest.Backup(txtPath.Text.Trim(), txtBackupId.Text.Trim(), type, appName, (ulong)spinMaxFileMB.Value * 1024 * 1024);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtPath.Text.Trim().Length == 0)
            {
                XtraMessageBox.Show(this, Properties.Resources.ERR_NO_BACKUP_PATH, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                // Disposing the wait cursor puts the old cursor back before the dialog either
                // closes or shows the error.
                using (new WaitCursorManager(this))
                    Run();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>Starts a restore of a backup (folder and backup id) into the store, optionally overwriting objects that exist.</summary>
    public class frmRestore : frmBackup
    {
        private readonly CheckEdit chkOverwrite = new CheckEdit { Name = "chkOverwrite", Text = "Overwrite existing objects", Location = new Point(130, 108), Width = 300 };

        public frmRestore(BackupRestore backRest, bool isRemClientMode) : base(backRest, isRemClientMode, "Restore")
        {
            Controls.Add(chkOverwrite);
        }

        protected override void Run()
        {
            // An empty backup id throws here, and btnOK_Click shows the error and leaves the
            // dialog open; the backup path makes no such check.
            if (txtBackupId.Text.Trim().Length == 0)
                throw new ArgumentException(Properties.Resources.ERR_NO_RESTORE_ID);
            GetApp(out var type, out var appName);
            BackRest.Restore(txtPath.Text.Trim(), txtBackupId.Text.Trim(), type, appName, chkOverwrite.Checked);
        }
    }
}

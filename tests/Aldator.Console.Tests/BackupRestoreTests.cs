/*
 * Drives the console's store detail through its backup and restore dialogs against a live grid,
 * with ConsoleFixture running code on the UI thread, waiting for forms and answering message
 * boxes. Each test fills a cache through the client API, opens the Backup/Restore tab, clicks the
 * button through Begin, then fills and confirms the dialog that opens. The outcome is then checked
 * through the backup directory, the cache's object count and values, or the status label and the
 * main form.
 */
using System.IO;
using System.Windows.Forms;
using Aldator.Client;
using DevExpress.XtraEditors;
using Xunit;

namespace Aldator.Console.Tests
{
    [Collection("console")]
    public class BackupRestoreTests
    {
        readonly ConsoleFixture _c;
        public BackupRestoreTests(ConsoleFixture c) { _c = c; }

        /// <summary>
        /// Each call connects anew and builds a string cache: the writer puts the UTF-8 bytes of
        /// the value on the stream and the reader reads the whole stream back as text, so "v7"
        /// written comes back as "v7".
        /// </summary>
        Cache<string, string> Cache(string name) =>
            new CacheBuilder<string, string>(name, GridConnection.Connect(_c.ConnectionString))
                .SetSerialization((v, s) => { var b = System.Text.Encoding.UTF8.GetBytes(v); s.Write(b, 0, b.Length); },
                                  s => new StreamReader(s).ReadToEnd())
                .Build();

        /// <summary>
        /// The button name picks which dialog opens and T picks which form type to wait for; the
        /// dialog's path and id boxes are filled and OK is clicked in one UI call.
        /// </summary>
        void RunDialog<T>(string button, string dir, string id) where T : frmBackup
        {
            var detail = new StoreDetailTests(_c).SelectStore();
            var tabs = ConsoleFixture.Field<DevExpress.XtraLayout.TabbedControlGroup>(detail, "tabbedControlGroup1");
            _c.Ui(() => { tabs.SelectedTabPage = ConsoleFixture.Field<DevExpress.XtraLayout.LayoutControlGroup>(detail, "backRestTab"); });
            // The click goes through Begin so the test thread is free to wait for the dialog it
            // opens.
            _c.Begin(() => ConsoleFixture.Field<SimpleButton>(detail, button).PerformClick());
            var dlg = _c.WaitForForm<T>();
            _c.Ui(() =>
            {
                ConsoleFixture.Field<TextEdit>(dlg, "txtPath").Text = dir;
                ConsoleFixture.Field<TextEdit>(dlg, "txtBackupId").Text = id;
                ConsoleFixture.Field<SimpleButton>(dlg, "btnOK").PerformClick();
            });
        }

        [Fact]
        public void BacksUpAndRestoresTheStore()
        {
            var cache = Cache("BackupTest");
            for (int i = 0; i < 20; i++) cache.AddOrUpdate("k" + i, "v" + i);
            string dir = Path.Combine(_c.TempDir, "backup");
            Directory.CreateDirectory(dir);

            RunDialog<frmBackup>("btnBackup", dir, "b1");
            _c.Answer(DialogResult.OK);                       // the summary when it completes
            Assert.NotEmpty(Directory.GetFiles(dir, "b1*"));

            // With all 20 keys removed the store is empty, so a count of 20 after the restore can
            // only come from the backup taken under id b1.
            for (int i = 0; i < 20; i++) cache.Remove("k" + i);
            Assert.Equal(0, cache.QueryObjectCount());
            RunDialog<frmRestore>("btnRestore", dir, "b1");
            _c.Answer(DialogResult.OK);
            Assert.Equal(20, cache.QueryObjectCount());
            Assert.Equal("v7", cache.Read("k7").Value);
        }

        [Fact]
        public void ClosingWhileABackupRunsWarns()
        {
            var cache = Cache("BackupWhileClosing");
            // 50000 entries keep the backup running long enough for the status label to show it
            // and for the close to arrive while it runs.
            for (int i = 0; i < 50000; i++) cache.AddOrUpdate("k" + i, "v");
            string dir = Path.Combine(_c.TempDir, "backup2");
            Directory.CreateDirectory(dir);

            RunDialog<frmBackup>("btnBackup", dir, "long");
            var status = ConsoleFixture.Field<LabelControl>(new StoreDetailTests(_c).SelectStore(), "lblBackRestStatusVal");
            _c.WaitUntil(() => status.Text == "Backup in progress");     // as the auto-refresh shows it
            _c.Begin(() => _c.Form.Close());
            // Answering No to the running-backup warning leaves the main form open, which the next
            // line checks.
            Assert.Equal(Properties.Resources.WARN_BACKUP_RUNNING, _c.Answer(DialogResult.No));
            Assert.False(_c.Ui(() => _c.Form.IsDisposed));
            _c.Answer(DialogResult.OK, 120000);               // the summary when it completes
            // The large cache is emptied so its entries do not stay in the grid after the test.
            cache.ClearAsync().Wait();
        }
    }
}

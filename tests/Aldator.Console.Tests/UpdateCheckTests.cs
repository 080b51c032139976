/*
 * Tests of the console's update check against a local HTTP listener that answers every GET with a
 * fixed version string. One test clicks the menu item, drives the update dialog and checks the
 * query the listener received. The other calls ProductUpdateChecker directly and shows how the
 * UpdateInterest setting decides whether a newer major version counts as an update.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Xunit;

namespace Aldator.Console.Tests
{
    /// <summary>A local stand-in for the update service: answers every GET with the version it is given.</summary>
    sealed class UpdateService : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public string Url { get; }
        /// <summary>
        /// The listener thread sets this from each request's query string, and tests read it while
        /// they poll; it stays null until a request arrives.
        /// </summary>
        public string LastQuery { get; private set; }

        public UpdateService(string latestVersion)
        {
            // Binding port 0 lets the operating system pick a free loopback port; the probe is
            // stopped at once so HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/console/latest";
            // The prefix covers the whole port, so any path is answered, while Url names the path
            // the client is told to call.
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        var ctx = _listener.GetContext();
                        LastQuery = ctx.Request.Url.Query;
                        // The body is the version followed by a newline; with KeepAlive off and
                        // the length set, each response closes its connection.
                        var body = Encoding.UTF8.GetBytes(latestVersion + "\n");
                        ctx.Response.KeepAlive = false;
                        ctx.Response.ContentLength64 = body.Length;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception) { return; }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { _listener.Close(); }
    }

    [Collection("console")]
    public class UpdateCheckTests
    {
        readonly ConsoleFixture _c;
        public UpdateCheckTests(ConsoleFixture c) { _c = c; }

        [Fact]
        public void CheckNowAsksTheServiceTheSettingNames()
        {
            using (var service = new UpdateService("99.1.0.0"))
            {
                var config = ConsoleFixture.Field<Config>(_c.Form, "_config");
                _c.Ui(() => { config.UpdateCheckUrl = service.Url; });

                // The click opens a dialog, so it is started with Begin, and the dialog is then
                // found with WaitForForm.
                _c.Begin(() => ConsoleFixture.Field<BarButtonItem>(_c.Form, "mnuUpdateCheck").PerformClick());
                var dlg = _c.WaitForForm<frmUpdateCheck>();
                try
                {
                    var check = ConsoleFixture.Field<SimpleButton>(dlg, "btnCheck");
                    _c.Ui(() => check.PerformClick());
                    // The check is finished when a request has been seen, the button is enabled
                    // again and the dialog's _checker field is null.
                    _c.WaitUntil(() => service.LastQuery != null && check.Enabled && ConsoleFixture.Field<ProductUpdateChecker>(dlg, "_checker") == null);
                    Assert.Contains("version=" + Sydavan.ClientMgt.Library.Version, service.LastQuery);
                }
                finally { _c.Ui(() => dlg.Close()); }
            }
        }

        [Fact]
        public void MaintenanceOnlyInterestIgnoresANewMajorVersion()
        {
            var current = Sydavan.ClientMgt.Library.Version;
            using (var service = new UpdateService((current.Major + 1) + ".0.0.0"))
            {
                var config = new Config { UpdateCheckUrl = service.Url, UpdateInterest = UpdateInterest.MaintenanceReleasesOnly };
                Assert.Equal(ProductVersionStatus.UpToDate, new ProductUpdateChecker(config).Check().VersionStatus);
                config.UpdateInterest = UpdateInterest.AllUpdates;
                var result = new ProductUpdateChecker(config).Check();
                Assert.True(result.VersionStatus == ProductVersionStatus.UpdateAvailable, result.Error?.ToString());
            }
        }
    }
}

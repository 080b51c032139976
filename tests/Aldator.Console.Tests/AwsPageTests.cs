/*
 * Runs the console's AWS Management page end to end against moto_server. AwsMoto, a class fixture,
 * makes a certificate with openssl and trusts it through cert-sync and AWS_CA_BUNDLE. It then
 * starts moto with request recording, waits until moto answers and points AWS_ENDPOINT_URL at it.
 * Finally it uploads the store template to S3 and registers two tagged images. Dispose stops moto,
 * clears the environment variables and deletes the temporary folder. AwsPageTests shows the page,
 * adds a connection through the credentials dialog, picks it, and drives launch, list, resize,
 * reboot and terminate through ConsoleFixture on the form's thread. A second test removes a store
 * outside the page and checks the error that resizing it reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Aldator.Aws;
using Aldator.Console.Aws;
using Amazon;
using Aldator.Console.NavItems;
using Aldator.Console.UserControls;
using Amazon.EC2;
using Amazon.EC2.Model;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Xunit;

namespace Aldator.Console.Tests
{
    /// <summary>
    /// moto_server over HTTPS (a self-signed certificate made with openssl, trusted by this test process only)
    /// on a free loopback port, recording the requests it serves; the store template in its S3, and two store
    /// images in its EC2: one this console can launch and one with a newer template version.
    /// </summary>
    public sealed class AwsMoto : IDisposable
    {
        readonly Process _moto;
        /// <summary>
        /// This folder is new for each fixture instance. It holds the certificate, the key and the
        /// recording, and Dispose deletes it.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "aws-page-" + Guid.NewGuid().ToString("N"));
        readonly string _recording;
        public int Port { get; }
        public string HostAndPort => "localhost:" + Port;
        public string TemplateUrl => "https://localhost:" + Port + "/templates/store.yaml";

        public AwsMoto()
        {
            Directory.CreateDirectory(_dir);
            string cert = Path.Combine(_dir, "cert.pem"), key = Path.Combine(_dir, "key.pem");
            // The certificate lasts one day and covers both localhost and 127.0.0.1. The -nodes
            // option writes the key unencrypted, so moto can load it without a passphrase.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost -addext subjectAltName=DNS:localhost,IP:127.0.0.1 -keyout \"" + key + "\" -out \"" + cert + "\"");
            // Trusted in Mono's user store, which lies in the console tests' own XDG_CONFIG_HOME (a temporary folder, see
            // ConsoleFixture). Mono checks the certificate by host name, so the service is reached as localhost.
            Assert.StartsWith(Path.GetTempPath(), Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") ?? "");
            Run("cert-sync", "--quiet --user \"" + cert + "\"");
            Environment.SetEnvironmentVariable("AWS_CA_BUNDLE", cert);   // the AWS SDK checks its own connections against this

            // ConsoleFixture picks the port. Moto is then started on it rather than choosing its
            // own, so Port is known before the process runs.
            Port = ConsoleFixture.FreePort();
            _recording = Path.Combine(_dir, "requests");
            var psi = new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p " + Port + " -c \"" + cert + "\" -k \"" + key + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // With recording on, moto writes each request it serves as a line in _recording.
            // RequestBodies reads that file.
            psi.EnvironmentVariables["MOTO_ENABLE_RECORDING"] = "true";
            psi.EnvironmentVariables["MOTO_RECORDER_FILEPATH"] = _recording;
            _moto = Process.Start(psi);
            // Both pipes are redirected, so they are read asynchronously and their text is
            // discarded. This way moto never blocks on a full pipe buffer.
            _moto.OutputDataReceived += (s, e) => { };
            _moto.ErrorDataReceived += (s, e) => { };
            _moto.BeginOutputReadLine();
            _moto.BeginErrorReadLine();
            try
            {
                // Polls the API root every 200 ms. After 151 failed attempts, about 30 s, the
                // WebException is no longer caught here and reaches the outer catch, which
                // disposes and rethrows.
                for (int i = 0; ; i++)
                {
                    try { Request("GET", "/moto-api/", null); break; }
                    catch (WebException) when (i < 150) { Thread.Sleep(200); }
                }

                // The AWS controller (Aldator.Aws) and its CloudFormation stand-in find the service through AWS_ENDPOINT_URL.
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", "https://" + HostAndPort);
                // The path-style PUT creates the templates bucket before the template object is
                // put into it.
                Request("PUT", "/templates", "");
                Request("PUT", "/templates/store.yaml", File.ReadAllText(Path.Combine(ConsoleFixture.Root, "stubs", "AwsStoreTemplate", "store.yaml")));

                // ServiceURL sends the calls to moto, and AuthenticationRegion gives the request
                // signature a region that the bare host name does not supply.
                using (var ec2 = new AmazonEC2Client("AKIDTEST", "secret", new AmazonEC2Config { ServiceURL = "https://" + HostAndPort, AuthenticationRegion = "us-east-1" }))
                {
                    // Image 5 carries the template version this console launches. Image 6 carries
                    // a newer one, which the page leaves out with a warning.
                    AddImage(ec2, "5", "5.1.0.0", "Store 5.1");
                    AddImage(ec2, "6", "6.0.0.0", "Store 6.0");
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Registers an image and tags it with the keys named by AwsConnection's constants. Every
        /// image gets the Standard SKU and this fixture's template URL.
        /// </summary>
        void AddImage(AmazonEC2Client ec2, string templateVersion, string version, string name)
        {
            var id = ec2.RegisterImage(new RegisterImageRequest { Name = name }).ImageId;
            ec2.CreateTags(new CreateTagsRequest
            {
                Resources = new List<string> { id },
                Tags = new List<Amazon.EC2.Model.Tag>
                {
                    new Amazon.EC2.Model.Tag(AwsConnection.TemplateVersionTag, templateVersion),
                    new Amazon.EC2.Model.Tag(AwsConnection.VersionTag, version),
                    new Amazon.EC2.Model.Tag(AwsConnection.SkuTag, "Standard"),
                    new Amazon.EC2.Model.Tag(AwsConnection.DisplayNameTag, name),
                    new Amazon.EC2.Model.Tag(AwsConnection.TemplateUrlTag, TemplateUrl),
                }
            });
        }

        /// <summary>The form bodies of the query-API requests moto has served.</summary>
        public List<string> RequestBodies()
        {
            var bodies = new List<string>();
            foreach (var line in File.ReadAllLines(_recording))
            {
                // Each recording line is JSON. The regex takes the body string, which is
                // base64-decoded when body_encoded is true and then URL-decoded. A check can then
                // search for plain text such as Action=RebootInstances.
                var body = Regex.Match(line, "\"body\": \"([^\"]*)\"").Groups[1].Value;
                if (line.Contains("\"body_encoded\": true")) body = Encoding.UTF8.GetString(Convert.FromBase64String(body));
                bodies.Add(Uri.UnescapeDataString(body));
            }
            return bodies;
        }

        /// <summary>
        /// Makes a direct HTTPS call to moto and returns the response text. An error status or a
        /// refused connection throws WebException, which the startup loop relies on.
        /// </summary>
        string Request(string method, string path, string body)
        {
            var req = (HttpWebRequest)WebRequest.Create("https://" + HostAndPort + path);
            req.Method = method;
            req.Timeout = 5000;
            // A null body writes no request stream. An empty string still opens the stream and
            // sends zero bytes.
            if (body != null)
                using (var s = req.GetRequestStream()) { var b = Encoding.UTF8.GetBytes(body); s.Write(b, 0, b.Length); }
            using (var resp = req.GetResponse())
                return new StreamReader(resp.GetResponseStream()).ReadToEnd();
        }

        /// <summary>
        /// Runs a tool to completion. Standard error is read to its end before WaitForExit, so the
        /// child cannot stall on a full pipe. A non-zero exit code throws.
        /// </summary>
        static void Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true }))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(file + " failed");
            }
        }

        public void Dispose()
        {
            try { _moto.Kill(); } catch (InvalidOperationException) { }
            // Mono's output readers must reach the end of moto's pipes before they are closed: a reader still
            // running would read from the next pipe given the same descriptor (the ARM stand-in's first line).
            _moto.WaitForExit();
            // Moto is disposed only after it has exited.
            _moto.Dispose();
            // Clearing these variables stops later code in the same process from reaching a
            // stopped moto.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", null);
            Environment.SetEnvironmentVariable("AWS_CA_BUNDLE", null);
            // If a file is still in use, the folder is left behind instead of failing the test
            // run.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Shares the console collection, and so one ConsoleFixture form, with the other page tests.
    /// xUnit does not run tests of one collection in parallel.
    /// </summary>
    [Collection("console")]
    public class AwsPageTests : IClassFixture<AwsMoto>, IDisposable
    {
        readonly ConsoleFixture _c;
        readonly AwsMoto _moto;
        public AwsPageTests(ConsoleFixture c, AwsMoto moto) { _c = c; _moto = moto; }

        /// <summary>Shows the AWS Management node (View menu), selects it and returns its page.</summary>
        AwsDetail ShowPage()
        {
            var items = ConsoleFixture.Field<BindingList<NavItem>>(_c.Form, "_navItems");
            // The View menu item toggles the node, so it is clicked only when the node is missing.
            // Clicking it otherwise would hide the node.
            if (!_c.Ui(() => items.Any(i => i is AwsNavItem)))
                _c.Ui(() => ConsoleFixture.Field<BarCheckItem>(_c.Form, "mnuShowAws").PerformClick());
            _c.WaitUntil(() => items.Any(i => i is AwsNavItem));
            var node = _c.Ui(() => items.OfType<AwsNavItem>().First());
            _c.Ui(() => { ConsoleFixture.Field<NavTree>(_c.Form, "treeNav").SelectedNavItem = node; });
            // The node's detail tab is the AwsDetail control that the tests drive.
            return _c.Ui(() => (AwsDetail)node.DetailTab);
        }

        /// <summary>Adds a connection through AWS > Manage Connections, the region being the endpoint kept in the AwsEndpoints setting.</summary>
        AwsConnection AddConnection()
        {
            var config = ConsoleFixture.Field<Config>(_c.Form, "_config");
            _c.Ui(() =>
            {
                // Starting from an empty connection list lets Single below find exactly the
                // connection added here.
                config.AwsConnections = new List<AwsConnection>();
                // The region list has one entry whose URL is moto's host and port, so
                // SelectedIndex 0 in the dialog picks it.
                config.AwsEndpoints = new List<AwsEndpoint> { new AwsEndpoint { EndpointName = "us-east-1", EndpointUrl = _moto.HostAndPort } };
            });
            // Begin is used for each action that opens a modal form or message box. The test then
            // finds that form with WaitForForm or answers the box with Answer.
            _c.Begin(() => ConsoleFixture.Field<BarButtonItem>(_c.Form, "mnuAwsConnections").PerformClick());
            var dlg = _c.WaitForForm<frmAwsCredentials>();
            _c.Ui(() =>
            {
                ConsoleFixture.Field<TextEdit>(dlg, "txtAccessKey").Text = "AKIDTEST";
                ConsoleFixture.Field<TextEdit>(dlg, "txtSecretKey").Text = "secret";
                ConsoleFixture.Field<ComboBoxEdit>(dlg, "cbRegion").SelectedIndex = 0;
                ConsoleFixture.Field<SimpleButton>(dlg, "btnAdd").PerformClick();
                ConsoleFixture.Field<SimpleButton>(dlg, "btnOK").PerformClick();
            });
            _c.WaitUntil(() => !dlg.Visible);
            // Single throws unless the dialog added exactly one connection.
            return _c.Ui(() => config.AwsConnections.Single());
        }

        /// <summary>Picks the connection on the page; the page reads the region's store images while a status dialog shows.</summary>
        void Connect(AwsDetail page, AwsConnection conn)
        {
            var picker = ConsoleFixture.Field<AwsConnectionPicker>(page, "awsConnectionPicker");
            // Picking a connection makes the page read images and may show a message box, so the
            // call is started with Begin and callers answer the box.
            _c.Begin(() => picker.SelectConnection(conn));
        }

        /// <summary>Hides the page again (its refresh stops when another node is selected).</summary>
        public void Dispose()
        {
            var items = ConsoleFixture.Field<BindingList<NavItem>>(_c.Form, "_navItems");
            // Selecting the local store node first stops the page's refresh. The AWS node is then
            // hidden if it is still shown, so the next test starts with it hidden.
            _c.Ui(() => { ConsoleFixture.Field<NavTree>(_c.Form, "treeNav").SelectedNavItem = ConsoleFixture.Field<StoreNavItem>(_c.Form, "_localStoreNode"); });
            if (_c.Ui(() => items.Any(i => i is AwsNavItem)))
                _c.Ui(() => ConsoleFixture.Field<BarCheckItem>(_c.Form, "mnuShowAws").PerformClick());
        }

        static void Click(AwsDetail page, string button) => ConsoleFixture.Field<SimpleButton>(page, button).PerformClick();

        /// <summary>The store names CloudStores' AWS worker reports for a connection.</summary>
        static List<string> StoreNames(AwsConnection conn)
        {
            // Calls the background worker's DoWork handler directly, with no sender and the
            // connection as argument. The store names come back in Result.
            var e = new DoWorkEventArgs(conn);
            CloudStores.RetrieveAwsStores(null, e);
            return (List<string>)e.Result;
        }

        /// <summary>
        /// Copies the rows on the UI thread, so the test checks a snapshot rather than a list that
        /// the refresh may be changing.
        /// </summary>
        List<EC2InstanceGridItem> Rows(AwsDetail page) =>
            _c.Ui(() => ConsoleFixture.Field<BindingList<EC2InstanceGridItem>>(page, "_gridItems").ToList());

        [Fact]
        public void ListsLaunchesResizesRebootsAndTerminatesAStore()
        {
            var page = ShowPage();
            var conn = AddConnection();
            Assert.Equal("AKIDTEST", conn.AccessKey);
            Connect(page, conn);
            // The image with a newer template than this console knows is left out, and the user told so.
            Assert.StartsWith("Some of the latest AWS deployment options are not available", _c.Answer(DialogResult.OK, 30000));
            var launchPanel = ConsoleFixture.Field<DevExpress.XtraLayout.LayoutControlGroup>(page, "pnlLaunchAndScale");
            // The test waits until the launch and scale panel is enabled.
            _c.WaitUntil(() => launchPanel.Enabled, 30000);
            var stores = ConsoleFixture.Field<ComboBoxEdit>(page, "cbExistingStoreNames");
            // No store exists yet, so the store combo shows its placeholder text.
            _c.WaitUntil(() => stores.Text == "<No stores found>");

            // Launch: the wizard opens on its store page, offering the image this console can launch.
            _c.Begin(() => Click(page, "btnLaunchNew"));
            var wizard = _c.WaitForForm<frmLaunchNewGroupWizard>();
            _c.Ui(() =>
            {
                // Only the template 5 image is offered. The template 6 image was filtered out
                // before this point.
                Assert.Equal(new[] { "Store 5.1" }, wizard.cbAMI.Items.Cast<SydavanAMI>().Select(a => a.ToString()));
                wizard.txtStoreName.Text = "aws-page-store";
                // Two instances, the count the row check below waits for.
                wizard.spinInstanceCount.Value = 2;
                wizard.txtKeyPair.Text = "key1";
                wizard.wizardControl.Next();
            });
            // The pageDone page means the launch has finished, so the wizard can be closed.
            _c.WaitUntil(() => wizard.wizardControl.SelectedPage.Name == "pageDone", 30000);
            _c.Ui(() => wizard.Close());

            // List: the store's instances come in with the page's refresh.
            _c.WaitUntil(() => Rows(page).Count == 2, 30000);
            Assert.All(Rows(page), r => { Assert.Equal("aws-page-store", r.StoreName); Assert.Equal("running", r.Status); });
            // Refreshing the store list picks up the new store name, and the label then shows its
            // two instances.
            _c.Ui(() => Click(page, "btnRefreshStores"));
            _c.WaitUntil(() => stores.Text == "aws-page-store" && ConsoleFixture.Field<LabelControl>(page, "lblInstanceCount").Text == "2");
            Assert.Equal(new[] { "aws-page-store" }, StoreNames(conn));   // as client configuration lists a connection's stores

            // Resize to three instances.
            var spin = ConsoleFixture.Field<SpinEdit>(page, "spinNewInstanceCount");
            // Waits until the page has filled cbAdditionalAMI before the resize is set up.
            _c.WaitUntil(() => ConsoleFixture.Field<ComboBoxEdit>(page, "cbAdditionalAMI").SelectedItem != null);
            _c.Ui(() => { spin.Value = 3; });
            _c.Begin(() => Click(page, "btnResize"));
            // The first box asks for confirmation. The second reports the result after the resize,
            // with up to 60 s allowed for moto.
            Assert.StartsWith("Are you sure you want to resize the aws-page-store store?", _c.Answer(DialogResult.Yes));
            Assert.StartsWith("Store successfully reconfigured.", _c.Answer(DialogResult.OK, 60000));
            // The grid grows from 2 to 3 rows once the refresh sees the added instance.
            _c.WaitUntil(() => Rows(page).Count == 3, 30000);

            // Reboot the selected instance.
            var grid = ConsoleFixture.Field<DevExpress.XtraGrid.Views.Grid.GridView>(page, "gridView11");
            // Selects only row 1 and keeps its instance id, which the recorded reboot request must
            // contain.
            string rebooted = _c.Ui(() =>
            {
                grid.ClearSelection();
                grid.SelectRow(1);
                return ((EC2InstanceGridItem)grid.GetRow(1)).InstanceId;
            });
            _c.Begin(() => Click(page, "btnReboot"));
            Assert.Equal("Reboot 1 instance(s)?", _c.Answer(DialogResult.Yes));
            // The check reads moto's request recording for a RebootInstances call that names the
            // chosen instance.
            _c.WaitUntil(() => _moto.RequestBodies().Any(b => b.Contains("Action=RebootInstances") && b.Contains(rebooted)));

            // Terminate the store.
            _c.Begin(() => Click(page, "btnDelete"));
            Assert.StartsWith("Are you sure you want to terminate the aws-page-store store?", _c.Answer(DialogResult.Yes));
            Assert.Equal("Store terminated!", _c.Answer(DialogResult.OK, 60000));
            // After termination the grid empties. The refreshed combo then shows the placeholder,
            // and the worker reports no stores.
            _c.WaitUntil(() => Rows(page).Count == 0, 30000);
            _c.Ui(() => Click(page, "btnRefreshStores"));
            Assert.Equal("<No stores found>", _c.Ui(() => stores.Text));
            Assert.Empty(StoreNames(conn));
        }

        [Fact]
        public void ResizingAStoreTerminatedElsewhereReportsTheError()
        {
            // The controller creates the store outside the page and later terminates it there, so
            // the page still shows a store that is gone.
            using (var controller = new AwsController("AKIDTEST", "secret", RegionEndpoint.USEast1))
            {
                // Wait returns false after 30 s, which fails the assert. Template version 5
                // matches the launchable image.
                Assert.True(controller.CreateGroupAsync(new StoreConfiguration("aws-gone-store", _moto.TemplateUrl, 1, "t3.medium", "key1")
                { TemplateVersion = 5, SKU = "STANDARD", SydavanVersion = new Version(5, 1, 0, 0) }).Wait(30000));
                var page = ShowPage();
                Connect(page, AddConnection());
                _c.Answer(DialogResult.OK, 30000);   // the newer image
                var stores = ConsoleFixture.Field<ComboBoxEdit>(page, "cbExistingStoreNames");
                // Waits until the page lists the store and has picked an image, the state the
                // resize click starts from.
                _c.WaitUntil(() => stores.Text == "aws-gone-store" && ConsoleFixture.Field<ComboBoxEdit>(page, "cbAdditionalAMI").SelectedItem != null, 30000);

                // waitForCompletion makes the task end only when the store is gone, so the resize
                // below always meets a missing store.
                Assert.True(controller.TerminateStoreAsync("aws-gone-store", waitForCompletion: true).Wait(30000));
                _c.Begin(() => Click(page, "btnResize"));
                _c.Answer(DialogResult.Yes);
                // The resize error box includes the service's answer that the store does not
                // exist.
                string error = _c.Answer(DialogResult.OK, 60000);
                Assert.StartsWith("An error was encountered during the resize operation.", error);
                Assert.Contains("does not exist", error);
            }
        }
    }
}

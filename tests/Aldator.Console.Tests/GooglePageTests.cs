/*
 * Drives the window's Google Cloud page against a local process that answers Google API calls.
 * GoogleApisStandIn makes an RSA key with openssl, starts that process on a free port, and sets
 * environment variables naming its token, storage, secret manager and deployment-file URLs. Each
 * test puts one connection into the window's settings, shows the page through the View menu, picks
 * the connection, then runs private handlers by reflection. Handlers are started with Begin so
 * they can open modal dialogs, which the test answers through ConsoleFixture.Answer while Returned
 * waits for the handler to finish. Dispose closes any launch wizard left open and hides the page
 * again, because the window is shared with other test classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aldator.Console.GoogleCloud;
using Aldator.Console.NavItems;
using Aldator.Console.UserControls;
using Aldator.GoogleCloud;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraWizard;
using Newtonsoft.Json;
using Xunit;

namespace Aldator.Console.Tests
{
    /// <summary>The Google APIs stand-in (stubs/GoogleApis) on a free loopback port, with Aldator.GoogleCloud's settings pointed at it.</summary>
    public sealed class GoogleApisStandIn : IDisposable
    {
        readonly Process _process;
        public string PrivateKey { get; }

        public GoogleApisStandIn()
        {
            // Needs openssl on the PATH; the 2048-bit RSA key comes back as PEM text on standard
            // output.
            using (var openssl = Process.Start(new ProcessStartInfo("openssl", "genpkey -quiet -algorithm RSA -pkeyopt rsa_keygen_bits:2048") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe.
                PrivateKey = openssl.StandardOutput.ReadToEnd();
                openssl.WaitForExit();
            }
            string root = ConsoleFixture.Root;
            int port = ConsoleFixture.FreePort();
            // The process gets its port and the folder of deployment files as arguments.
            _process = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(root, "stubs/GoogleApis/bin/Debug/net10.0/GoogleApis.dll") + "\" " + port + " \"" + Path.Combine(root, "stubs/GoogleDeploymentFiles") + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the process prints its first line, taken as the sign that it is ready;
            // the text itself is not used.
            _process.StandardOutput.ReadLine();
            // Every URL below shares this base, so all four settings point at the same process.
            string url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("ALDATOR_GCP_TOKEN_URL", url + "/token");
            Environment.SetEnvironmentVariable("GOOGLE_STORAGE_URL", url + "/storage/v1/");
            Environment.SetEnvironmentVariable("ALDATOR_GCP_SECRETMANAGER_URL", url);
            Environment.SetEnvironmentVariable("ALDATOR_GCP_DEPLOYMENTS_URL", url + "/files/googleCloud");
        }

        /// <summary>A connection as the settings keep it: a service account's key file of the project, and a zone.</summary>
        public GoogleConnection Connection(string project)
        {
            // The e-mail is built from the project, so "proj-page" gives
            // "console@proj-page.iam.gserviceaccount.com"; all credentials share the one generated
            // key.
            var credentials = new GoogleServiceAccountCredentials { Type = "service_account", ProjectId = project, ClientEmail = "console@" + project + ".iam.gserviceaccount.com", PrivateKey = PrivateKey };
            // The credentials are kept as a Json.NET string, and ServiceAccountName repeats their
            // e-mail.
            return new GoogleConnection { ServiceAccountName = credentials.ClientEmail, Zone = "us-central1-a", CredentialsAsString = JsonConvert.SerializeObject(credentials) };
        }

        public void Dispose()
        {
            try { _process.Kill(); } catch (InvalidOperationException) { }
            _process.Dispose();
        }
    }

    /// <summary>
    /// One GoogleApisStandIn is shared by both tests of this class, while the window comes from the
    /// collection fixture.
    /// </summary>
    [Collection("console")]
    public class GooglePageTests : IClassFixture<GoogleApisStandIn>, IDisposable
    {
        readonly ConsoleFixture _c;
        readonly GoogleApisStandIn _google;
        public GooglePageTests(ConsoleFixture c, GoogleApisStandIn google) { _c = c; _google = google; }

        /// <summary>
        /// Reads a private field on the UI thread.
        /// </summary>
        T F<T>(object o, string name) => _c.Ui(() => ConsoleFixture.Field<T>(o, name));

        /// <summary>Keeps the connection in the settings, shows the Google page and picks the connection on it.</summary>
        GoogleDetail OpenPage(GoogleConnection connection)
        {
            var config = ConsoleFixture.Field<Config>(_c.Form, "_config");
            // The list is replaced on the UI thread so the window never sees it half changed.
            _c.Ui(() => { config.GoogleConnections = new List<GoogleConnection> { connection }; });
            var items = ConsoleFixture.Field<BindingList<NavItem>>(_c.Form, "_navItems");
            // The menu item toggles the page, so it is clicked only while the page is absent; a
            // second click would hide it.
            if (!_c.Ui(() => items.Any(i => i is GoogleNavItem)))
                _c.Ui(() => ConsoleFixture.Field<BarCheckItem>(_c.Form, "mnuShowGoogle").PerformClick());
            // The nav item may appear after the click returns, so its presence is polled.
            _c.WaitUntil(() => items.Any(i => i is GoogleNavItem));
            var node = _c.Ui(() => items.OfType<GoogleNavItem>().First());
            _c.Ui(() => { ConsoleFixture.Field<NavTree>(_c.Form, "treeNav").SelectedNavItem = node; });
            var page = _c.Ui(() => (GoogleDetail)node.DetailTab);
            var picker = F<GoogleConnectionPicker>(page, "googleConnectionPicker");
            // Selecting runs through Start and Returned, so a dialog it leaves open fails the test
            // with its text instead of hanging.
            Returned(Start(() => picker.SelectConnection(connection)));
            // The launch-and-scale group being enabled shows the connection was accepted.
            Assert.True(F<DevExpress.XtraLayout.LayoutControlGroup>(page, "pnlLaunchAndScale").Enabled);
            return page;
        }

        /// <summary>Runs a handler on the UI thread as a click does; the task ends when the handler returns (its dialogs closed).</summary>
        Task Start(Action handler)
        {
            // Completed by the handler's return or exception; because Begin does not wait, the
            // test thread stays free to answer the handler's dialogs.
            var returned = new TaskCompletionSource<bool>();
            _c.Begin(() =>
            {
                try { handler(); returned.SetResult(true); }
                catch (Exception e) { returned.SetException(e); }
            });
            return returned.Task;
        }

        /// <summary>
        /// Calls the handler with a null sender and EventArgs.Empty, the two arguments a click
        /// handler takes.
        /// </summary>
        Task Click(object o, string handler) => Start(() => ConsoleFixture.InvokePrivate(o, handler, null, EventArgs.Empty));

        /// <summary>Waits until the handler has returned; a dialog left open (an error of the job) fails the test with its text.</summary>
        void Returned(Task handler, int timeoutMs = 60000)
        {
            // Wait returns false on timeout and throws AggregateException if the handler threw.
            Assert.True(handler.Wait(timeoutMs), "the handler did not return; open: " + _c.Ui(() => string.Join(", ",
                Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + "[" + f.Text + "]" + (f is XtraMessageBoxForm m ? "(" + m.MessageText + ")" : "")))));
        }

        /// <summary>Opens the launch wizard, fills in the store and launches; returns the wizard's handler, the wizard and the message the launch gave.</summary>
        (Task, frmLaunchNewGoogleGroupWizard, string) LaunchThroughWizard(GoogleDetail page, string store, int count)
        {
            // The handler shows the wizard and stays inside it, so its task ends only after the
            // wizard is closed.
            var handler = Click(page, "btnLaunchNew_Click");
            var wizard = _c.WaitForForm<frmLaunchNewGoogleGroupWizard>();
            _c.Ui(() =>
            {
                ConsoleFixture.Field<TextEdit>(wizard, "txtStoreName").Text = store;
                ConsoleFixture.Field<SpinEdit>(wizard, "spinNewInstanceCount").Value = count;
                ConsoleFixture.Field<TextEdit>(wizard, "tbSecretName").Text = "sydavan-license";
            });
            // After the fields are filled, the wizard must stand on its summary page.
            Assert.Equal("pageSummary", _c.Ui(() => wizard.wizardControl.SelectedPage.Name));
            // Runs the summary page's Next handler through Start, because the launch it begins
            // shows a message box.
            var launch = Start(() => ConsoleFixture.InvokePrivate(wizard, "wizardControl_NextClick", wizard.wizardControl, new WizardCommandButtonClickEventArgs(wizard.wizardControl.SelectedPage)));
            // The launch shows one box, answered with OK; its text goes back to the caller.
            string message = _c.Answer(DialogResult.OK);
            Returned(launch);
            return (handler, wizard, message);
        }

        /// <summary>
        /// Copied to a list on the UI thread so the test can query rows without touching the
        /// BindingList while the page changes it.
        /// </summary>
        List<GoogleInstanceGridItem> Rows(GoogleDetail page) => _c.Ui(() => ConsoleFixture.Field<BindingList<GoogleInstanceGridItem>>(page, "_gridItems").ToList());

        [Fact]
        public void TheWizardRefusesTheLaunchWhileTheLicenceKeySecretCannotBeRead()
        {
            // This test uses a project name of its own, "proj-refused".
            var page = OpenPage(_google.Connection("proj-refused"));
            var (handler, wizard, message) = LaunchThroughWizard(page, "refused", 1);

            // The launch must stop at the licence-key secret, and the message must name the
            // refusal.
            Assert.StartsWith("There was a problem with the secret containing the license key", message);
            Assert.Contains("denied", message);
            // After the refusal the wizard goes back to an earlier page instead of finishing.
            Assert.Equal("pageSydavanSettings", _c.Ui(() => wizard.wizardControl.SelectedPage.Name));
            _c.Ui(() => wizard.Close());
            // Closing the wizard lets the launch handler return.
            Returned(handler);
            // No store may have been created for the refused launch.
            Assert.Empty(F<GoogleEnvironment>(wizard, "_googleEnvironment").GetStoreNames());
        }

        [Fact]
        public void ListLaunchResizeRebootAndTerminateAStore()
        {
            var connection = _google.Connection("proj-page");
            var page = OpenPage(connection);
            // A fresh project starts with no instances and no stores.
            Assert.Empty(Rows(page));
            var stores = F<ComboBoxEdit>(page, "cbExistingStoreNames");
            Assert.Equal("<No stores found>", _c.Ui(() => stores.Text));

            // Launch: the wizard collects the values and stops at the licence-key secret; past the check the test
            // does what the wizard does next, with the values the wizard collected.
            var (handler, wizard, message) = LaunchThroughWizard(page, "store1", 2);
            // The message is also passed as the assertion's text, so a failure shows it.
            Assert.True(message.Contains("license key"), message);
            var environment = F<GoogleEnvironment>(wizard, "_googleEnvironment");
            var configuration = F<GoogleDeploymentConfiguration>(wizard, "_deploymentConfiguration");
            // The bucket is created only when missing, and CreateTerraformBucket must return null
            // for the test to go on.
            if (!environment.CheckTerraformBucket())
                Assert.Null(environment.CreateTerraformBucket());
            // Runs on the thread pool so the test thread can answer the dialog the store creation
            // may show.
            var launch = Task.Run(() => environment.CreateStoreAsync(configuration));
            // A remote client node in the window brings a question about connecting to the new
            // store; No keeps the window's settings unchanged.
            if (F<object>(_c.Form, "_remClientNode") != null)
                Assert.Contains("connect to the new store", _c.Answer(DialogResult.No, 90000));
            // Both the 90-second wait and the bool result must succeed.
            Assert.True(launch.Wait(90000) && launch.Result);
            _c.Ui(() => wizard.Close());
            Returned(handler);

            // List: the page's refresh shows the store's instances; the store list offers the store.
            _c.WaitUntil(() => Rows(page).Count(r => r.StoreName == "store1" && r.Status == "RUNNING") == 2);
            _c.Call(page, "btnRefreshStores_Click", null, EventArgs.Empty);
            Assert.Equal("store1", _c.Ui(() => stores.Text));
            Assert.Equal("2", F<LabelControl>(page, "lblInstanceCount").Text);
            // The client configuration's store list reads the connection's stores the same way.
            var retrieval = new DoWorkEventArgs(connection);
            // Called as a DoWork handler: null sender, the connection as the argument, and the
            // store names in Result.
            CloudStores.RetrieveGoogleStores(null, retrieval);
            Assert.Equal(new[] { "store1" }, (List<string>)retrieval.Result);

            // Resize to three hosts.
            _c.Ui(() => { F<SpinEdit>(page, "spinNewInstanceCount").Value = 3; });
            // Resizing from 2 to 3 asks for confirmation first and then reports the result.
            handler = Click(page, "btnResize_Click");
            Assert.StartsWith("Are you sure you want to resize the store1 store?", _c.Answer(DialogResult.Yes));
            Assert.Equal("Store successfully reconfigured.", _c.Answer(DialogResult.OK, 60000));
            Returned(handler);
            // Checked through the environment first, then through the page's grid once it catches
            // up.
            Assert.Equal(3, environment.GetInstanceDTOs("store1").Count(i => i.Status == "RUNNING"));
            _c.WaitUntil(() => Rows(page).Count(r => r.StoreName == "store1" && r.Status == "RUNNING") == 3);

            // Reboot the selected instance.
            var view = (GridView)F<GridControl>(page, "lvInstances").MainView;
            // The selection and the row read happen in one UI call, and ClearSelection leaves
            // exactly one row selected, matching "Reboot 1 instance(s)?".
            string name = _c.Ui(() => { view.ClearSelection(); view.SelectRow(0); return ((GoogleInstanceGridItem)view.GetRow(0)).Name; });
            handler = Click(page, "btnReboot_Click");
            Assert.Equal("Reboot 1 instance(s)?", _c.Answer(DialogResult.Yes));
            Returned(handler);
            // A rebooted instance must be RUNNING again by the time the handler returns.
            Assert.Equal("RUNNING", environment.GetInstanceDTOs("store1").Single(i => i.Name == name).Status);

            // Terminate the store.
            handler = Click(page, "btnDelete_Click");
            // Terminating asks for confirmation, then optionally about the remote client, then
            // reports success.
            Assert.StartsWith("Are you sure you want to terminate the store1 store?", _c.Answer(DialogResult.Yes));
            if (F<object>(_c.Form, "_remClientNode") != null)
                Assert.Contains("remove this store", _c.Answer(DialogResult.No, 60000));
            Assert.Equal("Store terminated!", _c.Answer(DialogResult.OK, 60000));
            Returned(handler);
            // The environment must list no stores before the page is expected to empty.
            Assert.Empty(environment.GetStoreNames());
            _c.WaitUntil(() => Rows(page).Count == 0);
            _c.Call(page, "btnRefreshStores_Click", null, EventArgs.Empty);
            Assert.Equal("<No stores found>", _c.Ui(() => stores.Text));
        }

        public void Dispose()
        {
            // A wizard left open by a failed test would block the shared window with a modal
            // dialog.
            _c.Ui(() => { foreach (var f in Application.OpenForms.OfType<frmLaunchNewGoogleGroupWizard>().ToList()) f.Close(); });
            // Leaves the page as the view menu had it: hidden.
            var items = ConsoleFixture.Field<BindingList<NavItem>>(_c.Form, "_navItems");
            // The click is needed only while the page is shown, since the menu item toggles it.
            if (_c.Ui(() => items.Any(i => i is GoogleNavItem)))
                _c.Ui(() => ConsoleFixture.Field<BarCheckItem>(_c.Form, "mnuShowGoogle").PerformClick());
        }
    }
}

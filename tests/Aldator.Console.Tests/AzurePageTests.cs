/*
 * Runs the console's Azure page end to end against a local ARM service. AzureArmStandIn, a class
 * fixture, starts an HttpListener that answers each request with the caller's address. It then
 * starts the AzureArm dotnet process on a free port with a certificate file and the template
 * folder, and trusts that certificate by thumbprint. Environment settings point Aldator.Azure at
 * both services. AzurePageTests seeds the config with a signed-in connection and an MSAL token
 * cache, then connects the page in OnConnectedPage. The tests drive launch, resize, reboot and
 * delete through private click handlers. They check both the page's grid and the resources read
 * back from ARM with Get.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Aldator.Azure;
using Aldator.Console.Azure;
using Aldator.Console.NavItems;
using Aldator.Console.UserControls;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace Aldator.Console.Tests
{
    /// <summary>
    /// The ARM stand-in (stubs/AzureArm) on a free loopback port, its certificate trusted by this process, and a
    /// what's-my-IP answer (the caller's address) on another; Aldator.Azure's settings point at both.
    /// </summary>
    public sealed class AzureArmStandIn : IDisposable
    {
        readonly Process _arm;
        /// <summary>
        /// Answers what's-my-IP requests. Its URL goes into ALDATOR_WHATSMYIP_URL.
        /// </summary>
        readonly HttpListener _whatsMyIp = new HttpListener();

        public AzureArmStandIn()
        {
            string root = ConsoleFixture.Root;
            string ipUrl = "http://127.0.0.1:" + ConsoleFixture.FreePort() + "/";
            _whatsMyIp.Prefixes.Add(ipUrl);
            _whatsMyIp.Start();
            // Starts waiting for the first request. AnswerIp starts the wait for each request
            // after that.
            _whatsMyIp.BeginGetContext(AnswerIp, null);
            Environment.SetEnvironmentVariable("ALDATOR_WHATSMYIP_URL", ipUrl);

            int port = ConsoleFixture.FreePort();
            // The ARM process writes its certificate here as PEM. Putting the port in the name
            // gives each fixture instance its own file.
            string pem = Path.Combine(Path.GetTempPath(), "azurearm-" + port + ".pem");
            _arm = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(root, "stubs/AzureArm/bin/Debug/net10.0/AzureArm.dll")}\" {port} \"{pem}\" \"{Path.Combine(root, "stubs/AzureStoreTemplate")}\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            // A first output line and the PEM file together mean the service is up. Otherwise the
            // listener is closed and the process killed before throwing.
            if (_arm.StandardOutput.ReadLine() == null || !File.Exists(pem))
            {
                Dispose();
                throw new InvalidOperationException("the ARM stand-in did not start");
            }
            // Removes the PEM header and footer and base64-decodes the rest into the certificate
            // bytes.
            var cert = new X509Certificate2(Convert.FromBase64String(File.ReadAllText(pem)
                .Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Trim()));
            // This setting applies to the whole process. A connection with no policy errors
            // passes; otherwise only a certificate whose SHA-1 hash equals the ARM certificate's
            // thumbprint is accepted.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, chain, errors) =>
                errors == SslPolicyErrors.None || (c != null && c.GetCertHashString() == cert.Thumbprint);
            Endpoint = "https://127.0.0.1:" + port + "/";
            // Points Aldator.Azure's ARM endpoint setting at the local service. The artifacts URL
            // below lies under the same endpoint.
            Environment.SetEnvironmentVariable(ArmClientHandler.ArmEndpointSetting, Endpoint);
            Environment.SetEnvironmentVariable("ALDATOR_AZURE_ARTIFACTS_URL", Endpoint + "artifacts/");
        }

        public string Endpoint { get; }

        /// <summary>
        /// Ends the current request and starts waiting for the next one before answering, so later
        /// requests are accepted while this one is written. The response body is the caller's IP
        /// address as text.
        /// </summary>
        void AnswerIp(IAsyncResult ar)
        {
            try
            {
                var ctx = _whatsMyIp.EndGetContext(ar);
                _whatsMyIp.BeginGetContext(AnswerIp, null);
                var bytes = Encoding.UTF8.GetBytes(ctx.Request.RemoteEndPoint.Address.ToString());
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (ObjectDisposedException) { }
            catch (HttpListenerException) { }
        }

        /// <summary>
        /// Sends a GET for a resource path relative to the endpoint and returns the raw JSON. A
        /// leading slash is trimmed, so the path does not double the endpoint's trailing slash.
        /// </summary>
        public string Get(string path)
        {
            using (var web = new WebClient()) return web.DownloadString(Endpoint + path.TrimStart('/'));
        }

        public void Dispose()
        {
            _whatsMyIp.Close();
            // Restores the default certificate validation for the rest of the process.
            ServicePointManager.ServerCertificateValidationCallback = null;
            try { _arm.Kill(); } catch (InvalidOperationException) { }
            _arm.Dispose();
        }
    }

    /// <summary>
    /// Shares the console collection with the AWS page tests, so the two never drive the form at
    /// the same time.
    /// </summary>
    [Collection("console")]
    public class AzurePageTests : IClassFixture<AzureArmStandIn>
    {
        /// <summary>
        /// Used both in the connection and in every ARM resource path checked below.
        /// </summary>
        const string Subscription = "00000000-0000-0000-0000-000000000001";
        readonly ConsoleFixture _c;
        readonly AzureArmStandIn _arm;

        public AzurePageTests(ConsoleFixture c, AzureArmStandIn arm) { _c = c; _arm = arm; }

        /// <summary>
        /// What interactive sign-in leaves behind: the connection kept in the settings and MSAL's token cache
        /// (Config.TokenCache) holding the account and its management token.
        /// </summary>
        static (AzureConnection, byte[]) SignedIn()
        {
            var conn = new AzureConnection
            {
                TenantId = "00000000-0000-0000-0000-0000000000aa", SubscriptionId = Subscription, SubscriptionName = "Test subscription",
                ApplicationId = "00000000-0000-0000-0000-0000000000cc", UserAccountName = "admin@example.test",
                AccessToken = "token", AccessTokenExpiresOn = DateTimeOffset.UtcNow.AddHours(2), TokenType = "Bearer",
            };
            // The home account id is the user id and the tenant id joined by a dot. The cache keys
            // below are built from it and the environment, matching the account to its tokens.
            string uid = "00000000-0000-0000-0000-0000000000dd", home = uid + "." + conn.TenantId, env = "login.microsoftonline.com";
            // Times are Unix seconds, as the cache stores them. The token is valid for two more
            // hours, which OnConnectedPage's check that AccessToken is still "token" relies on.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), exp = conn.AccessTokenExpiresOn.ToUnixTimeSeconds();
            string account = $"\"home_account_id\":\"{home}\",\"environment\":\"{env}\"";
            // Three sections: the account, the access token for the management scope and a refresh
            // token, all tied to the same home account and environment.
            string json = "{" +
                $"\"Account\":{{\"{home}-{env}-{conn.TenantId}\":{{{account},\"realm\":\"{conn.TenantId}\",\"local_account_id\":\"{uid}\",\"username\":\"{conn.UserAccountName}\",\"authority_type\":\"MSSTS\"}}}}," +
                $"\"AccessToken\":{{\"at\":{{{account},\"client_id\":\"{conn.ApplicationId}\",\"credential_type\":\"AccessToken\",\"secret\":\"{conn.AccessToken}\",\"realm\":\"{conn.TenantId}\",\"target\":\"https://management.azure.com//.default\",\"token_type\":\"Bearer\",\"cached_at\":\"{now}\",\"expires_on\":\"{exp}\",\"extended_expires_on\":\"{exp}\"}}}}," +
                $"\"RefreshToken\":{{\"rt\":{{{account},\"client_id\":\"{conn.ApplicationId}\",\"credential_type\":\"RefreshToken\",\"secret\":\"refresh\"}}}}" +
                "}";
            return (conn, Encoding.UTF8.GetBytes(json));
        }

        /// <summary>Waits for a condition on the UI thread; on a timeout, names it and the open forms.</summary>
        void Wait(Func<bool> condition, string what, int timeoutMs = 60000)
        {
            try { _c.WaitUntil(condition, timeoutMs); }
            catch (TimeoutException)
            {
                // WaitForForm with a never-true predicate and no wait is called only for the
                // timeout message it builds. That message is prefixed with what before being
                // thrown.
                try { _c.WaitForForm<Form>(f => false, 0); }
                catch (TimeoutException e) { throw new TimeoutException(what + ": " + e.Message); }
            }
        }

        /// <summary>
        /// Shows the Azure page with the signed-in connection kept in the settings, picks that connection as a user
        /// would, waits until the page has connected, runs the body and hides the page again.
        /// </summary>
        void OnConnectedPage(Action<AzureDetail, Func<bool>> body)
        {
            var config = ConsoleFixture.Field<Config>(_c.Form, "_config");
            var (conn, cache) = SignedIn();
            // Replaces any connections left by another test with just this one and installs the
            // matching token cache.
            _c.Ui(() => { config.AzureConnections = new List<AzureConnection> { conn }; config.TokenCache = cache; });
            var items = ConsoleFixture.Field<BindingList<NavItem>>(_c.Form, "_navItems");
            var menu = ConsoleFixture.Field<BarCheckItem>(_c.Form, "mnuShowAzure");
            // The menu item toggles the Azure node. The finally block clicks it again, so the node
            // is hidden even when the body fails.
            _c.Ui(() => menu.PerformClick());
            try
            {
                _c.WaitUntil(() => items.Any(i => i is AzureNavItem));
                var node = _c.Ui(() => items.OfType<AzureNavItem>().First());
                var tree = ConsoleFixture.Field<NavTree>(_c.Form, "treeNav");
                _c.Ui(() => { tree.SelectedNavItem = node; });
                var page = _c.Ui(() => (AzureDetail)node.DetailTab);
                var picker = ConsoleFixture.Field<AzureConnectionPicker>(page, "azureConnectionPicker");
                var panel = ConsoleFixture.Field<DevExpress.XtraLayout.LayoutControlGroup>(page, "pnlLaunchAndScale");
                // Idle means the panel is enabled and no status form is open. The tests wait for
                // it between actions, so each click starts after the previous refresh has
                // finished.
                Func<bool> idle = () => panel.Enabled && !Application.OpenForms.OfType<frmStatus>().Any();

                // The page signs in from the token cache (MSAL's silent sign-in) and reads the environment.
                _c.Begin(() => picker.SelectConnection(conn));
                Wait(idle, "connected");
                // The token is unchanged, so the page connected with the cached token.
                Assert.Equal("token", conn.AccessToken);
                body(page, idle);
                // Any message box still open after the body fails the test and shows its text.
                Assert.Empty(_c.Ui(() => Application.OpenForms.OfType<XtraMessageBoxForm>().Select(f => f.MessageText).ToList()));
            }
            finally
            {
                _c.Ui(() => menu.PerformClick());
            }
        }

        [Fact]
        public void PageListsLaunchesResizesRebootsAndTerminatesAStore()
        {
            OnConnectedPage((page, idle) =>
            {
                var stores = ConsoleFixture.Field<ComboBoxEdit>(page, "cbExistingStoreNames");
                // The page starts with no stores.
                Assert.Equal("<No stores found>", _c.Ui(() => stores.Text));

                // Launch through the wizard.
                _c.Begin(() => ConsoleFixture.InvokePrivate(page, "btnLaunchNew_Click", null, EventArgs.Empty));
                var wizard = _c.WaitForForm<frmLaunchNewAzureGroupWizard>();
                _c.Ui(() =>
                {
                    wizard.txtStoreName.Text = "store1";
                    wizard.txtResourceGroup.Text = Constants.DefaultResourceGroup.resourceGroupName;
                    wizard.txtAdminPassword.Text = "Secret-123";
                    wizard.wizardControl.Next();
                });
                // The result label reports the launch. The following Next closes the wizard.
                Wait(() => wizard.lblResult.Text == "The store store1 was launched.", "launched");
                _c.Ui(() => wizard.wizardControl.Next());
                Wait(() => wizard.IsDisposed || !wizard.Visible, "wizard closed");

                var rows = ConsoleFixture.Field<BindingList<AzureInstanceGridItem>>(page, "_gridItems");
                // The launch gives two instances, each listed with the default size and the
                // SYDAVAN-VNet network.
                Wait(() => rows.Count == 2, "the launched store's instances listed");
                Assert.All(_c.Ui(() => rows.ToList()), r =>
                {
                    Assert.Equal("store1", r.StoreName);
                    Assert.Equal(Constants.DefaultVirtualMachineSize, r.VMSize);
                    Assert.Equal("SYDAVAN-VNet", r.VirtualNetwork);
                });
                // The IPs are sorted before comparing, so the grid's row order does not matter.
                Assert.Equal(new[] { "10.10.2.4", "10.10.2.5" }, _c.Ui(() => rows.Select(r => r.PrivateIP).OrderBy(ip => ip).ToArray()));
                Wait(() => stores.Text == "store1", "the store picked for scaling");

                // Resize: a third instance of the next size up.
                var sizes = ConsoleFixture.Field<ComboBoxEdit>(page, "cbVMInstanceSize");
                var count = ConsoleFixture.Field<SpinEdit>(page, "spinNewInstanceCount");
                _c.Ui(() =>
                {
                    // Items show the size name followed by a space and more text. Matching on the
                    // prefix with the space excludes longer names that start the same way.
                    sizes.SelectedItem = sizes.Properties.Items.Cast<object>().First(i => i.ToString().StartsWith("Standard_D8as_v5 "));
                    count.Value = 3;
                });
                _c.Begin(() => ConsoleFixture.InvokePrivate(page, "btnResize_Click", null, EventArgs.Empty));
                Assert.Contains("resize the store1 store", _c.Answer(DialogResult.Yes));
                // All three rows must show the new size, so the existing instances were changed as
                // well as one added.
                Wait(() => rows.Count == 3 && rows.All(r => r.VMSize == "Standard_D8as_v5"), "the resized store listed");

                // Reboot the second instance, picked in the grid.
                Wait(idle, "the resize done");
                // The reboot acts on the grid selection. The index in the bound rows list is used
                // as the row handle to select.
                var view = (GridView)ConsoleFixture.Field<GridControl>(page, "lvInstances").MainView;
                // The test takes the instance whose id ends in _1 as the second instance.
                var second = _c.Ui(() => rows.First(r => r.InstanceId.EndsWith("_1")));
                _c.Begin(() =>
                {
                    view.ClearSelection();
                    view.SelectRow(rows.IndexOf(second));
                    ConsoleFixture.InvokePrivate(page, "btnReboot_Click", null, EventArgs.Empty);
                });
                Assert.Equal("Reboot 1 instance(s)?", _c.Answer(DialogResult.Yes));
                // The ARM path of store1's scale set: the store name plus -AldaTorSet in the
                // SYDAVAN-RG-TEST resource group.
                string scaleSet = "subscriptions/" + Subscription + "/resourceGroups/SYDAVAN-RG-TEST/providers/Microsoft.Compute/virtualMachineScaleSets/store1-AldaTorSet";
                // The ARM service records a restartCount on a restarted instance. Instance 0 must
                // have none, so only the selected instance was restarted.
                Wait(() => _arm.Get(scaleSet + "/virtualMachines/1").Contains("\"restartCount\":1"), "the instance restarted");
                Assert.DoesNotContain("restartCount", _arm.Get(scaleSet + "/virtualMachines/0"));

                // Terminate: the store's deployment and its resources go.
                Wait(idle, "the refresh after the reboot done");
                _c.Begin(() => ConsoleFixture.InvokePrivate(page, "btnDelete_Click", null, EventArgs.Empty));
                Assert.Contains("delete the store1 store", _c.Answer(DialogResult.Yes));
                Wait(() => rows.Count == 0 && stores.Text == "<No stores found>", "the store gone from the page");
                // Empty value arrays mean that both the scale set and the deployment were removed.
                Assert.Equal("{\"value\":[]}", _arm.Get("subscriptions/" + Subscription + "/resourceGroups/SYDAVAN-RG-TEST/providers/Microsoft.Compute/virtualMachineScaleSets"));
                Assert.Equal("{\"value\":[]}", _arm.Get("subscriptions/" + Subscription + "/resourceGroups/SYDAVAN-RG-TEST/providers/Microsoft.Resources/deployments"));
                // The shared virtual network keeps its client subnet, while the store's own
                // deployment subnet is removed.
                string vnet = _arm.Get("subscriptions/" + Subscription + "/resourceGroups/SYDAVAN-RG-TEST/providers/Microsoft.Network/virtualNetworks/SYDAVAN-VNet");
                Assert.Contains("\"name\":\"ClientAppSubnet\"", vnet);
                Assert.DoesNotContain("DeploymentSubnet-store1", vnet);
            });
        }

        [Fact]
        public void RebootingInstancesOfTwoStoresRestartsEachInItsOwnScaleSet()
        {
            OnConnectedPage((page, idle) =>
            {
                var stores = ConsoleFixture.Field<ComboBoxEdit>(page, "cbExistingStoreNames");
                var rows = ConsoleFixture.Field<BindingList<AzureInstanceGridItem>>(page, "_gridItems");
                // Launches two stores in turn. Each launch first waits for idle, so the second
                // does not start during the first's refresh.
                foreach (var name in new[] { "storeA", "storeB" })
                {
                    Wait(idle, "ready to launch " + name);
                    _c.Begin(() => ConsoleFixture.InvokePrivate(page, "btnLaunchNew_Click", null, EventArgs.Empty));
                    var wizard = _c.WaitForForm<frmLaunchNewAzureGroupWizard>();
                    _c.Ui(() =>
                    {
                        wizard.txtStoreName.Text = name;
                        wizard.txtResourceGroup.Text = Constants.DefaultResourceGroup.resourceGroupName;
                        wizard.txtAdminPassword.Text = "Secret-123";
                        wizard.wizardControl.Next();
                    });
                    Wait(() => wizard.lblResult.Text == "The store " + name + " was launched.", name + " launched");
                    _c.Ui(() => wizard.wizardControl.Next());
                    Wait(() => wizard.IsDisposed || !wizard.Visible, "wizard closed");
                }
                // Two stores with two instances each.
                Wait(() => rows.Count == 4, "both stores' instances listed");

                // Instance 1 of storeA and instance 0 of storeB, picked together in the grid.
                Wait(idle, "the launches done");
                var view = (GridView)ConsoleFixture.Field<GridControl>(page, "lvInstances").MainView;
                _c.Begin(() =>
                {
                    view.ClearSelection();
                    // Selecting rows from two stores checks that each reboot goes to its own scale
                    // set.
                    view.SelectRow(rows.IndexOf(rows.First(r => r.StoreName == "storeA" && r.InstanceId.EndsWith("_1"))));
                    view.SelectRow(rows.IndexOf(rows.First(r => r.StoreName == "storeB" && r.InstanceId.EndsWith("_0"))));
                    ConsoleFixture.InvokePrivate(page, "btnReboot_Click", null, EventArgs.Empty);
                });
                Assert.Equal("Reboot 2 instance(s)?", _c.Answer(DialogResult.Yes));
                string sets = "subscriptions/" + Subscription + "/resourceGroups/SYDAVAN-RG-TEST/providers/Microsoft.Compute/virtualMachineScaleSets/";
                Wait(() => _arm.Get(sets + "storeA-AldaTorSet/virtualMachines/1").Contains("\"restartCount\":1")
                    && _arm.Get(sets + "storeB-AldaTorSet/virtualMachines/0").Contains("\"restartCount\":1"), "both instances restarted");
                // Instance 0 of storeA was not selected, so it must show no restart.
                Assert.DoesNotContain("restartCount", _arm.Get(sets + "storeA-AldaTorSet/virtualMachines/0"));

                foreach (var name in new[] { "storeA", "storeB" })
                {
                    Wait(idle, "ready to delete " + name);
                    // Setting EditValue picks the store to delete. Each delete waits until that
                    // store's rows are gone.
                    _c.Ui(() => { stores.EditValue = name; });
                    _c.Begin(() => ConsoleFixture.InvokePrivate(page, "btnDelete_Click", null, EventArgs.Empty));
                    Assert.Contains("delete the " + name + " store", _c.Answer(DialogResult.Yes));
                    Wait(() => rows.All(r => r.StoreName != name), name + " gone from the page");
                }
            });
        }

        [Fact]
        public void ALaunchIntoAMissingResourceGroupShowsItsErrorAndKeepsTheWizardOnTheStorePage()
        {
            OnConnectedPage((page, idle) =>
            {
                _c.Begin(() => ConsoleFixture.InvokePrivate(page, "btnLaunchNew_Click", null, EventArgs.Empty));
                var wizard = _c.WaitForForm<frmLaunchNewAzureGroupWizard>();
                _c.Ui(() =>
                {
                    wizard.txtStoreName.Text = "store2";
                    // The ARM service has no such resource group, so the launch fails.
                    wizard.txtResourceGroup.Text = "NO-SUCH-RG";
                    wizard.txtAdminPassword.Text = "Secret-123";
                    wizard.wizardControl.Next();
                });
                // The launch error comes as a message box, answered with OK. Its text must name
                // the missing group.
                string error = _c.Answer(DialogResult.OK);
                Assert.StartsWith("Unable to launch the store.", error);
                Assert.Contains("NO-SUCH-RG", error);
                // After the error the wizard is still on its store page.
                Assert.Equal("pageStore", _c.Ui(() => wizard.wizardControl.SelectedPage.Name));
                // The test closes the wizard itself, since nothing was launched.
                _c.Ui(() => wizard.Close());
                Wait(() => wizard.IsDisposed || !wizard.Visible, "wizard closed");
            });
        }
    }
}

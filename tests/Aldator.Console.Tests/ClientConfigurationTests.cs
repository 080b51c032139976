/*
 * Tests the remote-client configuration node by building a RemoteClientNavItem directly with
 * in-memory implementations of IRemoteStore, IGatewayCollection and StoreAccessCollection. The
 * node is added to frmMain's navigation tree, and its detail tab's handlers are called by name
 * through reflection. Run executes a handler on the UI thread and waits for it with a timeout;
 * DoAndAnswer starts one, answers the message box it shows and returns that box's text. The
 * in-memory classes count calls and record what was saved, so each test can check what the tab
 * asked of the configuration. Each test removes its node in finally, after putting the tree's
 * selection back on its first item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Aldator.Console.Aws;
using Aldator.Console.Azure;
using Aldator.Console.GoogleCloud;
using Aldator.Console.NavItems;
using Aldator.Console.Properties;
using Aldator.Console.UserControls;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Sydavan.ClientMgt;
using Xunit;

namespace Aldator.Console.Tests
{
    /// <summary>
    /// The Client Configuration node, tried from behind the check. This machine is a store host: Sydavan.ClientMgt finds no
    /// remote client configuration here, so frmMain adds no node, and the management service refuses what needs
    /// the GeoServer licence. The tests hand the node what frmMain hands it on a remote client (the client's
    /// remote-store configuration with its gateways, and its store-access entries), kept in test code.
    /// </summary>
    [Collection("console")]
    public class ClientConfigurationTests
    {
        readonly ConsoleFixture _c;
        public ClientConfigurationTests(ConsoleFixture c) { _c = c; }

        [Fact]
        public void GatewaysAreAddedAfterTheirChecksRemovedAndPopulated()
        {
            // Management port 720 and one gateway at port 7000 give the tab one grid row and the
            // "7000" and "720" values that the first assertion expects.
            var cfg = new ClientConfig { ManagementPort = 720 };
            cfg.List.Put(IPAddress.Parse("127.0.0.2"), 7000);
            var detail = Open(cfg, new ClientStoreAccess(), out var node);
            try
            {
                var ip = F<TextEdit>(detail, "ipGateway");
                var svr = F<SpinEdit>(detail, "txtSvrPort");
                var mgt = F<SpinEdit>(detail, "txtMgtPort");
                var view = (GridView)F<DevExpress.XtraGrid.GridControl>(detail, "gridGateways").MainView;
                // Status defaults to Active, which the tab shows as "Connected" with Populate
                // enabled.
                Assert.Equal(("Connected", 1, "7000", "720", true), _c.Ui(() => (F<LabelControl>(detail, "lblStatusVal").Text,
                    view.DataRowCount, svr.Text, mgt.Text, F<SimpleButton>(detail, "btnPopulate").Enabled)));

                // The last octet, 300, is above 255, so the address cannot parse.
                _c.Ui(() => { ip.Text = "127.0.0.300"; });
                Assert.Equal(Resources.ERR_INVALID_IP_ADDRESS, DoAndAnswer(detail, "btnAdd_Click"));
                // 70000 is above the highest TCP port, 65535.
                _c.Ui(() => { ip.Text = "127.0.0.3"; svr.Text = "70000"; });
                Assert.Equal(Resources.ERR_INVALID_PORT, DoAndAnswer(detail, "btnAdd_Click"));
                // A server port of 720 equals the management port of 720.
                _c.Ui(() => { svr.Text = "720"; });
                Assert.Equal(Resources.ERR_PORTS_MUST_BE_DIFFERENT, DoAndAnswer(detail, "btnAdd_Click"));
                // None of the three refused adds reached Update.
                Assert.Equal(0, cfg.Updates);

                _c.Ui(() => { svr.Text = "7001"; mgt.Text = "7100"; F<CheckEdit>(detail, "chkUseSslOnPremise").Checked = true; });
                // A valid add goes through GatewayList.Add and then Update, which saves management
                // port 7100 and SSL on.
                Do(detail, "btnAdd_Click");
                Assert.Equal(new[] { "127.0.0.2:7000", "127.0.0.3:7001" }, cfg.List.Names);
                Assert.Equal((1, 7100, true), (cfg.Updates, cfg.SavedManagementPort, cfg.SavedUseSsl));
                var rows = F<DataGridView>(F<DevExpress.XtraGrid.GridControl>(detail, "gridGateways"), "Grid").Rows;
                // After a successful add the address box is empty, ready for the next gateway.
                Assert.Equal(("127.0.0.3", "7001", ""), _c.Ui(() => (rows[1].Cells[0].FormattedValue, rows[1].Cells[1].FormattedValue, ip.Text)));

                // The configuration answers a duplicate and one gateway too many as the management service does.
                _c.Ui(() => { ip.Text = "127.0.0.3"; });
                Assert.Equal(Resources.ERR_DUPLICATE_GATEWAY, DoAndAnswer(detail, "btnAdd_Click"));
                // With two gateways and Max set to 2, Count >= Max holds, so the next new address
                // is refused.
                cfg.List.Max = 2;
                _c.Ui(() => { ip.Text = "127.0.0.4"; });
                Assert.Equal(Resources.ERR_TOO_MANY_GATEWAYS, DoAndAnswer(detail, "btnAdd_Click"));
                Assert.Equal(2, cfg.List.Count);

                _c.Ui(() => { view.ClearSelection(); view.SelectRow(0); });
                Assert.True(_c.Ui(() => F<SimpleButton>(detail, "btnRemove").Enabled));
                Do(detail, "btnRemove_Click");
                Assert.Equal(new[] { "127.0.0.3:7001" }, cfg.List.Names);
                Assert.Equal(1, _c.Ui(() => view.DataRowCount));

                int refreshes = cfg.List.Refreshes;
                // Populate calls the collection's Populate once and then refreshes it once more.
                Do(detail, "btnPopulate_Click");
                Assert.Equal((1, refreshes + 1), (cfg.List.Populates, cfg.List.Refreshes));

                // A lost connection shows on the tab and the node, and leaves Populate off.
                _c.Ui(() => cfg.SetStatus(StoreStatus.Disconnected));
                // SetStatus raises RemoteStoreStatusChanged, and both the tab and the node's image
                // react to it.
                Assert.Equal(("Unable to connect", false, 1), _c.Ui(() => (F<LabelControl>(detail, "lblStatusVal").Text,
                    F<SimpleButton>(detail, "btnPopulate").Enabled, node.ImageIndex)));
            }
            finally { Close(node); }
        }

        [Fact]
        public void StoreAccessEntriesKeepEachProvidersAdapterArguments()
        {
            var access = new ClientStoreAccess();
            var detail = Open(new ClientConfig(), access, out var node);
            try
            {
                var provider = F<ComboBoxEdit>(detail, "cbProvider");
                var store = F<ComboBoxEdit>(detail, "cbStore");
                var list = F<ListBoxControl>(detail, "lvStoreConfigs");
                var rdoPublic = F<CheckEdit>(detail, "rdoPublicGateway");
                var rdoPrivate = F<CheckEdit>(detail, "rdoPrivateGateway");
                var ssl = F<CheckEdit>(detail, "chkUseSslCloud");
                _c.Ui(() => { F<ComboBoxEdit>(detail, "cbLocation").SelectedIndex = 1; });

                // Each entry is made the same way: Add starts a new one, the provider index
                // chooses which connection picker is used, Pick offers and selects the store, a
                // gateway radio is set, and Apply stores the entry.
                Do(detail, "btnAddStoreAccess_Click");
                _c.Ui(() =>
                {
                    provider.SelectedIndex = 0;
                    F<AwsConnectionPicker>(detail, "awsConnectionPicker").SelectedConnection =
                        new AwsConnection { AccessKey = "AKID", SecretKey = "secret", Endpoint = new AwsEndpoint("us-east-1") };
                    Pick(store, "aws-store");
                    rdoPublic.Checked = true;
                    ssl.Checked = true;
                });
                Do(detail, "btnApplyStoreAccess_Click");

                Do(detail, "btnAddStoreAccess_Click");
                _c.Ui(() =>
                {
                    provider.SelectedIndex = 1;
                    F<AzureConnectionPicker>(detail, "azureConnectionPicker").SelectedConnection =
                        new Aldator.Azure.AzureConnection { TenantId = "tenant", ApplicationId = "app", AuthCertificateThumbprint = "thumb" };
                    Pick(store, "azure-store");
                    rdoPrivate.Checked = true;
                });
                Do(detail, "btnApplyStoreAccess_Click");

                const string creds = "{\"client_email\":\"sa@example.test\"}";
                Do(detail, "btnAddStoreAccess_Click");
                _c.Ui(() =>
                {
                    provider.SelectedIndex = 2;
                    F<GoogleConnectionPicker>(detail, "googleConnectionPicker").SelectedConnection =
                        new Aldator.GoogleCloud.GoogleConnection { CredentialsAsString = creds, Zone = "us-central1-a" };
                    Pick(store, "gcp-store");
                    rdoPublic.Checked = true;
                });
                Do(detail, "btnApplyStoreAccess_Click");

                Assert.Equal(new[] { "aws-store", "azure-store", "gcp-store" }, _c.Ui(() => list.Items.Cast<StoreAccess>().Select(s => s.StoreName).ToArray()));
                // A public gateway with SSL checked becomes PublicSSL; the AWS arguments are the
                // access key, the secret and the region name.
                AssertEntry(access["aws-store"], StoreAccessGatewayType.PublicSSL, "AwsAdapter\\sydavan_aws_adapter.exe", "AKID", "secret", "us-east-1");
                // The Azure entry uses a private gateway, and its arguments end with the store
                // name after the tenant, application and thumbprint.
                AssertEntry(access["azure-store"], StoreAccessGatewayType.Private, "AzAdapter\\sydavan_azure_adapter.exe", "tenant", "app", "thumb", "azure-store");
                // The Google entry's arguments are the zone and an empty string; the credentials
                // are not among them.
                AssertEntry(access["gcp-store"], StoreAccessGatewayType.Public, "GcpAdapter\\sydavan_gcp_adapter.exe", "us-central1-a", "");
                // The Google credentials travel beside the arguments, base64'd, while the entry is stored.
                Assert.Equal(Convert.ToBase64String(Encoding.ASCII.GetBytes(creds)), access.LargeParams["gcp-store"]);

                Do(detail, "btnAddStoreAccess_Click");
                _c.Ui(() => { provider.SelectedIndex = 0; Pick(store, "aws-store"); });
                // A second entry for a store name that already has one is refused.
                Assert.Contains("has already been configured", DoAndAnswer(detail, "btnApplyStoreAccess_Click"));
                // With the store list emptied, no store is selected when Apply runs.
                _c.Ui(() => { store.Properties.Items.Clear(); });
                Assert.Equal("Please select a store.", DoAndAnswer(detail, "btnApplyStoreAccess_Click"));
                // Neither refused Apply added an entry.
                Assert.Equal(3, access.Count);

                // Picking an entry loads it back for editing; Remove drops it from the configuration.
                _c.Ui(() => { list.SelectedItem = access["aws-store"]; });
                // Loading an existing entry disables the store box, so the store of an entry being
                // edited cannot be changed.
                Assert.Equal((0, "AKID", "us-east-1", "aws-store", false, true, false, true),
                    _c.Ui(() => (provider.SelectedIndex, F<AwsConnectionPicker>(detail, "awsConnectionPicker").SelectedConnection.AccessKey,
                        F<AwsConnectionPicker>(detail, "awsConnectionPicker").SelectedConnection.Endpoint.EndpointName,
                        store.Text, store.Enabled, rdoPublic.Checked, rdoPrivate.Checked, ssl.Checked)));
                _c.Ui(() => { list.SelectedItem = access["azure-store"]; });
                Assert.Equal((1, "thumb", true, false), _c.Ui(() => (provider.SelectedIndex,
                    F<AzureConnectionPicker>(detail, "azureConnectionPicker").SelectedConnection.AuthCertificateThumbprint, rdoPrivate.Checked, rdoPublic.Checked)));
                Assert.True(_c.Ui(() => F<SimpleButton>(detail, "btnRemoveStoreAccess").Enabled));
                Do(detail, "btnRemoveStoreAccess_Click");
                Assert.False(access.Contains("azure-store"));
                Assert.Equal(2, _c.Ui(() => list.Items.Count));
            }
            finally { Close(node); }
        }

        [Fact]
        public void WhatAnEntrySendsToTheManagementServiceIsRefusedHere()
        {
            // On this store host Sydavan.ClientMgt finds no client configuration (not found; no licence is asked), so no node.
            var root = ConsoleFixture.Field<SydavanRoot>(_c.Form, "_root");
            // Both of the root's remote-client values are null on this host.
            Assert.Null(root.RemoteClientConfig);
            Assert.Null(root.StoreAccessConfigurations);

            var access = new ClientStoreAccess();
            var detail = Open(new ClientConfig(), access, out var node);
            try
            {
                var entry = new StoreAccess("aws-store");
                entry.WindowsAdapter = "AwsAdapter\\sydavan_aws_adapter.exe";
                entry.AdapterArguments.AddRange(new[] { "AKID", "secret", "us-east-1" });
                access.Add(entry);
                // OnSelected is called so the tab reloads its list, which then offers the entry
                // added straight to the collection; the next line selects that entry.
                Do(detail, "OnSelected");
                var list = F<ListBoxControl>(detail, "lvStoreConfigs");
                _c.Ui(() => { list.SelectedItem = entry; });

                // Select as Active and Apply write the client's store access through the native library; the
                // stand-in refuses, and Sydavan.ClientMgt reports that return code as an unexpected one.
                string selected = DoAndAnswer(detail, "btnSelectStoreAccess_Click");
                Assert.StartsWith("Unexpected return code from the management library", selected);
                // The message ends with the code that the management library returned.
                Assert.EndsWith("-12", selected);
                Assert.Equal(selected, DoAndAnswer(detail, "btnApplyStoreAccess_Click"));
                // After the refusal the entry is not marked as selected.
                Assert.False(entry.IsSelected);
            }
            finally { Close(node); }
        }

        [Fact]
        public void AStoreLaunchedOnAwsIsOfferedToTheClientConfigurationAndATerminatedOneRemoved()
        {
            var access = new ClientStoreAccess();
            Open(new ClientConfig(), access, out var node);
            // The creation and termination handlers work through frmMain's _remClientNode, so it
            // is pointed at this node and reset to null in finally.
            var field = typeof(frmMain).GetField("_remClientNode", BindingFlags.Instance | BindingFlags.NonPublic);
            _c.Ui(() => field.SetValue(_c.Form, node));
            try
            {
                var handler = typeof(frmMain).GetMethod("StoreCreatedHandler", BindingFlags.Instance | BindingFlags.NonPublic);
                var created = new Aldator.Aws.AwsStoreCreatedEventArgs(new Aldator.Aws.StoreConfiguration("new-store", "", 2, "t3.small", "key"),
                    "AKID", "secret", Amazon.RegionEndpoint.USEast1);
                // The handler is started through Begin because it shows dialogs: first a Yes/No
                // question, then the error box answered on the following line.
                _c.Begin(() => handler.Invoke(_c.Form, new object[] { null, created }));
                Assert.Contains("connect to the new store", _c.Answer(DialogResult.Yes));
                // The entry is added; making it the active one goes to the management service, which refuses.
                Assert.StartsWith("Unable to perform automatic remote client configuration.", _c.Answer(DialogResult.OK));
                // An empty UI call returns only once the UI thread has taken it up, after the
                // handler that was queued before it.
                _c.Ui(() => { });   // the handler has ended
                AssertEntry(access["new-store"], StoreAccessGatewayType.Public, "AwsAdapter\\sydavan_aws_adapter.exe", "AKID", "secret", "us-east-1");

                handler = typeof(frmMain).GetMethod("StoreTerminatedHandler", BindingFlags.Instance | BindingFlags.NonPublic);
                _c.Begin(() => handler.Invoke(_c.Form, new object[] { null, new Aldator.Aws.AwsStoreTerminatedEventArgs("new-store", "AKID", "secret", Amazon.RegionEndpoint.USEast1) }));
                Assert.Contains("remove this store", _c.Answer(DialogResult.Yes));
                // WaitUntil polls until the terminated store's entry has left the collection.
                _c.WaitUntil(() => !access.Contains("new-store"));
            }
            finally
            {
                _c.Ui(() => field.SetValue(_c.Form, null));
                Close(node);
            }
        }

        /// <summary>
        /// The adapter arguments are compared as a sequence, so order and count must both match.
        /// </summary>
        static void AssertEntry(StoreAccess sa, StoreAccessGatewayType type, string adapter, params string[] args)
        {
            Assert.Equal(type, sa.GatewayType);
            Assert.Equal(adapter, sa.WindowsAdapter);
            Assert.Equal(args, sa.AdapterArguments);
        }

        static T F<T>(object o, string name) => ConsoleFixture.Field<T>(o, name);

        /// <summary>Picks a store as the list of the provider's running stores offers it.</summary>
        static void Pick(ComboBoxEdit store, string name)
        {
            // The store box is left holding only the given name, and that name is selected.
            store.Properties.Items.Clear();
            store.Properties.Items.Add(name);
            store.SelectedIndex = 0;
        }

        /// <summary>Adds the node to the main window's tree as frmMain does and selects it.</summary>
        RemoteClientDetail Open(ClientConfig cfg, ClientStoreAccess access, out RemoteClientNavItem node)
        {
            // The node is built on the UI thread with the main form's own tree, item list and
            // config, as frmMain builds it.
            var items = F<BindingList<NavItem>>(_c.Form, "_navItems");
            var tree = F<NavTree>(_c.Form, "treeNav");
            var config = F<Config>(_c.Form, "_config");
            var n = _c.Ui(() => new RemoteClientNavItem(cfg, access, config, tree, items));
            node = n;
            // Adding and selecting go through Run, so a dialog that opens during selection
            // surfaces as a timeout and not as a hang.
            Run(() => { items.Add(n); tree.SelectedNavItem = n; });
            return _c.Ui(() => (RemoteClientDetail)n.DetailTab);
        }

        void Close(RemoteClientNavItem node)
        {
            var items = F<BindingList<NavItem>>(_c.Form, "_navItems");
            var tree = F<NavTree>(_c.Form, "treeNav");
            _c.Ui(() =>
            {
                // The first item is selected before the node is removed and disposed, so the tree
                // does not keep a disposed node as its selection.
                tree.SelectedNavItem = items[0];
                items.Remove(node);
                node.Dispose();
            });
        }

        void Do(object o, string handler)
        {
            // Public and non-public instance handlers are both found by name; ArgsOf supplies
            // their arguments.
            var m = o.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Run(() => m.Invoke(o, ArgsOf(o, handler)));
        }

        /// <summary>Runs on the UI thread and waits for the end: a dialog that opens fails the wait rather than hanging it.</summary>
        void Run(Action a)
        {
            // done is set in finally, so a handler that throws still ends the wait; its exception
            // is then rethrown on the test thread.
            bool done = false;
            Exception failure = null;
            _c.Begin(() => { try { a(); } catch (Exception e) { failure = e; } finally { done = true; } });
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!done)
            {
                // After 20 seconds the wait fails, listing each open form by type name or, for a
                // message box, by its text.
                if (sw.ElapsedMilliseconds > 20000)
                    throw new TimeoutException("still running; open: " + string.Join(" | ", _c.Ui(() =>
                        Application.OpenForms.Cast<Form>().Select(f => f is XtraMessageBoxForm m ? m.MessageText : f.GetType().Name).ToList())));
                System.Threading.Thread.Sleep(50);
            }
            if (failure != null) throw failure;
        }

        /// <summary>Starts a handler that shows a message box, answers it and returns its text.</summary>
        string DoAndAnswer(object o, string handler)
        {
            var m = o.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // Begin does not wait, because the handler stays blocked in its message box until
            // Answer closes it with OK.
            _c.Begin(() => m.Invoke(o, ArgsOf(o, handler)));
            return _c.Answer(DialogResult.OK);
        }

        /// <summary>
        /// A handler with no parameters is called with none; any other gets a null sender and
        /// EventArgs.Empty, as an event handler takes them.
        /// </summary>
        static object[] ArgsOf(object o, string handler) =>
            o.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetParameters().Length == 0
                ? new object[0] : new object[] { null, EventArgs.Empty };

        /// <summary>A remote client's configuration of the store it reaches, as Sydavan.ClientMgt reads and writes it.</summary>
        public class ClientConfig : IRemoteStore
        {
            /// <summary>
            /// Only the status event is kept; the statistics event drops its subscribers, so it
            /// never fires.
            /// </summary>
            public event RemoteStoreChangedEventHandler RemoteStoreStatusChanged;
            public event RemoteStoreChangedEventHandler RemoteStoreStatisticsChanged { add { } remove { } }
            public GatewayList List { get; } = new GatewayList();
            public StoreStatus Status { get; set; } = StoreStatus.Active;
            public int ManagementPort { get; set; }
            public bool UseSSL { get; set; }
            /// <summary>
            /// Update copies the current port and SSL flag into these fields and counts its calls,
            /// so a test can tell what was saved and how often.
            /// </summary>
            public int Updates, SavedManagementPort;
            public bool SavedUseSsl;

            /// <summary>
            /// Raising the event after setting Status lets listeners read the new value from this
            /// object.
            /// </summary>
            public void SetStatus(StoreStatus status) { Status = status; RemoteStoreStatusChanged?.Invoke(this); }
            public void Update() { Updates++; SavedManagementPort = ManagementPort; SavedUseSsl = UseSSL; }
            public void Refresh() { }
            public IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public void EndRefresh(IAsyncResult asyncResult) { }
            public string Name => "__SYDAVAN_remote_client_access";
            public bool Syncing => false;
            public int RequestRate => 0;
            public int ActiveGateways => List.Count;
            public IGatewayCollection Gateways => List;
            public StoreAccess StoreAccessConfig => null;
            public bool AutoStart { get; set; }
            public RemoteStoreAccessMode AccessMode => RemoteStoreAccessMode.Standard;
            public bool UseStoreAccessProvider => false;
            public void Test() { }
            public void Start() { }
            public void Sync() { }
            public void Stop() { }
            public int CompareTo(object obj) => obj == this ? 0 : 1;
        }

        public class GatewayList : IGatewayCollection
        {
            /// <summary>
            /// Put sorts after each insert, so gateways are listed in the Gateway type's own order,
            /// not the order they were added in.
            /// </summary>
            readonly List<Sydavan.ClientMgt.Gateway> _list = new List<Sydavan.ClientMgt.Gateway>();
            /// <summary>
            /// Max defaults to 8 gateways; Refreshes and Populates count calls to Refresh and
            /// Populate.
            /// </summary>
            public int Max = 8, Refreshes, Populates;

            public void Put(IPAddress ip, int port) { _list.Add(new Sydavan.ClientMgt.Gateway(ip, port)); _list.Sort(); }
            public string[] Names => _list.Select(g => g.IPAddress + ":" + g.Port).ToArray();

            public void Add(IPAddress ip, int serverPort)
            {
                // A duplicate is judged by address alone, whatever the port, and is checked before
                // the count, so a duplicate at the limit reports the duplicate.
                if (_list.Any(g => g.IPAddress.Equals(ip))) throw new CliMgtParameterException(BadParameterErrorValues.ERR_VAL_DUP_GATEWAY);
                if (_list.Count >= Max) throw new CliMgtParameterException(BadParameterErrorValues.ERR_VAL_TOO_MANY_GATEWAYS);
                Put(ip, serverPort);
            }
            /// <summary>
            /// Removal needs both the address and the port to match; a pair that matches no gateway
            /// leaves the list unchanged.
            /// </summary>
            public void Remove(IPAddress ip, int serverPort) => _list.RemoveAll(g => g.IPAddress.Equals(ip) && g.Port == serverPort);
            public IGateway this[int index] => _list[index];
            public void Refresh() { Refreshes++; }
            public void Populate() { Populates++; }
            public IAsyncResult BeginPopulate(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public void EndPopulate(IAsyncResult asyncResult) { }
            public int Count => _list.Count;
            public object SyncRoot => _list;
            public bool IsSynchronized => false;
            public void CopyTo(Array array, int index) => ((ICollection)_list).CopyTo(array, index);
            public IEnumerator GetEnumerator() => _list.GetEnumerator();
        }

        /// <summary>The client's store-access entries, kept here in place of the management service's store.</summary>
        public class ClientStoreAccess : StoreAccessCollection
        {
            /// <summary>
            /// The text behind each entry's LargeParam, keyed by store name.
            /// </summary>
            public Dictionary<string, string> LargeParams { get; } = new Dictionary<string, string>();

            public override void Refresh() { }

            protected override void InsertItem(int index, StoreAccess item)
            {
                // When an entry carries a LargeParam pointer, its ANSI string is copied out before
                // the entry is inserted straight into Items.
                if (item.LargeParam != IntPtr.Zero) LargeParams[item.StoreName] = Marshal.PtrToStringAnsi(item.LargeParam);
                Items.Insert(index, item);
            }

            protected override void RemoveItem(int index) => Items.RemoveAt(index);
        }
    }
}

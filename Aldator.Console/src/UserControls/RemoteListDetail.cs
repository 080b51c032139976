/*
 * Manages the replication tab: a grid bound directly to the remote-store collection, an add form
 * that switches between a gateway panel and a cloud-account panel, and buttons that start, sync or
 * stop every store at once. The collection's added and removed events drive the grid rebinding,
 * hook each store's status and statistics events, and turn the all-store buttons on or off.
 * Picking a cloud connection starts a background worker that fills the store combo while a modal
 * status form is shown; its completed handler closes that form. The licensing value must be set
 * before OnSelected runs, because OnSelected uses it to decide whether Pull mode is offered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Aldator.Console.Properties;
using Sydavan.ClientMgt;



namespace Aldator.Console.UserControls
{
    public partial class RemoteListDetail : DetailTab
    {
        /// <summary>
        /// The collection the grid is bound to; every add, remove, refresh and start, sync or stop
        /// call goes through it.
        /// </summary>
        private IRemoteStoreCollection _remStoreColl;
        /// <summary>
        /// Starts as DisasterRecovery and changes only through GeosLicensing; OnSelected reads it each
        /// time the tab is shown.
        /// </summary>
        private GeoServerLicensing _geosLicensing = GeoServerLicensing.DisasterRecovery;
        private Config _config;
        /// <summary>
        /// Holds the modal progress form only while a store list is being fetched;
        /// storeRetrievalCompleted closes it, disposes it and clears this field.
        /// </summary>
        private frmStatus _statusForm;
        /// <summary>
        /// A new worker replaces this one on every connection selection, so one worker is never
        /// reused across fetches.
        /// </summary>
        private BackgroundWorker _storeRetrievalWorker;

        /// <summary>
        /// Static, and overwritten by each constructor call, so it holds the most recently
        /// constructed instance.
        /// </summary>
        public static Control DetailTabControl;

        public RemoteListDetail(IRemoteStoreCollection remStoreColl, Config config) {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            _remStoreColl = remStoreColl;
            _config = config;
            // All three pickers share the console configuration passed in, so their connection
            // lists come from the same source.
            awsConnectionPicker.ConsoleConfig = _config;
            azureConnectionPicker.ConsoleConfig = _config;
            googleConnectionPicker.ConsoleConfig = _config;
            // Binds the grid's Name, Status, RequestRate and AccessMode columns straight to the
            // collection's items; the Sync column is derived from their Syncing value.
            this.lvRemStores.DataSource = _remStoreColl;
            DetailTabControl = this;
        }
        
        protected override void OnCreateControl() {
            // Subscribes when the control is created rather than in the constructor;
            // OnHandleDestroyed and Dispose remove the same handlers.
            _remStoreColl.RemoteStoreAdded += new RemoteStoreChangedEventHandler(remStoreColl_RemoteStoreAdded);
            _remStoreColl.RemoteStoreRemoved += new RemoteStoreChangedEventHandler(remStoreColl_RemoteStoreRemoved);
            
            // Stores already in the collection raise no added event, so each one is replayed
            // through the added handler to hook its events and enable the all-store buttons.
            foreach (IRemoteStore remoteStore in _remStoreColl) {
                remStoreColl_RemoteStoreAdded(remoteStore);
            }
        }

        protected override void OnHandleDestroyed(EventArgs e) {
            // Removing with a newly built delegate works because delegates for the same method on
            // the same instance compare equal.
            _remStoreColl.RemoteStoreAdded -= new RemoteStoreChangedEventHandler(remStoreColl_RemoteStoreAdded);
            _remStoreColl.RemoteStoreRemoved -= new RemoteStoreChangedEventHandler(remStoreColl_RemoteStoreRemoved);
            base.OnHandleDestroyed (e);
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing) {
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
                // Detaches from the collection so it no longer calls back into a disposed control.
                _remStoreColl.RemoteStoreAdded -= new RemoteStoreChangedEventHandler(remStoreColl_RemoteStoreAdded);
                _remStoreColl.RemoteStoreRemoved -= new RemoteStoreChangedEventHandler(remStoreColl_RemoteStoreRemoved);
                foreach (IRemoteStore remoteStore in _remStoreColl) {
                    remoteStore.RemoteStoreStatisticsChanged -= new RemoteStoreChangedEventHandler(remoteStore_RemoteStoreStatisticsChanged);
                    remoteStore.RemoteStoreStatusChanged -= new RemoteStoreChangedEventHandler(remoteStore_RemoteStoreStatusChanged);
                }
            }
            base.Dispose( disposing );
        }


        public override void OnSelected() {
            // Refreshes the collection before the grid is shown, so status and rate values are
            // current when the tab opens.
            _remStoreColl.Refresh();
            // Passes null arguments because the handler only reads the grid's row count, which
            // sets the Remove button's state.
            gridView1_SelectionChanged(null, null);
            // A trial licence forces Push mode and locks Pull; a full licence unlocks Pull but
            // leaves the current choice as it is; any other value throws, so the tab never opens
            // unlicensed.
            switch (GeosLicensing) {
                case GeoServerLicensing.DisasterRecovery: {
                    rbAccessModePull.Enabled = false;
                    rbAccessModePull.Checked = false;
                    rbAccessModePull.Text = "Pull (not licensed)";
                    rbAccessModePush.Checked = true;
                    break;                    
                }
                case GeoServerLicensing.Full: {
                    rbAccessModePull.Enabled = true;
                    rbAccessModePull.Text = "Pull";
                    break;
                }
                case GeoServerLicensing.Disabled: {
                    throw new InvalidOperationException("GeoServer is not licensed.");
                }
                default: { 
                    throw new InvalidOperationException("Unexpected GeoServer licensing option.");
                }
            }
        }

        /// <summary>
        /// Runs on a periodic refresh; any exception is swallowed so a failed poll does not
        /// interrupt the console.
        /// </summary>
        public override void AutoRefresh() {
            try {
                _remStoreColl.Refresh();
            } catch {
            }
        }

        /// <summary>
        /// Setting DataSource to null and back makes the grid rebind to the collection, so the new
        /// row is shown.
        /// </summary>
        private void remStoreColl_RemoteStoreAdded(IRemoteStore remoteStore) {
            // reset the DataSource to refresh the view.
            lvRemStores.DataSource = null;
            lvRemStores.DataSource = _remStoreColl;
            
            // The collection now holds at least one store, so the all-store actions become
            // available.
            btnStartAll.Enabled = true;
            btnStopAll.Enabled = true;
            btnSyncAll.Enabled = true;

            // Each store's own events make the grid reload when its status or statistics change;
            // the removed handler detaches them.
            remoteStore.RemoteStoreStatisticsChanged += new RemoteStoreChangedEventHandler(remoteStore_RemoteStoreStatisticsChanged);
            remoteStore.RemoteStoreStatusChanged += new RemoteStoreChangedEventHandler(remoteStore_RemoteStoreStatusChanged);
        }

        /// <summary>
        /// Detaches before rebinding so the removed store can no longer trigger grid refreshes.
        /// </summary>
        private void remStoreColl_RemoteStoreRemoved(IRemoteStore remoteStore) {
            remoteStore.RemoteStoreStatisticsChanged -= new RemoteStoreChangedEventHandler(remoteStore_RemoteStoreStatisticsChanged);
            remoteStore.RemoteStoreStatusChanged -= new RemoteStoreChangedEventHandler(remoteStore_RemoteStoreStatusChanged);
            
            // reset the DataSource to refresh the view.
            lvRemStores.DataSource = null;
            lvRemStores.DataSource = _remStoreColl;
            // Only an empty collection disables the all-store buttons; removing one of several
            // leaves them on.
            if (_remStoreColl.Count == 0) {
                btnStartAll.Enabled = false;
                btnStopAll.Enabled = false;
                btnSyncAll.Enabled = false;
            }
        }

        /// <summary>
        /// Reloads the grid's values from the bound collection without rebinding, since the row set
        /// has not changed.
        /// </summary>
        private void remoteStore_RemoteStoreStatisticsChanged(IRemoteStore remoteStore) {
            lvRemStores.RefreshDataSource();
        }

        private void remoteStore_RemoteStoreStatusChanged(IRemoteStore remoteStore) {
            lvRemStores.RefreshDataSource();
        }

        private void btnRemove_Click(object sender, System.EventArgs e) {
            GridView gridView = lvRemStores.MainView as GridView;
            // With nothing selected there is nothing to remove; only the first selected row is
            // acted on, even when several are selected.
            if (gridView.SelectedRowsCount == 0) return;
            int index;
            
            try {
                // The wait cursor is restored when the using block ends, also when an exception
                // leaves it.
                using (new WaitCursorManager(this.Parent)) {
                    index = gridView.GetSelectedRows()[0];
                    IRemoteStore store = gridView.GetRow(index) as IRemoteStore;
                    if (XtraMessageBox.Show(
                        String.Format(Properties.Resources.PROMPT_FOR_REMOVE_REMOTE,
                        store.Name), Properties.Resources.PRODUCT_NAME,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) 
                    {
                        // Removes by name; the grid rebinds through the collection's removed
                        // event, and RefreshData then reloads its rows.
                        _remStoreColl.Remove(store.Name);
                        gridView.RefreshData();
                    }
                }
            } catch (Exception exc) {
                ExceptionHandler.DispatchException(exc);
            }
        }

        private void btnRefresh_Click(object sender, System.EventArgs e) {
            try {
                using (new WaitCursorManager(this.Parent)) {
                    // Updates the collection in place; per-store change events then refresh the
                    // grid.
                    _remStoreColl.Refresh();
                }
            } catch (Exception exc) {
                ExceptionHandler.DispatchException(exc);
            }
        }

        /// <summary>
        /// Builds a remote store from whichever panel is shown and adds it to the collection; index
        /// 0 of the location combo is the gateway form and index 1 the cloud form. Any allocated
        /// unmanaged buffer is freed in the finally block whatever path is taken.
        /// </summary>
        private void btnAdd_Click(object sender, System.EventArgs e) {
            IntPtr largeParam = IntPtr.Zero;
            
            try {
                using (new WaitCursorManager(this.Parent)) {
                    // Pull is chosen only when its radio is checked, so a disabled, unchecked Pull
                    // under a trial licence always yields Push.
                    RemoteStoreAccessMode mode = rbAccessModePull.Checked ? RemoteStoreAccessMode.Pull : RemoteStoreAccessMode.Push;
                    // Rejects an empty name, one longer than 79 characters, or one with a space,
                    // comma or tab; for example "east cache" fails on the space, and an
                    // 80-character name fails on length.
                    if (cbLocation.SelectedIndex == 0) {
                        // Add store using gateway.
                        if (txtStoreName.Text.Length == 0 || 
                            txtStoreName.Text.Length > 79 ||
                            txtStoreName.Text.IndexOfAny(new char[] { ' ', ',', '\t' }) > -1) 
                        {
                            XtraMessageBox.Show(Resources.ERR_INVALID_REMOTE_STORE_NAME, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            txtStoreName.Focus();
                            return;
                        }

                        System.Net.IPAddress ipAddress;
                        // TryParse must succeed on the gateway text, and the editor allows blank
                        // input, so an empty field fails here before anything is added.
                        if (!System.Net.IPAddress.TryParse(ipGateway.Text, out ipAddress))
                        {
                            XtraMessageBox.Show(Resources.ERR_INVALID_IP_ADDRESS, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            ipGateway.Focus();
                            return;
                        }

                        // The gateway pairs the IP address with the server port, while the
                        // management port is passed to Add on its own.
                        IGateway gateway = new Gateway(ipAddress, (int)txtSvrPort.Value);
                        _remStoreColl.Add(txtStoreName.Text, (int)txtMgtPort.Value, gateway, mode, chkUseSsl.Checked);
                    } else if (cbLocation.SelectedIndex == 1) {
                        // A store name is required; the placeholder shown when no stores were
                        // found cannot reach here because that path disables the Add button.
                        if (cbStore.Text.Trim() == string.Empty) {
                            XtraMessageBox.Show(ParentForm, "Please select a store.", "AldaTor Management Console", MessageBoxButtons.OK);
                            cbStore.Focus();
                            return;
                        }
                        StoreAccess storeAccess = new StoreAccess(cbStore.Text);
                        // The secure-ports check box disables the Private radio and checks Public,
                        // so with secure ports this always picks Public.
                        if (rdoPrivateGateway.Checked)
                        {
                            storeAccess.GatewayType = StoreAccessGatewayType.Private;
                        }
                        else
                        {
                            storeAccess.GatewayType = StoreAccessGatewayType.Public;
                        }

                        if (cbProvider.SelectedIndex == 0) {
                            // Add store using AWS access.
                            if (awsConnectionPicker.SelectedConnection == null)
                            {
                                XtraMessageBox.Show(ParentForm, "Please select a connection to the cloud provider.", "AldaTor Management Console", MessageBoxButtons.OK);
                                return;
                            }

                            // The AWS adapter receives, in this order, the access key, the secret
                            // key and the endpoint name.
                            storeAccess.AdapterArguments.Add(awsConnectionPicker.SelectedConnection.AccessKey);
                            storeAccess.AdapterArguments.Add(awsConnectionPicker.SelectedConnection.SecretKey);
                            storeAccess.AdapterArguments.Add(awsConnectionPicker.SelectedConnection.Endpoint.EndpointName);
                            storeAccess.WindowsAdapter = "AwsAdapter\\sydavan_aws_adapter.exe";
                            storeAccess.LinuxAdapter = "sydavan_aws_adapter.py";
                        }
                        else if (cbProvider.SelectedIndex == 1)
                        {
                            // Add store using Azure access.
                            if (azureConnectionPicker.SelectedConnection == null)
                            {
                                XtraMessageBox.Show(ParentForm, "Please select a connection to the cloud provider.", "AldaTor Management Console", MessageBoxButtons.OK);
                                return;
                            }

                            // The Azure adapter receives, in this order, the tenant ID, the
                            // application ID and the certificate thumbprint.
                            storeAccess.AdapterArguments.Add(azureConnectionPicker.SelectedConnection.TenantId);
                            storeAccess.AdapterArguments.Add(azureConnectionPicker.SelectedConnection.ApplicationId);
                            storeAccess.AdapterArguments.Add(azureConnectionPicker.SelectedConnection.AuthCertificateThumbprint);
                            storeAccess.WindowsAdapter = "AzAdapter\\sydavan_azure_adapter.exe";
                            storeAccess.LinuxAdapter = "AzAdapter\\sydavan_azure_adapter.exe";
                        }
                        else if (cbProvider.SelectedIndex == 2)
                        {
                            // Add store using Google access.
                            if (googleConnectionPicker.SelectedConnection == null)
                            {
                                XtraMessageBox.Show(ParentForm, "Please select a connection to the cloud provider.", "AldaTor Management Console", MessageBoxButtons.OK);
                                return;
                            }

                            String credentialsString = googleConnectionPicker.SelectedConnection.CredentialsAsString;
                            // The credentials are encoded as ASCII bytes, then Base64, then copied
                            // into an unmanaged ANSI buffer; the finally block frees that buffer
                            // whether Add succeeds or throws.
                            largeParam = Marshal.StringToHGlobalAnsi(Convert.ToBase64String(Encoding.ASCII.GetBytes(credentialsString)));

                            // The Google adapter receives the zone, then an empty string, and its
                            // credentials travel through LargeParam rather than the argument list.
                            storeAccess.AdapterArguments.Add(googleConnectionPicker.SelectedConnection.Zone);
                            storeAccess.AdapterArguments.Add(string.Empty);
                            storeAccess.LargeParam = largeParam;
                            storeAccess.WindowsAdapter = "GcpAdapter\\sydavan_gcp_adapter.exe";
                            storeAccess.LinuxAdapter = "sydavan_gcp_adapter.py";
                        }            
                    
                        // The store is added by the name picked in the combo, together with the
                        // access details and the chosen mode and secure-ports setting.
                        _remStoreColl.Add(cbStore.Text, storeAccess, mode, chkUseSsl.Checked);
                    } else
                    {
                        throw new InvalidOperationException("Unexpected store location selected.");
                    }

                    // Reached only after a successful Add; every validation failure returns
                    // earlier, so the user's input stays for correction.
                    txtStoreName.Text = String.Empty;
                    txtMgtPort.EditValue = null;
                    txtSvrPort.EditValue = null;
                    ipGateway.Text = String.Empty;
                }
            } catch (LocalSvcConnectionException) {
                // A lost connection to the local service ends the application after the user is
                // told.
                XtraMessageBox.Show(Resources.CANNOT_CONNECT_TO_SERVICE, Resources.PRODUCT_NAME, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                Application.Exit();
                Thread.CurrentThread.Abort();
            } catch (CantCompleteCommandException ex) {
                XtraMessageBox.Show(ex.Message, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } catch (CantWriteException) {
                XtraMessageBox.Show(Resources.ERR_CANT_WRITE_REMOTE_INFO, Resources.PRODUCT_NAME, 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } catch (GeoServerNotLicensedException glEx) {
                XtraMessageBox.Show(glEx.Message, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } catch (RemoteStoreAlreadyExistsException reEx) {
                XtraMessageBox.Show(reEx.Message, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } catch (CliMgtParameterException cliEx) {
                // Maps each rejected parameter to a message and moves focus to the field the user
                // must change; unlisted values fall to an internal-error message that includes the
                // parameter value.
                string msg = null;
                switch (cliEx.BadParameter) {
                    case BadParameterErrorValues.ERR_VAL_BAD_REMSTORE_NAME: {
                        msg = Resources.ERR_INVALID_REMOTE_STORE_NAME;
                        txtStoreName.Focus();
                        txtStoreName.SelectAll();
                        break;
                    }
                    // Cloud adapter errors use the exception's own text, since no fixed message
                    // resource is used for them.
                    case BadParameterErrorValues.ERR_ACCESSING_SERVICE: {
                        msg = cliEx.Message;
                        txtStoreName.Focus();
                        txtStoreName.SelectAll();
                        break;
                    }
                    case BadParameterErrorValues.ERR_VAL_BAD_HOST_ID: {
                        msg = Resources.ERR_INVALID_IP_ADDRESS;
                        ipGateway.Focus();
                        break;
                    }
                    case BadParameterErrorValues.ERR_VAL_BAD_SVR_PORT: {
                        msg = Resources.ERR_INVALID_PORT;
                        txtSvrPort.Focus();
                        txtSvrPort.SelectAll();
                        break;
                    }
                    case BadParameterErrorValues.ERR_VAL_BAD_DISC_PORT: {
                        msg = Resources.ERR_INVALID_PORT;
                        txtMgtPort.Focus();
                        txtMgtPort.SelectAll();
                        break;
                    }
                    // When both ports are the same, focus goes to the management port.
                    case BadParameterErrorValues.ERR_VAL_SAME_PORTS: {
                        msg = Resources.ERR_PORTS_MUST_BE_DIFFERENT;
                        txtMgtPort.Focus();
                        break;
                    }
                    case BadParameterErrorValues.ERR_VAL_DUP_REMSTORE: {
                        msg = Resources.ERR_DUPLICATE_GATEWAY_ACROSS_STORES;
                        ipGateway.Focus();
                        break;
                    }                    
                    case BadParameterErrorValues.ERR_VAL_TOO_MANY_REMSTORES: {
                        msg = Resources.ERR_TOO_MANY_REMSTORES;
                        ipGateway.Focus();
                        break;
                    }                    
                    default: {
                        msg = String.Format(Resources.ERR_INTERNAL_ERROR, cliEx.BadParameter);
                        break;
                    }
                }
                XtraMessageBox.Show(msg, Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } catch (Exception ex) {
                // Any exception not handled above is shown in full in a dialog, and then the
                // application exits.
                InternalErrorDialog dlg = new InternalErrorDialog(ex.ToString());
                dlg.ShowDialog();
                Application.Exit();
            } finally {
                // Free a large parameter if we allocated one.
                if (largeParam != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(largeParam);
                    largeParam = IntPtr.Zero;
                }
            }
        }

        private void btnStartAll_Click(object sender, System.EventArgs e) {
            try {
                using (new WaitCursorManager(this.Parent)) {
                    // Starts replication for every store in the collection; failures go to the
                    // shared exception dispatcher.
                    _remStoreColl.StartAll();
                }
            } catch (Exception exc) {
                ExceptionHandler.DispatchException(exc);
            }
        }

        private void btnSyncAll_Click(object sender, System.EventArgs e) {
            try {
                using (new WaitCursorManager(this.Parent)) {
                    // Requests a sync for every store; the grid's Sync column shows Pending while
                    // a store's Syncing value is true.
                    _remStoreColl.SyncAll();
                }
            } catch (Exception exc) {
                ExceptionHandler.DispatchException(exc);
            }
        }

        private void btnStopAll_Click(object sender, System.EventArgs e) {
            try {
                using (new WaitCursorManager(this.Parent)) {
                    // Stops replication for every store in the collection; failures go to the
                    // shared exception dispatcher.
                    _remStoreColl.StopAll();
                }
            } catch (Exception exc) {
                ExceptionHandler.DispatchException(exc);
            }        
        }

        private void btnClear_Click(object sender, System.EventArgs e) 
        {
            // Unchecking secure ports runs its change handler, which enables the Private radio
            // again.
            chkUseSsl.Checked = false;
            txtStoreName.Text = String.Empty;
            txtMgtPort.Text = String.Empty;
            txtSvrPort.Text = String.Empty;
            ipGateway.Text = String.Empty;
            // Clearing the store list and every picker's selection means a store must be fetched
            // again before a cloud add.
            this.cbStore.Properties.Items.Clear();
            awsConnectionPicker.SelectedConnection = null;
            azureConnectionPicker.SelectedConnection = null;
            googleConnectionPicker.SelectedConnection = null;
        }

        private void gridView1_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e) {
            // Enables Remove whenever the grid has rows, whatever the current selection is; the
            // click handler checks the selection itself.
            if ((lvRemStores.MainView as GridView).DataRowCount == 0) {
                btnRemove.Enabled = false;
            } else {
                btnRemove.Enabled = true;
            }
        }

        /// <summary>
        /// Set by the hosting code; the value only takes effect on the next OnSelected call.
        /// </summary>
        public GeoServerLicensing GeosLicensing {
            get {
                return _geosLicensing;
            } 
            set {
                _geosLicensing = value;
            }
        }

        private void cbLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cbLocation.SelectedIndex)
            {
                case 0:
                    pnlGateway.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    pnlStoreAccess.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    break;
                case 1:
                    // Moves the cloud panel into the gateway panel's spot so it takes the same
                    // place in the form when shown.
                    pnlStoreAccess.Location = pnlGateway.Location;
                    pnlGateway.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    pnlStoreAccess.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    break;
                default:
                    XtraMessageBox.Show("Unsupported location.");
                    break;
            }
        }

        private void connectionPicker_ConnectionSelected(object sender, EventArgs e)
        {
            // Clears the old names at once so no store from the previous connection can be picked
            // while the new list loads.
            cbStore.Properties.Items.Clear();
            _storeRetrievalWorker = new BackgroundWorker();

            object argument = null;

            // Each provider uses its own retrieval method; with no connection selected the method
            // returns before the worker is started or the status form is shown.
            if (cbProvider.SelectedIndex == 0)
            {
                if (awsConnectionPicker.SelectedConnection == null)
                {
                    return;
                }
                _storeRetrievalWorker.DoWork += CloudStores.RetrieveAwsStores;
                argument = awsConnectionPicker.SelectedConnection;
            }
            else if (cbProvider.SelectedIndex == 1)
            {
                if (azureConnectionPicker.SelectedConnection == null)
                {
                    return;
                }
                _storeRetrievalWorker.DoWork += CloudStores.RetrieveAzureStores;
                argument = azureConnectionPicker.SelectedConnection;
            }
            else if (cbProvider.SelectedIndex == 2)
            {
                if (googleConnectionPicker.SelectedConnection == null)
                {
                    return;
                }
                _storeRetrievalWorker.DoWork += CloudStores.RetrieveGoogleStores;
                argument = googleConnectionPicker.SelectedConnection;
            }

            _storeRetrievalWorker.RunWorkerCompleted += storeRetrievalCompleted;
            // The worker starts before ShowDialog because ShowDialog blocks; the completed event
            // runs on the UI thread through the dialog's message loop, after _statusForm has been
            // assigned.
            _storeRetrievalWorker.RunWorkerAsync(argument);
            _statusForm = new frmStatus("AldaTor Management Console", "Retrieving list of running stores...", false,
                                        "Are you sure you want to cancel?", null);
            _statusForm.ShowDialog(ParentForm);
        }

        private void storeRetrievalCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closing the status form ends the ShowDialog call waiting in the selection handler.
            _statusForm.Close();
            _statusForm.Dispose();
            _statusForm = null;

            // Cleared again here, because the list may have changed while the fetch ran.
            cbStore.Properties.Items.Clear();

            // On failure the combo stays empty and the error text is shown; the Add button keeps
            // its current state.
            if (e.Error != null)
            {
                XtraMessageBox.Show(ParentForm,
                                    "Unable to retrieve the list of running AldaTor stores. " + e.Error.Message,
                                    "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A result that is not a list of strings counts as no stores found.
            List<string> storeNames = e.Result as List<string>;
            if (storeNames != null)
            {
                foreach (string name in storeNames)
                {
                    cbStore.Properties.Items.Add(name);
                }
            }

            // Finding stores selects the first and enables Add; finding none shows a disabled
            // placeholder and disables Add, which only a later fetch that finds stores enables
            // again.
            if (cbStore.Properties.Items.Count > 0)
            {
                cbStore.SelectedIndex = 0;
                cbStore.Enabled = true;
                cbStore.Focus();
                btnAdd.Enabled = true;
            }
            else
            {
                cbStore.Properties.Items.Add("<No stores found>");
                cbStore.SelectedIndex = 0;
                cbStore.Enabled = false;
                btnAdd.Enabled = false;
            }
        }

        private void cbProvider_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Store names belong to the previous provider's connection, so they are cleared when
            // the provider changes.
            cbStore.Properties.Items.Clear();
            // Shows exactly one connection picker, the one matching the provider's index in the
            // combo: 0, 1 or 2.
            switch (cbProvider.SelectedIndex)
            {
                case 0:
                    layoutAwsConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    layoutAzureConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    layoutGoogleConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    break;
                case 1:
                    layoutAwsConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    layoutAzureConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    layoutGoogleConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    break;
                case 2:
                    layoutGoogleConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    layoutAzureConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    layoutAwsConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    break;
                default:
                    XtraMessageBox.Show("Unsupported provider");
                    break;
            }
        }

        private void chkUseSsl_CheckedChanged(object sender, EventArgs e)
        {
            // Secure ports are allowed only with a public gateway, so checking the box forces
            // Public and locks Private until it is unchecked.
            if (chkUseSsl.Checked)
            {
                this.rdoPrivateGateway.Enabled = false;
                this.rdoPublicGateway.Checked = true;
            }
            else
            {
                this.rdoPrivateGateway.Enabled = true;
            }
        }
    }
}

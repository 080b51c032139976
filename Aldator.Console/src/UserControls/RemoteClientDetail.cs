/*
 * Runs a settings tab that chooses whether this client reaches the data store on-premise or in the
 * cloud, and edits the settings for that choice. The constructor receives the remote-store
 * configuration, the store-access collection and the console config, and every handler reads or
 * writes those shared objects directly. After each change the handler redraws either the gateway
 * grid or the store-access list from them. On-premise, gateway add and remove calls go to the
 * remote-store object, and status changes arrive through an event that is subscribed only while
 * the control exists. In the cloud, picking a connection starts a background worker that fetches
 * store names, and Apply builds or updates a store-access entry from the provider fields, keeping
 * at most one entry active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using Aldator.Aws;
using Aldator.Azure;
using Aldator.Console.Aws;
using Aldator.Console.Azure;
using Aldator.Console.GoogleCloud;
using Aldator.GoogleCloud;
using Sydavan.ClientMgt;

namespace Aldator.Console.UserControls
{
    /// <summary>
    /// A single control holds both layouts; cbLocation switches between the on-premise panel and
    /// the cloud panel by changing layout visibility, and both panels stay loaded the whole time.
    /// </summary>
    public class RemoteClientDetail : DetailTab
    {
        /// <summary>
        /// Shared with the caller, not copied; the list box mirrors it, and RefreshStoreAccessList
        /// brings the two back into line after outside changes.
        /// </summary>
        private StoreAccessCollection _storeAccessColl;
        /// <summary>
        /// Supplies the status, management port, SSL flag and gateway list, and raises the
        /// status-changed event that drives UpdateStatus.
        /// </summary>
        private IRemoteStore _remClientConfig;
        private Config _config;
        /// <summary>
        /// Static, so it holds the most recently constructed instance; every constructor call
        /// overwrites it.
        /// </summary>
        public static Control DetailTabControl;
        /// <summary>
        /// Modal progress dialog shown while the store-retrieval worker runs; it is created in
        /// connectionPicker_ConnectionSelected and closed and set to null in
        /// storeRetrievalCompleted.
        /// </summary>
        private frmStatus _statusForm;
        /// <summary>
        /// A new worker is created each time a connection is picked, so handlers are never stacked
        /// on an old instance.
        /// </summary>
        private BackgroundWorker _storeRetrievalWorker;
        private Font _boldFont;

        private IContainer components = null;
        private LayoutControl layoutControl1;
        private LabelControl lblStatusVal;
        private LayoutControlGroup Root;
        private LayoutControlItem layoutControlItem1;
        /// <summary>
        /// Item order matters: index 0 is On-Premise and index 1 is Cloud, and both the panel
        /// switch and OnSelected use those indexes.
        /// </summary>
        private ComboBoxEdit cbLocation;
        private LayoutControlItem layoutControlItem2;
        private LabelControl lblMgtPortVal;
        private LayoutControlItem layoutControlItem3;
        /// <summary>
        /// Holds StoreAccess objects themselves, shown by their StoreName, so list items can be
        /// cast straight back to entries.
        /// </summary>
        private ListBoxControl lvStoreConfigs;
        private LayoutControlGroup pnlOnPremise;
        private LayoutControlGroup pnlCloud;
        private LayoutControlItem layoutControlItem4;
        /// <summary>
        /// Bound directly to the remote-store Gateways collection, with multi-select on so Remove
        /// can delete several rows at once.
        /// </summary>
        private DevExpress.XtraGrid.GridControl gridGateways;
        private GridView gridView1;
        private LayoutControlItem layoutControlItem5;
        private DevExpress.XtraGrid.Columns.GridColumn colIpAddress;
        private DevExpress.XtraGrid.Columns.GridColumn colServerPort;
        private SimpleButton btnRefresh;
        private SimpleButton btnPopulate;
        private SimpleButton btnRemove;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlItem layoutControlItem6;
        private LayoutControlItem layoutControlItem7;
        private LayoutControlItem layoutControlItem8;
        private EmptySpaceItem onPremiseEmptySpace;
        private SpinEdit txtMgtPort;
        private LayoutControlGroup layoutControlGroup2;
        private LayoutControlItem layoutControlItem9;
        private EmptySpaceItem emptySpaceItem3;
        private TextEdit ipGateway;
        private LayoutControlItem layoutControlItem10;
        private EmptySpaceItem emptySpaceItem4;
        private SpinEdit txtSvrPort;
        private LayoutControlItem layoutControlItem11;
        private EmptySpaceItem emptySpaceItem5;
        private EmptySpaceItem emptySpaceItem6;
        private SimpleButton btnSelectStoreAccess;
        private SimpleButton btnRemoveStoreAccess;
        private SimpleButton btnAddStoreAccess;
        private LayoutControlGroup layoutControlGroup3;
        private LayoutControlItem layoutControlItem12;
        private LayoutControlItem layoutControlItem13;
        private LayoutControlItem layoutControlItem14;
        /// <summary>
        /// Index order 0 AWS, 1 Azure, 2 Google is the contract shared by the visibility switch,
        /// Apply and the connection-picked handler.
        /// </summary>
        private ComboBoxEdit cbProvider;
        private LayoutControlItem layoutControlItem15;
        private EmptySpaceItem emptySpaceItem7;
        private AwsConnectionPicker awsConnectionPicker;
        private GoogleConnectionPicker googleConnectionPicker;
        private LayoutControlItem layoutGoogleConnPicker;
        private LayoutControlItem layoutAwsConnPicker;
        private AzureConnectionPicker azureConnectionPicker;
        private LayoutControlItem layoutAzureConnPicker;
        /// <summary>
        /// Its Enabled state also tells Apply whether it is creating a new entry (enabled) or
        /// editing the selected one (disabled).
        /// </summary>
        private ComboBoxEdit cbStore;
        private LayoutControlItem layoutControlItem18;
        /// <summary>
        /// Styled as a radio button and shares RadioGroupIndex 1 with rdoPrivateGateway, so
        /// checking one unchecks the other.
        /// </summary>
        private CheckEdit rdoPublicGateway;
        private CheckEdit rdoPrivateGateway;
        private LayoutControlItem layoutControlItem19;
        private LayoutControlItem layoutControlItem20;
        private CheckEdit chkUseSslOnPremise;
        private LayoutControlItem layoutControlItem16;
        private SimpleButton btnClear;
        private SimpleButton btnAdd;
        private LayoutControlItem layoutControlItem17;
        private LayoutControlItem layoutControlItem21;
        private EmptySpaceItem emptySpaceItem8;
        private CheckEdit chkUseSslCloud;
        private LayoutControlItem layoutControlItem22;
        private SimpleButton btnApplyStoreAccess;
        private LayoutControlItem layoutControlItem23;
        private EmptySpaceItem emptySpaceItem9;
        private EmptySpaceItem emptySpaceItem10;
        private EmptySpaceItem cloudEmptySpace;

        /// <summary>
        /// The three fields must be assigned before UpdateStatus, because UpdateStatus reads the
        /// status and management port from the configuration.
        /// </summary>
        public RemoteClientDetail(IRemoteStore remClientConfig,
            StoreAccessCollection storeAccessColl, Config config)
        {
            InitializeComponent();

            _remClientConfig = remClientConfig;
            _storeAccessColl = storeAccessColl;
            _config = config;

            // Clears the designer's "N/A" placeholders; if the status is not one of the three
            // cases in UpdateStatus, the status label stays empty.
            lblStatusVal.Text = string.Empty;
            lblMgtPortVal.Text = string.Empty;
            // All three pickers receive the same console config object that was passed to this
            // tab.
            awsConnectionPicker.ConsoleConfig = _config;
            azureConnectionPicker.ConsoleConfig = _config;
            googleConnectionPicker.ConsoleConfig = _config;

            // Called directly because the event subscription only starts in OnCreateControl, so
            // the first status must be shown by hand.
            UpdateStatus(remClientConfig);
            DetailTabControl = this;
        }

        /// <summary>
        /// The status handler is unsubscribed here as well as in OnHandleDestroyed; removing a
        /// delegate that is no longer attached does nothing, so both paths can run safely.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                _remClientConfig.RemoteStoreStatusChanged -= Refresh;

                if (_boldFont != null)
                {
                    _boldFont.Dispose();
                    _boldFont = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Periodic poll: it reloads the configuration and rebinds the grid only when the gateway
        /// count differs from the grid's row count. If one gateway is swapped for another and the
        /// count stays the same, the grid does not change until a full refresh. Every exception is
        /// swallowed so a failed poll does not interrupt the console.
        /// </summary>
        public override void AutoRefresh()
        {
            try
            {
                _remClientConfig.Refresh();

                GridView view = gridGateways.MainView as GridView;

                // For example, 3 configured gateways against 2 grid rows triggers a rebind; 3
                // against 3 does not.
                if (_remClientConfig.Gateways.Count != view.DataRowCount)
                {
                    RefreshGatewayListView();
                }
            }
            catch
            {
                // Ignore errors
            }
        }

        /// <summary>
        /// Brings the tab up to date each time it is shown: it reloads the configuration, rebinds
        /// the grid, syncs the Remove button, seeds the add-gateway fields and reconciles the store
        /// list.
        /// </summary>
        public override void OnSelected()
        {
            _remClientConfig.Refresh();
            RefreshGatewayListView();

            // Passing nulls works because the handler ignores its arguments and only inspects the
            // grid's current selection.
            lvGateways_SelectionChanged(null, null);

            txtMgtPort.Text = _remClientConfig.ManagementPort.ToString();
            chkUseSslOnPremise.Checked = _remClientConfig.UseSSL;

            // The server-port field is seeded from the first gateway only; when the list is empty
            // the field keeps whatever value it already had.
            if (_remClientConfig.Gateways.Count > 0)
            {
                txtSvrPort.Text = _remClientConfig.Gateways[0].Port.ToString();
            }

            // When any entry is active, the location moves to index 1 (Cloud). That fires
            // cbLocation_SelectedIndexChanged and shows the cloud panel. With no active entry, the
            // location is left as it is.
            foreach (StoreAccess sa in _storeAccessColl)
            {
                if (sa.IsSelected)
                {
                    cbLocation.SelectedIndex = 1;
                    break;
                }
            }

            RefreshStoreAccessList();
        }

        protected override void OnCreateControl()
        {
            // Subscribed here rather than in the constructor so the handler is attached only while
            // a window handle exists.
            _remClientConfig.RemoteStoreStatusChanged += Refresh;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            _remClientConfig.RemoteStoreStatusChanged -= Refresh;
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Adapts the event's IRemoteStore argument to UpdateStatus; the event passes in the store
        /// whose status changed.
        /// </summary>
        void Refresh(IRemoteStore remClientConfig)
        {
            UpdateStatus(remClientConfig);
        }

        /// <summary>
        /// Populate is enabled only when Connected; Refresh and Add stay enabled for all three
        /// listed statuses, so gateways can still be added while the store is unreachable.
        /// </summary>
        void UpdateStatus(IRemoteStore remClientConfig)
        {
            switch (remClientConfig.Status)
            {
                case StoreStatus.Active:

                    lblStatusVal.Text = "Connected";
                    btnPopulate.Enabled = true;
                    btnRefresh.Enabled = true;
                    btnAdd.Enabled = true;
                    break;

                case StoreStatus.Unknown:

                    lblStatusVal.Text = "Not configured";
                    btnPopulate.Enabled = false;
                    btnRefresh.Enabled = true;
                    btnAdd.Enabled = true;
                    break;

                case StoreStatus.Disconnected:

                    lblStatusVal.Text = "Unable to connect";
                    btnPopulate.Enabled = false;
                    btnRefresh.Enabled = true;
                    btnAdd.Enabled = true;
                    break;
            }

            // The management port is shown for every status, including statuses the switch does
            // not cover.
            lblMgtPortVal.Text = remClientConfig.ManagementPort.ToString();
        }

        void RefreshGatewayListView()
        {
            // Clearing DataSource first makes the grid drop its old binding, so it rebuilds its
            // rows even though the same collection object is assigned again.
            gridGateways.DataSource = null;
            gridGateways.DataSource = _remClientConfig.Gateways;
        }

        /// <summary>
        /// Two-pass reconciliation. First, every collection entry not already in the list box is
        /// appended. Then list items that the collection no longer contains are removed. Entries
        /// already shown keep their position, so the user's selection is disturbed as little as
        /// possible.
        /// </summary>
        private void RefreshStoreAccessList()
        {
            foreach (StoreAccess sConfig in _storeAccessColl)
            {
                bool found = false;

                foreach (StoreAccess displayedStoreConfig in lvStoreConfigs.Items.Cast<StoreAccess>())
                {
                    if (displayedStoreConfig == sConfig )
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    lvStoreConfigs.Items.Add(sConfig);
                }
            }

            // Removals are collected into a separate list first, because removing from Items while
            // it is being enumerated would break the enumeration.
            List<StoreAccess> removeList = new List<StoreAccess>();
            foreach (StoreAccess displayedStoreConfig in lvStoreConfigs.Items.Cast<StoreAccess>())
            {
                if (!_storeAccessColl.Contains(displayedStoreConfig))
                {
                    removeList.Add(displayedStoreConfig);
                }
            }

            foreach (StoreAccess sa in removeList)
            {
                lvStoreConfigs.Items.Remove(sa);
            }
        }

        /// <summary>
        /// Remove is enabled exactly when at least one grid row is selected; the arguments are
        /// never read, so callers may pass nulls.
        /// </summary>
        void lvGateways_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GridView view = gridGateways.MainView as GridView;
            if (view.SelectedRowsCount == 0)
            {
                // No devices are selected
                btnRemove.Enabled = false;
            }
            else
            {
                btnRemove.Enabled = true;
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order: IP address, server port range, server port against
        /// management port, then management port parse. Only the first failing check shows a
        /// message and moves focus. Nothing is written to the configuration until every check
        /// passes. The grid is rebound at the end on every path.
        /// </summary>
        void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                using (new WaitCursorManager(Parent))
                {
                    // First verify all values
                    IPAddress ipAddress;
                    int port;
                    int mgmtPort;
                    // IPAddress.TryParse rejects empty text, so a blank IP field (which the mask
                    // allows) is stopped here.
                    if (!IPAddress.TryParse(ipGateway.Text, out ipAddress))
                    {
                        XtraMessageBox.Show(Properties.Resources.ERR_INVALID_IP_ADDRESS,
                            Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                        ipGateway.Focus();
                    }
                    else if (!int.TryParse(txtSvrPort.Text, out port) ||
                        (port < 1) || (port > 65535))
                    {
                        // Reached when the server port is not an integer or lies outside 1 to
                        // 65535; for example "0" or "70000" end up here.
                        XtraMessageBox.Show(Properties.Resources.ERR_INVALID_PORT,
                            Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                        txtSvrPort.Focus();
                        txtSvrPort.SelectAll();
                    }
                    else if (txtSvrPort.Text == txtMgtPort.Text)
                    {
                        // Compares the raw text, so it runs before the management port is parsed.
                        // With the designer defaults 721 and 720 it passes; entering 720 in both
                        // fields stops here.
                        XtraMessageBox.Show(Properties.Resources.ERR_PORTS_MUST_BE_DIFFERENT,
                            Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                        txtSvrPort.Focus();
                        txtSvrPort.SelectAll();
                    }
                    else if (!int.TryParse(txtMgtPort.Text, out mgmtPort))
                    {
                        // The management port is parsed only after the server-port checks pass, so
                        // a bad management port is reported only once the other fields are valid.
                        XtraMessageBox.Show(Properties.Resources.ERR_INVALID_PORT,
                            Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                        txtMgtPort.Focus();
                        txtMgtPort.SelectAll();
                    }
                    else
                    {
                        // The gateway is added first, then the management port and SSL flag are
                        // set, and Update is called last. If any of these calls throws, the catch
                        // blocks below report it, and the final rebind shows whatever the gateway
                        // list holds at that point.
                        _remClientConfig.Gateways.Add(ipAddress, port);
                        _remClientConfig.ManagementPort = mgmtPort;
                        _remClientConfig.UseSSL = chkUseSslOnPremise.Checked;
                        _remClientConfig.Update();
                        // Only the IP field is cleared, so the ports and SSL flag carry over to
                        // the next gateway entered.
                        ipGateway.Text = string.Empty;
                    }
                }
            }
            catch (CantCompleteCommandException ex)
            {
                XtraMessageBox.Show(ex.Message, Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (GeoServerNotLicensedException ex)
            {
                XtraMessageBox.Show(ex.Message,
                    Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (CantWriteException)
            {
                XtraMessageBox.Show(Properties.Resources.ERR_CANT_WRITE_REMOTE_INFO,
                    Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            catch (CliMgtParameterException ex)
            {
                string errorMsg = null;
                // Turns the rejected parameter into a resource message and moves focus to the
                // field concerned. Values without a case of their own are formatted into the
                // internal-error message.
                switch (ex.BadParameter)
                {
                    case BadParameterErrorValues.ERR_VAL_DUP_GATEWAY:
                        errorMsg = Properties.Resources.ERR_DUPLICATE_GATEWAY;
                        ipGateway.Focus();
                        break;

                    case BadParameterErrorValues.ERR_VAL_BAD_HOST_ID:
                        errorMsg = Properties.Resources.ERR_INVALID_IP_ADDRESS;
                        ipGateway.Focus();
                        break;

                    case BadParameterErrorValues.ERR_VAL_BAD_SVR_PORT:
                        errorMsg = Properties.Resources.ERR_INVALID_PORT;
                        txtSvrPort.Focus();
                        txtSvrPort.SelectAll();
                        break;

                    case BadParameterErrorValues.ERR_VAL_DUP_SSL_SVR_PORT:
                        errorMsg = Properties.Resources.ERR_SSL_SVR_PORT_IN_USE;
                        txtSvrPort.Focus();
                        txtSvrPort.SelectAll();
                        break;

                    case BadParameterErrorValues.ERR_VAL_TOO_MANY_GATEWAYS:
                        errorMsg = Properties.Resources.ERR_TOO_MANY_GATEWAYS;
                        break;

                    default:
                        errorMsg = String.Format(Properties.Resources.ERR_INTERNAL_ERROR, 
                            ex.BadParameter);
                        break;
                }

                XtraMessageBox.Show(errorMsg, Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Any other exception is treated as fatal: the full exception text is shown in a
                // dialog and the application is told to exit.
                InternalErrorDialog dialog = new InternalErrorDialog(ex.ToString());
                dialog.ShowDialog();
                Application.Exit();
            }

            // Runs after success and after every handled error, so the grid always matches the
            // gateway list as it now stands.
            RefreshGatewayListView();
            return;
        }

        /// <summary>
        /// Each selected row handle is turned back into its Gateway and removed by address and
        /// port. If a removal throws partway through, earlier removals remain, later rows are
        /// skipped, and the grid is rebound anyway.
        /// </summary>
        void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                using (new WaitCursorManager(Parent))
                {
                    GridView view = gridGateways.MainView as GridView;
                    foreach (int row in view.GetSelectedRows())
                    {
                        Sydavan.ClientMgt.Gateway gateway = view.GetRow(row) as Sydavan.ClientMgt.Gateway;
                        _remClientConfig.Gateways.Remove(gateway.IPAddress, gateway.Port);
                    }

                    // Redraws the view straight away; the rebind at the end of the method then
                    // reattaches the collection.
                    view.RefreshData();
                }
            }
            catch (CantCompleteCommandException ex)
            {
                XtraMessageBox.Show(ex.Message,
                    Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (GeoServerNotLicensedException ex)
            {
                XtraMessageBox.Show(ex.Message,
                    Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (CantWriteException)
            {
                XtraMessageBox.Show(Properties.Resources.ERR_CANT_WRITE_REMOTE_INFO,
                    Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (CantRemoveGatewayException ex)
            {
                XtraMessageBox.Show(ex.Message,
                    Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (CliMgtParameterException ex)
            {
                string errorMsg = null;
                // Only a duplicate-gateway error gets its own message here; every other parameter
                // code is formatted into the internal-error text.
                if (ex.BadParameter == BadParameterErrorValues.ERR_VAL_DUP_GATEWAY)
                {
                    errorMsg = Properties.Resources.ERR_DUPLICATE_GATEWAY;
                    ipGateway.Focus();
                }
                else
                {
                    errorMsg = String.Format(Properties.Resources.ERR_INTERNAL_ERROR,
                            ex.BadParameter);
                }

                XtraMessageBox.Show(errorMsg, Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                InternalErrorDialog dialog = new InternalErrorDialog(ex.ToString());
                dialog.ShowDialog();
                Application.Exit();
            }

            RefreshGatewayListView();
            return;
        }

        /// <summary>
        /// Reloads both the store configuration and its gateway list before rebinding;
        /// btnPopulate_Click reuses it to show the populated result.
        /// </summary>
        void btnRefresh_Click(object sender, EventArgs e)
        {
            using (new WaitCursorManager(this))
            {
                _remClientConfig.Refresh();
                _remClientConfig.Gateways.Refresh();
                RefreshGatewayListView();
            }
        }

        /// <summary>
        /// Errors from Populate go to ExceptionHandler.DispatchException, and the refresh below
        /// runs whether or not Populate succeeded.
        /// </summary>
        void btnPopulate_Click(object sender, EventArgs e)
        {
            try
            {
                using (new WaitCursorManager(Parent))
                {
                    _remClientConfig.Gateways.Populate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }

            btnRefresh_Click(null, null);
        }

        /// <summary>
        /// Empties the add-gateway fields; btnAdd_Click will then reject the blank IP address until
        /// new values are entered.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            ipGateway.Text = string.Empty;
            txtMgtPort.Text = string.Empty;
            txtSvrPort.Text = string.Empty;
            chkUseSslOnPremise.Checked = false;
        }

        /// <summary>
        /// Each panel is paired with its empty-space item so the layout fills the unused side. Any
        /// other index, such as -1 when the selection is cleared, shows a message and leaves
        /// visibility unchanged.
        /// </summary>
        private void cbLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cbLocation.SelectedIndex)
            {
                case 0: // On-Premises
                    pnlOnPremise.Visibility = LayoutVisibility.Always;
                    onPremiseEmptySpace.Visibility = LayoutVisibility.Always;
                    pnlCloud.Visibility = LayoutVisibility.Never;
                    cloudEmptySpace.Visibility = LayoutVisibility.Never;
                    break;

                case 1: // Cloud
                    pnlOnPremise.Visibility = LayoutVisibility.Never;
                    onPremiseEmptySpace.Visibility = LayoutVisibility.Never;
                    pnlCloud.Visibility = LayoutVisibility.Always;
                    cloudEmptySpace.Visibility = LayoutVisibility.Always;
                    break;

                default:
                    XtraMessageBox.Show("Unsupported location.");
                    break;
            }
        }

        /// <summary>
        /// Shows only the picker for the chosen provider; the index order matches the Items list
        /// set up in InitializeComponent.
        /// </summary>
        private void cboProvider_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cbProvider.SelectedIndex)
            {
                case 0:
                    layoutAwsConnPicker.Visibility = LayoutVisibility.Always;
                    layoutAzureConnPicker.Visibility = LayoutVisibility.Never;
                    layoutGoogleConnPicker.Visibility = LayoutVisibility.Never;
                    break;

                case 1:
                    layoutAwsConnPicker.Visibility = LayoutVisibility.Never;
                    layoutAzureConnPicker.Visibility = LayoutVisibility.Always;
                    layoutGoogleConnPicker.Visibility = LayoutVisibility.Never;
                    break;

                case 2:
                    layoutAwsConnPicker.Visibility = LayoutVisibility.Never;
                    layoutAzureConnPicker.Visibility = LayoutVisibility.Never;
                    layoutGoogleConnPicker.Visibility = LayoutVisibility.Always;
                    break;

                default:
                    XtraMessageBox.Show("Unsupported provider");
                    break;
            }
        }

        /// <summary>
        /// Loads the selected entry into the editor. With nothing selected, every editing control
        /// is disabled and all pickers are cleared. Otherwise the provider is worked out from the
        /// adapter path, and the picker, store name, gateway type and SSL box are filled in from
        /// the entry.
        /// </summary>
        private void lvStoreConfigs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvStoreConfigs.SelectedItems.Count == 0)
            {
                cbProvider.Enabled = false;
                awsConnectionPicker.SelectedConnection = null;
                awsConnectionPicker.Enabled = false;
                googleConnectionPicker.SelectedConnection = null;
                googleConnectionPicker.Enabled = false;
                azureConnectionPicker.SelectedConnection = null;
                azureConnectionPicker.Enabled = false;
                cbStore.Text = string.Empty;
                cbStore.Enabled = false;
                rdoPrivateGateway.Enabled = false;
                rdoPublicGateway.Enabled = false;
                chkUseSslCloud.Checked = false;
                chkUseSslCloud.Enabled = false;
                btnApplyStoreAccess.Enabled = false;
                btnRemoveStoreAccess.Enabled = false;
                btnSelectStoreAccess.Enabled = false;
                return;
            }

            // For an existing entry, the provider combo, the AWS and Azure pickers and the store
            // combo are disabled; the disabled store combo is what makes Apply treat the next save
            // as an update.
            cbProvider.Enabled = false;
            awsConnectionPicker.Enabled = false;
            azureConnectionPicker.Enabled = false;
            cbStore.Enabled = false;

            // Only the first selected item is used. The provider is detected by a case-sensitive
            // substring of WindowsAdapter; for example "AwsAdapter\\sydavan_aws_adapter.exe", as
            // written by Apply, contains "aws".
            StoreAccess storeConfig = lvStoreConfigs.SelectedItems[0] as StoreAccess;

            if (storeConfig.WindowsAdapter.Contains("aws"))
            {
                // Setting SelectedIndex also fires cboProvider_SelectedIndexChanged. The three
                // arguments are read back in the same positions that Apply writes them: access
                // key, secret key, endpoint name.
                cbProvider.SelectedIndex = 0;
                layoutAwsConnPicker.Visibility = LayoutVisibility.Always;
                layoutAzureConnPicker.Visibility = LayoutVisibility.Never;
                AwsConnection awsConnection = new AwsConnection();
                awsConnection.AccessKey = storeConfig.AdapterArguments[0];
                awsConnection.SecretKey = storeConfig.AdapterArguments[1];
                awsConnection.Endpoint = new AwsEndpoint(storeConfig.AdapterArguments[2]);
                awsConnectionPicker.SelectedConnection = awsConnection;
            }
            else if (storeConfig.WindowsAdapter.Contains("azure"))
            {
                // Azure arguments are read as tenant, application and certificate thumbprint,
                // matching the first three values Apply stores.
                cbProvider.SelectedIndex = 1;
                layoutAwsConnPicker.Visibility = LayoutVisibility.Never;
                layoutAzureConnPicker.Visibility = LayoutVisibility.Always;
                Aldator.Azure.AzureConnection connection = new Aldator.Azure.AzureConnection();
                connection.TenantId = storeConfig.AdapterArguments[0];
                connection.ApplicationId = storeConfig.AdapterArguments[1];
                connection.AuthCertificateThumbprint = storeConfig.AdapterArguments[2];
                azureConnectionPicker.SelectedConnection = connection;
            }
            else if (storeConfig.WindowsAdapter.Contains("gcp"))
            {
                cbProvider.SelectedIndex = 2;
                layoutAwsConnPicker.Visibility = LayoutVisibility.Never;
                layoutAzureConnPicker.Visibility = LayoutVisibility.Never;
                layoutGoogleConnPicker.Visibility = LayoutVisibility.Always;
                GoogleConnection connection = new GoogleConnection();
                connection.CredentialsAsString = storeConfig.AdapterArguments[0];
                connection.Zone = storeConfig.AdapterArguments[1];
                googleConnectionPicker.SelectedConnection = connection;
            }
            else
            {
                // An unrecognised adapter clears the provider and returns before the store,
                // gateway type and action buttons are touched.
                cbProvider.SelectedIndex = -1;
                return;
            }

            // The store combo holds only the entry's own name, because an existing entry cannot be
            // pointed at another store from here.
            cbStore.Properties.Items.Clear();
            cbStore.Properties.Items.Add(storeConfig.StoreName);
            cbStore.SelectedIndex = 0;

            rdoPrivateGateway.Enabled = true;
            rdoPublicGateway.Enabled = true;
            // Maps the stored type back to the controls: PrivateOnly checks Private, Public checks
            // Public without SSL, and PublicSsl checks Public with SSL.
            switch (storeConfig.GatewayType)
            {
                case StoreAccessGatewayType.Private:
                    rdoPrivateGateway.Checked = true;
                    chkUseSslCloud.Checked = false;
                    break;
                case StoreAccessGatewayType.Public:
                    rdoPublicGateway.Checked = true;
                    chkUseSslCloud.Checked = false;
                    break;
                case StoreAccessGatewayType.PublicSSL:
                    rdoPublicGateway.Checked = true;
                    chkUseSslCloud.Checked = true;
                    break;
                default:
                    // Any other value throws out of the event handler rather than showing the
                    // entry half-loaded.
                    throw new ApplicationException("Unexpected store access gateway type.");
            }

            btnApplyStoreAccess.Enabled = true;
            btnRemoveStoreAccess.Enabled = true;
            btnSelectStoreAccess.Enabled = true;
            return; 
        }

        /// <summary>
        /// Switches the editor to new-entry mode: the list selection is cleared and the store combo
        /// is enabled, which is the state Apply reads as "create". The store combo stays empty
        /// until a connection is picked and the retrieval fills it. The SSL box is enabled only
        /// when Public is checked, matching rdoPublicGateway_CheckedChanged.
        /// </summary>
        private void btnAddStoreAccess_Click(object sender, EventArgs e)
        {
            lvStoreConfigs.SelectedIndex = -1;
            cbProvider.Enabled = true;
            cbProvider.Focus();
            awsConnectionPicker.Enabled = true;
            googleConnectionPicker.Enabled = true;
            azureConnectionPicker.Enabled = true;

            cbStore.Properties.Items.Clear();
            cbStore.Enabled = true;

            rdoPrivateGateway.Enabled = true;
            rdoPublicGateway.Enabled = true;

            if (rdoPublicGateway.Checked) chkUseSslCloud.Enabled = true;

            btnApplyStoreAccess.Enabled = true;
            return;
        }

        /// <summary>
        /// Saves the editor into a StoreAccess. cbStore.Enabled chooses between creating a new
        /// entry and updating the selected one. The gateway type and provider arguments are then
        /// rebuilt from the controls. New entries are added to both the collection and the list;
        /// existing entries are updated and, if they were active, selected again.
        /// </summary>
        private void btnApplyStoreAccess_Click(object sender, EventArgs e)
        {
            StoreAccess storeConfig = null;
            bool newStoreConfig = false;
            bool activeStoreConfig = false;

            IntPtr tempAdapterArg = IntPtr.Zero;

            try
            {
                if (cbStore.Enabled)
                {
                    newStoreConfig = true;

                    // Duplicates are detected by store name, and this check runs before the
                    // empty-name check.
                    if (_storeAccessColl.Contains(cbStore.Text))
                    {
                        XtraMessageBox.Show(ParentForm,
                            "Cannot add configuration. Access to a store with this name has already been configured.",
                            "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Trim makes a name made only of spaces count as empty.
                    if (cbStore.Text.Trim() == string.Empty)
                    {
                        XtraMessageBox.Show(ParentForm,
                            "Please select a store.",
                            "AldaTor Management Console", MessageBoxButtons.OK);
                        cbStore.Focus();
                        return;
                    }

                    storeConfig = new StoreAccess(cbStore.Text);
                }
                else
                {
                    storeConfig = lvStoreConfigs.SelectedItems[0] as StoreAccess;
                    // Remembers whether the entry was active so it can be selected again after
                    // Update.
                    if (storeConfig.IsSelected) activeStoreConfig = true;
                }

                // Private takes precedence, and SSL only counts together with Public. For example,
                // Public with the SSL box checked gives PublicSsl, and Public alone gives Public.
                if (rdoPrivateGateway.Checked)
                {
                    storeConfig.GatewayType = StoreAccessGatewayType.Private;
                }
                else if (chkUseSslCloud.Checked)
                {
                    storeConfig.GatewayType = StoreAccessGatewayType.PublicSSL;
                }
                else
                {
                    storeConfig.GatewayType = StoreAccessGatewayType.Public;
                }

                // Arguments are rebuilt from scratch so that no values from a previous provider
                // remain in the entry.
                storeConfig.AdapterArguments.Clear();

                if (cbProvider.SelectedIndex == 0) // AWS
                {
                    if (awsConnectionPicker.SelectedConnection == null)
                    {
                        XtraMessageBox.Show(ParentForm,
                            "Please select a connection to the cloud provider.",
                            "AldaTor Management Console", MessageBoxButtons.OK);
                        return;
                    }

                    // The positions 0, 1 and 2 (access key, secret key, endpoint name) are the
                    // ones lvStoreConfigs_SelectedIndexChanged reads back.
                    storeConfig.AdapterArguments.Add(awsConnectionPicker.SelectedConnection.AccessKey);
                    storeConfig.AdapterArguments.Add(awsConnectionPicker.SelectedConnection.SecretKey);
                    storeConfig.AdapterArguments.Add(awsConnectionPicker.SelectedConnection.Endpoint.EndpointName);
                    storeConfig.WindowsAdapter = "AwsAdapter\\sydavan_aws_adapter.exe";
                    storeConfig.LinuxAdapter = "sydavan_aws_adapter.py";  
                }
                else if (cbProvider.SelectedIndex == 1) // Azure
                {
                    if (azureConnectionPicker.SelectedConnection == null)
                    {
                        XtraMessageBox.Show(ParentForm,
                            "Please select a connection to the cloud provider.",
                            "AldaTor Management Console", MessageBoxButtons.OK);
                        return;
                    }

                    // Azure adds the store name as a fourth argument after the three connection
                    // values.
                    storeConfig.AdapterArguments.Add(azureConnectionPicker.SelectedConnection.TenantId);
                    storeConfig.AdapterArguments.Add(azureConnectionPicker.SelectedConnection.ApplicationId);
                    storeConfig.AdapterArguments.Add(azureConnectionPicker.SelectedConnection.AuthCertificateThumbprint);
                    storeConfig.AdapterArguments.Add(cbStore.Text);
                    storeConfig.WindowsAdapter = "AzAdapter\\sydavan_azure_adapter.exe";
                    storeConfig.LinuxAdapter = "null";
                }
                else if (cbProvider.SelectedIndex == 2) // Google
                {
                    if (googleConnectionPicker.SelectedConnection == null)
                    {
                        XtraMessageBox.Show(ParentForm,
                            "Please select a connection to the cloud provider.",
                            "AldaTor Management Console", MessageBoxButtons.OK);
                        return;
                    }

                    // The credentials are turned into ASCII bytes, then base64, then copied to
                    // unmanaged ANSI memory. The pointer goes into LargeParam and is freed in the
                    // finally block, so the entry must use it within this method's Add or Update
                    // call.
                    string encodedCreds = googleConnectionPicker.SelectedConnection.CredentialsAsString;

                    // Credentials has much longer length than fits into standard 512-char config,
                    // so it's stored as a large param 
                    tempAdapterArg = Marshal.StringToHGlobalAnsi(Convert.ToBase64String(Encoding.ASCII.GetBytes(encodedCreds)));

                    storeConfig.AdapterArguments.Add(googleConnectionPicker.SelectedConnection.Zone);
                    // The empty second argument keeps the argument count fixed, while the
                    // credentials travel separately in LargeParam.
                    storeConfig.AdapterArguments.Add(string.Empty);
                    storeConfig.LargeParam = tempAdapterArg;
                    storeConfig.WindowsAdapter = @"GcpAdapter\sydavan_gcp_adapter.exe";
                    storeConfig.LinuxAdapter = "sydavan_gcp_adapter.py";
                }
                else
                {
                    // With no provider selected, nothing is saved; the finally block still runs,
                    // but the refresh after it is skipped.
                    return;
                }

                // A new entry is added to both the collection and the list box and then selected.
                // An existing entry is updated in place, and if it was active, Select is called on
                // it again.
                if (newStoreConfig)
                {
                    _storeAccessColl.Add(storeConfig);
                    lvStoreConfigs.Items.Add(storeConfig);
                    lvStoreConfigs.SelectedItem = storeConfig;
                }
                else
                {
                    storeConfig.Update();

                    if (activeStoreConfig)
                    {
                        storeConfig.Select();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is shown as a message, after which the collection and list are still
                // refreshed.
                XtraMessageBox.Show(ParentForm,
                            exception.Message,
                            "AldaTor Management Console", MessageBoxButtons.OK);
            }
            finally
            {
                // The 'finally' clause makes sure the temp storage is freed no matter the outcome of the work above
                if (tempAdapterArg != IntPtr.Zero)
                {
                    // Clearing the pointer after freeing it makes a repeated free impossible.
                    Marshal.FreeHGlobal(tempAdapterArg);
                    tempAdapterArg = IntPtr.Zero;
                }
            }

            // Reached only when the try block completes or an exception is caught; the early
            // returns above leave the list as it was.
            _storeAccessColl.Refresh();
            lvStoreConfigs.Refresh();
            lvStoreConfigs.Focus();
        }

        /// <summary>
        /// The entry is removed from the collection first; if that throws, the list box keeps the
        /// item, so the two stay consistent.
        /// </summary>
        private void btnRemoveStoreAccess_Click(object sender, EventArgs e)
        {
            if (lvStoreConfigs.SelectedItems.Count == 0)
            {
                return;
            }

            StoreAccess storeConfig = lvStoreConfigs.SelectedItems[0] as StoreAccess;
            try
            {
                _storeAccessColl.Remove(storeConfig);
                lvStoreConfigs.Items.Remove(lvStoreConfigs.SelectedItems[0]);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ParentForm, ex.Message, 
                    "AldaTor Management Console", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// This button is enabled only while an entry is selected (see
        /// lvStoreConfigs_SelectedIndexChanged), and the first selected entry becomes the active
        /// one.
        /// </summary>
        private void btnSelectStoreAccess_Click(object sender, EventArgs e)
        {
            if (lvStoreConfigs.SelectedItems.Count == 0)
            {
                return;
            }

            StoreAccess storeAccess = lvStoreConfigs.SelectedItems[0] as StoreAccess;
            try
            {
                using (new WaitCursorManager(this))
                {
                    // Deselecting every active entry before selecting the new one keeps at most
                    // one entry active.
                    foreach (StoreAccess sa in _storeAccessColl)
                    {
                        if (sa.IsSelected) sa.Deselect();
                    }

                    storeAccess.Select();

                    _storeAccessColl.Refresh();
                    // Redrawing the list lets lvStoreConfigs_DrawItem move the bold style to the
                    // newly active entry.
                    lvStoreConfigs.Refresh();
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ParentForm, ex.Message,
                    "AldaTor Management Console", MessageBoxButtons.OK);
            }

            lvStoreConfigs.Focus();
        }

        /// <summary>
        /// Starts fetching the store names for the picked connection on a worker thread and blocks
        /// behind a modal progress dialog until storeRetrievalCompleted closes it. The worker's
        /// DoWork handler and its input are chosen by the provider index.
        /// </summary>
        private void connectionPicker_ConnectionSelected(object sender, EventArgs e)
        {
            _storeRetrievalWorker = new BackgroundWorker();

            object input = null;

            if (cbProvider.SelectedIndex == 0) // AWS
            {
                // A cleared picker returns before any worker or dialog is started.
                if (awsConnectionPicker.SelectedConnection == null) return;

                _storeRetrievalWorker.DoWork += new DoWorkEventHandler(CloudStores.RetrieveAwsStores);
                input = awsConnectionPicker.SelectedConnection;
            }
            else if (cbProvider.SelectedIndex == 1) // Azure
            {
                if (azureConnectionPicker.SelectedConnection == null) return;

                _storeRetrievalWorker.DoWork += new DoWorkEventHandler(CloudStores.RetrieveAzureStores);
                input = azureConnectionPicker.SelectedConnection;
            }
            else if (cbProvider.SelectedIndex == 2) // Google
            {
                if (googleConnectionPicker.SelectedConnection == null) return;

                _storeRetrievalWorker.DoWork += new DoWorkEventHandler(CloudStores.RetrieveGoogleStores);
                input = googleConnectionPicker.SelectedConnection;
            }

            _storeRetrievalWorker.RunWorkerCompleted += storeRetrievalCompleted;
            // The worker starts before the dialog exists. Its completion is posted to the UI
            // message loop and cannot run until ShowDialog pumps messages, so _statusForm is
            // always set by the time the completion handler runs.
            _storeRetrievalWorker.RunWorkerAsync(input);

            _statusForm = new frmStatus("AldaTor Management Console",
                "Retrieving list of running stores...", false,
                "Are you sure you want to cancel?", null);

            _statusForm.ShowDialog(ParentForm);
        }

        /// <summary>
        /// Closes the progress dialog, then refills the store combo. On error, all three pickers
        /// are cleared so a stale connection cannot be applied. When no names come back, a
        /// placeholder item is shown and both the combo and Apply are disabled.
        /// </summary>
        private void storeRetrievalCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _statusForm.Close();
            _statusForm.Dispose();
            _statusForm = null;

            cbStore.Properties.Items.Clear();

            if (e.Error != null)
            {
                XtraMessageBox.Show(ParentForm,
                    "Unable to retrieve the list of running AldaTor stores. " + e.Error.Message,
                    "AldaTor Management Console",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                awsConnectionPicker.SelectedConnection = null;
                azureConnectionPicker.SelectedConnection = null;
                googleConnectionPicker.SelectedConnection = null;
                return;
            }

            // A result of any other type is treated the same as an empty list.
            List<string> stores = e.Result as List<string>;

            if (stores != null)
            {
                foreach (string store in stores)
                {
                    cbStore.Properties.Items.Add(store);
                }
            }

            // For example, a result of two names selects the first, and enables the combo and
            // Apply for a new entry.
            if (cbStore.Properties.Items.Count > 0)
            {
                cbStore.SelectedIndex = 0;
                cbStore.Enabled = true;
                cbStore.Focus();
                btnApplyStoreAccess.Enabled = true;
            }
            else
            {
                // The placeholder is shown but cannot be applied, because Apply is disabled.
                cbStore.Properties.Items.Add("<No stores found>");
                cbStore.SelectedIndex = 0;
                cbStore.Enabled = false;
                btnApplyStoreAccess.Enabled = false;
            }        
        }

        /// <summary>
        /// Public entry point that receives store-created and store-terminated event arguments and
        /// dispatches on their runtime type. A created store replaces any entry with the same name,
        /// is added with a Public gateway, and becomes the only active entry. A terminated store is
        /// deselected and removed by name. Argument types that are not recognised are ignored.
        /// </summary>
        public void AutoConfigureStoreAccess(object storeAccessInfo)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    if(storeAccessInfo is AwsStoreCreatedEventArgs)
                    {
                        AwsStoreCreatedEventArgs created = (AwsStoreCreatedEventArgs) storeAccessInfo;
                        if (_storeAccessColl.Contains(created.StoreConfiguration.StoreName))
                        {
                            _storeAccessColl.Remove(created.StoreConfiguration.StoreName);
                        }

                        // The AWS arguments follow the same order Apply uses: access key, secret
                        // key, then region system name.
                        StoreAccess sa = new StoreAccess(created.StoreConfiguration.StoreName);
                        sa.GatewayType = StoreAccessGatewayType.Public;
                        sa.AdapterArguments.Add(created.AccessKey);
                        sa.AdapterArguments.Add(created.SecretKey);
                        sa.AdapterArguments.Add(created.RegionEndpoint.SystemName);
                        sa.WindowsAdapter = "AwsAdapter\\sydavan_aws_adapter.exe";
                        sa.LinuxAdapter = "sydavan_aws_adapter.py";

                        _storeAccessColl.Add(sa);

                        foreach (StoreAccess s in _storeAccessColl)
                        {
                            if (s.IsSelected) s.Deselect();
                        }
                        sa.Select();

                        _storeAccessColl.Refresh();
                        RefreshStoreAccessList();
                        lvStoreConfigs.Refresh();
                    }
                    else if(storeAccessInfo is AwsStoreTerminatedEventArgs)
                    {
                        AwsStoreTerminatedEventArgs deleted = (AwsStoreTerminatedEventArgs) storeAccessInfo;

                        // The entry is looked up by name; a missing name ends in the
                        // KeyNotFoundException catch below or in the null return.
                        StoreAccess sa = _storeAccessColl[deleted.StoreName];
                        if (sa == null) return;

                        if (sa.IsSelected) sa.Deselect();

                        _storeAccessColl.Remove(deleted.StoreName);
                        RefreshStoreAccessList();
                    }
                    else if (storeAccessInfo is GoogleStoreCreatedEventArgs)
                    {
                        GoogleStoreCreatedEventArgs created = (GoogleStoreCreatedEventArgs)storeAccessInfo;
                        if (_storeAccessColl.Contains(created.StoreName))
                        {
                            _storeAccessColl.Remove(created.StoreName);
                        }

                        StoreAccess sa = new StoreAccess(created.StoreName);
                        sa.GatewayType = StoreAccessGatewayType.Public;

                        // Builds a path under the user's local application data folder.
                        string TempLocationForGoogleCreds = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            @"AldaTor_Software"
                        );

                        //
                        // The 'finally' clause makes sure this temp file is always deleted no matter
                        // the outcome of the work below
                        //
                        IntPtr tempAdapterArg = IntPtr.Zero;
                        try
                        {
                            // Unlike Apply, the string is copied to unmanaged memory as given,
                            // with no further base64 step.
                            tempAdapterArg = Marshal.StringToHGlobalAnsi(created.EncodedCredsString);

                            sa.AdapterArguments.Add(created.Zone);
                            sa.AdapterArguments.Add(string.Empty);
                            sa.WindowsAdapter = "GcpAdapter\\sydavan_gcp_adapter.exe";
                            sa.LinuxAdapter = "sydavan_gcp_adapter.py";
                            sa.LargeParam = tempAdapterArg;

                            _storeAccessColl.Add(sa);

                            foreach (StoreAccess s in _storeAccessColl)
                            {
                                if (s.IsSelected) s.Deselect();
                            }
                            sa.Select();

                            _storeAccessColl.Refresh();
                            RefreshStoreAccessList();
                            lvStoreConfigs.Refresh();
                        }
                        finally
                        {
                            if (tempAdapterArg != IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(tempAdapterArg);
                                tempAdapterArg = IntPtr.Zero;
                            }

                            if (File.Exists(TempLocationForGoogleCreds))
                            {
                                File.Delete(TempLocationForGoogleCreds);
                            }
                        }
                    }
                    else if (storeAccessInfo is GoogleStoreTerminatedEventArgs)
                    {
                        GoogleStoreTerminatedEventArgs deleted = (GoogleStoreTerminatedEventArgs)storeAccessInfo;

                        StoreAccess sa = _storeAccessColl[deleted.StoreName];
                        if (sa == null) return;

                        if (sa.IsSelected) sa.Deselect();

                        _storeAccessColl.Remove(deleted.StoreName);
                        RefreshStoreAccessList();
                    }
                }
            }
            catch (KeyNotFoundException)
            {
                // This will happen if user changed location (on-prem/cloud) of client machine.
                // There will be no 'active' stores in the store access collection so we just ignore.
            }
            catch (Exception e)
            {
                // Any other failure is reported together with its message, and the collection is
                // left in whatever state the failed step left it.
                XtraMessageBox.Show(ParentForm, "Unable to perform automatic remote client configuration.\r\n" + e.Message,
                    "AldaTor Management Console", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Fires before the location value changes. The collection is reloaded to find the active
        /// entry. Only the Cloud to On-Premise switch with an active entry asks for confirmation,
        /// with No as the default. Yes deselects every entry; No cancels the change, so the combo
        /// stays on Cloud. The comparisons use the literal item text, so the item strings must
        /// match exactly.
        /// </summary>
        private void cbLocation_Properties_EditValueChanging(object sender, ChangingEventArgs e)
        {
            string activeStore = null;

            _storeAccessColl.Refresh();
            foreach (StoreAccess sa in _storeAccessColl)
            {
                if (sa.IsSelected)
                {
                    activeStore = sa.StoreName;
                    break;
                }
            }

            // A switch from On-Premise to Cloud, or a switch with no active entry, passes without
            // a prompt.
            if ((string)e.OldValue == "Cloud" && (string)e.NewValue == "On-Premise" && activeStore != null)
            {
                if (XtraMessageBox.Show(ParentForm,
                    string.Format("Are you sure you want to switch this client machine's selected " +
                    "store away from the '{0}' store?", activeStore),
                    "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    foreach (StoreAccess sa in _storeAccessColl)
                    {
                        if (sa.IsSelected) sa.Deselect();
                    }
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Checking Private unchecks Public through the shared radio group, which disables and
        /// clears the SSL box; PublicSsl is therefore only possible together with Public.
        /// </summary>
        private void rdoPublicGateway_CheckedChanged(object sender, EventArgs e)
        {
            chkUseSslCloud.Enabled = rdoPublicGateway.Checked;
            if (!rdoPublicGateway.Checked) chkUseSslCloud.Checked = false;
        }

        /// <summary>
        /// Draws the active entry in bold; the bold Font is created once from the current
        /// appearance and reused for later draws.
        /// </summary>
        void lvStoreConfigs_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if ((e.Item as StoreAccess).IsSelected)
            {
                if (_boldFont == null) _boldFont = new Font(e.Appearance.Font, FontStyle.Bold);
                e.Appearance.Font = _boldFont;
            }
        }

        /// <summary>
        /// Builds the layout, binds controls to layout items and wires the event handlers, with
        /// BeginInit and EndInit around the configuration. The initial state comes from here:
        /// location On-Premise, provider Amazon EC2, management port 720, server port 721, Public
        /// gateway checked, and the cloud panel, Azure picker and Google picker hidden.
        /// </summary>
        private void InitializeComponent()
        {
            layoutControl1 = new LayoutControl();
            btnApplyStoreAccess = new SimpleButton();
            chkUseSslCloud = new CheckEdit();
            btnClear = new SimpleButton();
            btnAdd = new SimpleButton();
            chkUseSslOnPremise = new CheckEdit();
            rdoPublicGateway = new CheckEdit();
            rdoPrivateGateway = new CheckEdit();
            cbStore = new ComboBoxEdit();
            azureConnectionPicker = new AzureConnectionPicker();
            awsConnectionPicker = new AwsConnectionPicker();
            googleConnectionPicker = new GoogleConnectionPicker();
            cbProvider = new ComboBoxEdit();
            btnSelectStoreAccess = new SimpleButton();
            btnRemoveStoreAccess = new SimpleButton();
            btnAddStoreAccess = new SimpleButton();
            txtSvrPort = new SpinEdit();
            ipGateway = new TextEdit();
            txtMgtPort = new SpinEdit();
            btnRefresh = new SimpleButton();
            btnPopulate = new SimpleButton();
            btnRemove = new SimpleButton();
            gridGateways = new DevExpress.XtraGrid.GridControl();
            gridView1 = new GridView();
            colIpAddress = new DevExpress.XtraGrid.Columns.GridColumn();
            colServerPort = new DevExpress.XtraGrid.Columns.GridColumn();
            lvStoreConfigs = new ListBoxControl();
            lblMgtPortVal = new LabelControl();
            cbLocation = new ComboBoxEdit();
            lblStatusVal = new LabelControl();
            Root = new LayoutControlGroup();
            layoutControlItem1 = new LayoutControlItem();
            pnlOnPremise = new LayoutControlGroup();
            layoutControlItem3 = new LayoutControlItem();
            layoutControlGroup1 = new LayoutControlGroup();
            layoutControlItem5 = new LayoutControlItem();
            layoutControlItem6 = new LayoutControlItem();
            layoutControlItem7 = new LayoutControlItem();
            layoutControlItem8 = new LayoutControlItem();
            layoutControlGroup2 = new LayoutControlGroup();
            layoutControlItem9 = new LayoutControlItem();
            emptySpaceItem3 = new EmptySpaceItem();
            layoutControlItem10 = new LayoutControlItem();
            emptySpaceItem4 = new EmptySpaceItem();
            layoutControlItem11 = new LayoutControlItem();
            emptySpaceItem5 = new EmptySpaceItem();
            layoutControlItem16 = new LayoutControlItem();
            layoutControlItem17 = new LayoutControlItem();
            layoutControlItem21 = new LayoutControlItem();
            emptySpaceItem9 = new EmptySpaceItem();
            pnlCloud = new LayoutControlGroup();
            layoutControlGroup3 = new LayoutControlGroup();
            layoutControlItem4 = new LayoutControlItem();
            layoutControlItem12 = new LayoutControlItem();
            layoutControlItem13 = new LayoutControlItem();
            layoutControlItem14 = new LayoutControlItem();
            layoutControlItem15 = new LayoutControlItem();
            emptySpaceItem7 = new EmptySpaceItem();
            layoutAwsConnPicker = new LayoutControlItem();
            layoutAzureConnPicker = new LayoutControlItem();
            layoutControlItem18 = new LayoutControlItem();
            layoutControlItem19 = new LayoutControlItem();
            layoutControlItem20 = new LayoutControlItem();
            layoutControlItem22 = new LayoutControlItem();
            layoutControlItem23 = new LayoutControlItem();
            emptySpaceItem8 = new EmptySpaceItem();
            layoutGoogleConnPicker = new LayoutControlItem();
            onPremiseEmptySpace = new EmptySpaceItem();
            emptySpaceItem6 = new EmptySpaceItem();
            cloudEmptySpace = new EmptySpaceItem();
            layoutControlItem2 = new LayoutControlItem();
            emptySpaceItem10 = new EmptySpaceItem();
            ((ISupportInitialize)(layoutControl1)).BeginInit();
            layoutControl1.SuspendLayout();
            ((ISupportInitialize)(chkUseSslCloud.Properties)).BeginInit();
            ((ISupportInitialize)(chkUseSslOnPremise.Properties)).BeginInit();
            ((ISupportInitialize)(rdoPublicGateway.Properties)).BeginInit();
            ((ISupportInitialize)(rdoPrivateGateway.Properties)).BeginInit();
            ((ISupportInitialize)(cbStore.Properties)).BeginInit();
            ((ISupportInitialize)(cbProvider.Properties)).BeginInit();
            ((ISupportInitialize)(txtSvrPort.Properties)).BeginInit();
            ((ISupportInitialize)(ipGateway.Properties)).BeginInit();
            ((ISupportInitialize)(txtMgtPort.Properties)).BeginInit();
            ((ISupportInitialize)(gridGateways)).BeginInit();
            ((ISupportInitialize)(gridView1)).BeginInit();
            ((ISupportInitialize)(lvStoreConfigs)).BeginInit();
            ((ISupportInitialize)(cbLocation.Properties)).BeginInit();
            ((ISupportInitialize)(Root)).BeginInit();
            ((ISupportInitialize)(layoutControlItem1)).BeginInit();
            ((ISupportInitialize)(pnlOnPremise)).BeginInit();
            ((ISupportInitialize)(layoutControlItem3)).BeginInit();
            ((ISupportInitialize)(layoutControlGroup1)).BeginInit();
            ((ISupportInitialize)(layoutControlItem5)).BeginInit();
            ((ISupportInitialize)(layoutControlItem6)).BeginInit();
            ((ISupportInitialize)(layoutControlItem7)).BeginInit();
            ((ISupportInitialize)(layoutControlItem8)).BeginInit();
            ((ISupportInitialize)(layoutControlGroup2)).BeginInit();
            ((ISupportInitialize)(layoutControlItem9)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem3)).BeginInit();
            ((ISupportInitialize)(layoutControlItem10)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem4)).BeginInit();
            ((ISupportInitialize)(layoutControlItem11)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem5)).BeginInit();
            ((ISupportInitialize)(layoutControlItem16)).BeginInit();
            ((ISupportInitialize)(layoutControlItem17)).BeginInit();
            ((ISupportInitialize)(layoutControlItem21)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem9)).BeginInit();
            ((ISupportInitialize)(pnlCloud)).BeginInit();
            ((ISupportInitialize)(layoutControlGroup3)).BeginInit();
            ((ISupportInitialize)(layoutControlItem4)).BeginInit();
            ((ISupportInitialize)(layoutControlItem12)).BeginInit();
            ((ISupportInitialize)(layoutControlItem13)).BeginInit();
            ((ISupportInitialize)(layoutControlItem14)).BeginInit();
            ((ISupportInitialize)(layoutControlItem15)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem7)).BeginInit();
            ((ISupportInitialize)(layoutAwsConnPicker)).BeginInit();
            ((ISupportInitialize)(layoutAzureConnPicker)).BeginInit();
            ((ISupportInitialize)(layoutControlItem18)).BeginInit();
            ((ISupportInitialize)(layoutControlItem19)).BeginInit();
            ((ISupportInitialize)(layoutControlItem20)).BeginInit();
            ((ISupportInitialize)(layoutControlItem22)).BeginInit();
            ((ISupportInitialize)(layoutControlItem23)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem8)).BeginInit();
            ((ISupportInitialize)(layoutGoogleConnPicker)).BeginInit();
            ((ISupportInitialize)(onPremiseEmptySpace)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem6)).BeginInit();
            ((ISupportInitialize)(cloudEmptySpace)).BeginInit();
            ((ISupportInitialize)(layoutControlItem2)).BeginInit();
            ((ISupportInitialize)(emptySpaceItem10)).BeginInit();
            SuspendLayout();
            // 
            // layoutControl1
            // 
            layoutControl1.AllowCustomization = false;
            layoutControl1.Controls.Add(btnApplyStoreAccess);
            layoutControl1.Controls.Add(chkUseSslCloud);
            layoutControl1.Controls.Add(btnClear);
            layoutControl1.Controls.Add(btnAdd);
            layoutControl1.Controls.Add(chkUseSslOnPremise);
            layoutControl1.Controls.Add(rdoPublicGateway);
            layoutControl1.Controls.Add(rdoPrivateGateway);
            layoutControl1.Controls.Add(cbStore);
            layoutControl1.Controls.Add(azureConnectionPicker);
            layoutControl1.Controls.Add(awsConnectionPicker);
            layoutControl1.Controls.Add(googleConnectionPicker);
            layoutControl1.Controls.Add(cbProvider);
            layoutControl1.Controls.Add(btnSelectStoreAccess);
            layoutControl1.Controls.Add(btnRemoveStoreAccess);
            layoutControl1.Controls.Add(btnAddStoreAccess);
            layoutControl1.Controls.Add(txtSvrPort);
            layoutControl1.Controls.Add(ipGateway);
            layoutControl1.Controls.Add(txtMgtPort);
            layoutControl1.Controls.Add(btnRefresh);
            layoutControl1.Controls.Add(btnPopulate);
            layoutControl1.Controls.Add(btnRemove);
            layoutControl1.Controls.Add(gridGateways);
            layoutControl1.Controls.Add(lvStoreConfigs);
            layoutControl1.Controls.Add(lblMgtPortVal);
            layoutControl1.Controls.Add(cbLocation);
            layoutControl1.Controls.Add(lblStatusVal);
            layoutControl1.Dock = DockStyle.Fill;
            layoutControl1.Location = new Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(893, 85, 845, 697);
            layoutControl1.Root = Root;
            layoutControl1.Size = new Size(813, 1066);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // btnApplyStoreAccess
            // 
            btnApplyStoreAccess.Location = new Point(308, 925);
            btnApplyStoreAccess.Name = "btnApplyStoreAccess";
            btnApplyStoreAccess.Size = new Size(129, 28);
            btnApplyStoreAccess.StyleController = layoutControl1;
            btnApplyStoreAccess.TabIndex = 36;
            btnApplyStoreAccess.Text = "Apply";
            btnApplyStoreAccess.Click += new EventHandler(btnApplyStoreAccess_Click);
            // 
            // chkUseSslCloud
            // 
            chkUseSslCloud.Location = new Point(308, 897);
            chkUseSslCloud.Name = "chkUseSslCloud";
            chkUseSslCloud.Properties.Caption = "Use secure ports";
            chkUseSslCloud.Size = new Size(387, 22);
            chkUseSslCloud.StyleController = layoutControl1;
            chkUseSslCloud.TabIndex = 35;
            // 
            // btnClear
            // 
            btnClear.Location = new Point(130, 649);
            btnClear.Name = "btnClear";
            btnClear.Size = new Size(92, 28);
            btnClear.StyleController = layoutControl1;
            btnClear.TabIndex = 34;
            btnClear.Text = "Clear";
            btnClear.Click += new EventHandler(btnClear_Click);
            // 
            // btnAdd
            // 
            btnAdd.Location = new Point(32, 649);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(92, 28);
            btnAdd.StyleController = layoutControl1;
            btnAdd.TabIndex = 33;
            btnAdd.Text = "Add";
            btnAdd.Click += new EventHandler(btnAdd_Click);
            // 
            // chkUseSslOnPremise
            // 
            chkUseSslOnPremise.Location = new Point(32, 621);
            chkUseSslOnPremise.Name = "chkUseSslOnPremise";
            chkUseSslOnPremise.Properties.Caption = "Use secure ports";
            chkUseSslOnPremise.Size = new Size(254, 22);
            chkUseSslOnPremise.StyleController = layoutControl1;
            chkUseSslOnPremise.TabIndex = 32;
            // 
            // rdoPublicGateway
            // 
            rdoPublicGateway.EditValue = true;
            rdoPublicGateway.Location = new Point(516, 869);
            rdoPublicGateway.Name = "rdoPublicGateway";
            rdoPublicGateway.Properties.Caption = "Public (Gateway)";
            rdoPublicGateway.Properties.CheckBoxOptions.Style = CheckBoxStyle.SvgRadio1;
            rdoPublicGateway.Properties.RadioGroupIndex = 1;
            rdoPublicGateway.Size = new Size(179, 22);
            rdoPublicGateway.StyleController = layoutControl1;
            rdoPublicGateway.TabIndex = 31;
            rdoPublicGateway.CheckedChanged += new EventHandler(rdoPublicGateway_CheckedChanged);
            // 
            // rdoPrivateGateway
            // 
            rdoPrivateGateway.Location = new Point(448, 869);
            rdoPrivateGateway.Name = "rdoPrivateGateway";
            rdoPrivateGateway.Properties.Caption = "Private";
            rdoPrivateGateway.Properties.CheckBoxOptions.Style = CheckBoxStyle.SvgRadio1;
            rdoPrivateGateway.Properties.RadioGroupIndex = 1;
            rdoPrivateGateway.Size = new Size(62, 22);
            rdoPrivateGateway.StyleController = layoutControl1;
            rdoPrivateGateway.TabIndex = 30;
            rdoPrivateGateway.TabStop = false;
            // 
            // cbStore
            // 
            cbStore.Location = new Point(448, 835);
            cbStore.Name = "cbStore";
            cbStore.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            cbStore.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbStore.Size = new Size(247, 28);
            cbStore.StyleController = layoutControl1;
            cbStore.TabIndex = 29;
            // 
            // azureConnectionPicker
            // 
            azureConnectionPicker.ConsoleConfig = null;
            azureConnectionPicker.Location = new Point(448, 767);
            azureConnectionPicker.Name = "azureConnectionPicker";
            azureConnectionPicker.SelectedConnection = null;
            azureConnectionPicker.Size = new Size(247, 28);
            azureConnectionPicker.TabIndex = 28;
            azureConnectionPicker.ConnectionSelected += new EventHandler<EventArgs>(connectionPicker_ConnectionSelected);
            // 
            // awsConnectionPicker
            // 
            awsConnectionPicker.ConsoleConfig = null;
            awsConnectionPicker.Location = new Point(448, 733);
            awsConnectionPicker.Name = "awsConnectionPicker";
            awsConnectionPicker.SelectedConnection = null;
            awsConnectionPicker.Size = new Size(247, 28);
            awsConnectionPicker.TabIndex = 27;
            awsConnectionPicker.ConnectionSelected += new EventHandler<EventArgs>(connectionPicker_ConnectionSelected);
            // 
            // googleConnectionPicker
            // 
            googleConnectionPicker.ConsoleConfig = null;
            googleConnectionPicker.Location = new Point(448, 801);
            googleConnectionPicker.Name = "googleConnectionPicker";
            googleConnectionPicker.SelectedConnection = null;
            googleConnectionPicker.Size = new Size(247, 28);
            googleConnectionPicker.TabIndex = 27;
            googleConnectionPicker.ConnectionSelected += new EventHandler<EventArgs>(connectionPicker_ConnectionSelected);
            // 
            // cbProvider
            // 
            cbProvider.EditValue = "Amazon EC2";
            cbProvider.Location = new Point(448, 699);
            cbProvider.Name = "cbProvider";
            cbProvider.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            cbProvider.Properties.Items.AddRange(new object[] {
                "Amazon EC2",
                "Microsoft Azure",
                "Google Cloud Platform"});
            cbProvider.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbProvider.Size = new Size(247, 28);
            cbProvider.StyleController = layoutControl1;
            cbProvider.TabIndex = 26;
            cbProvider.SelectedIndexChanged += new EventHandler(cboProvider_SelectedIndexChanged);
            // 
            // btnSelectStoreAccess
            // 
            btnSelectStoreAccess.Location = new Point(32, 1006);
            btnSelectStoreAccess.Name = "btnSelectStoreAccess";
            btnSelectStoreAccess.Size = new Size(254, 28);
            btnSelectStoreAccess.StyleController = layoutControl1;
            btnSelectStoreAccess.TabIndex = 25;
            btnSelectStoreAccess.Text = "Select as Active";
            btnSelectStoreAccess.Click += new EventHandler(btnSelectStoreAccess_Click);
            // 
            // btnRemoveStoreAccess
            // 
            btnRemoveStoreAccess.Location = new Point(155, 972);
            btnRemoveStoreAccess.Name = "btnRemoveStoreAccess";
            btnRemoveStoreAccess.Size = new Size(131, 28);
            btnRemoveStoreAccess.StyleController = layoutControl1;
            btnRemoveStoreAccess.TabIndex = 24;
            btnRemoveStoreAccess.Text = "Remove";
            btnRemoveStoreAccess.Click += new EventHandler(btnRemoveStoreAccess_Click);
            // 
            // btnAddStoreAccess
            // 
            btnAddStoreAccess.Location = new Point(32, 972);
            btnAddStoreAccess.Name = "btnAddStoreAccess";
            btnAddStoreAccess.Size = new Size(117, 28);
            btnAddStoreAccess.StyleController = layoutControl1;
            btnAddStoreAccess.TabIndex = 23;
            btnAddStoreAccess.Text = "Add";
            btnAddStoreAccess.Click += new EventHandler(btnAddStoreAccess_Click);
            // 
            // txtSvrPort
            // 
            txtSvrPort.EditValue = new decimal(new int[] { 721, 0, 0, 0 });
            txtSvrPort.Location = new Point(172, 587);
            txtSvrPort.Name = "txtSvrPort";
            txtSvrPort.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Default;
            txtSvrPort.Properties.IsFloatValue = false;
            txtSvrPort.Properties.MaskSettings.Set("mask", "d");
            txtSvrPort.Properties.MaxValue = new decimal(new int[] { 65535, 0, 0, 0 });
            txtSvrPort.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            txtSvrPort.Size = new Size(50, 28);
            txtSvrPort.StyleController = layoutControl1;
            txtSvrPort.TabIndex = 22;
            // 
            // ipGateway
            // 
            ipGateway.CausesValidation = false;
            ipGateway.Location = new Point(172, 553);
            ipGateway.Name = "ipGateway";
            ipGateway.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            ipGateway.Properties.MaskSettings.Set("MaskManagerSignature", "isOptimistic=False");
            ipGateway.Properties.MaskSettings.Set("mask", "(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))");
            ipGateway.Properties.MaskSettings.Set("allowBlankInput", true);
            ipGateway.Size = new Size(104, 28);
            ipGateway.StyleController = layoutControl1;
            ipGateway.TabIndex = 21;
            // 
            // txtMgtPort
            // 
            txtMgtPort.EditValue = new decimal(new int[] { 720, 0, 0, 0 });
            txtMgtPort.Location = new Point(172, 519);
            txtMgtPort.Name = "txtMgtPort";
            txtMgtPort.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Default;
            txtMgtPort.Properties.IsFloatValue = false;
            txtMgtPort.Properties.MaskSettings.Set("mask", "d");
            txtMgtPort.Properties.MaxValue = new decimal(new int[] { 65535, 0, 0, 0 });
            txtMgtPort.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            txtMgtPort.Size = new Size(50, 28);
            txtMgtPort.StyleController = layoutControl1;
            txtMgtPort.TabIndex = 20;
            // 
            // btnRefresh
            // 
            btnRefresh.Location = new Point(205, 426);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new Size(81, 28);
            btnRefresh.StyleController = layoutControl1;
            btnRefresh.TabIndex = 11;
            btnRefresh.Text = "Refresh";
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            // 
            // btnPopulate
            // 
            btnPopulate.Location = new Point(119, 426);
            btnPopulate.Name = "btnPopulate";
            btnPopulate.Size = new Size(80, 28);
            btnPopulate.StyleController = layoutControl1;
            btnPopulate.TabIndex = 10;
            btnPopulate.Text = "Populate";
            btnPopulate.Click += new EventHandler(btnPopulate_Click);
            // 
            // btnRemove
            // 
            btnRemove.Location = new Point(32, 426);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new Size(81, 28);
            btnRemove.StyleController = layoutControl1;
            btnRemove.TabIndex = 9;
            btnRemove.Text = "Remove";
            btnRemove.Click += new EventHandler(btnRemove_Click);
            // 
            // gridGateways
            // 
            gridGateways.Location = new Point(32, 154);
            gridGateways.MainView = gridView1;
            gridGateways.Name = "gridGateways";
            gridGateways.Size = new Size(254, 266);
            gridGateways.TabIndex = 8;
            gridGateways.ViewCollection.AddRange(new BaseView[] {
                gridView1});
            // 
            // gridView1
            // 
            gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                colIpAddress,
                colServerPort});
            gridView1.FocusRectStyle = DrawFocusRectStyle.None;
            gridView1.GridControl = gridGateways;
            gridView1.Name = "gridView1";
            gridView1.OptionsCustomization.AllowColumnMoving = false;
            gridView1.OptionsCustomization.AllowFilter = false;
            gridView1.OptionsCustomization.AllowGroup = false;
            gridView1.OptionsCustomization.AllowQuickHideColumns = false;
            gridView1.OptionsCustomization.AllowSort = false;
            gridView1.OptionsFind.AllowFindPanel = false;
            gridView1.OptionsMenu.EnableColumnMenu = false;
            gridView1.OptionsMenu.EnableFooterMenu = false;
            gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView1.OptionsSelection.MultiSelect = true;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.OptionsView.ShowIndicator = false;
            gridView1.SelectionChanged += new SelectionChangedEventHandler(lvGateways_SelectionChanged);
            // 
            // colIpAddress
            // 
            colIpAddress.Caption = "IP Address";
            colIpAddress.FieldName = "IPAddress";
            colIpAddress.Name = "colIpAddress";
            colIpAddress.OptionsColumn.AllowEdit = false;
            colIpAddress.Visible = true;
            colIpAddress.VisibleIndex = 0;
            // 
            // colServerPort
            // 
            colServerPort.AppearanceCell.Options.UseTextOptions = true;
            colServerPort.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            colServerPort.Caption = "Server Port";
            colServerPort.FieldName = "Port";
            colServerPort.Name = "colServerPort";
            colServerPort.OptionsColumn.AllowEdit = false;
            colServerPort.Visible = true;
            colServerPort.VisibleIndex = 1;
            // 
            // lvStoreConfigs
            // 
            lvStoreConfigs.DisplayMember = "StoreName";
            lvStoreConfigs.Location = new Point(32, 742);
            lvStoreConfigs.Name = "lvStoreConfigs";
            lvStoreConfigs.Size = new Size(254, 224);
            lvStoreConfigs.StyleController = layoutControl1;
            lvStoreConfigs.TabIndex = 7;
            lvStoreConfigs.DrawItem += new ListBoxDrawItemEventHandler(lvStoreConfigs_DrawItem);
            lvStoreConfigs.SelectedIndexChanged += new EventHandler(lvStoreConfigs_SelectedIndexChanged);
            // 
            // lblMgtPortVal
            // 
            lblMgtPortVal.Location = new Point(155, 89);
            lblMgtPortVal.Name = "lblMgtPortVal";
            lblMgtPortVal.Size = new Size(18, 13);
            lblMgtPortVal.StyleController = layoutControl1;
            lblMgtPortVal.TabIndex = 6;
            lblMgtPortVal.Text = "N/A";
            // 
            // cbLocation
            // 
            cbLocation.EditValue = "On-Premise";
            cbLocation.Location = new Point(156, 48);
            cbLocation.Name = "cbLocation";
            cbLocation.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            cbLocation.Properties.Items.AddRange(new object[] {
                "On-Premise",
                "Cloud"});
            cbLocation.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbLocation.Properties.EditValueChanging += new ChangingEventHandler(cbLocation_Properties_EditValueChanging);
            cbLocation.Size = new Size(146, 28);
            cbLocation.StyleController = layoutControl1;
            cbLocation.TabIndex = 5;
            cbLocation.SelectedIndexChanged += new EventHandler(cbLocation_SelectedIndexChanged);
            // 
            // lblStatusVal
            // 
            lblStatusVal.Location = new Point(156, 18);
            lblStatusVal.Name = "lblStatusVal";
            lblStatusVal.Size = new Size(144, 18);
            lblStatusVal.StyleController = layoutControl1;
            lblStatusVal.TabIndex = 4;
            lblStatusVal.Text = "N/A";
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new BaseLayoutItem[] {
                layoutControlItem1,
                pnlOnPremise,
                pnlCloud,
                onPremiseEmptySpace,
                emptySpaceItem6,
                cloudEmptySpace,
                layoutControlItem2});
            Root.Name = "Root";
            Root.Size = new Size(813, 1066);
            Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = lblStatusVal;
            layoutControlItem1.Location = new Point(0, 0);
            layoutControlItem1.MinSize = new Size(134, 23);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 5, 5, 5);
            layoutControlItem1.Size = new Size(292, 28);
            layoutControlItem1.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem1.Text = "Connection Status:";
            layoutControlItem1.TextSize = new Size(124, 13);
            // 
            // pnlOnPremise
            // 
            pnlOnPremise.GroupBordersVisible = false;
            pnlOnPremise.Items.AddRange(new BaseLayoutItem[] {
                layoutControlItem3,
                layoutControlGroup1,
                layoutControlGroup2});
            pnlOnPremise.Location = new Point(0, 70);
            pnlOnPremise.Name = "pnlOnPremise";
            pnlOnPremise.Size = new Size(292, 613);
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = lblMgtPortVal;
            layoutControlItem3.Location = new Point(0, 0);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 6, 6);
            layoutControlItem3.Size = new Size(292, 25);
            layoutControlItem3.Text = "Management Port:";
            layoutControlItem3.TextSize = new Size(124, 13);
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
                layoutControlItem5,
                layoutControlItem6,
                layoutControlItem7,
                layoutControlItem8});
            layoutControlGroup1.Location = new Point(0, 25);
            layoutControlGroup1.Name = "layoutControlGroup1";
            layoutControlGroup1.Size = new Size(292, 365);
            layoutControlGroup1.Text = "Gateways";
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = gridGateways;
            layoutControlItem5.Location = new Point(0, 0);
            layoutControlItem5.MinSize = new Size(106, 200);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new Size(260, 272);
            layoutControlItem5.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem5.TextSize = new Size(0, 0);
            layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            layoutControlItem6.Control = btnRemove;
            layoutControlItem6.Location = new Point(0, 272);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.Size = new Size(87, 34);
            layoutControlItem6.TextSize = new Size(0, 0);
            layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            layoutControlItem7.Control = btnPopulate;
            layoutControlItem7.Location = new Point(87, 272);
            layoutControlItem7.Name = "layoutControlItem7";
            layoutControlItem7.Size = new Size(86, 34);
            layoutControlItem7.TextSize = new Size(0, 0);
            layoutControlItem7.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            layoutControlItem8.Control = btnRefresh;
            layoutControlItem8.Location = new Point(173, 272);
            layoutControlItem8.Name = "layoutControlItem8";
            layoutControlItem8.Size = new Size(87, 34);
            layoutControlItem8.TextSize = new Size(0, 0);
            layoutControlItem8.TextVisible = false;
            // 
            // layoutControlGroup2
            // 
            layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] {
                layoutControlItem9,
                emptySpaceItem3,
                layoutControlItem10,
                emptySpaceItem4,
                layoutControlItem11,
                emptySpaceItem5,
                layoutControlItem16,
                layoutControlItem17,
                layoutControlItem21,
                emptySpaceItem9});
            layoutControlGroup2.Location = new Point(0, 390);
            layoutControlGroup2.Name = "layoutControlGroup2";
            layoutControlGroup2.Size = new Size(292, 223);
            layoutControlGroup2.Text = "Add New Gateway";
            // 
            // layoutControlItem9
            // 
            layoutControlItem9.Control = txtMgtPort;
            layoutControlItem9.CustomizationFormText = "Management Port";
            layoutControlItem9.Location = new Point(0, 0);
            layoutControlItem9.Name = "layoutControlItem9";
            layoutControlItem9.Size = new Size(196, 34);
            layoutControlItem9.Text = "Management Port:";
            layoutControlItem9.TextSize = new Size(124, 13);
            // 
            // emptySpaceItem3
            // 
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new Point(196, 0);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new Size(64, 34);
            emptySpaceItem3.TextSize = new Size(0, 0);
            // 
            // layoutControlItem10
            // 
            layoutControlItem10.Control = ipGateway;
            layoutControlItem10.Location = new Point(0, 34);
            layoutControlItem10.MaxSize = new Size(0, 34);
            layoutControlItem10.MinSize = new Size(250, 34);
            layoutControlItem10.Name = "layoutControlItem10";
            layoutControlItem10.Size = new Size(250, 34);
            layoutControlItem10.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem10.Text = "IP Address:";
            layoutControlItem10.TextSize = new Size(124, 13);
            // 
            // emptySpaceItem4
            // 
            emptySpaceItem4.AllowHotTrack = false;
            emptySpaceItem4.Location = new Point(250, 34);
            emptySpaceItem4.Name = "emptySpaceItem4";
            emptySpaceItem4.Size = new Size(10, 34);
            emptySpaceItem4.TextSize = new Size(0, 0);
            // 
            // layoutControlItem11
            // 
            layoutControlItem11.Control = txtSvrPort;
            layoutControlItem11.Location = new Point(0, 68);
            layoutControlItem11.Name = "layoutControlItem11";
            layoutControlItem11.Size = new Size(196, 34);
            layoutControlItem11.Text = "Server Port:";
            layoutControlItem11.TextSize = new Size(124, 13);
            // 
            // emptySpaceItem5
            // 
            emptySpaceItem5.AllowHotTrack = false;
            emptySpaceItem5.Location = new Point(196, 68);
            emptySpaceItem5.Name = "emptySpaceItem5";
            emptySpaceItem5.Size = new Size(64, 34);
            emptySpaceItem5.TextSize = new Size(0, 0);
            // 
            // layoutControlItem16
            // 
            layoutControlItem16.Control = chkUseSslOnPremise;
            layoutControlItem16.Location = new Point(0, 102);
            layoutControlItem16.Name = "layoutControlItem16";
            layoutControlItem16.Size = new Size(260, 28);
            layoutControlItem16.Text = "Use secure ports";
            layoutControlItem16.TextSize = new Size(0, 0);
            layoutControlItem16.TextVisible = false;
            // 
            // layoutControlItem17
            // 
            layoutControlItem17.Control = btnAdd;
            layoutControlItem17.Location = new Point(0, 130);
            layoutControlItem17.Name = "layoutControlItem17";
            layoutControlItem17.Size = new Size(98, 34);
            layoutControlItem17.TextSize = new Size(0, 0);
            layoutControlItem17.TextVisible = false;
            // 
            // layoutControlItem21
            // 
            layoutControlItem21.Control = btnClear;
            layoutControlItem21.Location = new Point(98, 130);
            layoutControlItem21.Name = "layoutControlItem21";
            layoutControlItem21.Size = new Size(98, 34);
            layoutControlItem21.TextSize = new Size(0, 0);
            layoutControlItem21.TextVisible = false;
            // 
            // emptySpaceItem9
            // 
            emptySpaceItem9.AllowHotTrack = false;
            emptySpaceItem9.Location = new Point(196, 130);
            emptySpaceItem9.Name = "emptySpaceItem9";
            emptySpaceItem9.Size = new Size(64, 34);
            emptySpaceItem9.TextSize = new Size(0, 0);
            // 
            // pnlCloud
            // 
            pnlCloud.GroupBordersVisible = false;
            pnlCloud.Items.AddRange(new BaseLayoutItem[] {
                layoutControlGroup3,
                layoutControlItem15,
                emptySpaceItem7,
                layoutAwsConnPicker,
                layoutAzureConnPicker,
                layoutControlItem18,
                layoutControlItem19,
                layoutControlItem20,
                layoutControlItem22,
                layoutControlItem23,
                emptySpaceItem8,
                layoutGoogleConnPicker});
            pnlCloud.Location = new Point(0, 683);
            pnlCloud.Name = "pnlCloud";
            pnlCloud.Size = new Size(685, 357);
            pnlCloud.Visibility = LayoutVisibility.Never;
            // 
            // layoutControlGroup3
            // 
            layoutControlGroup3.Items.AddRange(new BaseLayoutItem[] {
                layoutControlItem4,
                layoutControlItem12,
                layoutControlItem13,
                layoutControlItem14});
            layoutControlGroup3.Location = new Point(0, 0);
            layoutControlGroup3.Name = "layoutControlGroup3";
            layoutControlGroup3.Size = new Size(292, 357);
            layoutControlGroup3.Text = "Store List";
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = lvStoreConfigs;
            layoutControlItem4.Location = new Point(0, 0);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new Size(260, 230);
            layoutControlItem4.TextSize = new Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            layoutControlItem12.Control = btnAddStoreAccess;
            layoutControlItem12.Location = new Point(0, 230);
            layoutControlItem12.Name = "layoutControlItem12";
            layoutControlItem12.Size = new Size(123, 34);
            layoutControlItem12.TextSize = new Size(0, 0);
            layoutControlItem12.TextVisible = false;
            // 
            // layoutControlItem13
            // 
            layoutControlItem13.Control = btnRemoveStoreAccess;
            layoutControlItem13.Location = new Point(123, 230);
            layoutControlItem13.Name = "layoutControlItem13";
            layoutControlItem13.Size = new Size(137, 34);
            layoutControlItem13.TextSize = new Size(0, 0);
            layoutControlItem13.TextVisible = false;
            // 
            // layoutControlItem14
            // 
            layoutControlItem14.Control = btnSelectStoreAccess;
            layoutControlItem14.Location = new Point(0, 264);
            layoutControlItem14.Name = "layoutControlItem14";
            layoutControlItem14.Size = new Size(260, 34);
            layoutControlItem14.TextSize = new Size(0, 0);
            layoutControlItem14.TextVisible = false;
            // 
            // layoutControlItem15
            // 
            layoutControlItem15.Control = cbProvider;
            layoutControlItem15.Location = new Point(292, 0);
            layoutControlItem15.Name = "layoutControlItem15";
            layoutControlItem15.Size = new Size(393, 34);
            layoutControlItem15.Text = "Cloud Provider:";
            layoutControlItem15.TextSize = new Size(124, 13);
            // 
            // emptySpaceItem7
            // 
            emptySpaceItem7.AllowHotTrack = false;
            emptySpaceItem7.Location = new Point(292, 260);
            emptySpaceItem7.Name = "emptySpaceItem7";
            emptySpaceItem7.Size = new Size(393, 97);
            emptySpaceItem7.TextSize = new Size(0, 0);
            // 
            // layoutAwsConnPicker
            // 
            layoutAwsConnPicker.Control = awsConnectionPicker;
            layoutAwsConnPicker.Location = new Point(292, 34);
            layoutAwsConnPicker.MaxSize = new Size(0, 34);
            layoutAwsConnPicker.MinSize = new Size(115, 34);
            layoutAwsConnPicker.Name = "layoutAwsConnPicker";
            layoutAwsConnPicker.Size = new Size(393, 34);
            layoutAwsConnPicker.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutAwsConnPicker.Text = "AWS Connection:";
            layoutAwsConnPicker.TextSize = new Size(124, 13);
            // 
            // layoutAzureConnPicker
            // 
            layoutAzureConnPicker.Control = azureConnectionPicker;
            layoutAzureConnPicker.Location = new Point(292, 68);
            layoutAzureConnPicker.MaxSize = new Size(0, 34);
            layoutAzureConnPicker.MinSize = new Size(115, 34);
            layoutAzureConnPicker.Name = "layoutAzureConnPicker";
            layoutAzureConnPicker.Size = new Size(393, 34);
            layoutAzureConnPicker.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutAzureConnPicker.Text = "Azure Connection:";
            layoutAzureConnPicker.TextSize = new Size(124, 13);
            layoutAzureConnPicker.Visibility = LayoutVisibility.Never;
            // 
            // layoutControlItem18
            // 
            layoutControlItem18.Control = cbStore;
            layoutControlItem18.Location = new Point(292, 136);
            layoutControlItem18.Name = "layoutControlItem18";
            layoutControlItem18.Size = new Size(393, 34);
            layoutControlItem18.Text = "Store:";
            layoutControlItem18.TextSize = new Size(124, 13);
            // 
            // layoutControlItem19
            // 
            layoutControlItem19.Control = rdoPrivateGateway;
            layoutControlItem19.Location = new Point(292, 170);
            layoutControlItem19.Name = "layoutControlItem19";
            layoutControlItem19.Size = new Size(208, 28);
            layoutControlItem19.Text = "IP Address:";
            layoutControlItem19.TextSize = new Size(124, 13);
            // 
            // layoutControlItem20
            // 
            layoutControlItem20.Control = rdoPublicGateway;
            layoutControlItem20.Location = new Point(500, 170);
            layoutControlItem20.Name = "layoutControlItem20";
            layoutControlItem20.Size = new Size(185, 28);
            layoutControlItem20.TextSize = new Size(0, 0);
            layoutControlItem20.TextVisible = false;
            // 
            // layoutControlItem22
            // 
            layoutControlItem22.Control = chkUseSslCloud;
            layoutControlItem22.Location = new Point(292, 198);
            layoutControlItem22.Name = "layoutControlItem22";
            layoutControlItem22.Size = new Size(393, 28);
            layoutControlItem22.TextSize = new Size(0, 0);
            layoutControlItem22.TextVisible = false;
            // 
            // layoutControlItem23
            // 
            layoutControlItem23.Control = btnApplyStoreAccess;
            layoutControlItem23.Location = new Point(292, 226);
            layoutControlItem23.Name = "layoutControlItem23";
            layoutControlItem23.Size = new Size(135, 34);
            layoutControlItem23.TextSize = new Size(0, 0);
            layoutControlItem23.TextVisible = false;
            // 
            // emptySpaceItem8
            // 
            emptySpaceItem8.AllowHotTrack = false;
            emptySpaceItem8.Location = new Point(427, 226);
            emptySpaceItem8.Name = "emptySpaceItem8";
            emptySpaceItem8.Size = new Size(258, 34);
            emptySpaceItem8.TextSize = new Size(0, 0);
            // 
            // layoutGoogleConnPicker
            // 
            layoutGoogleConnPicker.Control = googleConnectionPicker;
            layoutGoogleConnPicker.Location = new Point(292, 102);
            layoutGoogleConnPicker.MaxSize = new Size(0, 34);
            layoutGoogleConnPicker.MinSize = new Size(115, 34);
            layoutGoogleConnPicker.Name = "layoutGoogleConnPicker";
            layoutGoogleConnPicker.Size = new Size(393, 34);
            layoutGoogleConnPicker.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutGoogleConnPicker.Text = "Google Cloud Connection:";
            layoutGoogleConnPicker.TextSize = new Size(124, 13);
            layoutGoogleConnPicker.Visibility = LayoutVisibility.Never;
            // 
            // onPremiseEmptySpace
            // 
            onPremiseEmptySpace.AllowHotTrack = false;
            onPremiseEmptySpace.Location = new Point(292, 70);
            onPremiseEmptySpace.MinSize = new Size(1, 1);
            onPremiseEmptySpace.Name = "onPremiseEmptySpace";
            onPremiseEmptySpace.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            onPremiseEmptySpace.Size = new Size(495, 613);
            onPremiseEmptySpace.SizeConstraintsType = SizeConstraintsType.Custom;
            onPremiseEmptySpace.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem6
            // 
            emptySpaceItem6.AllowHotTrack = false;
            emptySpaceItem6.Location = new Point(292, 0);
            emptySpaceItem6.MinSize = new Size(106, 26);
            emptySpaceItem6.Name = "emptySpaceItem6";
            emptySpaceItem6.Size = new Size(495, 70);
            emptySpaceItem6.SizeConstraintsType = SizeConstraintsType.Custom;
            emptySpaceItem6.TextSize = new Size(0, 0);
            // 
            // cloudEmptySpace
            // 
            cloudEmptySpace.AllowHotTrack = false;
            cloudEmptySpace.Location = new Point(685, 683);
            cloudEmptySpace.Name = "cloudEmptySpace";
            cloudEmptySpace.Size = new Size(102, 357);
            cloudEmptySpace.TextSize = new Size(0, 0);
            cloudEmptySpace.Visibility = LayoutVisibility.Never;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.ContentVertAlignment = VertAlignment.Center;
            layoutControlItem2.Control = cbLocation;
            layoutControlItem2.Location = new Point(0, 28);
            layoutControlItem2.MinSize = new Size(164, 34);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new Size(292, 42);
            layoutControlItem2.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem2.Text = "Location:";
            layoutControlItem2.TextSize = new Size(124, 13);
            // 
            // emptySpaceItem10
            // 
            emptySpaceItem10.AllowHotTrack = false;
            emptySpaceItem10.Location = new Point(467, 489);
            emptySpaceItem10.Name = "emptySpaceItem10";
            emptySpaceItem10.Size = new Size(326, 347);
            emptySpaceItem10.TextSize = new Size(0, 0);
            // 
            // RemoteClientDetail
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(layoutControl1);
            Name = "RemoteClientDetail";
            Size = new Size(813, 1066);
            ((ISupportInitialize)(layoutControl1)).EndInit();
            layoutControl1.ResumeLayout(false);
            ((ISupportInitialize)(chkUseSslCloud.Properties)).EndInit();
            ((ISupportInitialize)(chkUseSslOnPremise.Properties)).EndInit();
            ((ISupportInitialize)(rdoPublicGateway.Properties)).EndInit();
            ((ISupportInitialize)(rdoPrivateGateway.Properties)).EndInit();
            ((ISupportInitialize)(cbStore.Properties)).EndInit();
            ((ISupportInitialize)(cbProvider.Properties)).EndInit();
            ((ISupportInitialize)(txtSvrPort.Properties)).EndInit();
            ((ISupportInitialize)(ipGateway.Properties)).EndInit();
            ((ISupportInitialize)(txtMgtPort.Properties)).EndInit();
            ((ISupportInitialize)(gridGateways)).EndInit();
            ((ISupportInitialize)(gridView1)).EndInit();
            ((ISupportInitialize)(lvStoreConfigs)).EndInit();
            ((ISupportInitialize)(cbLocation.Properties)).EndInit();
            ((ISupportInitialize)(Root)).EndInit();
            ((ISupportInitialize)(layoutControlItem1)).EndInit();
            ((ISupportInitialize)(pnlOnPremise)).EndInit();
            ((ISupportInitialize)(layoutControlItem3)).EndInit();
            ((ISupportInitialize)(layoutControlGroup1)).EndInit();
            ((ISupportInitialize)(layoutControlItem5)).EndInit();
            ((ISupportInitialize)(layoutControlItem6)).EndInit();
            ((ISupportInitialize)(layoutControlItem7)).EndInit();
            ((ISupportInitialize)(layoutControlItem8)).EndInit();
            ((ISupportInitialize)(layoutControlGroup2)).EndInit();
            ((ISupportInitialize)(layoutControlItem9)).EndInit();
            ((ISupportInitialize)(emptySpaceItem3)).EndInit();
            ((ISupportInitialize)(layoutControlItem10)).EndInit();
            ((ISupportInitialize)(emptySpaceItem4)).EndInit();
            ((ISupportInitialize)(layoutControlItem11)).EndInit();
            ((ISupportInitialize)(emptySpaceItem5)).EndInit();
            ((ISupportInitialize)(layoutControlItem16)).EndInit();
            ((ISupportInitialize)(layoutControlItem17)).EndInit();
            ((ISupportInitialize)(layoutControlItem21)).EndInit();
            ((ISupportInitialize)(emptySpaceItem9)).EndInit();
            ((ISupportInitialize)(pnlCloud)).EndInit();
            ((ISupportInitialize)(layoutControlGroup3)).EndInit();
            ((ISupportInitialize)(layoutControlItem4)).EndInit();
            ((ISupportInitialize)(layoutControlItem12)).EndInit();
            ((ISupportInitialize)(layoutControlItem13)).EndInit();
            ((ISupportInitialize)(layoutControlItem14)).EndInit();
            ((ISupportInitialize)(layoutControlItem15)).EndInit();
            ((ISupportInitialize)(emptySpaceItem7)).EndInit();
            ((ISupportInitialize)(layoutAwsConnPicker)).EndInit();
            ((ISupportInitialize)(layoutAzureConnPicker)).EndInit();
            ((ISupportInitialize)(layoutControlItem18)).EndInit();
            ((ISupportInitialize)(layoutControlItem19)).EndInit();
            ((ISupportInitialize)(layoutControlItem20)).EndInit();
            ((ISupportInitialize)(layoutControlItem22)).EndInit();
            ((ISupportInitialize)(layoutControlItem23)).EndInit();
            ((ISupportInitialize)(emptySpaceItem8)).EndInit();
            ((ISupportInitialize)(layoutGoogleConnPicker)).EndInit();
            ((ISupportInitialize)(onPremiseEmptySpace)).EndInit();
            ((ISupportInitialize)(emptySpaceItem6)).EndInit();
            ((ISupportInitialize)(cloudEmptySpace)).EndInit();
            ((ISupportInitialize)(layoutControlItem2)).EndInit();
            ((ISupportInitialize)(emptySpaceItem10)).EndInit();
            ResumeLayout(false);
        }
    }
}

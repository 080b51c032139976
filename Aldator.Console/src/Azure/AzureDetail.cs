/*
 * Shows the VM instances of scale-set-backed stores for one selected Azure connection in a grid,
 * and lets the user launch, rescale, resize, delete, reboot and rolling-upgrade those stores.
 * Picking a connection runs EstablishConnectionAsync, which builds a fresh AzureController and
 * loads data under a modal status form. It then starts a polling loop: the BackgroundWorker reads
 * the controller's store list, its completion handler merges the result into the grid's
 * BindingList and restarts the 3-second timer, and each timer tick stops the timer and runs the
 * worker again. Each long operation runs as a local async delegate handed to a modal frmStatus.
 * That dialog is held in the shared _statusForm field, which either the delegate's finally block
 * or the CancelClicked handler closes, disposes and clears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Aldator.Azure;
using Aldator.Console.Properties;
using Aldator.Console.UserControls;

namespace Aldator.Console.Azure
{
    public partial class AzureDetail : DetailTab
    {
        /// <summary>
        /// Environment information from the last successful load; null while no connection is
        /// loaded, and EstablishConnectionAsync stops early when it is still null after the load
        /// attempt.
        /// </summary>
        private AzureDirectory _azureDirectoryInfo;
        /// <summary>
        /// Rebuilt on every connection change. Its RunningSYDAVANStores list feeds the grid, the
        /// store combo and the resize lookup, and the UI thread locks that list while reading it.
        /// </summary>
        private AzureController _azureController;
        /// <summary>
        /// Tags the current delete operation so the controller's ProgressChanged and
        /// OperationCompleted events are handled only when their UserState matches this value.
        /// </summary>
        private Guid _azureOperationToken = Guid.Empty;
        /// <summary>
        /// Created once per established connection. The refresh timer reruns it, so there is at
        /// most one refresh in flight at a time.
        /// </summary>
        private BackgroundWorker _refreshBackgroundWorker;
        /// <summary>
        /// Set to the most recently constructed instance and passed to interactive
        /// re-authentication from the refresh completion handler.
        /// </summary>
        public static Control AzureDetailControl;

        private Config _config;
        private AzureConnection _currentConnection;
        /// <summary>
        /// True only after a refresh result has been applied; OnSelected restarts polling only when
        /// it is set, and HandleBadConnection clears it.
        /// </summary>
        private bool _connectionEstablished;
        /// <summary>
        /// Placeholder item shown when no store is running. The selection handler treats it as a
        /// valid choice instead of reverting to the previous value.
        /// </summary>
        private const string NoStoresFound = "<No stores found>";
        /// <summary>
        /// Instance count recorded at the last combo rebuild. It is the baseline for the spin-edit
        /// reduction prompt and for deciding whether btnResize sends a new capacity.
        /// </summary>
        private int _numberOfRunningInstances;
        /// <summary>
        /// Shared by every operation, so only one status dialog exists at a time. Whoever closes it
        /// also disposes it and sets it back to null.
        /// </summary>
        private frmStatus _statusForm;
        /// <summary>
        /// Bound to the grid in the constructor. Rows are updated in place, added or removed by
        /// PopulateInstanceView rather than rebinding a new list.
        /// </summary>
        private BindingList<AzureInstanceGridItem> _gridItems = new BindingList<AzureInstanceGridItem>();
        /// <summary>
        /// Store name mapped to (resource group, scale set name). Only the first entry seen for a
        /// name is kept, because later refreshes skip existing keys.
        /// </summary>
        private Dictionary<string, (string, string)> _vmssDetails = new Dictionary<string, (string, string)>();
        private Progress<string> _progress;
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Store name the combo should keep selected when UpdateChangeConfigurationPanel clears and
        /// refills the list.
        /// </summary>
        private string _currentlySelectedStoreName = string.Empty;
        /// <summary>
        /// Static, so every instance shares it. It counts consecutive refresh failures and decides
        /// whether polling restarts after an error.
        /// </summary>
        private static int errorCounter;

        public AzureDetail(Config config)
        {
            InitializeComponent();
            // The grid binds to _gridItems once here, and every later refresh works through that
            // same list.
            lvInstances.DataSource = _gridItems;
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();

            _config = config;

            // These bounds replace the designer's 0 to 100 range. The lower bound of 1 is also why
            // UpdateChangeConfigurationPanel substitutes 1 for a zero instance count.
            spinNewInstanceCount.Properties.MinValue = 1;
            spinNewInstanceCount.Properties.MaxValue = (decimal)Sydavan.ClientMgt.Library.MaxHosts;

            azureConnectionPicker.ConsoleConfig = _config;

            // Progress<T> captures the synchronization context when it is created. Reports are
            // therefore posted back to the thread that built this control, and they are ignored
            // while no status form is open.
            _progress = new Progress<string>((string message) =>
            {
                if (_statusForm != null)
                {
                    _statusForm.StatusMessage = message;
                }
            });

            AzureDetailControl = this;
        }

        protected override void OnCreateControl()
        {
        }

        private async Task EstablishConnectionAsync()
        {
            // State is reset before the null check, so clearing the selection leaves an empty
            // grid, a disabled panel and no polling.
            _gridItems.Clear();
            pnlLaunchAndScale.Enabled = false;
            refreshTimer.Stop();
            _connectionEstablished = false;
            _azureDirectoryInfo = null;

            string strErrorMessages = string.Empty;
            errorCounter = 0;

            if (_currentConnection == null)
            {
                return;
            }

            // Initialize's out value is discarded. Failures surface later, through authentication
            // or retrieval exceptions.
            _azureController = new AzureController();
            _azureController.Initialize(_currentConnection, out _);

            // Retrieve the Azure environment information and the running stores.
            async Task retrieveEnvironmentInfo()
            {
                // The delegate run under the status dialog. Errors are shown here rather than
                // thrown, and the finally block closes the dialog, which lets ShowDialog below
                // return. strErrorMessages is captured by the closure, so the ref write inside
                // Task.Run reaches the outer variable.
                try
                {
                    // Ensure our access token is valid before calling Azure SDK API.
                    // we'll just get a new one if we need to.
                    await _azureController.AuthenticateAsync(interactive: true, control: this);

                    // Call the Azure SDK on a non-UI thread.
                    await Task.Run(new Action(() =>
                    {
                        if (_currentConnection == null)
                        {
                            _azureDirectoryInfo = null;
                            return;
                        }

                        // Retrieve Azure information
                        _azureDirectoryInfo = _currentConnection.RetrieveEnvironmentInfo();
                        _azureController.RetrieveSYDAVANStoresDetails(ref strErrorMessages);
                    }));
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(this, "An error was encountered while retrieving Microsoft Azure information.\r\n\r\n" + ex.Message,
                        Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                finally
                {
                    if (_statusForm != null && !_statusForm.IsDisposed)
                    {
                        _statusForm.Close();
                        _statusForm.Dispose();
                        _statusForm = null;
                    }
                }
            }

            try
            {
                // Run the SDK calls on the background thread so on UI thread to be unblocked
                _statusForm = new frmStatus(Resources.PRODUCT_NAME, "Retrieving Microsoft Azure environment information...", 
                    false, "Are you sure you want to cancel?", retrieveEnvironmentInfo);
                // Blocks this method, as a modal dialog, until the delegate's finally block or a
                // cancel closes the form.
                _statusForm.ShowDialog();

                // Null when the load threw or the connection was cleared meanwhile. Returning here
                // skips creating the worker and starting the timer, so nothing polls until a
                // connection is picked again.
                if (_azureDirectoryInfo == null)
                {
                    // try again later if it was a credentials issue.
                    return;
                }

                // When the store query reported errors the grid stays empty, but the worker below
                // still starts, and its first result fills the grid or goes to the error path.
                if (string.IsNullOrEmpty(strErrorMessages))
                {
                    // Update grid
                    PopulateInstanceView(_azureController.RunningSYDAVANStores);
                }

                // Each successful completion calls PopulateInstanceView, which restarts
                // refreshTimer; each tick then reruns this worker. That pair forms the polling
                // loop.
                _refreshBackgroundWorker = new BackgroundWorker();
                _refreshBackgroundWorker.DoWork += new DoWorkEventHandler(RefreshInstances);
                _refreshBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RefreshInstancesCompleted);
                _refreshBackgroundWorker.RunWorkerAsync();
            }
            catch (InvalidOperationException invalidConfig)
            {
                HandleBadConnection(invalidConfig);
            }

            // Also reached after HandleBadConnection. A tick then retries only if the worker was
            // created before the exception.
            refreshTimer.Start();
        }

        /// <summary>
        /// Get latest directory information from Azure.
        /// </summary>
        private async Task<AzureDirectory> RetrieveEnvironmentInfoAsync()
        {
            // Ensure our access token is valid before calling Azure SDK API.
            await _azureController.EnsureAccessTokenIsValidAsync();

            // Checked after the token refresh because the connection can be cleared while that
            // await is pending. The store query updates the controller's RunningSYDAVANStores as a
            // side effect, and its error text is discarded here.
            if (_currentConnection == null)
            {
                return null;
            }

            // Retrieve Azure information
            string errorMessages = null;
            _azureController.RetrieveSYDAVANStoresDetails(ref errorMessages);
            
            return _currentConnection.RetrieveEnvironmentInfo();
        }

        /// <summary>
        /// Accepts either an Exception or the error string from a failed store query; any other
        /// type produces a box with an empty message. Clearing _connectionEstablished stops
        /// OnSelected from restarting polling.
        /// </summary>
        private void HandleBadConnection(object ex)
        {
            _connectionEstablished = false;
            string errorMessage = string.Empty;

            if (ex is Exception)
            {
                string exceptionMessage = (ex as Exception).Message;
                // Messages containing "Headers:" are passed to
                // ArmClientHandler.ParseAzureSDKException for a readable form. Other messages are
                // shown unchanged.
                if (exceptionMessage.IndexOf("Headers:") > -1)
                {
                    errorMessage = "Unable to retrieve information from Microsoft Azure.\r\n\r\n" +
                        ArmClientHandler.ParseAzureSDKException(exceptionMessage);
                }
                else
                {
                    errorMessage = "Unable to retrieve information from Microsoft Azure.\r\n\r\n" + exceptionMessage;
                }
            }
            else if (ex is string)
            {
                errorMessage = string.Format("Unable to retrieve information from Microsoft Azure.\r\n\r\n{0}", ex);
            }

            XtraMessageBox.Show(ParentForm, errorMessage, "Azure data access error");
        }

        /// <summary>
        /// Runs on the worker thread. It always sets e.Result, to the store list, the error string
        /// or the caught exception, so that e.Error stays null. Reading e.Result when e.Error is
        /// set throws, which is why the exception is not left for BackgroundWorker to capture.
        /// </summary>
        private void RefreshInstances(object sender, DoWorkEventArgs e)
        {
            try
            {
                string strErrorMessages = string.Empty;
                if (_azureController.RetrieveSYDAVANStoresDetails(ref strErrorMessages))
                {
                    e.Result = _azureController.RunningSYDAVANStores;
                }
                else
                {
                    e.Result = strErrorMessages;
                }
            }
            catch (Exception ex)
            {
                // Pass the exception to the completion handler, which runs on the UI thread.
                e.Result = ex;
            }
        }

        /// <summary>
        /// Raised on the UI thread that started the worker. Returning early for a cancelled, empty
        /// or disposed result also leaves the timer stopped, which ends polling.
        /// </summary>
        private async void RefreshInstancesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || e.Result == null || lvInstances.IsDisposed)
            {
                return;
            }

            if (e.Result is Exception || e.Result is string)
            {
                // An expired token triggers interactive sign-in and then a restart of polling. Any
                // other failure restarts polling only once. errorCounter++ < 1 is true for the
                // first failure (0) and false for the second (1), so two consecutive failures stop
                // the loop until PopulateInstanceView, OnSelected or btnRefresh resets the
                // counter.
                if (_currentConnection.AccessTokenExpiresOn < DateTimeOffset.UtcNow)
                {
                    try
                    {
                        await _azureController.AuthenticateAsync(interactive: true, control: AzureDetailControl);
                        refreshTimer.Start();
                    }
                    catch (Exception ex)
                    {
                        HandleBadConnection(ex);
                    }
                }
                else
                {
                    HandleBadConnection(e.Result);

                    if (errorCounter++ < 1)
                    {
                        refreshTimer.Start();
                    }
                }

                return;
            }


            _connectionEstablished = true;
            // Success path: RefreshInstances puts RunningSYDAVANStores here, so this cast holds
            // only while that property's runtime type is List<AldaTorStoreInfo>.
            var azureInstanceItems = (List<AldaTorStoreInfo>)e.Result;
            PopulateInstanceView(azureInstanceItems);
        }
  
        /// <summary>
        /// Rebuilds the store combo from the controller's running stores while keeping the previous
        /// selection. It also sets the "Current:" label and, when the count changed, the spin
        /// value. Controls are enabled only when at least one store exists.
        /// </summary>
        private void UpdateChangeConfigurationPanel()
        {
            int defaultNumberOfInstance = 0;
            string defaultVMSize = string.Empty;

            // Saved only when the combo already has items. An empty combo keeps the last
            // remembered name.
            if (cbExistingStoreNames.Properties.Items.Count > 0)
            {
                _currentlySelectedStoreName = cbExistingStoreNames.Text;
            }

            // Detached so that clearing and refilling the items does not run the selection handler
            // on intermediate states. It is reattached at the end, after one explicit call if
            // needed.
            cbExistingStoreNames.SelectedIndexChanged -= cbExistingStoreNames_SelectedIndexChanged;
            cbExistingStoreNames.Properties.Items.Clear();
            int indexOfStoreName = 0;

            // Same lock object PopulateInstanceView takes when it is given this list, so the two
            // never read it at the same time on different threads.
            lock (_azureController.RunningSYDAVANStores)
            {
                foreach (var runningStore in _azureController.RunningSYDAVANStores)
                {
                    if (!_vmssDetails.ContainsKey(runningStore.StoreName))
                    {
                        _vmssDetails.Add(runningStore.StoreName, (runningStore.ResourceGroup,
                            $"{runningStore.StoreName}-AldaTorSet"));
                    }

                    var itemIndex = cbExistingStoreNames.Properties.Items.Add(runningStore.StoreName);

                    // Picks the remembered store, or the first item when the editor text is empty.
                    // Example: stores A (2 instances) and B (3) with B remembered gives index 1
                    // and label "3". If nothing matches and the text is not empty, index 0 is
                    // selected without updating the label.
                    if (runningStore.StoreName == _currentlySelectedStoreName ||
                        (string.IsNullOrEmpty(cbExistingStoreNames.Text) && itemIndex == 0))
                    {
                        defaultNumberOfInstance = runningStore.ScaleSetInstances.Count;
                        lblInstanceCount.Text = runningStore.ScaleSetInstances.Count.ToString();
                        indexOfStoreName = itemIndex;
                    }
                }

                if (cbExistingStoreNames.Properties.Items.Count > 0)
                {
                    cbExistingStoreNames.Enabled = true;
                    cbExistingStoreNames.SelectedIndex = indexOfStoreName;
                    cbVMInstanceSize.Enabled = true;
                    spinNewInstanceCount.Enabled = true;                  
                    btnResize.Enabled = true;
                    btnDelete.Enabled = true;
                    btnUpgrade.Enabled = true;
                    btnCancelUpgrade.Enabled = true;

                    // The spin value is overwritten only when the running count changed since the
                    // last rebuild. A pending user edit therefore survives refreshes while the
                    // count stays the same. A count of 0 becomes 1 to stay within MinValue.
                    if (_numberOfRunningInstances != defaultNumberOfInstance)
                    {
                        spinNewInstanceCount.Value = defaultNumberOfInstance == 0 ? 1 : defaultNumberOfInstance;
                    }

                    _numberOfRunningInstances = defaultNumberOfInstance;

                }
                else
                {
                    // With no stores, the placeholder is selected and every scaling and upgrade
                    // control is disabled.
                    cbExistingStoreNames.Properties.Items.Add(NoStoresFound);
                    cbExistingStoreNames.SelectedIndex = 0;
                    cbExistingStoreNames.Enabled = false;
                    cbVMInstanceSize.Enabled = false;
                    spinNewInstanceCount.Enabled = false;
                    btnResize.Enabled = false;
                    btnDelete.Enabled = false;
                    btnUpgrade.Enabled = false;
                    btnCancelUpgrade.Enabled = false;
                }
            }

            // Needed because the handler is still detached, so changing the selection above did
            // not raise it.
            if (cbExistingStoreNames.Text != _currentlySelectedStoreName)
            {
                cbExistingStoreNames_SelectedIndexChanged(null, null);
            }

            cbExistingStoreNames.SelectedIndexChanged += cbExistingStoreNames_SelectedIndexChanged;
            btnRefresh.Enabled = true;
            btnReboot.Enabled = true;    
        }

        /// <summary>
        /// Merges the latest store snapshot into the bound grid list and then refreshes the
        /// configuration panel. A null snapshot returns without restarting the timer.
        /// </summary>
        private void PopulateInstanceView(IEnumerable<AldaTorStoreInfo> azureInstanceItems)
        {
            if (azureInstanceItems == null)
            {
                return;
            }

            // While the store drop-down is open the update is deferred, because rebuilding the
            // combo would disturb the open list. The timer still restarts so the next tick
            // retries.
            if (_cbExistingStoreNamesDropDownListIsOpen)
            {
                errorCounter = 0;
                refreshTimer.Start();
                return;
            }

            string defaultVMSize = string.Empty;

            if (cbExistingStoreNames.Properties.Items.Count > 0)
            {
                defaultVMSize = cbExistingStoreNames.Text;
            }

            // Rows are matched by InstanceId against UniqueInstanceID. A match is refreshed in
            // place and an unmatched instance is appended, so existing rows are not recreated.
            lock (azureInstanceItems)
            {
                // Add new instances and update existing grid items.
                foreach (var aldaTorStore in azureInstanceItems)
                {
                    foreach (var vmInstance in aldaTorStore.ScaleSetInstances)
                    {
                        var existingItem = _gridItems.FirstOrDefault(gi => gi.InstanceId == vmInstance.UniqueInstanceID);
                        if (existingItem != null)
                        {
                            existingItem.Refresh(vmInstance, aldaTorStore);
                        }
                        else
                        {
                            _gridItems.Add(new AzureInstanceGridItem(vmInstance, aldaTorStore));
                        }
                    }
                }

                // Remove non-present instances from grid
                for (int idx = _gridItems.Count - 1; idx >= 0; idx--)
                {
                    bool foundMatchingInstance = false;

                    foreach (var aldaTorStore in azureInstanceItems)
                    {
                        if (aldaTorStore.ScaleSetInstances.Any(inst => inst.UniqueInstanceID == _gridItems[idx].InstanceId))
                        {
                            foundMatchingInstance = true;
                        }
                    }

                    if (!foundMatchingInstance)
                    {
                        _gridItems.RemoveAt(idx);
                    }
                }
            }

            if (!pnlLaunchAndScale.Enabled)
            {
                pnlLaunchAndScale.Enabled = true;
            }

            UpdateChangeConfigurationPanel();

            btnRefresh.Enabled = true;
            btnReboot.Enabled = true;
            // A successful merge clears the failure count, so a later refresh error gets its one
            // retry again.
            errorCounter = 0;
            refreshTimer.Start();

        }

        /// <summary>
        /// Set while the handler writes EditValue back, so the change that write raises returns
        /// immediately.
        /// </summary>
        bool _revertingChange = false;
        /// <summary>
        /// Last store selection accepted by the handler; it is restored when the user picks a store
        /// with no running rows.
        /// </summary>
        object _previousSelectedValue = null;
        /// <summary>
        /// Ignored while the size combo or the spin edit has focus. Otherwise a store can stay
        /// selected only if the grid has at least one "Running" row for it (case-sensitive), and
        /// the VM size list is reloaded for that store's location.
        /// </summary>
        private void cbExistingStoreNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_revertingChange || cbVMInstanceSize.Focused || spinNewInstanceCount.Focused)
            {
                return;
            }

            AzureInstanceGridItem firstRunningInstance = null;

            // A deferred query, evaluated separately by FirstOrDefault and by Count against the
            // current grid rows.
            var hasRunningInstance =
            from lvItem in _gridItems
            where lvItem.Status == "Running" && lvItem.StoreName == cbExistingStoreNames.Text
            select lvItem;

            firstRunningInstance = hasRunningInstance.FirstOrDefault();
            if (firstRunningInstance == null)
            {
                // Any real store without a running row is rejected by restoring the previous
                // EditValue. The placeholder is allowed through unchanged.
                if (!string.Equals(cbExistingStoreNames.Text, NoStoresFound, StringComparison.OrdinalIgnoreCase))
                {
                    _revertingChange = true;
                    cbExistingStoreNames.EditValue = _previousSelectedValue;
                    _revertingChange = false;
                    return;
                }
            }
            else
            {
                var count = hasRunningInstance.Count();
                if (count > 0)
                {
                    // This counts grid rows with "Running" status, while
                    // UpdateChangeConfigurationPanel counts every scale set instance. The label
                    // can therefore change between the two.
                    lblInstanceCount.Text = count.ToString();

                    string vmSize = firstRunningInstance.VMSize;
                    var vmInstanceSizeInfo = _azureController.GetVirtualMachineSizes(firstRunningInstance.Location, out string errMsg);
                    if (vmInstanceSizeInfo == null || !string.IsNullOrEmpty(errMsg))
                    {
                        XtraMessageBox.Show(ParentForm, "Unable to retrieve the virtual machine sizes.\r\n\r\n" + errMsg,
                            "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // Items are the sizes' ToString() text, and btnResize_Click reads the size
                        // name back from that text. If the current size is not in the list, the
                        // selection is set to null.
                        var currentlySelectedVMInstanceSize = vmInstanceSizeInfo.Find(vm => string.Equals(vm.Name, vmSize, StringComparison.OrdinalIgnoreCase));

                        cbVMInstanceSize.Properties.Items.Clear();
                        cbVMInstanceSize.Properties.Items.AddRange(vmInstanceSizeInfo.Select(vm => vm.ToString()).ToList());

                        cbVMInstanceSize.SelectedItem = currentlySelectedVMInstanceSize?.ToString();
                    }

                }
                else
                {
                    lblInstanceCount.Text = "-";
                    cbVMInstanceSize.Enabled = false;
                    spinNewInstanceCount.Enabled = false;
                    btnResize.Enabled = false;
                    btnDelete.Enabled = false;
                    btnUpgrade.Enabled = false;
                    btnCancelUpgrade.Enabled = false;

                }

                // Recorded only on this path, so a rejected selection never becomes the value
                // restored next time.
                _previousSelectedValue = cbExistingStoreNames.EditValue;
            }
        }


        #region DETAIL TAB
        /// <summary>
        /// Polling resumes only after a refresh has succeeded. The token cache saved in
        /// OnUnselected is loaded back only when the helper's cache is empty.
        /// </summary>
        public override void OnSelected()
        {
            if (_connectionEstablished)
            {
                errorCounter = 0;
                refreshTimer.Start();
            }

            if (_config.TokenCache != null && TokenCacheHelper.IsTokenCacheEmpty())
            {
                TokenCacheHelper.SetTokenCache(_config.TokenCache);
            }
        }

        /// <summary>
        /// Stops polling while the tab is hidden and copies a non-empty token cache into the config
        /// for OnSelected to restore.
        /// </summary>
        public override void OnUnselected()
        {
            refreshTimer.Stop();


            if (!TokenCacheHelper.IsTokenCacheEmpty())
            {
                _config.TokenCache = TokenCacheHelper.GetTokenCache();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        public override void AutoRefresh()
        {
        }
        #endregion

        /// <summary>
        /// Forces a reload under a status dialog. The grid is not updated directly: the reload
        /// refreshes the controller's store list, and the next tick's worker carries it into the
        /// grid.
        /// </summary>
        private async void btnRefresh_Click(object sender, EventArgs e)
        {
            btnRefresh.Enabled = false;
            refreshTimer.Stop();
            pnlLaunchAndScale.Enabled = false;

            // Let the user know that we are retrieving the latest info from Azure.
            async Task refreshEnvironmentInfo()
            {
                // Exceptions thrown inside Task.Run come back through the await and are shown
                // here. The finally block closes the dialog so ShowDialog returns.
                try
                {
                    await Task.Run(async () =>
                    {
                        await RetrieveEnvironmentInfoAsync();
                    });
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(this, "An error was encountered while retrieving Microsoft Azure information.\r\n\r\n" + ex.Message,
                        Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                finally
                {
                    if (_statusForm != null && !_statusForm.IsDisposed)
                    {
                        _statusForm.Close();
                        _statusForm.Dispose();
                        _statusForm = null;
                    }
                }
            }

            // Run the SDK calls on the background thread so UI thread does not block.
            _statusForm = new frmStatus(Resources.PRODUCT_NAME, "Refreshing the list of running AldaTor instances...", false, "Are you sure you want to cancel?", refreshEnvironmentInfo);
            _statusForm.ShowDialog();

            // Runs after the dialog closes, even on failure, and restarts polling with a cleared
            // failure count.
            pnlLaunchAndScale.Enabled = true;
            errorCounter = 0;
            refreshTimer.Start();
            btnRefresh.Enabled = true;
        }

        /// <summary>
        /// Reboots the selected grid rows, grouped by scale set so each set gets one call. Example:
        /// two rows from store A in rg1 and one from store B in rg2 give calls for (rg1,
        /// "A-AldaTorSet") and (rg2, "B-AldaTorSet").
        /// </summary>
        private async void btnReboot_Click(object sender, EventArgs e)
        {
            var selectedInstances = new List<string>();
            var instancesByScaleSet = new Dictionary<(string, string), List<string>>();

            var view = lvInstances.MainView as GridView;
            string resourceGroup = string.Empty;
            string vmssName = string.Empty;
            foreach (int i in view.GetSelectedRows())
            {
                var instance = view.GetRow(i) as AzureInstanceGridItem;
                // GetRow returns something other than an AzureInstanceGridItem for non-data
                // handles such as group rows, and those are skipped.
                if (instance == null)
                {
                    continue;
                }

                resourceGroup = instance.ResourceGroup;
                vmssName = instance.StoreName + "-AldaTorSet";
                if (!instancesByScaleSet.TryGetValue((resourceGroup, vmssName), out var scaleSetInstances))
                {
                    scaleSetInstances = new List<string>();
                    instancesByScaleSet.Add((resourceGroup, vmssName), scaleSetInstances);
                }

                // The controller receives short instance ids, converted from the unique ids the
                // grid stores.
                scaleSetInstances.Add(AzureVMInstance.UniqueInstanceIdToShortInstanceId(instance.InstanceId));
                selectedInstances.Add(AzureVMInstance.UniqueInstanceIdToShortInstanceId(instance.InstanceId));
            }

            if (selectedInstances.Count > 0)
            {
                if (XtraMessageBox.Show(ParentForm, String.Format("Reboot {0} instance(s)?", selectedInstances.Count),
                    "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                // One awaited call per scale set, in sequence. An exception ends the loop and
                // skips the refresh below.
                foreach (var scaleSetEntry in instancesByScaleSet)
                {
                    await _azureController.RebootScaleSetInstanceAsync(scaleSetEntry.Key.Item1, scaleSetEntry.Key.Item2, scaleSetEntry.Value);
                }
            }

            // Refresh instance list
            btnRefresh_Click(null, null);
        }

        /// <summary>
        /// Opens the launch wizard directly on its second page. Any exception, including one from
        /// the constructor, is reported as a credentials error.
        /// </summary>
        private void btnLaunchNew_Click(object sender, EventArgs e)
        {
            try
            {
                using (var frm = new frmLaunchNewAzureGroupWizard(_azureDirectoryInfo, _azureController))
                {
                    frm.wizardControl.SelectedPage = frm.wizardControl.Pages[1];
                    frm.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                XtraMessageBox.Show(ParentForm, "Unable to retrieve information from Azure.\r\n\r\n" + exception.Message, "Credentials error");
            }


            // Rebuilds the store combo from whatever the controller currently lists. No new query
            // to Azure is made here.
            UpdateChangeConfigurationPanel();
        }

        /// <summary>
        /// Starts a rolling upgrade of the selected store after confirmation. A null or empty
        /// message from the controller means the upgrade started; anything else is the abort
        /// reason.
        /// </summary>
        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(cbExistingStoreNames.Text))
            {
                XtraMessageBox.Show(ParentForm, "Please select a store name.",
                    "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbExistingStoreNames.Focus();
                return;
            }

            if (XtraMessageBox.Show(ParentForm, $"Are you sure you want to upgrade the {cbExistingStoreNames.Text} store to the latest version of SYDAVAN? This operation may take several minutes.",
                "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            async Task upgradeStore()
            {
                try
                {
                    var errorMessage = await _azureController.UpgradeAldaTorVersionAsync(cbExistingStoreNames.Text);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        XtraMessageBox.Show(this, "The upgrade operation has successfully started. It may take additional several minutes for all instances to finish the rolling upgrade. The Status value for each host should switch back from Updating to Running.",
                           "AldaTor Management Console");
                    }
                    else
                    {
                        XtraMessageBox.Show(this, "The upgrade operation was aborted: " + errorMessage,
                            "AldaTor Management Console");
                    }

                }
                catch (OperationCanceledException)
                {
                    XtraMessageBox.Show(this, "The upgrade operation was canceled.",
                                "Upgrade canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(this, "An error was encountered during the upgrade operation.\r\n\r\n" + ex.Message,
                              "Upgrade error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                finally
                {
                    if (_statusForm != null && !_statusForm.IsDisposed)
                    {
                        _statusForm.Close();
                        _statusForm.Dispose();
                        _statusForm = null;
                    }
                }
            }

            _statusForm = new frmStatus("AldaTor Upgrade Status", "Starting upgrade worker...", false,
                "Are you sure that you want to cancel the upgrade operation?", upgradeStore);
            // Cancel closes the dialog through _statusForm_CancelClicked. The delegate's finally
            // then finds the field already null and skips closing it.
            _statusForm.CancelClicked += _statusForm_CancelClicked;
            _statusForm.ShowDialog();

            // Re-runs the selection logic so the label and size list reflect the upgraded store.
            cbExistingStoreNames_SelectedIndexChanged(this, null);
        }

        /// <summary>
        /// Asks the controller to cancel a rolling upgrade for the selected store. The panel is
        /// disabled inside the delegate and enabled again once the dialog closes.
        /// </summary>
        private async void btnCancelUpgrade_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(cbExistingStoreNames.Text))
            {
                XtraMessageBox.Show(ParentForm, "Please select a store name.",
                    "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbExistingStoreNames.Focus();
                return;
            }

            async Task cancelUpgrade()
            {
                try
                {
                    pnlLaunchAndScale.Enabled = false;

                    var errorMessage = await _azureController.CancelRollingUpgradeAsync(cbExistingStoreNames.Text);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        XtraMessageBox.Show(this, errorMessage ?? "",
                                                "AldaTor Management Console");
                    }
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(this, "An error was encountered while trying to cancel the rolling upgrade operation.\r\n\r\n" + ex.Message,
                             "Cancellation upgrade error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                finally
                {
                    if (_statusForm != null && !_statusForm.IsDisposed)
                    {
                        _statusForm.Close();
                        _statusForm.Dispose();
                        _statusForm = null;
                    }
                }
            }

            _statusForm = new frmStatus("AldaTor Cancellation Upgrade Status", "Trying to cancel the rolling upgrade (if present)...", false,
                "Are you sure that you want to abort the rolling upgrade cancellation request?", cancelUpgrade);
            _statusForm.CancelClicked += _statusForm_CancelClicked;
            _statusForm.ShowDialog();
            pnlLaunchAndScale.Enabled = true;

            cbExistingStoreNames_SelectedIndexChanged(this, null);
        }

        /// <summary>
        /// Sends a new capacity and/or VM size for the selected store's scale set after checking
        /// inputs and asking for confirmation.
        /// </summary>
        private async void btnResize_Click(object sender, EventArgs e)
        {
            if (cbVMInstanceSize.Text.Trim() == string.Empty)
            {
                XtraMessageBox.Show(ParentForm, "Please select an instance type.",
                    "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbVMInstanceSize.Focus();
                return;
            }

            if (string.IsNullOrEmpty(cbExistingStoreNames.Text))
            {
                XtraMessageBox.Show(ParentForm, "Please select a store name.",
                    "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbExistingStoreNames.Focus();
                return;
            }

            if (XtraMessageBox.Show(ParentForm, $"Are you sure you want to resize the {cbExistingStoreNames.Text} store? This operation may take several minutes.",
                "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            async Task resizeStore()
            {
                try
                {
                    // The store is looked up by name in the controller's current list, so one
                    // removed since the last refresh goes to the "unavailable" message instead.
                    var existingStoreInfo = _azureController.RunningSYDAVANStores.FirstOrDefault(x => x.StoreName == cbExistingStoreNames.Text);
                    if (existingStoreInfo != null)
                    {
                        string vmSize = cbVMInstanceSize.Text;
                        string newVMSize = string.Empty;
                        string existingVMSize = string.Empty;

                        // The size name is the text before "(" minus the one character in front of
                        // it. For "X (Y)", idx is 2 and the name is "X". The combo text must
                        // therefore contain "(" with at least one character before it; a violation
                        // throws, and the general catch below reports it.
                        int idx = vmSize.IndexOf("(");
                        string showStr = vmSize.Substring(0, idx - 1);

                        // The current size comes from the first instance only. With no instances
                        // it stays empty, so any chosen size counts as a change.
                        if (existingStoreInfo.ScaleSetInstances.FirstOrDefault() != null)
                        {
                            existingVMSize = existingStoreInfo.ScaleSetInstances.FirstOrDefault().VMSize;
                        }

                        if (!string.Equals(existingVMSize, showStr, StringComparison.OrdinalIgnoreCase))
                        {
                            newVMSize = showStr;
                        }

                        // Example: recorded count 3 and spin 5 sends capacity 5, while spin 3
                        // sends -1. Likewise newVMSize stays empty when the chosen size equals the
                        // current one, case-insensitively.
                        int capacity = (int)spinNewInstanceCount.Value != _numberOfRunningInstances ?
                            (int)spinNewInstanceCount.Value : -1;

                        await _azureController.ResizeOrUpdateScaleSetAsync(existingStoreInfo.ResourceGroup,
                            $"{existingStoreInfo.StoreName}-AldaTorSet", capacity, newVMSize);
                    }
                    else
                    {
                        XtraMessageBox.Show(this, $"The store {cbExistingStoreNames.Text} is either temporarily unavailable or it was deleted. Please try again later.",
                            "AldaTor Management Console");
                        // This may be the case where the user tried to modify the VMSS size from another console and the store information wasn't
                        // refreshed by the time they tried to do the size.
                    }
                }
                catch (OperationCanceledException)
                {
                    XtraMessageBox.Show(this, "The resize/update operation was canceled. If any resources were launched prior to the cancellation then you may choose to terminate them manually.",
                                "Resize/Update canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Empty;
                    string exceptionMessage = ex.Message;
                    // Same message handling as HandleBadConnection: "Headers:" messages go through
                    // the SDK exception parser.
                    if (exceptionMessage.IndexOf("Headers:") > -1)
                    {
                        errorMessage = "An error was encountered during the resize/update operation.\r\n\r\n" +
                                        ArmClientHandler.ParseAzureSDKException(exceptionMessage);
                    }
                    else
                    {
                        errorMessage = "An error was encountered during the resize/update operation.\r\n\r\n" + exceptionMessage;
                    }

                    XtraMessageBox.Show(this, errorMessage,
                              "The store resize/update error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                finally
                {
                    if (_statusForm != null && !_statusForm.IsDisposed)
                    {
                        _statusForm.Close();
                        _statusForm.Dispose();
                        _statusForm = null;
                    }
                }
            }

            _statusForm = new frmStatus("Azure Update Status",
                "It may take several minutes to update the '" + cbExistingStoreNames.Text + "' store.",
                false, "The store resize/update operation will still be running on the background. Please look at the status column above to determine when the operation is completed.",
                resizeStore);
            _statusForm.CancelClicked += _statusForm_CancelClicked;
            _statusForm.ShowDialog();
        }

        /// <summary>
        /// Shared by every dialog-based operation. Clearing the field lets each delegate's finally
        /// block skip a second Close and Dispose.
        /// </summary>
        private void _statusForm_CancelClicked(object sender, EventArgs e)
        {
            if (_statusForm != null && !_statusForm.IsDisposed)
            {
                _statusForm.Close();
                _statusForm.Dispose();
                _statusForm = null;
            }
        }

        /// <summary>
        /// Used only while a delete is running. Events whose UserState differs from the current
        /// token are ignored, and then the dialog is closed and one of three outcomes is shown: the
        /// error with its inner message, a cancel notice, or the result text.
        /// </summary>
        private void AzureWorker_OperationCompleted(object sender, AzureCompletedEventArgs e)
        {
            if ((Guid)e.UserState != _azureOperationToken)
            {
                return;
            }

            if (_statusForm != null && !_statusForm.IsDisposed)
            {
                _statusForm.Close();
                _statusForm.Dispose();
                _statusForm = null;
            }

            string operationText = "service update";
            if (e.Error != null)
            {
                XtraMessageBox.Show(ParentForm, string.Format("{0}\r\n{1}", e.Error.Message, (e.Error.InnerException != null) ? e.Error.InnerException.Message : string.Empty),
                    string.Format("Unable to perform {0}", operationText), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (e.Cancelled)
            {
                XtraMessageBox.Show(ParentForm, String.Format("The {0} operation was canceled. Note that some instances may still be running.",
                    operationText), "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (!string.IsNullOrEmpty(e.Result))
                {
                    XtraMessageBox.Show(ParentForm, string.Format("The {0} operation completed with the following informational messages:\r\n{1}", operationText, e.Result),
                        "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    XtraMessageBox.Show(ParentForm, string.Format("The {0} operation completed successfully.", operationText),
                        "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Forwards the controller's current action text to the open dialog for the matching
        /// operation only.
        /// </summary>
        private void AzureWorker_ProgressChanged(object sender, AzureProgressChangedEventArgs e)
        {
            if ((Guid)e.UserState != _azureOperationToken)
            {
                return;
            }

            if (_statusForm != null && !_statusForm.IsDisposed)
            {
                _statusForm.StatusMessage = e.CurrentAction;
            }
        }

        /// <summary>
        /// Stopping first means ticks cannot pile up. The worker's completion path restarts the
        /// timer, and that includes ticks skipped while the worker was still busy. A null worker
        /// (no connection) leaves polling off.
        /// </summary>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            refreshTimer.Stop();

            if (_refreshBackgroundWorker != null && !_refreshBackgroundWorker.IsBusy)
            {
                _refreshBackgroundWorker.RunWorkerAsync();
            }
        }

        private async void azureConnectionPicker_ConnectionSelected(object sender, EventArgs e)
        {
            // Each selection, including a cleared one, runs the full reset and reload in
            // EstablishConnectionAsync.
            _currentConnection = azureConnectionPicker.SelectedConnection;
            await EstablishConnectionAsync();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(cbExistingStoreNames.Text))
            {
                XtraMessageBox.Show(ParentForm, "Please select a store name.",
                    "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbExistingStoreNames.Focus();
                return;
            }

            if (XtraMessageBox.Show(ParentForm, $"Are you sure you want to delete the {cbExistingStoreNames.Text} store? This will delete all the resources associated with this store and is irreversible. All data will be lost.",
                "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            // Subscribed just before the delete and removed after the dialog closes, so these
            // handlers exist only for this operation.
            _azureController.ProgressChanged += AzureWorker_ProgressChanged;
            _azureController.OperationCompleted += AzureWorker_OperationCompleted;
            _azureOperationToken = Guid.NewGuid();
            // The operation's UserSuppliedState is the new token, so events raised through it are
            // matched by the token filter in the two handlers.
            var asyncOp = AsyncOperationManager.CreateOperation(_azureOperationToken);

            async Task deleteStore()
            {
                try
                {
                    string errorMessage = await _azureController.DeleteDeploymentAsync(cbExistingStoreNames.Text, asyncOp, null);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        XtraMessageBox.Show(this, "The following errors occurred during the store delete operation:\r\n\r\n " + errorMessage,
                              "AldaTor Management Console");
                    }
                }
                catch (OperationCanceledException)
                {
                    XtraMessageBox.Show(this, "Waiting on delete operation was canceled. Azure will continue deleting store resources in the background.",
                                    "Delete canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(this, "An error was encountered during the delete operation.\r\n\r\n" + ex.Message,
                              "Delete operation error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                finally
                {
                    if (_statusForm != null && !_statusForm.IsDisposed)
                    {
                        _statusForm.Close();
                        _statusForm.Dispose();
                        _statusForm = null;
                    }
                }
            }

            _statusForm = new frmStatus("Azure Store Deletion Status", "Starting the delete worker...", false,
                  "Are you sure that you want to cancel the delete operation?",
                  deleteStore);

            _statusForm.CancelClicked += _statusForm_CancelClicked;
            _statusForm.ShowDialog();

            _azureController.ProgressChanged -= AzureWorker_ProgressChanged;
            _azureController.OperationCompleted -= AzureWorker_OperationCompleted;

            // Rebuilds the store combo from the controller's list, which may still include the
            // deleted store until the next refresh.
            UpdateChangeConfigurationPanel();
        }

        /// <summary>
        /// Only re-reads the controller's cached store list; it does not query Azure.
        /// </summary>
        private void btnRefreshStores_Click(object sender, EventArgs e)
        {
            UpdateChangeConfigurationPanel();
        }

        /// <summary>
        /// Replaces the grid's row context menu with a single "Reboot" item, enabled when the click
        /// lands on a data or group row.
        /// </summary>
        private void gridView11_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            GridView view = sender as GridView;
            if (e.MenuType == GridMenuType.Row)
            {
                int h = e.HitInfo.RowHandle;
                e.Menu.Items.Clear();
                DevExpress.Utils.Menu.DXMenuItem mi = new DevExpress.Utils.Menu.DXMenuItem("Reboot", OnRebootClick);
                mi.Enabled = view.IsDataRow(h) | view.IsGroupRow(h);
                e.Menu.Items.Add(mi);
            }
        }

        /// <summary>
        /// Reboots the current selection, not necessarily the row that was right-clicked.
        /// </summary>
        private void OnRebootClick(object sender, EventArgs e)
        {
            btnReboot_Click(null, null);
        }

        /// <summary>
        /// Asks before reducing the count by more than one. Example: with 5 running, choosing 3
        /// (difference 2) prompts and "No" cancels the edit, while choosing 4 (difference 1) or any
        /// increase passes without a prompt.
        /// </summary>
        private void spinNewInstanceCount_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            var newValue = Convert.ToInt32(e.NewValue);
            var difference = _numberOfRunningInstances - newValue;

            if (newValue < _numberOfRunningInstances)
            {
                if (difference > 1)
                {
                    if (XtraMessageBox.Show(ParentForm, $"Reducing the number of instances for more than one will cause a loss of data. Are you sure you want to remove {difference} running instances?",
                    "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        bool _cbVMInstanceSizeDropDownListIsOpen = false;
        private void cbVMInstanceSize_CloseUp(object sender, CloseUpEventArgs e)
        {
            _cbVMInstanceSizeDropDownListIsOpen = false;
        }
        private void cbVMInstanceSize_Popup(object sender, EventArgs e)
        {
            _cbVMInstanceSizeDropDownListIsOpen = true;
        }

        /// <summary>
        /// Set while the store drop-down is open. PopulateInstanceView reads it to defer rebuilding
        /// the list.
        /// </summary>
        bool _cbExistingStoreNamesDropDownListIsOpen = false;
        private void cbExistingStoreNames_CloseUp(object sender, CloseUpEventArgs e)
        {
            _cbExistingStoreNamesDropDownListIsOpen = false;
        }

        private void cbExistingStoreNames_Popup(object sender, EventArgs e)
        {
            _cbExistingStoreNamesDropDownListIsOpen = true;
        }

    }
}

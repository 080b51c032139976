/*
 * Shows a tab that connects to one AWS region with a stored connection, lists its EC2 instances in
 * a grid, and lets the user reboot instances and launch, resize, upgrade or terminate stores.
 * Picking a connection runs EstablishConnection, which builds the EC2 client and controller and
 * loads environment info behind a modal status form. It then fills the image list, the grid and
 * the store dropdown, and starts a timer that re-reads the instances into the same BindingList.
 * The store dropdown, the current instance count and the scaling controls are derived from the
 * running grid items grouped by store name, while the upgrade choices also depend on the store
 * configuration fetched from the controller. Resize, upgrade and delete share one pattern:
 * validate, confirm, replace a cancelled token source, then hand the work to a frmStatus whose
 * delegate closes the form in its finally block and whose CancelClicked event cancels the shared
 * token.
 */
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Aldator.Aws;
using Aldator.Console.UserControls;
using Sydavan.ClientMgt;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Aldator.Console.Aws
{
    public class AwsDetail : DetailTab
    {
        /// <summary>
        /// Low-level EC2 client, rebuilt on every connection change; the reboot and environment
        /// calls use it, and the old one is disposed before it is replaced.
        /// </summary>
        private AmazonEC2Client _ec2client = null;
        /// <summary>
        /// Environment info for the current connection; null means no connection, a failed lookup
        /// or a deselected control, and callers bail out on null.
        /// </summary>
        private AwsEnvironment _awsEnvironment = null;

        /// <summary>
        /// Higher-level controller, rebuilt with each connection, that serves instance lists, store
        /// configuration and the resize, upgrade and terminate operations.
        /// </summary>
        private Aldator.Aws.AwsController _awsController;

        /// <summary>
        /// Bound to the grid as its data source, so every add, remove or refresh done by
        /// PopulateInstanceView shows up in the grid without rebinding.
        /// </summary>
        private readonly BindingList<EC2InstanceGridItem> _gridItems = new BindingList<EC2InstanceGridItem>();
        private Config _config;

        /// <summary>
        /// Connection chosen in the picker; it is read again inside the background lambdas, so a
        /// later change of selection is seen by work that has not yet started.
        /// </summary>
        private AwsConnection _currentConnection = null;
        /// <summary>
        /// Set true only after a timer tick fetches instances successfully and set false by
        /// HandleBadConnection; OnSelected restarts the timer only when it is true.
        /// </summary>
        private bool _connectionEstablished = false;
        private Guid _ec2OperationToken = Guid.Empty;

        /// <summary>
        /// Modal status window for the current long-running operation; each operation's finally
        /// block closes and disposes it and sets this field back to null.
        /// </summary>
        private frmStatus _statusForm;

        /// <summary>_progress is used to update a progress form during a long-running task</summary>
        private Progress<string> _progress;

        /// <summary>_cancellationTokenSource is used to signal cancellation across the asynchronous task and at the time of form closure</summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Designer container; refreshTimer is created with it, so disposing the container in
        /// Dispose also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private AwsConnectionPicker awsConnectionPicker;
        private DevExpress.XtraLayout.LayoutControlItem layoutAwsConnPicker;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        /// <summary>
        /// Instance grid; its main view is gridView11, which allows selecting several rows for
        /// reboot.
        /// </summary>
        private DevExpress.XtraGrid.GridControl lvInstances;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView11;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colInstance;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraGrid.Columns.GridColumn colPrivateIp;
        private DevExpress.XtraGrid.Columns.GridColumn colType;
        private DevExpress.XtraGrid.Columns.GridColumn colState;
        private DevExpress.XtraGrid.Columns.GridColumn colZone;
        private DevExpress.XtraGrid.Columns.GridColumn colSecurityGrp;
        private DevExpress.XtraGrid.Columns.GridColumn colKeyPairName;
        private DevExpress.XtraGrid.Columns.GridColumn colPublicDns;
        private DevExpress.XtraGrid.Columns.GridColumn colPublicIp;
        private DevExpress.XtraEditors.SimpleButton btnReboot;
        private DevExpress.XtraEditors.SimpleButton btnRefresh;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraEditors.SimpleButton btnLaunchNew;
        private DevExpress.XtraLayout.LayoutControlGroup grpLaunch;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraEditors.SimpleButton btnRefreshStores;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraEditors.ComboBoxEdit cbExistingStoreNames;
        private DevExpress.XtraLayout.LayoutControlGroup grpScaling;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraEditors.LabelControl lblInstanceCount;
        private DevExpress.XtraEditors.SpinEdit spinNewInstanceCount;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraEditors.ComboBoxEdit cbAdditionalInstanceType;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraEditors.ComboBoxEdit cbAdditionalAMI;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraEditors.SimpleButton btnDelete;
        private DevExpress.XtraEditors.SimpleButton btnResize;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        /// <summary>
        /// Fires 3000 ms after it is started; each tick stops it and restarts it when done, so
        /// instance reads never overlap.
        /// </summary>
        private System.Windows.Forms.Timer refreshTimer;
        private DevExpress.XtraLayout.LayoutControlGroup pnlLaunchAndScale;
        private DevExpress.XtraEditors.SimpleButton btnUpgrade;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.LayoutControlGroup grpUpgrade;
        private DevExpress.XtraLayout.SimpleLabelItem simpleLabelItem1;
        private DevExpress.XtraLayout.SimpleLabelItem simpleLabelItem2;

        public AwsDetail(Config config)
        {
            // Must run first: it creates every control used below, and the designer's spin limits
            // (maximum 100) are then replaced by the values set a few lines down.
            InitializeComponent();

            lvInstances.DataSource = _gridItems;

            // Create cancellation token source to coordinate a cancellation between several tasks
            _cancellationTokenSource = new CancellationTokenSource();

            _config = config;

            // The new instance count should be at least 1 and at most the maximum number of hosts in a store
            spinNewInstanceCount.Properties.MinValue = 1;
            spinNewInstanceCount.Properties.MaxValue = Library.MaxHosts; // Total instances is data instances and potentially monitors

            awsConnectionPicker.ConsoleConfig = _config;

            // Progress<T> posts to the synchronization context captured when it is built, so a
            // handler created on the UI thread can safely set the status text; the null check
            // covers messages that arrive after the status form has been closed and cleared.
            _progress = new Progress<string>((message) =>
            {
                if (_statusForm != null)
                {
                    _statusForm.StatusMessage = message;
                }
            });
        }

        /// <summary>
        /// Left empty, so nothing runs when the control's handle is first created and no connection
        /// is made until the picker raises ConnectionSelected.
        /// </summary>
        protected override void OnCreateControl()
        {
        }

        /// <summary>
        /// Called on each connection change: it clears the grid and locks the launch/scale panel
        /// before any early return, so a deselected connection leaves an empty, disabled view.
        /// </summary>
        private async void EstablishConnection()
        {
            // Clear view
            _gridItems.Clear();

            // Disable the _launchAndScale panel if it is enabled
            pnlLaunchAndScale.Enabled = false;

            // If the control has been deselected, bail without retrieving info
            if (_currentConnection == null)
                return;

            AmazonEC2Config ec2config = new AmazonEC2Config()
            {
                ServiceURL = "https://" + _currentConnection.Endpoint.EndpointUrl
            };
            _ec2client?.Dispose();
            _ec2client = new AmazonEC2Client(_currentConnection.AccessKey, _currentConnection.SecretKey, ec2config);
            // The controller addresses the region by its system name, for example a name like
            // "us-east-1", while the EC2 client uses the explicit service URL above.
            _awsController = new AwsController(_currentConnection.AccessKey, _currentConnection.SecretKey, RegionEndpoint.GetBySystemName(_currentConnection.Endpoint.EndpointName));

            try
            {
                // The environment lookup runs in a delegate handed to the status form; whether it
                // succeeds or fails, its finally block closes the form, and that closing is what
                // lets ShowDialog below return.
                _statusForm = new frmStatus(Properties.Resources.PRODUCT_NAME, "Retrieving EC2 environment info...", false, "Are you sure you want to cancel?", async () => {
                    try
                    {
                        await Task.Run(() =>
                        {
                            // The connection is read again at run time because it is a field; a
                            // null here makes _awsEnvironment null, so the caller returns right
                            // after the dialog.
                            if (_currentConnection == null)
                            {
                                _awsEnvironment = null;
                            }
                            else
                            {
                                _awsEnvironment = _currentConnection.RetrieveEnvironmentInfo(_ec2client);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        // On failure the environment is cleared so the code after ShowDialog takes
                        // the early return and skips the grid and timer setup.
                        _awsEnvironment = null;
                        XtraMessageBox.Show(this, ("An error was encountered while retrieving AWS environment information operation.\r\n\r\n" + e.Message), Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
                });
                // Blocks this method until the delegate's finally block closes the form; only then
                // is _awsEnvironment read.
                _statusForm.ShowDialog();

                // This return leaves the method before refreshTimer.Start at the end, so no
                // polling begins for a deselected connection or a failed lookup.
                if (_awsEnvironment == null)
                {
                    // This control has been deselected, so bail
                    return;
                }

                if (_awsEnvironment.NeedsUpdateForConsole)
                {
                    XtraMessageBox.Show(ParentForm, ("Some of the latest AWS deployment options are not available in this version of the AldaTor Management console. \r\n\r\nYou can use AWS deployments with this version, but to gain full access to the latest deployment options, you will need to update the console to the latest version."), ("Update recommended"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // Process the environment information over at the main thread
                UpdateEnvironment();
                // Instances come from the controller, not from _ec2client; environment info must
                // already be applied so the image list is filled before the grid and dropdown
                // update.
                var instances = await _awsController.GetInstancesAsync();

                PopulateInstanceView(instances);
                PopulateStoreNameDropdown();
            }
            catch (Amazon.Runtime.AmazonServiceException ex)
            {
                // Service errors and invalid-operation errors both drop to the credentials message
                // and then fall through, so the timer is still started after them.
                HandleBadConnection(ex);
            }
            catch (InvalidOperationException ex)
            {
                HandleBadConnection(ex);
            }
            refreshTimer.Start();
        }

        /// <summary>
        /// Runs the blocking lookup on the thread pool and returns null when no connection is
        /// selected, so callers must treat null as having no environment.
        /// </summary>
        private Task<AwsEnvironment> RetrieveEnvironmentInfoAsync()
        {
            // Run the blocking operation (RetrieveEnvironmentInfo) inside a task
            return Task.Run(() =>
            {
                if (_currentConnection == null)
                    return null;

                return _currentConnection.RetrieveEnvironmentInfo(_ec2client);
            });
        }

        /// <summary>
        /// Marks the connection as not established, which stops OnSelected from restarting the
        /// timer until a later tick succeeds.
        /// </summary>
        private void HandleBadConnection(Exception ex)
        {
            _connectionEstablished = false;
            XtraMessageBox.Show(ParentForm, ("Unable to retrieve EC2 information from Amazon.\r\n\r\n" + ex.Message), ("Credentials error"));
        }

        /// <summary>
        /// Merges a fresh instance list into _gridItems by InstanceId instead of rebuilding it, so
        /// rows keep their place and selection. Example: grid holds A and B, new list holds B and
        /// C, so B is refreshed in place, C is appended and A is removed.
        /// </summary>
        private void PopulateInstanceView(IEnumerable<Instance> instances)
        {
            // A null list leaves the grid unchanged, in contrast to an empty list, which removes
            // every row.
            if (instances == null) return;

            // Add new instances, update existing instances
            foreach (var instance in instances)
            {
                // Linear lookup by InstanceId for each incoming instance, so the merge costs grid
                // size times list size.
                var existing = _gridItems.FirstOrDefault(gi => gi.InstanceId == instance.InstanceId);
                if (existing != null)
                {
                    existing.Refresh(instance);
                }
                else
                {
                    _gridItems.Add(new EC2InstanceGridItem(instance));
                }
            }

            // Look for and remove any missing instances
            for (int idx = _gridItems.Count - 1; idx >= 0; --idx)
            {
                // The loop walks backwards so that RemoveAt(idx) shifts only rows already checked;
                // a forward loop would skip the row that slides into the removed slot.
                if (!instances.Any(inst => inst.InstanceId == _gridItems[idx].InstanceId))
                {
                    _gridItems.RemoveAt(idx);
                }
            }

            // Update the instance count text box
            if (!cbExistingStoreNames.IsPopupOpen && cbExistingStoreNames.Text != "<No stores found>")
            {
                // Counts running instances whose store-name tag equals the selected store.
                // Example: three running instances tagged with the selected store plus one stopped
                // one give "3"; an instance with no such tag gives a null value and never matches.
                int runningNodeCount = instances
                    .Where(instance => instance.State.Name == InstanceStateName.Running)
                    .Where(instance =>
                    {
                        var nameTag = instance.Tags.FirstOrDefault(t => t.Key == "__sydavan_store_name");
                        return nameTag?.Value == cbExistingStoreNames.Text;
                    })
                    .Count();

                lblInstanceCount.Text = runningNodeCount.ToString();
            }
        }

        /// <summary>
        /// Applies _awsEnvironment to the upgrade image list and instance type; a null environment
        /// is reported as a bad connection and leaves the panel disabled.
        /// </summary>
        private void UpdateEnvironment()
        {
            if (_awsEnvironment == null)
            {
                HandleBadConnection(new InvalidOperationException("Environmental information is unavailable."));
                return;
            }

            // Cleared first so that switching connections does not leave the previous region's
            // images in the list.
            cbAdditionalAMI.Properties.Items.Clear();
            if (_awsEnvironment.AvailableAMIs != null)
            {
                foreach (SydavanAMI ami in _awsEnvironment.AvailableAMIs)
                {
                    cbAdditionalAMI.Properties.Items.Add(ami);
                }

                // Default to latest version (last in the list)
                if (cbAdditionalAMI.Properties.Items.Count > 0)
                {
                    // Selects the last item on the premise that the list is ordered oldest to
                    // newest; with three images, index 2 is chosen.
                    cbAdditionalAMI.SelectedIndex = cbAdditionalAMI.Properties.Items.Count - 1;
                }
            }

            // The default instance type applies only if that exact entry is already in the combo's
            // items; otherwise the selection is left untouched.
            int idx = cbAdditionalInstanceType.Properties.Items.IndexOf("m4.large");
            if (idx > -1)
            {
                // Default as m4.large.
                cbAdditionalInstanceType.SelectedIndex = idx;
                // Clearing SelectedText leaves both combos with no text highlighted after the
                // selection changes.
                cbAdditionalAMI.SelectedText = string.Empty;
                cbAdditionalInstanceType.SelectedText = string.Empty;
            }

            // With no images the launch/scale panel stays disabled, since this return comes before
            // the line that enables it.
            if (_awsEnvironment.AvailableAMIs == null || _awsEnvironment.AvailableAMIs.Count == 0)
            {
                XtraMessageBox.Show(ParentForm, ("EC2 images for AldaTor StateServer are not currently available in this region. Please try a different region or contact AldaTor Software support (support@vendor.example) for more information."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            
            // Enable the _launchAndScale panel
            pnlLaunchAndScale.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the store dropdown from the distinct store names of running grid items, keeping
        /// the previous choice when it still exists. Example: old choice "s2", new names "s1","s2"
        /// gives selected index 1; if "s2" is gone, index 0 is chosen.
        /// </summary>
        private void PopulateStoreNameDropdown()
        {
            // Leaves the list alone while its popup is open so that the items are not replaced
            // under the user.
            if (cbExistingStoreNames.IsPopupOpen) return;

            // Distinct is applied after the Select, so several instances of one store add a single
            // entry; only a Status of exactly "running" counts.
            IEnumerable<string> storeNames = _gridItems.Where(gridItem => gridItem.Status == "running")
                .Select(gridItem => gridItem.StoreName)
                .Distinct();

            string prevSelection = null;
            // A disabled dropdown holds only the placeholder, so its text is not kept as a
            // previous selection.
            if (cbExistingStoreNames.Enabled)
            {
                // Cache previous selection
                prevSelection = cbExistingStoreNames.Text;
            }

            cbExistingStoreNames.Properties.Items.Clear();
            int selectedIdx = 0;
            foreach (string storeName in storeNames)
            {
                int newIndex = cbExistingStoreNames.Properties.Items.Add(storeName);
                if (storeName == prevSelection)
                {
                    // Maintain the previous selection as selected, if possible
                    selectedIdx = newIndex;
                }
            }

            if (cbExistingStoreNames.Properties.Items.Count > 0)
            {
                // First time this method is called, it will populate the box with any store names in the region
                cbExistingStoreNames.Enabled = true;
                // Setting SelectedIndex can raise cbExistingStoreNames_SelectedIndexChanged, which
                // reloads the instance count, the type and the upgrade choices for the chosen
                // store.
                cbExistingStoreNames.SelectedIndex = selectedIdx;
                spinNewInstanceCount.Enabled = true;
                btnResize.Enabled = true;
                btnDelete.Enabled = true;
            }
            else
            {
                // We found no stores
                cbExistingStoreNames.Properties.Items.Add("<No stores found>");
                cbExistingStoreNames.SelectedIndex = 0;
                cbExistingStoreNames.Enabled = false;
                spinNewInstanceCount.Enabled = false;
                btnResize.Enabled = false;
                btnDelete.Enabled = false;

                // With no stores, the upgrade button and the version labels are turned off and the
                // image list is emptied, so no upgrade can be started.
                btnUpgrade.Enabled = false;
                simpleLabelItem1.Enabled = false;
                simpleLabelItem2.Enabled = false;

                cbAdditionalAMI.Enabled = false;
                cbAdditionalAMI.Properties.Items.Clear();
                simpleLabelItem2.Text = "-";
            }
        }

        /// <summary>
        /// Reloads the scaling and upgrade controls for the selected store. It also runs after an
        /// upgrade with null arguments; while one of the scaling editors has focus it does nothing.
        /// </summary>
        private async void cbExistingStoreNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skip this method if we're still creating the store
            if (cbAdditionalInstanceType.Focused || cbAdditionalAMI.Focused || spinNewInstanceCount.Focused)
                return;

            // Look through each EC2 instance and find the single one that contains this tag
            EC2InstanceGridItem gridItem = null;
            // This query is lazy and is run again by both FirstOrDefault and Count, each time
            // against the current _gridItems.
            var filteredGridItems = _gridItems.Where(lvItem => lvItem.Status == "running" && lvItem.StoreName == cbExistingStoreNames.Text);

            gridItem = filteredGridItems.FirstOrDefault();

            int storeCount = filteredGridItems.Count();
            if (storeCount > 0)
            {
                lblInstanceCount.Text = storeCount.ToString();
                // The spin box starts at the current count, so Resize with no edit asks for the
                // size the store already has.
                spinNewInstanceCount.Value = storeCount;

                layoutControlItem8.Enabled = true;
            }
            else
            {
                lblInstanceCount.Text = "-";
                layoutControlItem8.Enabled = false;
            }

            cbAdditionalInstanceType.Properties.Items.Clear();
            cbAdditionalAMI.Properties.Items.Clear();

            // No running instance for the chosen store disables all scaling and upgrade actions,
            // and both combos stay empty.
            if (gridItem == null)
            {
                cbAdditionalInstanceType.Enabled = false;
                spinNewInstanceCount.Enabled = false;
                cbAdditionalAMI.Enabled = false;
                btnResize.Enabled = false;
                btnUpgrade.Enabled = false;
                btnDelete.Enabled = false;

                return;
            }

            // Only the store's own instance type is offered and the combo is then disabled, so
            // btnResize and btnUpgrade always see this one value.
            cbAdditionalInstanceType.Properties.Items.Add(gridItem.InstanceType);
            cbAdditionalInstanceType.SelectedIndex = 0;

            // Even if we could support it, the user cannot change the instance type b/c it could affect store placement strategy
            cbAdditionalInstanceType.Enabled = false;

            // Awaited on the UI thread; the upgrade choices below depend on this store
            // configuration.
            StoreConfiguration storeConfig = await _awsController.GetStoreConfigurationAsync(cbExistingStoreNames.Text);

            // Upgrades are offered only when the store's template version meets the controller's
            // network-params threshold, its SKU is set and its stack did not create network
            // resources; otherwise the else branch shows that the store cannot be upgraded.
            if (storeConfig.TemplateVersion >= StoreConfiguration.NetworkParamsForAllVersion && !string.IsNullOrEmpty(storeConfig.SKU) && !storeConfig.DidStackCreateNetworkResources())
            {
                // List all available versions whose EC2 image matches the SKU and whose bootstrap template version is sufficient
                foreach (var avail in _awsEnvironment.AvailableAMIs.OrderByDescending(a => a.SydavanVersion))
                {
                    // An image qualifies when its SKU equals the store's, its template version
                    // meets the same threshold and its version is higher. Example: store at
                    // version 5 with matching images 7, 6 and 5 lists 7 then 6, because of the
                    // descending order.
                    if (avail.SydavanSKU == storeConfig.SKU
                        && avail.TemplateVersion >= StoreConfiguration.NetworkParamsForAllVersion
                        && avail.SydavanVersion > storeConfig.SydavanVersion)
                    {
                        cbAdditionalAMI.Properties.Items.Add(avail);
                    }
                }
                simpleLabelItem1.Enabled = true;
                simpleLabelItem2.Enabled = true;
                simpleLabelItem2.Text = storeConfig.SydavanVersion.ToString();

                if (cbAdditionalAMI.Properties.Items.Count > 0)
                {
                    cbAdditionalAMI.Enabled = true;
                    btnUpgrade.Enabled = true;
                }
                else
                {
                    cbAdditionalAMI.Enabled = false;
                    btnUpgrade.Enabled = false;
                    // The message is added as a list item so that the disabled combo shows the
                    // reason instead of an empty box.
                    cbAdditionalAMI.Properties.Items.Add("This version has no available upgrades.");
                }
            }
            else
            {
                cbAdditionalAMI.Enabled = false;
                btnUpgrade.Enabled = false;

                simpleLabelItem1.Enabled = false;
                simpleLabelItem2.Enabled = false;

                simpleLabelItem2.Text = "This store does not support rolling upgrades.";
                cbAdditionalAMI.Properties.Items.Add("This store cannot be upgraded.");
            }

            if (cbAdditionalAMI.Properties.Items.Count > 0)
            {
                // Picks the first entry, which with the descending order is the newest qualifying
                // image, or the placeholder message when there is none.
                cbAdditionalAMI.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Polling resumes on reselection only after a tick has succeeded, so a connection that
        /// never loaded stays idle.
        /// </summary>
        public override void OnSelected()
        {
            if (_connectionEstablished)
            {
                refreshTimer.Start();
            }
        }

        /// <summary>
        /// Stops polling while another tab is shown.
        /// </summary>
        public override void OnUnselected()
        {
            refreshTimer.Stop();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        public override void AutoRefresh()
        {
            return;
        }

        /// <summary>
        /// Stops the timer while environment info is re-read, so a tick does not run during the
        /// lookup, then restarts it; any failure is shown as a bad connection.
        /// </summary>
        private async void btnRefresh_Click(object sender, EventArgs e)
        {
            btnRefresh.Enabled = false;
            refreshTimer.Stop();

            try
            {
                _awsEnvironment = await RetrieveEnvironmentInfoAsync();
            }
            catch (Exception ex)
            {
                HandleBadConnection(ex);
            }

            refreshTimer.Start();
            btnRefresh.Enabled = true;
        }

        /// <summary>
        /// Reboots every selected grid row through the EC2 client after a yes/no prompt; rows that
        /// are not data items give null from GetRow and are skipped.
        /// </summary>
        private void btnReboot_Click(object sender, EventArgs e)
        {
            List<String> instanceIds = new List<String>();

            GridView gridView = lvInstances.MainView as GridView;

            int[] indices = gridView.GetSelectedRows();
            foreach(int idx in indices)
            {
                EC2InstanceGridItem item = gridView.GetRow(idx) as EC2InstanceGridItem;
                if (item != null)
                    instanceIds.Add(item.InstanceId);
            }

            if (instanceIds.Count > 0)
            {
                if (XtraMessageBox.Show(ParentForm, string.Format("Reboot {0} instance(s)?", instanceIds.Count.ToString()),
                    "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                RebootInstancesRequest request = new RebootInstancesRequest()
                {
                    InstanceIds = instanceIds
                };

                try
                {
                    // A blocking call on the UI thread; only EC2 service errors are caught and
                    // shown.
                    _ec2client.RebootInstances(request);
                }
                catch (AmazonEC2Exception ex)
                {
                    XtraMessageBox.Show(ParentForm, ("Unable to reboot instances.\r\n\r\n" + ex.Message), ("AWS error"));
                }
            }

            // Runs whether or not any rows were selected or the prompt was declined after the list
            // was built; the call is async void, so it proceeds without waiting.
            btnRefresh_Click(null, null);
        }

        private void btnLaunchNew_Click(object sender, EventArgs e)
        {
            // The wizard receives the current environment and controller, so it works against the
            // connection that is selected now.
            frmLaunchNewGroupWizard frmWizard = new frmLaunchNewGroupWizard(_awsEnvironment, _awsController);
            // Page index 4 is opened directly, which requires the wizard to have at least five
            // pages.
            frmWizard.wizardControl.SelectedPage = frmWizard.wizardControl.Pages[4]; // jump to confirmation page rather than preconfig page
            frmWizard.ShowDialog();

            // Reload the _cbExistingStoreNames dropdown box with the new store name
            PopulateStoreNameDropdown();
        }

        /// <summary>
        /// Starts a rolling upgrade of the selected store to the chosen image, using the same
        /// validate, confirm and status-form steps as Resize.
        /// </summary>
        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            if (cbAdditionalInstanceType.Text.Trim() == string.Empty)
            {
                XtraMessageBox.Show(ParentForm, ("Please select an instance type."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbAdditionalInstanceType.Focus();
                return;
            }

            if (cbAdditionalAMI.SelectedItem == null)
            {
                XtraMessageBox.Show(ParentForm, ("Please select a version."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbAdditionalAMI.Focus();
                return;
            }

            if (string.IsNullOrEmpty(cbExistingStoreNames.Text))
            {
                XtraMessageBox.Show(ParentForm, ("Please select a store name."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbExistingStoreNames.Focus();
                return;
            }

            if (XtraMessageBox.Show(ParentForm, string.Format("Are you sure you want to upgrade the {0} store? This operation may take several minutes.", cbExistingStoreNames.Text), ("AldaTor Management Console"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            // A cancelled source cannot be reset, so a new one is made before each operation; the
            // old one is replaced, not disposed.
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            _statusForm = new frmStatus("AWS Upgrade Status", "Starting upgrade worker...", false, "Are you sure that you want to cancel the upgrade operation?", async () =>
            {
                try
                {
                    // Store name and image are read when the delegate runs; the modal status form
                    // prevents the user from changing them in between.
                    SydavanAMI selectedImage = (cbAdditionalAMI.SelectedItem as SydavanAMI);
                    await _awsController.UpdateSydavanVersionAsync(cbExistingStoreNames.Text,
                                                                selectedImage.TemplateUrl,
                                                                selectedImage.TemplateVersion,
                                                                selectedImage.SydavanVersion,
                                                                true, _progress, _cancellationTokenSource.Token);

                    XtraMessageBox.Show(this, "Store successfully reconfigured. It may take a few minutes for new instances to launch or existing instances to terminate.", "AldaTor Management Console");
                    return;
                }
                catch (OperationCanceledException)
                {
                    XtraMessageBox.Show(this, ("The upgrade operation was canceled. If any resources were launched prior to the cancellation then you may choose to terminate them manually."), ("Resize cancelled"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(this, ("An error was encountered during the upgrade operation.\r\n\r\n" + ex.Message), ("Launch error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
            });
            // Cancel on this status form triggers the shared token passed to the upgrade call.
            _statusForm.CancelClicked += _statusForm_CancelClicked;
            _statusForm.ShowDialog();

            // Re-runs the store handler with null arguments so that the current version and the
            // upgrade list show the result of the upgrade.
            cbExistingStoreNames_SelectedIndexChanged(this, null);
        }

        private void btnResize_Click(object sender, EventArgs e)
        {
            if (cbAdditionalInstanceType.Text.Trim() == string.Empty)
            {
                XtraMessageBox.Show(ParentForm, ("Please select an instance type."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbAdditionalInstanceType.Focus();
                return;
            }

            if (cbAdditionalAMI.SelectedItem == null)
            {
                XtraMessageBox.Show(ParentForm, ("Please select a version."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbAdditionalAMI.Focus();
                return;
            }

            if (string.IsNullOrEmpty(cbExistingStoreNames.Text))
            {
                XtraMessageBox.Show(ParentForm, ("Please select a store name."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbExistingStoreNames.Focus();
                return;
            }

            if (XtraMessageBox.Show(ParentForm, string.Format("Are you sure you want to resize the {0} store? This operation may take several minutes.", cbExistingStoreNames.Text), ("AldaTor Management Console"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            if (_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
            
            _statusForm = new frmStatus("AWS Resize Status", "Starting resize worker...", false, "Are you sure that you want to cancel the resize operation?", async () =>
            {
                try
                {
                    // The decimal spin value is cast to int; the spin box is set to whole numbers
                    // between 1 and Library.MaxHosts.
                    await _awsController.UpdateInstanceCountAsync(cbExistingStoreNames.Text, (int)spinNewInstanceCount.Value, true, _progress, _cancellationTokenSource.Token);
                    XtraMessageBox.Show(this, ("Store successfully reconfigured. It may take a few minutes for new instances to launch or existing instances to terminate."), "AldaTor Management Console");
                    return;
                }
                catch (OperationCanceledException)
                {
                    XtraMessageBox.Show(this, ("The resize operation was canceled. If any resources were launched prior to the cancellation then you may choose to terminate them manually."), ("Resize cancelled"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                catch (Exception ex) 
                {
                    XtraMessageBox.Show(this, ("An error was encountered during the resize operation.\r\n\r\n" + ex.Message), ("Launch error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
            });
            _statusForm.CancelClicked += _statusForm_CancelClicked;
            _statusForm.ShowDialog();
        }

        /// <summary>
        /// Shared by every status form: it shows a pending message and cancels the current source,
        /// which the running controller call sees through its token.
        /// </summary>
        private void _statusForm_CancelClicked(object sender, EventArgs e)
        {
            _statusForm.StatusMessage = "Cancellation pending...";
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// The timer is stopped first and restarted in finally, so a slow instance read never
        /// overlaps the next tick; EC2 service errors are ignored and polling continues.
        /// </summary>
        private async void refreshTimer_Tick(object sender, EventArgs e)
        {
            refreshTimer.Stop();

            try
            {
                IEnumerable<Instance> instances = await _awsController.GetInstancesAsync();
                // A successful read is what marks the connection as established for OnSelected.
                _connectionEstablished = true;

                PopulateInstanceView(instances);
            }
            catch (Amazon.EC2.AmazonEC2Exception) { }
            finally
            {
                refreshTimer.Start();
            }
        }

        /// <summary>
        /// The picker's selection becomes the current connection before EstablishConnection reads
        /// it; a null selection clears the view.
        /// </summary>
        private void awsConnectionPicker_ConnectionSelected(object sender, EventArgs e)
        {
            _currentConnection = awsConnectionPicker.SelectedConnection;
            EstablishConnection();
        }

        /// <summary>
        /// Terminates the whole selected store after confirmation, then reloads the grid and store
        /// list so that the deleted store drops out.
        /// </summary>
        private async void btnDelete_Click(object sender, EventArgs e)
        {
            //Store name is required to delete an instance
            if (string.IsNullOrEmpty(cbExistingStoreNames.Text))
            {
                XtraMessageBox.Show(ParentForm, ("Please select a store name."), ("AldaTor Management Console"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cbExistingStoreNames.Focus();
                return;
            }

            if (XtraMessageBox.Show(ParentForm, string.Format("Are you sure you want to terminate the {0} store? This will delete all the resources associated with this store and is irreversible. All data will be lost.", cbExistingStoreNames.Text), 
                ("AldaTor Management Console"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }

            if (_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            _statusForm = new frmStatus("AWS Termination Status", "Starting termination worker...", false, "Are you sure that you want to cancel the terminate operation?", async () =>
            {
                try
                {
                    // Cancelling only stops waiting; as the message below states, deletion goes on
                    // in the background.
                    await _awsController.TerminateStoreAsync(cbExistingStoreNames.Text, true, _progress, _cancellationTokenSource.Token);
                    XtraMessageBox.Show(this, ("Store terminated!"), "AldaTor Management Console");
                    return;
                }
                catch (OperationCanceledException)
                {
                    XtraMessageBox.Show(this, ("Waiting on terminate operation was canceled. Amazon Web Services will continue deleting store resources in the background."), "Terminate cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                catch (Exception ex) 
                {
                    XtraMessageBox.Show(this, ("An error was encountered during the termination operation.\r\n\r\n" + ex.Message), ("Launch error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
            });
            _statusForm.CancelClicked += _statusForm_CancelClicked;
            _statusForm.ShowDialog();

            // Remove stack from the DropDown list after successful deletion of instances
            try
            {
                // Any failure while re-reading instances is ignored, so the dropdown below is
                // still rebuilt from whatever the grid holds.
                PopulateInstanceView(await _awsController.GetInstancesAsync());
            }
            catch (Exception)
            {
            }
            PopulateStoreNameDropdown();
        }

        /// <summary>
        /// Rebuilds the dropdown only from the grid items already loaded; it does not query AWS.
        /// </summary>
        private void btnRefreshStores_Click(object sender, EventArgs e)
        {
            PopulateStoreNameDropdown();
        }

        /// <summary>
        /// Replaces the grid's row menu with a single Reboot item, enabled when the right-clicked
        /// row is a data row or a group row.
        /// </summary>
        private void gridView11_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            var gridView = sender as GridView;

            if (e.MenuType == GridMenuType.Row)
            {
                int rowHandle = e.HitInfo.RowHandle;
                e.Menu.Items.Clear();
                DXMenuItem rebootItem = new DXMenuItem("Reboot", OnRebootClick);
                rebootItem.Enabled = (gridView.IsDataRow(rowHandle) || gridView.IsGroupRow(rowHandle));
                
                e.Menu.Items.Add(rebootItem);
            }
        }

        /// <summary>
        /// Reuses the button handler, which reboots the selected rows rather than just the
        /// right-clicked one.
        /// </summary>
        private void OnRebootClick(object sender, EventArgs e)
        {
            btnReboot_Click(null, null);
        }

        /// <summary>
        /// Disposes the designer container, and with it the refresh timer, plus the current EC2
        /// client; the controller and status form are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _ec2client?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: it builds the grid with ten read-only columns bound by FieldName to the
        /// grid item properties, makes the store and image combos pick-only, starts the
        /// launch/scale panel disabled and sets the refresh timer's 3000 ms interval. Each
        /// FieldName must match a property name on the grid item type, or that column stays empty.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            btnDelete = new DevExpress.XtraEditors.SimpleButton();
            btnResize = new DevExpress.XtraEditors.SimpleButton();
            cbAdditionalAMI = new DevExpress.XtraEditors.ComboBoxEdit();
            cbAdditionalInstanceType = new DevExpress.XtraEditors.ComboBoxEdit();
            lblInstanceCount = new DevExpress.XtraEditors.LabelControl();
            spinNewInstanceCount = new DevExpress.XtraEditors.SpinEdit();
            cbExistingStoreNames = new DevExpress.XtraEditors.ComboBoxEdit();
            btnRefreshStores = new DevExpress.XtraEditors.SimpleButton();
            btnLaunchNew = new DevExpress.XtraEditors.SimpleButton();
            btnReboot = new DevExpress.XtraEditors.SimpleButton();
            btnRefresh = new DevExpress.XtraEditors.SimpleButton();
            awsConnectionPicker = new AwsConnectionPicker();
            lvInstances = new DevExpress.XtraGrid.GridControl();
            gridView11 = new DevExpress.XtraGrid.Views.Grid.GridView();
            colName = new DevExpress.XtraGrid.Columns.GridColumn();
            colInstance = new DevExpress.XtraGrid.Columns.GridColumn();
            colPrivateIp = new DevExpress.XtraGrid.Columns.GridColumn();
            colType = new DevExpress.XtraGrid.Columns.GridColumn();
            colState = new DevExpress.XtraGrid.Columns.GridColumn();
            colZone = new DevExpress.XtraGrid.Columns.GridColumn();
            colSecurityGrp = new DevExpress.XtraGrid.Columns.GridColumn();
            colKeyPairName = new DevExpress.XtraGrid.Columns.GridColumn();
            colPublicDns = new DevExpress.XtraGrid.Columns.GridColumn();
            colPublicIp = new DevExpress.XtraGrid.Columns.GridColumn();
            btnUpgrade = new DevExpress.XtraEditors.SimpleButton();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutAwsConnPicker = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            pnlLaunchAndScale = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            grpLaunch = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            grpScaling = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            grpUpgrade = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            simpleLabelItem1 = new DevExpress.XtraLayout.SimpleLabelItem();
            simpleLabelItem2 = new DevExpress.XtraLayout.SimpleLabelItem();
            emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            refreshTimer = new System.Windows.Forms.Timer(components);
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(cbAdditionalAMI.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbAdditionalInstanceType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinNewInstanceCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbExistingStoreNames.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lvInstances)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridView11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutAwsConnPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pnlLaunchAndScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(grpLaunch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(grpScaling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(grpUpgrade)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(simpleLabelItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(simpleLabelItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem4)).BeginInit();
            SuspendLayout();
            // layoutControl1
            layoutControl1.AllowCustomization = false;
            layoutControl1.Controls.Add(btnDelete);
            layoutControl1.Controls.Add(btnResize);
            layoutControl1.Controls.Add(cbAdditionalAMI);
            layoutControl1.Controls.Add(cbAdditionalInstanceType);
            layoutControl1.Controls.Add(lblInstanceCount);
            layoutControl1.Controls.Add(spinNewInstanceCount);
            layoutControl1.Controls.Add(cbExistingStoreNames);
            layoutControl1.Controls.Add(btnRefreshStores);
            layoutControl1.Controls.Add(btnLaunchNew);
            layoutControl1.Controls.Add(btnReboot);
            layoutControl1.Controls.Add(btnRefresh);
            layoutControl1.Controls.Add(awsConnectionPicker);
            layoutControl1.Controls.Add(lvInstances);
            layoutControl1.Controls.Add(btnUpgrade);
            layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(3391, 255, 1268, 952);
            layoutControl1.OptionsItemText.TextAlignMode = DevExpress.XtraLayout.TextAlignMode.AlignInGroups;
            layoutControl1.Root = Root;
            layoutControl1.Size = new System.Drawing.Size(634, 657);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // btnDelete
            btnDelete.Location = new System.Drawing.Point(217, 530);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(179, 28);
            btnDelete.StyleController = layoutControl1;
            btnDelete.TabIndex = 38;
            btnDelete.Text = "Delete";
            btnDelete.Click += new System.EventHandler(btnDelete_Click);
            // btnResize
            btnResize.Location = new System.Drawing.Point(32, 530);
            btnResize.Name = "btnResize";
            btnResize.Size = new System.Drawing.Size(179, 28);
            btnResize.StyleController = layoutControl1;
            btnResize.TabIndex = 37;
            btnResize.Text = "Resize";
            btnResize.Click += new System.EventHandler(btnResize_Click);
            // cbAdditionalAMI
            cbAdditionalAMI.Location = new System.Drawing.Point(167, 657);
            cbAdditionalAMI.Name = "cbAdditionalAMI";
            cbAdditionalAMI.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbAdditionalAMI.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbAdditionalAMI.Size = new System.Drawing.Size(229, 28);
            cbAdditionalAMI.StyleController = layoutControl1;
            cbAdditionalAMI.TabIndex = 36;
            // cbAdditionalInstanceType
            cbAdditionalInstanceType.Location = new System.Drawing.Point(176, 496);
            cbAdditionalInstanceType.Name = "cbAdditionalInstanceType";
            cbAdditionalInstanceType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbAdditionalInstanceType.Size = new System.Drawing.Size(220, 28);
            cbAdditionalInstanceType.StyleController = layoutControl1;
            cbAdditionalInstanceType.TabIndex = 35;
            // lblInstanceCount
            lblInstanceCount.Location = new System.Drawing.Point(303, 469);
            lblInstanceCount.Name = "lblInstanceCount";
            lblInstanceCount.Size = new System.Drawing.Size(4, 13);
            lblInstanceCount.StyleController = layoutControl1;
            lblInstanceCount.TabIndex = 34;
            lblInstanceCount.Text = "-";
            // spinNewInstanceCount
            spinNewInstanceCount.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spinNewInstanceCount.Location = new System.Drawing.Point(176, 462);
            spinNewInstanceCount.Name = "spinNewInstanceCount";
            spinNewInstanceCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            spinNewInstanceCount.Properties.IsFloatValue = false;
            spinNewInstanceCount.Properties.MaskSettings.Set("mask", "N00");
            spinNewInstanceCount.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            spinNewInstanceCount.Size = new System.Drawing.Size(70, 28);
            spinNewInstanceCount.StyleController = layoutControl1;
            spinNewInstanceCount.TabIndex = 33;
            // cbExistingStoreNames
            cbExistingStoreNames.Location = new System.Drawing.Point(176, 428);
            cbExistingStoreNames.Name = "cbExistingStoreNames";
            cbExistingStoreNames.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbExistingStoreNames.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbExistingStoreNames.Properties.SelectedIndexChanged += new System.EventHandler(cbExistingStoreNames_SelectedIndexChanged);
            cbExistingStoreNames.Size = new System.Drawing.Size(220, 28);
            cbExistingStoreNames.StyleController = layoutControl1;
            cbExistingStoreNames.TabIndex = 32;
            // btnRefreshStores
            btnRefreshStores.Location = new System.Drawing.Point(217, 335);
            btnRefreshStores.Name = "btnRefreshStores";
            btnRefreshStores.Size = new System.Drawing.Size(179, 28);
            btnRefreshStores.StyleController = layoutControl1;
            btnRefreshStores.TabIndex = 31;
            btnRefreshStores.Text = "Refresh Stores";
            btnRefreshStores.Click += new System.EventHandler(btnRefreshStores_Click);
            // btnLaunchNew
            btnLaunchNew.Location = new System.Drawing.Point(32, 335);
            btnLaunchNew.Name = "btnLaunchNew";
            btnLaunchNew.Size = new System.Drawing.Size(179, 28);
            btnLaunchNew.StyleController = layoutControl1;
            btnLaunchNew.TabIndex = 30;
            btnLaunchNew.Text = "Launch New Store...";
            btnLaunchNew.Click += new System.EventHandler(btnLaunchNew_Click);
            // btnReboot
            btnReboot.Location = new System.Drawing.Point(201, 258);
            btnReboot.Name = "btnReboot";
            btnReboot.Size = new System.Drawing.Size(179, 28);
            btnReboot.StyleController = layoutControl1;
            btnReboot.TabIndex = 29;
            btnReboot.Text = "Reboot Selected";
            btnReboot.Click += new System.EventHandler(btnReboot_Click);
            // btnRefresh
            btnRefresh.Location = new System.Drawing.Point(16, 258);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new System.Drawing.Size(179, 28);
            btnRefresh.StyleController = layoutControl1;
            btnRefresh.TabIndex = 28;
            btnRefresh.Text = "Refresh Instances";
            btnRefresh.Click += new System.EventHandler(btnRefresh_Click);
            // awsConnectionPicker
            awsConnectionPicker.ConsoleConfig = null;
            awsConnectionPicker.Location = new System.Drawing.Point(116, 16);
            awsConnectionPicker.Name = "awsConnectionPicker";
            awsConnectionPicker.SelectedConnection = null;
            awsConnectionPicker.Size = new System.Drawing.Size(294, 24);
            awsConnectionPicker.TabIndex = 27;
            awsConnectionPicker.ConnectionSelected += new System.EventHandler<System.EventArgs>(awsConnectionPicker_ConnectionSelected);
            // lvInstances
            lvInstances.Location = new System.Drawing.Point(16, 46);
            lvInstances.MainView = gridView11;
            lvInstances.Name = "lvInstances";
            lvInstances.Size = new System.Drawing.Size(585, 206);
            lvInstances.TabIndex = 8;
            lvInstances.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                gridView11});
            // gridView11
            gridView11.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                colName,
                colInstance,
                colPrivateIp,
                colType,
                colState,
                colZone,
                colSecurityGrp,
                colKeyPairName,
                colPublicDns,
                colPublicIp});
            gridView11.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            gridView11.GridControl = lvInstances;
            gridView11.Name = "gridView11";
            gridView11.OptionsCustomization.AllowColumnMoving = false;
            gridView11.OptionsCustomization.AllowFilter = false;
            gridView11.OptionsCustomization.AllowGroup = false;
            gridView11.OptionsCustomization.AllowQuickHideColumns = false;
            gridView11.OptionsCustomization.AllowSort = false;
            gridView11.OptionsFind.AllowFindPanel = false;
            gridView11.OptionsMenu.EnableColumnMenu = false;
            gridView11.OptionsMenu.EnableFooterMenu = false;
            gridView11.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView11.OptionsSelection.MultiSelect = true;
            gridView11.OptionsView.ShowGroupPanel = false;
            gridView11.OptionsView.ShowIndicator = false;
            gridView11.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(gridView11_PopupMenuShowing);
            // colName
            colName.Caption = "Name";
            colName.FieldName = "Name";
            colName.Name = "colName";
            colName.OptionsColumn.AllowEdit = false;
            colName.Visible = true;
            colName.VisibleIndex = 0;
            // colInstance
            colInstance.AppearanceCell.Options.UseTextOptions = true;
            colInstance.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            colInstance.Caption = "Instance ID";
            colInstance.FieldName = "InstanceId";
            colInstance.Name = "colInstance";
            colInstance.OptionsColumn.AllowEdit = false;
            colInstance.Visible = true;
            colInstance.VisibleIndex = 1;
            // colPrivateIp
            colPrivateIp.Caption = "Private IP";
            colPrivateIp.FieldName = "PrivateIp";
            colPrivateIp.Name = "colPrivateIp";
            colPrivateIp.OptionsColumn.AllowEdit = false;
            colPrivateIp.Visible = true;
            colPrivateIp.VisibleIndex = 2;
            // colType
            colType.Caption = "Instance Type";
            colType.FieldName = "InstanceType";
            colType.Name = "colType";
            colType.OptionsColumn.AllowFocus = false;
            colType.Visible = true;
            colType.VisibleIndex = 3;
            // colState
            colState.Caption = "Status";
            colState.FieldName = "Status";
            colState.Name = "colState";
            colState.OptionsColumn.AllowEdit = false;
            colState.Visible = true;
            colState.VisibleIndex = 4;
            // colZone
            colZone.Caption = "Availability Zone";
            colZone.FieldName = "AZ";
            colZone.Name = "colZone";
            colZone.OptionsColumn.AllowEdit = false;
            colZone.Visible = true;
            colZone.VisibleIndex = 5;
            // colSecurityGrp
            colSecurityGrp.Caption = "Security Group";
            colSecurityGrp.FieldName = "SecurityGroup";
            colSecurityGrp.Name = "colSecurityGrp";
            colSecurityGrp.OptionsColumn.AllowEdit = false;
            colSecurityGrp.Visible = true;
            colSecurityGrp.VisibleIndex = 6;
            // colKeyPairName
            colKeyPairName.Caption = "Key Pair Name";
            colKeyPairName.FieldName = "KeyName";
            colKeyPairName.Name = "colKeyPairName";
            colKeyPairName.OptionsColumn.AllowEdit = false;
            colKeyPairName.Visible = true;
            colKeyPairName.VisibleIndex = 7;
            // colPublicDns
            colPublicDns.Caption = "Public DNS Name";
            colPublicDns.FieldName = "PublicDNS";
            colPublicDns.Name = "colPublicDns";
            colPublicDns.OptionsColumn.AllowEdit = false;
            colPublicDns.Visible = true;
            colPublicDns.VisibleIndex = 8;
            // colPublicIp
            colPublicIp.Caption = "Public IP";
            colPublicIp.FieldName = "PublicIP";
            colPublicIp.Name = "colPublicIp";
            colPublicIp.OptionsColumn.AllowEdit = false;
            colPublicIp.Visible = true;
            colPublicIp.VisibleIndex = 9;
            // btnUpgrade
            btnUpgrade.Location = new System.Drawing.Point(217, 691);
            btnUpgrade.Name = "btnUpgrade";
            btnUpgrade.Size = new System.Drawing.Size(179, 28);
            btnUpgrade.StyleController = layoutControl1;
            btnUpgrade.TabIndex = 39;
            btnUpgrade.Text = "Upgrade";
            btnUpgrade.Click += new System.EventHandler(btnUpgrade_Click);
            // Root
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutAwsConnPicker,
                emptySpaceItem1,
                emptySpaceItem2,
                layoutControlItem5,
                pnlLaunchAndScale,
                emptySpaceItem4});
            Root.Name = "Root";
            Root.Size = new System.Drawing.Size(617, 761);
            Root.TextVisible = false;
            // layoutAwsConnPicker
            layoutAwsConnPicker.Control = awsConnectionPicker;
            layoutAwsConnPicker.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutAwsConnPicker.CustomizationFormText = "AWS Connection:";
            layoutAwsConnPicker.Location = new System.Drawing.Point(0, 0);
            layoutAwsConnPicker.MaxSize = new System.Drawing.Size(400, 30);
            layoutAwsConnPicker.MinSize = new System.Drawing.Size(400, 30);
            layoutAwsConnPicker.Name = "layoutAwsConnPicker";
            layoutAwsConnPicker.Size = new System.Drawing.Size(400, 30);
            layoutAwsConnPicker.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutAwsConnPicker.Text = "AWS Connection:";
            layoutAwsConnPicker.TextSize = new System.Drawing.Size(84, 13);
            // emptySpaceItem1
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(0, 725);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(591, 10);
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // emptySpaceItem2
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new System.Drawing.Point(400, 0);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new System.Drawing.Size(191, 30);
            emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // layoutControlItem5
            layoutControlItem5.Control = lvInstances;
            layoutControlItem5.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem5.CustomizationFormText = "layoutControlItem5";
            layoutControlItem5.Location = new System.Drawing.Point(0, 30);
            layoutControlItem5.MaxSize = new System.Drawing.Size(0, 212);
            layoutControlItem5.MinSize = new System.Drawing.Size(106, 212);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new System.Drawing.Size(591, 212);
            layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem5.TextVisible = false;
            // pnlLaunchAndScale
            pnlLaunchAndScale.Enabled = false;
            pnlLaunchAndScale.GroupBordersVisible = false;
            pnlLaunchAndScale.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem1,
                layoutControlItem2,
                emptySpaceItem3,
                grpLaunch,
                grpScaling,
                grpUpgrade});
            pnlLaunchAndScale.Location = new System.Drawing.Point(0, 242);
            pnlLaunchAndScale.Name = "pnlLaunchAndScale";
            pnlLaunchAndScale.Size = new System.Drawing.Size(402, 483);
            // layoutControlItem1
            layoutControlItem1.Control = btnRefresh;
            layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            layoutControlItem1.MaxSize = new System.Drawing.Size(185, 34);
            layoutControlItem1.MinSize = new System.Drawing.Size(185, 34);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(185, 34);
            layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // layoutControlItem2
            layoutControlItem2.Control = btnReboot;
            layoutControlItem2.Location = new System.Drawing.Point(185, 0);
            layoutControlItem2.MaxSize = new System.Drawing.Size(185, 34);
            layoutControlItem2.MinSize = new System.Drawing.Size(185, 34);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new System.Drawing.Size(185, 34);
            layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // emptySpaceItem3
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new System.Drawing.Point(370, 0);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new System.Drawing.Size(32, 34);
            emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // grpLaunch
            grpLaunch.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem3,
                layoutControlItem4});
            grpLaunch.Location = new System.Drawing.Point(0, 34);
            grpLaunch.Name = "grpLaunch";
            grpLaunch.Size = new System.Drawing.Size(402, 93);
            grpLaunch.Text = "AldaTor Group Creation";
            // layoutControlItem3
            layoutControlItem3.Control = btnLaunchNew;
            layoutControlItem3.Location = new System.Drawing.Point(0, 0);
            layoutControlItem3.MaxSize = new System.Drawing.Size(185, 34);
            layoutControlItem3.MinSize = new System.Drawing.Size(185, 34);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new System.Drawing.Size(185, 34);
            layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem3.TextVisible = false;
            // layoutControlItem4
            layoutControlItem4.Control = btnRefreshStores;
            layoutControlItem4.Location = new System.Drawing.Point(185, 0);
            layoutControlItem4.MaxSize = new System.Drawing.Size(185, 34);
            layoutControlItem4.MinSize = new System.Drawing.Size(185, 34);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new System.Drawing.Size(185, 34);
            layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // grpScaling
            grpScaling.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem6,
                layoutControlItem7,
                layoutControlItem8,
                emptySpaceItem5,
                layoutControlItem9,
                layoutControlItem11,
                layoutControlItem12});
            grpScaling.Location = new System.Drawing.Point(0, 127);
            grpScaling.Name = "grpScaling";
            grpScaling.Size = new System.Drawing.Size(402, 195);
            grpScaling.Text = "AldaTor Group Scaling";
            // layoutControlItem6
            layoutControlItem6.Control = cbExistingStoreNames;
            layoutControlItem6.Location = new System.Drawing.Point(0, 0);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.Size = new System.Drawing.Size(370, 34);
            layoutControlItem6.Text = "AldaTor Store to Scale:";
            layoutControlItem6.TextSize = new System.Drawing.Size(128, 13);
            // layoutControlItem7
            layoutControlItem7.Control = spinNewInstanceCount;
            layoutControlItem7.Location = new System.Drawing.Point(0, 34);
            layoutControlItem7.Name = "layoutControlItem7";
            layoutControlItem7.Size = new System.Drawing.Size(220, 34);
            layoutControlItem7.Text = "New Number of Instances:";
            layoutControlItem7.TextSize = new System.Drawing.Size(128, 13);
            // layoutControlItem8
            layoutControlItem8.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            layoutControlItem8.Control = lblInstanceCount;
            layoutControlItem8.Location = new System.Drawing.Point(220, 34);
            layoutControlItem8.Name = "layoutControlItem8";
            layoutControlItem8.Size = new System.Drawing.Size(61, 34);
            layoutControlItem8.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 0, 0, 0);
            layoutControlItem8.Text = "Current:";
            layoutControlItem8.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            layoutControlItem8.TextSize = new System.Drawing.Size(41, 13);
            layoutControlItem8.TextToControlDistance = 5;
            // emptySpaceItem5
            emptySpaceItem5.AllowHotTrack = false;
            emptySpaceItem5.Location = new System.Drawing.Point(281, 34);
            emptySpaceItem5.Name = "emptySpaceItem5";
            emptySpaceItem5.Size = new System.Drawing.Size(89, 34);
            emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // layoutControlItem9
            layoutControlItem9.Control = cbAdditionalInstanceType;
            layoutControlItem9.Location = new System.Drawing.Point(0, 68);
            layoutControlItem9.Name = "layoutControlItem9";
            layoutControlItem9.Size = new System.Drawing.Size(370, 34);
            layoutControlItem9.Text = "EC2 Instance Type:";
            layoutControlItem9.TextSize = new System.Drawing.Size(128, 13);
            // layoutControlItem11
            layoutControlItem11.Control = btnResize;
            layoutControlItem11.Location = new System.Drawing.Point(0, 102);
            layoutControlItem11.MaxSize = new System.Drawing.Size(185, 34);
            layoutControlItem11.MinSize = new System.Drawing.Size(155, 34);
            layoutControlItem11.Name = "layoutControlItem11";
            layoutControlItem11.Size = new System.Drawing.Size(185, 34);
            layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem11.TextVisible = false;
            // layoutControlItem12
            layoutControlItem12.Control = btnDelete;
            layoutControlItem12.Location = new System.Drawing.Point(185, 102);
            layoutControlItem12.MaxSize = new System.Drawing.Size(185, 34);
            layoutControlItem12.MinSize = new System.Drawing.Size(155, 34);
            layoutControlItem12.Name = "layoutControlItem12";
            layoutControlItem12.Size = new System.Drawing.Size(185, 34);
            layoutControlItem12.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem12.TextVisible = false;
            // grpUpgrade
            grpUpgrade.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem13,
                layoutControlItem10,
                simpleLabelItem1,
                simpleLabelItem2});
            grpUpgrade.Location = new System.Drawing.Point(0, 322);
            grpUpgrade.Name = "grpUpgrade";
            grpUpgrade.Size = new System.Drawing.Size(402, 161);
            grpUpgrade.Text = "AldaTor Group Rolling Upgrade";
            // layoutControlItem13
            layoutControlItem13.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Far;
            layoutControlItem13.Control = btnUpgrade;
            layoutControlItem13.Location = new System.Drawing.Point(0, 68);
            layoutControlItem13.MaxSize = new System.Drawing.Size(185, 34);
            layoutControlItem13.MinSize = new System.Drawing.Size(185, 34);
            layoutControlItem13.Name = "layoutControlItem13";
            layoutControlItem13.Size = new System.Drawing.Size(370, 34);
            layoutControlItem13.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem13.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem13.TextVisible = false;
            // layoutControlItem10
            layoutControlItem10.Control = cbAdditionalAMI;
            layoutControlItem10.Location = new System.Drawing.Point(0, 34);
            layoutControlItem10.MaxSize = new System.Drawing.Size(875, 34);
            layoutControlItem10.MinSize = new System.Drawing.Size(139, 34);
            layoutControlItem10.Name = "layoutControlItem10";
            layoutControlItem10.Size = new System.Drawing.Size(370, 34);
            layoutControlItem10.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem10.Text = "Available Upgrades:";
            layoutControlItem10.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            layoutControlItem10.TextLocation = DevExpress.Utils.Locations.Left;
            layoutControlItem10.TextSize = new System.Drawing.Size(133, 13);
            layoutControlItem10.TextToControlDistance = 2;
            // simpleLabelItem1
            simpleLabelItem1.AllowHotTrack = false;
            simpleLabelItem1.Enabled = false;
            simpleLabelItem1.Location = new System.Drawing.Point(0, 0);
            simpleLabelItem1.MaxSize = new System.Drawing.Size(139, 34);
            simpleLabelItem1.MinSize = new System.Drawing.Size(139, 34);
            simpleLabelItem1.Name = "simpleLabelItem1";
            simpleLabelItem1.Size = new System.Drawing.Size(139, 34);
            simpleLabelItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            simpleLabelItem1.Text = "Current AldaTor version:";
            simpleLabelItem1.TextSize = new System.Drawing.Size(125, 13);
            // simpleLabelItem2
            simpleLabelItem2.AllowHotTrack = false;
            simpleLabelItem2.Enabled = false;
            simpleLabelItem2.Location = new System.Drawing.Point(139, 0);
            simpleLabelItem2.Name = "simpleLabelItem2";
            simpleLabelItem2.Size = new System.Drawing.Size(231, 34);
            simpleLabelItem2.Text = "-";
            simpleLabelItem2.TextSize = new System.Drawing.Size(125, 13);
            // emptySpaceItem4
            emptySpaceItem4.AllowHotTrack = false;
            emptySpaceItem4.Location = new System.Drawing.Point(402, 242);
            emptySpaceItem4.Name = "emptySpaceItem4";
            emptySpaceItem4.Size = new System.Drawing.Size(189, 483);
            emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // refreshTimer
            refreshTimer.Interval = 3000;
            refreshTimer.Tick += new System.EventHandler(refreshTimer_Tick);
            // AwsDetail
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(layoutControl1);
            Name = "AwsDetail";
            Size = new System.Drawing.Size(634, 657);
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(cbAdditionalAMI.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbAdditionalInstanceType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinNewInstanceCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbExistingStoreNames.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lvInstances)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridView11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutAwsConnPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pnlLaunchAndScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(grpLaunch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(grpScaling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(grpUpgrade)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(simpleLabelItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(simpleLabelItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem4)).EndInit();
            ResumeLayout(false);
        }
    }
}

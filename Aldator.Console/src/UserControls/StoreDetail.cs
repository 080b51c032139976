/*
 * A WinForms detail tab that shows one store across six tab pages: info and statistics, a hosts
 * grid, a performance chart, backup/restore state, a partition map, and remote clients. The
 * constructor binds the two grids to BindingLists, fixes the host sort to a custom IP comparison,
 * sets up the chart series, and defines the map's cell states. OnCreateControl subscribes to the
 * store's events and then calls each handler directly, so the labels show current values at once;
 * OnHandleDestroyed removes those subscriptions. The owner calls OnSelected, OnUnselected and
 * AutoRefresh. AutoRefresh polls only the data behind the visible tab, while timer1 runs every
 * 2000 ms and feeds the chart history.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Aldator.Console.NavItems;
using Sydavan.ClientMgt;

namespace Aldator.Console.UserControls
{
    /// <summary>
    ///  The main display for a store
    /// </summary>
    internal class StoreDetail : DetailTab
    {
        #region Member Data
        /// <summary>
        /// One comparer instance, shared by all StoreDetail controls, used by
        /// GridView1_CustomColumnSort to order the Address column.
        /// </summary>
        private static IPComparer s_ipcomparer = new IPComparer();
        /// <summary>
        /// Backing list for the hosts grid. Hosts_HostAdded and Hosts_HostRemoved keep it in step
        /// with _store.Hosts. Each item here carries one HostStatisticsChanged subscription, which
        /// OnHandleDestroyed removes before it clears the list.
        /// </summary>
        private BindingList<IHost> _gridSource = new BindingList<IHost>();
        /// <summary>
        /// Backing list for the remote clients grid. RemoteClients_RemoteClientListChanged rebuilds
        /// it from scratch on every change.
        /// </summary>
        private BindingList<RemoteClient> _remoteClientGridDataSource = new BindingList<RemoteClient>();
        private IStore _store;
        /// <summary>
        /// Changes the test in CanBackRestConnect and is passed through to the backup and restore
        /// dialogs.
        /// </summary>
        private bool _isRemClientMode;
        /// <summary>
        /// Its node text follows the local store name, or null when the local host cannot be
        /// refreshed.
        /// </summary>
        private StoreNavItem _storeNavItem;
        /// <summary>
        /// Set to true by OnSelected and false by OnUnselected. timer1_Tick redraws the chart only
        /// while it is true, but chart history keeps accumulating either way.
        /// </summary>
        private bool _paintChart;
        /// <summary>
        /// Store name seen on the previous timer tick. It stays null until the first tick, so that
        /// tick never clears the chart.
        /// </summary>
        private string _lastStoreName;
        #endregion

        /// <summary>
        /// The store must be non-null, and its HeatMap must already hold its entries, because the
        /// map's cell count and cell tags are taken from it here and never resized later.
        /// </summary>
        public StoreDetail(IStore store, bool isRemClientMode, StoreNavItem storeNavItem)
        {
            InitializeComponent();

            _store = store;
            _isRemClientMode = isRemClientMode;
            _storeNavItem = storeNavItem;

            // Because both sources are BindingLists, Add, Remove and Clear on them update the
            // grids without explicit refresh calls.
            lvHosts.DataSource = _gridSource;
            lvRemoteClients.DataSource = _remoteClientGridDataSource;

            // sort the list of hosts by IP address
            gridView1.ClearSorting();
            // Custom sort mode makes the grid raise CustomColumnSort for this column, so ascending
            // order comes from s_ipcomparer rather than the grid's default value comparison. Users
            // cannot re-sort, because the designer sets AllowSort to false.
            GridColumn addressColumn = gridView1.Columns["Address"];
            addressColumn.SortMode = ColumnSortMode.Custom;
            addressColumn.SortOrder = ColumnSortOrder.Ascending;
            gridView1.CustomColumnSort += GridView1_CustomColumnSort;
            // The header handler hides the sort glyph, so the fixed ordering does not look like a
            // user-chosen one.
            gridView1.CustomDrawColumnHeader += GridView1_CustomDrawColumnHeader;

            // setup the performance chart
            perfChart.AddSeries("Creates/sec", Color.Green, true, lblCreatesVal);
            perfChart.AddSeries("Reads/sec", Color.Navy, true, lblReadsVal);
            perfChart.AddSeries("Updates/sec", Color.RoyalBlue, true, lblUpdatesVal);
            perfChart.AddSeries("Deletes/sec", Color.Turquoise, true, lblDeletesVal);
            perfChart.AddSeries("Events Posted/sec", Color.Sienna, true, lblPostsVal);
            perfChart.AddSeries("SMI Requests/sec", Color.Gold, true, lblSMIsVal);
            perfChart.AddSeries("Number of Objects", Color.Purple, false, lblNumObjsVal);
            perfChart.AddSeries("Memory (KB)", Color.OrangeRed, false, lblMemVal);
            // Called once, after all eight series are added.
            perfChart.CompleteConfiguration();

            // setup the store map
            storeMapGrid.StateList.Add(new StatusGridCellState(Color.SeaGreen, 
                "\xf034", Color.White, new Point(-1, -1), new Font("Webdings", 11F), 
                "Ready", true));
            // StateList indices follow the order of these adds, starting at 0 for the green state
            // above. HeatMap_HeatMapChanged hard-codes indices 0 to 5 and the selection handler
            // reads StatusString by index, so inserting or reordering a state changes which status
            // each colour represents.
            storeMapGrid.StateList.Add(new StatusGridCellState(Color.Gold, 
                "…", Color.White, new Point(0, -3), new Font("Arial", 10F, 
                FontStyle.Bold), "Working", true));
            storeMapGrid.StateList.Add(new StatusGridCellState(Color.Blue,
                "↔", Color.White, new Point(0, -1), new Font("Arial", 10F),
                "Moving", true));
            storeMapGrid.StateList.Add(new StatusGridCellState(Color.Red, 
                "\xf03b", Color.White, new Point(0, 0), new Font("Webdings", 10F), 
                "Not Ready", true));
            storeMapGrid.StateList.Add(new StatusGridCellState(Color.DarkGray, 
                "?", Color.White, new Point(3, 1), new Font("Arial", 
                9F, FontStyle.Bold), "Unknown", true));
            // The sixth state, index 5, is transparent with empty text, and its final argument
            // differs from the other five. It serves as the default cell state and as the fallback
            // for unmatched heat map statuses.
            storeMapGrid.StateList.Add(new StatusGridCellState(Color.Transparent,
                "", Color.Transparent, new Point(-1, -1), new Font("Arial", 10F), 
                "", false));

            // Index 5 is the blank state added last, so every cell starts empty until the first
            // HeatMapChanged assigns a real state.
            storeMapGrid.DefaultCellState = 5;
            // Replaces the designer's 1024 cells, so cell i corresponds to HeatMap[i]. The loop
            // tags each cell with its entry.
            storeMapGrid.CellCount = _store.HeatMap.Count;

            for (int i = 0; i < _store.HeatMap.Count; i++)
            {
                storeMapGrid.Items[i].Tag = _store.HeatMap[i];
            }

            // The legend takes its states from the grid. HeatMap_HeatMapChanged later asks it to
            // recount.
            statusGridLegend.StatusGrid = storeMapGrid;
        }

        #region Overrides
        /// <summary>
        /// The handlers are called directly after subscribing so labels show current values without
        /// waiting for an event. RemoteClients_RemoteClientListChanged ignores its argument, so
        /// null is passed. A host that arrives by event between the subscription and the loop is
        /// not listed twice, because Hosts_HostAdded skips addresses already present.
        /// </summary>
        protected override void OnCreateControl()
        {
            // Attach to events
            _store.StoreStatusChanged += store_StoreStatusChanged;
            _store.StoreStatisticsChanged += store_StoreStatisticsChanged;
            _store.Hosts.HostAdded += Hosts_HostAdded;
            _store.Hosts.HostRemoved += Hosts_HostRemoved;
            _store.BackRest.BackRestChanged += backRest_BackRestChanged;
            _store.HeatMap.HeatMapChanged += HeatMap_HeatMapChanged;
            _store.RemoteClients.RemoteClientListChanged += RemoteClients_RemoteClientListChanged;

            store_StoreStatusChanged(_store);
            store_StoreStatisticsChanged(_store);
            RemoteClients_RemoteClientListChanged(null);

            // display host data on the store status tab
            foreach (IHost host in _store.Hosts)
            {
                Hosts_HostAdded(host);
            }
        }

        /// <summary>
        /// Reverses every subscription made in OnCreateControl, plus the per-host ones, so the
        /// store's events stop calling into a control without a window handle.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            _store.StoreStatusChanged -= store_StoreStatusChanged;
            _store.StoreStatisticsChanged -= store_StoreStatisticsChanged;
            _store.Hosts.HostAdded -= Hosts_HostAdded;
            _store.Hosts.HostRemoved -= Hosts_HostRemoved;
            _store.BackRest.BackRestChanged -= backRest_BackRestChanged;
            _store.HeatMap.HeatMapChanged -= HeatMap_HeatMapChanged;
            _store.RemoteClients.RemoteClientListChanged -= RemoteClients_RemoteClientListChanged;

            foreach (IHost h in _gridSource)
            {
                h.HostStatisticsChanged -= host_HostStatisticsChanged;
            }

            // After this Clear, a later OnCreateControl starts from an empty list and re-adds and
            // resubscribes every host.
            _gridSource.Clear();

            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// components owns timer1, which was constructed with this container, so disposing it also
        /// disposes the timer before the store handlers are removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                _store.StoreStatusChanged -= store_StoreStatusChanged;
                _store.StoreStatisticsChanged -= store_StoreStatisticsChanged;
                _store.Hosts.HostAdded -= Hosts_HostAdded;
                _store.Hosts.HostRemoved -= Hosts_HostRemoved;
                _store.BackRest.BackRestChanged -= backRest_BackRestChanged;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Read by timer1_Tick as the gate for painting the chart.
        /// </summary>
        public bool PaintChart
        {
            get
            {
                return _paintChart;
            }
            set
            {
                _paintChart = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only painting stops. The timer stays enabled, so chart history keeps growing while the
        /// tab is hidden.
        /// </summary>
        public override void OnUnselected()
        {
            PaintChart = false;
        }

        /// <summary>
        /// Enables the timer, which no other code disables, refreshes the store and the local store
        /// name, then repaints the chart at once instead of waiting up to two seconds for the next
        /// tick.
        /// </summary>
        public override void OnSelected()
        {
            PaintChart = true;
            timer1.Enabled = true;
            _store.Refresh();
            RefreshLocalStoreName();
            perfChart.UpdateDisplay();
        }

        /// <summary>
        /// Only the selected tab's data is polled. The info, chart and backup/restore tabs get
        /// nothing from this method, and a failed refresh leaves the last shown values in place.
        /// </summary>
        public override void AutoRefresh()
        {
            if (tabbedControlGroup1.SelectedTabPage == storeHostTab)
            {
                // refresh all of the store's stats every 2 seconds
                foreach (Host host in _store.Hosts)
                {
                    try
                    {
                        // Hosts in Unknown status are not polled. The catch sits inside the loop,
                        // so one failing host does not stop the others from refreshing.
                        if (host.Status != HostStatus.Unknown)
                        {
                            host.Refresh();
                        }
                    }
                    catch
                    {
                        // Do nothing. Grid redraws will already show that
                        // the data is out of date.
                    }
                }
            }
            else if (tabbedControlGroup1.SelectedTabPage == storeMapTab)
            {
                try
                {
                    _store.HeatMap.Refresh();
                }
                catch { }
            }
            else if (tabbedControlGroup1.SelectedTabPage == remoteClientsTab)
            {
                try
                {
                    _store.RemoteClients.Refresh();
                }
                catch { }
            }
        }
        #endregion

        #region Store & Host Event Handlers
        private void store_StoreStatusChanged(IStore store)
        {
            UpdateStatus(store.Status);
        }

        /// <summary>
        /// Each label gets the value's plain ToString. The chart series were linked to these same
        /// labels in the constructor.
        /// </summary>
        private void store_StoreStatisticsChanged(IStore store)
        {
            lblNumObjsVal.Text = store.ObjectCount.ToString();
            lblMemVal.Text = store.ObjectMemoryKBytes.ToString();
            lblCreatesVal.Text = store.CreatesPerSecond.ToString();
            lblReadsVal.Text = store.ReadsPerSecond.ToString();
            lblUpdatesVal.Text = store.UpdatesPerSecond.ToString();
            lblDeletesVal.Text = store.DeletesPerSecond.ToString();
            lblPostsVal.Text = store.PostsPerSecond.ToString();
            lblSMIsVal.Text = store.SmisPerSecond.ToString();
        }

        /// <summary>
        /// While no operation runs, Backup and Restore are enabled and Cancel is not; during a
        /// backup or restore only Cancel is enabled. An unrecognised status throws before the ID,
        /// path and count labels are written.
        /// </summary>
        private void backRest_BackRestChanged(BackupRestore backrest)
        {
            switch (backrest.Status)
            {
                case BackRestStatus.Inactive:
                    lblBackRestStatusVal.Text = "Inactive";
                    btnBackup.Enabled = true;
                    btnRestore.Enabled = true;
                    btnCancelBackRest.Enabled = false;
                    break;
                case BackRestStatus.Backup:
                    lblBackRestStatusVal.Text = "Backup in progress";
                    btnBackup.Enabled = false;
                    btnRestore.Enabled = false;
                    btnCancelBackRest.Enabled = true;
                    break;
                case BackRestStatus.Restore:
                    lblBackRestStatusVal.Text = "Restore in progress";
                    btnBackup.Enabled = false;
                    btnRestore.Enabled = false;
                    btnCancelBackRest.Enabled = true;
                    break;
                default:
                    throw new NotImplementedException("Unknown backup/restore status encountered");
            }

            lblBackRestIdVal.Text = backrest.ID;
            lblBackRestPathVal.Text = backrest.DirectoryPath;
            lblBackRestObjSuccVal.Text = backrest.SuccessfulObjCount.ToString();
            lblBackRestObjFailVal.Text = backrest.FailedObjCount.ToString();
            lblBackRestObjSkipVal.Text = backrest.SkippedObjCount.ToString();
            lblBackRestFileSuccVal.Text = backrest.SuccessfulFileCount.ToString();
            lblBackRestFileFailVal.Text = backrest.FailedFileCount.ToString();
        }
        #endregion

        #region Misc Event Handlers
        /// <summary>
        /// In remote-client mode this returns true only when the store is Active. In local mode an
        /// Unknown store gives false. Otherwise the host list is refreshed, and the result is true
        /// only if the first local host found is Active; no local host gives false. Example: local
        /// mode, store ReadOnly, local host Active gives true.
        /// </summary>
        private bool CanBackRestConnect()
        {
            bool retVal = false;

            if (_isRemClientMode)
            {
                if (_store.Status == StoreStatus.Active)
                {
                    retVal = true;
                }
            }
            else
            {
                if (_store.Status == StoreStatus.Unknown)
                {
                    retVal = false;
                }
                else
                {
                    // The host list is refreshed first so IsLocal and Status are current when the
                    // loop scans them.
                    _store.Hosts.Refresh();

                    foreach (Host host in _store.Hosts)
                    {
                        if (host.IsLocal)
                        {
                            if (host.Status != HostStatus.Active)
                            {
                                // Only the first local host is considered; an inactive one ends
                                // the search with false.
                                break;
                            }

                            retVal = true;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The WaitCursorManager is scoped by the using block around both synchronous calls.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            using (new WaitCursorManager(this))
            {
                _store.Refresh();
                RefreshLocalStoreName();
            }
        }

        /// <summary>
        /// The host count is written first, then replaced with "Unknown" for an Unknown store. A
        /// status outside the five cases leaves lblStatusVal as it was. The backup/restore panel is
        /// either filled from _store.BackRest or reset to blanks and zeros with all three buttons
        /// disabled.
        /// </summary>
        private void UpdateStatus(StoreStatus status)
        {
            lblNumHostsVal.Text = _store.ActiveHostCount.ToString();

            switch (status)
            {
                case StoreStatus.Active:
                    lblStatusVal.Text = "Active";
                    break;
                case StoreStatus.Inactive:
                    lblStatusVal.Text = "Inactive";
                    break;
                case StoreStatus.ReadOnly:
                    lblStatusVal.Text = "Read only";
                    break;
                case StoreStatus.Unknown:
                    lblStatusVal.Text = "Unknown";
                    lblNumHostsVal.Text = "Unknown";
                    break;
                case StoreStatus.NotReady:
                    lblStatusVal.Text = "Active (Not Ready)";
                    break;
            }

            if (CanBackRestConnect())
            {
                // This reuses the BackRestChanged handler, so an unrecognised backup/restore
                // status throws out of UpdateStatus as well.
                backRest_BackRestChanged(_store.BackRest);
            }
            else
            {
                btnBackup.Enabled = false;
                btnRestore.Enabled = false;
                btnCancelBackRest.Enabled = false;
                lblBackRestStatusVal.Text = String.Empty;
                lblBackRestIdVal.Text = String.Empty;
                lblBackRestPathVal.Text = String.Empty;
                lblBackRestObjSuccVal.Text = "0";
                lblBackRestObjFailVal.Text = "0";
                lblBackRestObjSkipVal.Text = "0";
                lblBackRestFileSuccVal.Text = "0";
                lblBackRestFileFailVal.Text = "0";
            }
        }

        /// <summary>
        /// Uses the first local host. With none, it returns and leaves the labels unchanged. If the
        /// refresh fails, the name shows "&lt;Unknown&gt;", the link is disabled and the nav node
        /// gets null. Otherwise the link reads "(change)" when a name exists and "(configure)" when
        /// it does not.
        /// </summary>
        private void RefreshLocalStoreName()
        {
            IHost localHost = null;

            foreach (IHost host in _store.Hosts)
            {
                if (host.IsLocal)
                {
                    localHost = host;
                    break;
                }
            }

            if (localHost == null)
            {
                return;
            }

            try
            {
                localHost.Refresh();
            }
            catch (Exception)
            {
                lblStoreNameVal.Text = "<Unknown>";
                lblStoreNameVal.Enabled = false;
                linkConfigStoreName.Text = "(configure)";
                linkConfigStoreName.Enabled = false;
                _storeNavItem.RefreshNodeText(null);
                return;
            }

            if (String.IsNullOrEmpty(localHost.LocalStoreName))
            {
                lblStoreNameVal.Text = "<Not set>";
                lblStoreNameVal.Enabled = true;
                linkConfigStoreName.Text = "(configure)";
                linkConfigStoreName.Enabled = true;
            }
            else
            {
                lblStoreNameVal.Text = localHost.LocalStoreName;
                lblStoreNameVal.Enabled = true;
                linkConfigStoreName.Text = "(change)";
                linkConfigStoreName.Enabled = true;
            }

            // Passes the raw name through, which may be null or empty.
            _storeNavItem.RefreshNodeText(localHost.LocalStoreName);
        }

        /// <summary>
        /// Duplicates are detected by Address, not by reference, so a second IHost object with the
        /// same address is neither listed nor subscribed.
        /// </summary>
        private void Hosts_HostAdded(IHost host)
        {
            if (_gridSource.Any(h => h.Address == host.Address))
            {
                // already been added
                return;
            }

            _gridSource.Add(host);

            // Subscribing after the duplicate check ensures each listed host holds exactly one
            // HostStatisticsChanged handler from this control.
            host.HostStatisticsChanged += host_HostStatisticsChanged;
        }

        /// <summary>
        /// Matches by Address and removes only the first match. The return right after Remove
        /// matters, because continuing a foreach over a list that was just modified would throw.
        /// </summary>
        private void Hosts_HostRemoved(IHost host)
        {
            foreach (IHost h in _gridSource)
            {
                if (h.Address == host.Address)
                {
                    h.HostStatisticsChanged -= host_HostStatisticsChanged;
                    _gridSource.Remove(h);
                    return;
                }
            }
        }

        /// <summary>
        /// Any single host's change refreshes the whole grid, so every row is redrawn from its
        /// bound properties.
        /// </summary>
        private void host_HostStatisticsChanged(IHost host)
        {
            lvHosts.RefreshDataSource();
        }

        /// <summary>
        /// Counter of ticks in progress, used to stop timer1_Tick from overlapping itself. Each
        /// entry increments it and the finally block decrements it, so every early return leaves it
        /// balanced.
        /// </summary>
        int m_activeThreads = 0;

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // A tick that finds another one already in progress returns at once; its own
                // increment is undone in the finally block.
                if (Interlocked.Increment(ref m_activeThreads) > 1)
                {
                    return;
                }

                // dump the perf counter history if we're connected to a different store
                if (_lastStoreName != null && String.Compare(_lastStoreName, _store.StoreName, StringComparison.Ordinal) != 0)
                {
                    perfChart.Clear();
                }

                _lastStoreName = _store.StoreName;

                // make sure performance charting is enabled
                frmMain form = (frmMain)ParentForm;

                // ParentForm is null while the control is not hosted in a form; in that case
                // nothing is recorded.
                if (form == null)
                {
                    // we're not on the main form, get outta here
                    return;
                }

                // History is recorded only while the main form's auto-refresh menu item is
                // checked.
                if (!form.mnuAutoRefresh.Checked)
                {
                    return;
                }

                // History advances on every qualifying tick whatever the selected tab. Drawing
                // needs both the chart's layout item to be visible and PaintChart to be true.
                perfChart.UpdateHistory();

                if (layoutControlItem15.Visible)
                {
                    if (!PaintChart)
                    {
                        return;
                    }

                    perfChart.UpdateDisplay();
                }
            }
            finally
            {
                Interlocked.Decrement(ref m_activeThreads);
            }
        }

        /// <summary>
        /// If the application names cannot be read, a warning is shown and the dialog still opens
        /// with an empty collection. The dialog is modal and is disposed once it closes.
        /// </summary>
        private void btnBackup_Click(object sender, EventArgs e)
        {
            StringCollection appNames = null;

            try
            {
                appNames = _store.GetAppNames();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(String.Format(Properties.Resources.ERR_CANT_GET_APP_NAMES, ex.Message),
                    "Backup/Restore", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                appNames = new StringCollection();
            }

            frmBackup backUp = new frmBackup(_store.BackRest, appNames, _isRemClientMode);
            backUp.ShowDialog();
            backUp.Dispose();
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            frmRestore restoreStore = new frmRestore(_store.BackRest, _isRemClientMode);
            restoreStore.ShowDialog();
            restoreStore.Dispose();
        }

        /// <summary>
        /// A failed cancel is only reported. Button states change solely through BackRestChanged.
        /// </summary>
        private void btnCancelBackRest_Click(object sender, EventArgs e)
        {
            try
            {
                _store.BackRest.CancelBackupOrRestore();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Unable to cancel backup/restore: " + ex.Message, "Cancelling Backup/Restore",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void storeMapGrid_SelectedItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            if (storeMapGrid.SelectedCellIndex == -1)
            {
                lblPartitionVal.Text = "None selected";
                lblPartStatusVal.Text = "None selected";
                lblHostVal.Text = "None selected";
                return;
            }

            lblPartitionVal.Text = (storeMapGrid.SelectedCellIndex + 1).ToString();
            lblPartStatusVal.Text =
                storeMapGrid.StateList[storeMapGrid.Items[storeMapGrid.SelectedCellIndex].StateListIndex].StatusString;
            lblHostVal.Text = _store.HeatMap[storeMapGrid.SelectedCellIndex].HostIP.ToString();

            if (lblHostVal.Text == "0.0.0.0")
            {
                lblHostVal.Text = string.Empty;
            }
        }

        /// <summary>
        /// Rebuilds every cell's state index from the heat map: Idle 0, Busy 1, Moving 2, NotReady
        /// 3, Null 4, anything else 5. The loop expects one grid cell per heat map entry, which
        /// holds only while HeatMap.Count matches the count fixed in the constructor.
        /// </summary>
        private void HeatMap_HeatMapChanged(EventArgs eventArgs)
        {
            // update the map grid items with the changed information
            for (int i = 0; i < _store.HeatMap.Count; i++)
            {
                switch (_store.HeatMap[i].Status)
                {
                    case HeatMapStatus.Idle:
                        storeMapGrid.Items[i].StateListIndex = 0;
                        break;
                    case HeatMapStatus.Busy:
                        storeMapGrid.Items[i].StateListIndex = 1;
                        break;
                    case HeatMapStatus.Moving:
                        storeMapGrid.Items[i].StateListIndex = 2;
                        break;
                    case HeatMapStatus.NotReady:
                        storeMapGrid.Items[i].StateListIndex = 3;
                        break;
                    case HeatMapStatus.Null:
                        storeMapGrid.Items[i].StateListIndex = 4;
                        break;
                    default:
                        storeMapGrid.Items[i].StateListIndex = 5;
                        break;
                }
            }

            storeMapGrid.Refresh();
            // Re-runs the selection handler so the labels reflect the new status of the selected
            // cell.
            storeMapGrid_SelectedItemChanged(null, null);
            statusGridLegend.RefreshCounts();
        }

        /// <summary>
        /// Clears and refills the grid list while summing connections. Example: two clients with 3
        /// and 5 connections show "2" clients and "8" connections.
        /// </summary>
        private void RemoteClients_RemoteClientListChanged(EventArgs eventArgs)
        {
            _remoteClientGridDataSource.Clear();

            int connectionCount = 0;

            foreach (RemoteClient client in _store.RemoteClients)
            {
                connectionCount += client.ConnectionCount;
                _remoteClientGridDataSource.Add(client);
            }

            lblTotalClientCountVal.Text = _store.RemoteClients.Count.ToString();
            lblTotalClientConnectionsVal.Text = connectionCount.ToString();
        }

        private void showSymbolsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles cell symbols and repaints the legend to match.
            storeMapGrid.SymbolsVisible = !storeMapGrid.SymbolsVisible;
            statusGridLegend.Refresh();
        }

        /// <summary>
        /// Finds and refreshes the local host, returning silently on failure. If a name is already
        /// set, it asks to confirm the overwrite, with No as the default button. It then opens the
        /// name dialog prefilled with the current name. On OK it writes through an updatable copy
        /// and re-reads the name with RefreshLocalStoreName.
        /// </summary>
        private void linkConfigStoreName_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            IHost localHost = null;

            foreach (IHost host in _store.Hosts)
            {
                if (host.IsLocal)
                {
                    localHost = host;
                    break;
                }
            }

            if (localHost == null)
            {
                return;
            }

            try
            {
                localHost.Refresh();
            }
            catch (Exception)
            {
                return;
            }

            if (localHost.LocalStoreName != null && localHost.LocalStoreName.Length > 0 &&
                XtraMessageBox.Show(Properties.Resources.WARN_LOCAL_STORE_NAME_CHANGE,
                Properties.Resources.PRODUCT_NAME, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            frmLocalStoreName frmLocalStoreName = null;

            if (String.IsNullOrEmpty(localHost.LocalStoreName))
            {
                frmLocalStoreName = new frmLocalStoreName(String.Empty);
            }
            else
            {
                frmLocalStoreName = new frmLocalStoreName(localHost.LocalStoreName);
            }

            frmLocalStoreName.StartPosition = FormStartPosition.CenterParent;

            if (frmLocalStoreName.ShowDialog() == DialogResult.OK)
            {
                // The new name is set on the copy returned by GetUpdatableCopy and sent with
                // Update; localHost itself is only re-read afterwards.
                IHost updateableCopy = localHost.GetUpdatableCopy();

                updateableCopy.LocalStoreName = frmLocalStoreName.StoreName;

                using (new WaitCursorManager(this.Parent))
                {
                    try
                    {
                        updateableCopy.Update();
                        RefreshLocalStoreName();
                        return;
                    }
                    catch (LocalSvcConnectionException)
                    {
                        // A lost connection to the local service shows a warning and ends the
                        // application. Any other exception shows the internal error dialog and
                        // also exits.
                        XtraMessageBox.Show(Properties.Resources.CANNOT_CONNECT_TO_SERVICE,
                            Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        Application.Exit();
                        Thread.CurrentThread.Abort();
                        return;
                    }
                    catch (Exception ex)
                    {
                        InternalErrorDialog dlg = new InternalErrorDialog(ex.ToString());
                        dlg.ShowDialog();
                        Application.Exit();
                        return;
                    }
                }
            }

            // Reached only when the dialog is not confirmed with OK. It restores the label and
            // link text from the unchanged name, but unlike RefreshLocalStoreName it leaves the
            // Enabled flags and the nav node alone.
            if (String.IsNullOrEmpty(localHost.LocalStoreName))
            {
                lblStoreNameVal.Text = "<Not set>";
                linkConfigStoreName.Text = "(configure)";
            }
            else
            {
                lblStoreNameVal.Text = localHost.LocalStoreName;
                linkConfigStoreName.Text = "(change)";
            }
        }

        /// <summary>
        /// Only Address is handled here. For other columns Handled stays false, so the grid applies
        /// its own comparison.
        /// </summary>
        private void GridView1_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if (e.Column.FieldName != "Address")
                return;

            e.Handled = true;
            e.Result = s_ipcomparer.Compare(e.Value1, e.Value2);
        }

        /// <summary>
        /// Hides the sort glyph in every column header, including the permanently sorted Address
        /// column.
        /// </summary>
        private void GridView1_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
        {
            foreach (DrawElementInfo ei in e.Info.InnerElements)
            {
                if (ei.ElementPainter is SortedShapeObjectPainter)
                {
                    ei.Visible = false;
                }
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Container that timer1 is created with, so disposing it in Dispose also disposes the
        /// timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraEditors.LabelControl lblStoreNameVal;
        private DevExpress.XtraEditors.HyperlinkLabelControl linkConfigStoreName;
        private DevExpress.XtraEditors.LabelControl lblStatusVal;
        private DevExpress.XtraEditors.LabelControl lblNumHostsVal;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraEditors.LabelControl lblSMIsVal;
        private DevExpress.XtraEditors.LabelControl lblPostsVal;
        private DevExpress.XtraEditors.LabelControl lblDeletesVal;
        private DevExpress.XtraEditors.LabelControl lblUpdatesVal;
        private DevExpress.XtraEditors.LabelControl lblReadsVal;
        private DevExpress.XtraEditors.LabelControl lblCreatesVal;
        private DevExpress.XtraEditors.LabelControl lblMemVal;
        private DevExpress.XtraEditors.LabelControl lblNumObjsVal;
        private DevExpress.XtraEditors.SimpleButton btnRefresh;
        /// <summary>
        /// The designer sets its LengthOfRecordHistory to 100, and timer1_Tick adds to that
        /// history.
        /// </summary>
        private PerfChart perfChart;
        private DevExpress.XtraEditors.LabelControl lblBackRestIdVal;
        private DevExpress.XtraEditors.LabelControl lblBackRestStatusVal;
        private DevExpress.XtraEditors.LabelControl lblBackRestPathVal;
        private DevExpress.XtraEditors.LabelControl lblBackRestFileFailVal;
        private DevExpress.XtraEditors.LabelControl lblBackRestFileSuccVal;
        private DevExpress.XtraEditors.LabelControl lblBackRestObjSkipVal;
        private DevExpress.XtraEditors.LabelControl lblBackRestObjFailVal;
        private DevExpress.XtraEditors.LabelControl lblBackRestObjSuccVal;
        private DevExpress.XtraEditors.SimpleButton btnBackup;
        private DevExpress.XtraEditors.SimpleButton btnCancelBackRest;
        private DevExpress.XtraEditors.SimpleButton btnRestore;
        /// <summary>
        /// The designer gives it 1024 cells and default state 0; the constructor overrides both.
        /// </summary>
        private StatusGrid storeMapGrid;
        private StatusGridLegend statusGridLegend;
        private DevExpress.XtraLayout.TabbedControlGroup tabbedControlGroup1;
        private DevExpress.XtraLayout.LayoutControlGroup storeMapTab;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem28;
        private DevExpress.XtraLayout.SplitterItem splitterItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem27;
        private DevExpress.XtraLayout.LayoutControlGroup storeInfoTab;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlGroup grpStats;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        /// <summary>
        /// AutoRefresh compares SelectedTabPage against this tab, storeMapTab and remoteClientsTab.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup storeHostTab;
        private DevExpress.XtraLayout.LayoutControlGroup storeChartTab;
        /// <summary>
        /// Holds perfChart. Its Visible flag is one of the conditions timer1_Tick checks before
        /// drawing.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem15;
        private DevExpress.XtraLayout.LayoutControlGroup backRestTab;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem16;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem17;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem18;
        private DevExpress.XtraLayout.LayoutControlGroup backRestObjectStatsGroup;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem19;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem20;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem21;
        private DevExpress.XtraLayout.LayoutControlGroup backRestFileStatsGroup;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem22;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem23;
        private DevExpress.XtraLayout.LayoutControlGroup backRestControlGroup;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem24;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem25;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem26;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.LayoutControlGroup remoteClientsTab;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.LabelControl lblHostVal;
        private DevExpress.XtraEditors.LabelControl lblPartStatusVal;
        private DevExpress.XtraEditors.LabelControl lblPartitionVal;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem29;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem30;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem31;
        private DevExpress.XtraEditors.LabelControl lblTotalClientCountVal;
        private DevExpress.XtraEditors.LabelControl lblTotalClientConnectionsVal;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem32;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem33;
        /// <summary>
        /// Ticks every 2000 ms once enabled; only OnSelected enables it.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private DevExpress.XtraGrid.GridControl lvHosts;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn colHostIP;
        private DevExpress.XtraGrid.Columns.GridColumn colMem;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem14;
        private DevExpress.XtraGrid.Columns.GridColumn colNumObjs;
        private DevExpress.XtraGrid.Columns.GridColumn colCreates;
        private DevExpress.XtraGrid.Columns.GridColumn colReads;
        private DevExpress.XtraGrid.Columns.GridColumn colUpdates;
        private DevExpress.XtraGrid.Columns.GridColumn colDeletes;
        private DevExpress.XtraGrid.GridControl lvRemoteClients;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Columns.GridColumn colClientIP;
        private DevExpress.XtraGrid.Columns.GridColumn colConnectionCount;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem34;

        /// <summary>
        /// Builds the layout of six tab pages with Store Info selected first, the two read-only
        /// grids with sorting and filtering turned off, and event wiring for the buttons, the map
        /// selection and the store-name link. The legend's StatusGrid starts as null and the timer
        /// starts disabled; the constructor and OnSelected set these up afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.lvRemoteClients = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colClientIP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colConnectionCount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lvHosts = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colHostIP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMem = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNumObjs = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCreates = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colReads = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUpdates = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeletes = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lblTotalClientCountVal = new DevExpress.XtraEditors.LabelControl();
            this.lblTotalClientConnectionsVal = new DevExpress.XtraEditors.LabelControl();
            this.lblHostVal = new DevExpress.XtraEditors.LabelControl();
            this.lblPartStatusVal = new DevExpress.XtraEditors.LabelControl();
            this.lblPartitionVal = new DevExpress.XtraEditors.LabelControl();
            this.statusGridLegend = new StatusGridLegend();
            this.storeMapGrid = new StatusGrid();
            this.btnCancelBackRest = new DevExpress.XtraEditors.SimpleButton();
            this.btnRestore = new DevExpress.XtraEditors.SimpleButton();
            this.btnBackup = new DevExpress.XtraEditors.SimpleButton();
            this.lblBackRestFileFailVal = new DevExpress.XtraEditors.LabelControl();
            this.lblBackRestFileSuccVal = new DevExpress.XtraEditors.LabelControl();
            this.lblBackRestObjSkipVal = new DevExpress.XtraEditors.LabelControl();
            this.lblBackRestObjFailVal = new DevExpress.XtraEditors.LabelControl();
            this.lblBackRestObjSuccVal = new DevExpress.XtraEditors.LabelControl();
            this.lblBackRestPathVal = new DevExpress.XtraEditors.LabelControl();
            this.lblBackRestIdVal = new DevExpress.XtraEditors.LabelControl();
            this.lblBackRestStatusVal = new DevExpress.XtraEditors.LabelControl();
            this.perfChart = new PerfChart();
            this.btnRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.lblSMIsVal = new DevExpress.XtraEditors.LabelControl();
            this.lblPostsVal = new DevExpress.XtraEditors.LabelControl();
            this.lblDeletesVal = new DevExpress.XtraEditors.LabelControl();
            this.lblUpdatesVal = new DevExpress.XtraEditors.LabelControl();
            this.lblReadsVal = new DevExpress.XtraEditors.LabelControl();
            this.lblCreatesVal = new DevExpress.XtraEditors.LabelControl();
            this.lblMemVal = new DevExpress.XtraEditors.LabelControl();
            this.lblNumObjsVal = new DevExpress.XtraEditors.LabelControl();
            this.lblNumHostsVal = new DevExpress.XtraEditors.LabelControl();
            this.lblStatusVal = new DevExpress.XtraEditors.LabelControl();
            this.linkConfigStoreName = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.lblStoreNameVal = new DevExpress.XtraEditors.LabelControl();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.tabbedControlGroup1 = new DevExpress.XtraLayout.TabbedControlGroup();
            this.remoteClientsTab = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem32 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem33 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem34 = new DevExpress.XtraLayout.LayoutControlItem();
            this.storeInfoTab = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.grpStats = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.storeHostTab = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem14 = new DevExpress.XtraLayout.LayoutControlItem();
            this.storeChartTab = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem15 = new DevExpress.XtraLayout.LayoutControlItem();
            this.backRestTab = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem16 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem17 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem18 = new DevExpress.XtraLayout.LayoutControlItem();
            this.backRestObjectStatsGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem19 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem20 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem21 = new DevExpress.XtraLayout.LayoutControlItem();
            this.backRestFileStatsGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem22 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem23 = new DevExpress.XtraLayout.LayoutControlItem();
            this.backRestControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem24 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem25 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem26 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.storeMapTab = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem28 = new DevExpress.XtraLayout.LayoutControlItem();
            this.splitterItem1 = new DevExpress.XtraLayout.SplitterItem();
            this.layoutControlItem27 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem29 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem30 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem31 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lvRemoteClients)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvHosts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.remoteClientsTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem32)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem33)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem34)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeInfoTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpStats)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeHostTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeChartTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem17)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem18)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestObjectStatsGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem19)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem21)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestFileStatsGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem23)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestControlGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem24)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem25)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem26)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeMapTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem28)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem27)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem29)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem30)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem31)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.lvRemoteClients);
            this.layoutControl1.Controls.Add(this.lvHosts);
            this.layoutControl1.Controls.Add(this.lblTotalClientCountVal);
            this.layoutControl1.Controls.Add(this.lblTotalClientConnectionsVal);
            this.layoutControl1.Controls.Add(this.lblHostVal);
            this.layoutControl1.Controls.Add(this.lblPartStatusVal);
            this.layoutControl1.Controls.Add(this.lblPartitionVal);
            this.layoutControl1.Controls.Add(this.statusGridLegend);
            this.layoutControl1.Controls.Add(this.storeMapGrid);
            this.layoutControl1.Controls.Add(this.btnCancelBackRest);
            this.layoutControl1.Controls.Add(this.btnRestore);
            this.layoutControl1.Controls.Add(this.btnBackup);
            this.layoutControl1.Controls.Add(this.lblBackRestFileFailVal);
            this.layoutControl1.Controls.Add(this.lblBackRestFileSuccVal);
            this.layoutControl1.Controls.Add(this.lblBackRestObjSkipVal);
            this.layoutControl1.Controls.Add(this.lblBackRestObjFailVal);
            this.layoutControl1.Controls.Add(this.lblBackRestObjSuccVal);
            this.layoutControl1.Controls.Add(this.lblBackRestPathVal);
            this.layoutControl1.Controls.Add(this.lblBackRestIdVal);
            this.layoutControl1.Controls.Add(this.lblBackRestStatusVal);
            this.layoutControl1.Controls.Add(this.perfChart);
            this.layoutControl1.Controls.Add(this.btnRefresh);
            this.layoutControl1.Controls.Add(this.lblSMIsVal);
            this.layoutControl1.Controls.Add(this.lblPostsVal);
            this.layoutControl1.Controls.Add(this.lblDeletesVal);
            this.layoutControl1.Controls.Add(this.lblUpdatesVal);
            this.layoutControl1.Controls.Add(this.lblReadsVal);
            this.layoutControl1.Controls.Add(this.lblCreatesVal);
            this.layoutControl1.Controls.Add(this.lblMemVal);
            this.layoutControl1.Controls.Add(this.lblNumObjsVal);
            this.layoutControl1.Controls.Add(this.lblNumHostsVal);
            this.layoutControl1.Controls.Add(this.lblStatusVal);
            this.layoutControl1.Controls.Add(this.linkConfigStoreName);
            this.layoutControl1.Controls.Add(this.lblStoreNameVal);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(623, 282, 1266, 864);
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(674, 570);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // lvRemoteClients
            // 
            this.lvRemoteClients.Location = new System.Drawing.Point(31, 106);
            this.lvRemoteClients.MainView = this.gridView2;
            this.lvRemoteClients.Name = "lvRemoteClients";
            this.lvRemoteClients.Size = new System.Drawing.Size(616, 437);
            this.lvRemoteClients.TabIndex = 39;
            this.lvRemoteClients.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            // 
            // gridView2
            // 
            this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colClientIP,
            this.colConnectionCount});
            this.gridView2.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView2.GridControl = this.lvRemoteClients;
            this.gridView2.Name = "gridView2";
            this.gridView2.OptionsCustomization.AllowColumnMoving = false;
            this.gridView2.OptionsCustomization.AllowFilter = false;
            this.gridView2.OptionsCustomization.AllowGroup = false;
            this.gridView2.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridView2.OptionsCustomization.AllowSort = false;
            this.gridView2.OptionsDetail.EnableMasterViewMode = false;
            this.gridView2.OptionsFind.AllowFindPanel = false;
            this.gridView2.OptionsMenu.EnableColumnMenu = false;
            this.gridView2.OptionsMenu.EnableFooterMenu = false;
            this.gridView2.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView2.OptionsSelection.MultiSelect = true;
            this.gridView2.OptionsView.ShowGroupPanel = false;
            this.gridView2.OptionsView.ShowIndicator = false;
            // 
            // colClientIP
            // 
            this.colClientIP.Caption = "Client IP";
            this.colClientIP.FieldName = "RemoteClientIP";
            this.colClientIP.Name = "colClientIP";
            this.colClientIP.OptionsColumn.AllowEdit = false;
            this.colClientIP.Visible = true;
            this.colClientIP.VisibleIndex = 0;
            this.colClientIP.Width = 142;
            // 
            // colConnectionCount
            // 
            this.colConnectionCount.AppearanceCell.Options.UseTextOptions = true;
            this.colConnectionCount.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colConnectionCount.Caption = "Connection Count";
            this.colConnectionCount.FieldName = "ConnectionCount";
            this.colConnectionCount.Name = "colConnectionCount";
            this.colConnectionCount.OptionsColumn.AllowEdit = false;
            this.colConnectionCount.Visible = true;
            this.colConnectionCount.VisibleIndex = 1;
            this.colConnectionCount.Width = 472;
            // 
            // lvHosts
            // 
            this.lvHosts.Location = new System.Drawing.Point(31, 60);
            this.lvHosts.MainView = this.gridView1;
            this.lvHosts.Name = "lvHosts";
            this.lvHosts.Size = new System.Drawing.Size(616, 483);
            this.lvHosts.TabIndex = 38;
            this.lvHosts.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colHostIP,
            this.colMem,
            this.colNumObjs,
            this.colCreates,
            this.colReads,
            this.colUpdates,
            this.colDeletes});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView1.GridControl = this.lvHosts;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowColumnMoving = false;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridView1.OptionsCustomization.AllowSort = false;
            this.gridView1.OptionsDetail.EnableMasterViewMode = false;
            this.gridView1.OptionsFind.AllowFindPanel = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.MultiSelect = true;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            // 
            // colHostIP
            // 
            this.colHostIP.Caption = "Host IP";
            this.colHostIP.FieldName = "Address";
            this.colHostIP.Name = "colHostIP";
            this.colHostIP.OptionsColumn.AllowEdit = false;
            this.colHostIP.Visible = true;
            this.colHostIP.VisibleIndex = 0;
            // 
            // colMem
            // 
            this.colMem.AppearanceCell.Options.UseTextOptions = true;
            this.colMem.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colMem.Caption = "Mem (KB)";
            this.colMem.FieldName = "ObjectMemoryKBytes";
            this.colMem.Name = "colMem";
            this.colMem.OptionsColumn.AllowEdit = false;
            this.colMem.Visible = true;
            this.colMem.VisibleIndex = 1;
            // 
            // colNumObjs
            // 
            this.colNumObjs.AppearanceCell.Options.UseTextOptions = true;
            this.colNumObjs.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colNumObjs.Caption = "# Obj";
            this.colNumObjs.FieldName = "ObjectCount";
            this.colNumObjs.Name = "colNumObjs";
            this.colNumObjs.OptionsColumn.AllowEdit = false;
            this.colNumObjs.Visible = true;
            this.colNumObjs.VisibleIndex = 2;
            // 
            // colCreates
            // 
            this.colCreates.AppearanceCell.Options.UseTextOptions = true;
            this.colCreates.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colCreates.Caption = "Cr/s";
            this.colCreates.FieldName = "CreatesPerSecond";
            this.colCreates.Name = "colCreates";
            this.colCreates.OptionsColumn.AllowEdit = false;
            this.colCreates.Visible = true;
            this.colCreates.VisibleIndex = 3;
            // 
            // colReads
            // 
            this.colReads.AppearanceCell.Options.UseTextOptions = true;
            this.colReads.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colReads.Caption = "Rd/s";
            this.colReads.FieldName = "ReadsPerSecond";
            this.colReads.Name = "colReads";
            this.colReads.OptionsColumn.AllowEdit = false;
            this.colReads.Visible = true;
            this.colReads.VisibleIndex = 4;
            // 
            // colUpdates
            // 
            this.colUpdates.AppearanceCell.Options.UseTextOptions = true;
            this.colUpdates.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colUpdates.Caption = "Upd/s";
            this.colUpdates.FieldName = "UpdatesPerSecond";
            this.colUpdates.Name = "colUpdates";
            this.colUpdates.OptionsColumn.AllowEdit = false;
            this.colUpdates.Visible = true;
            this.colUpdates.VisibleIndex = 5;
            // 
            // colDeletes
            // 
            this.colDeletes.AppearanceCell.Options.UseTextOptions = true;
            this.colDeletes.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colDeletes.Caption = "Del/s";
            this.colDeletes.FieldName = "DeletesPerSecond";
            this.colDeletes.Name = "colDeletes";
            this.colDeletes.OptionsColumn.AllowEdit = false;
            this.colDeletes.Visible = true;
            this.colDeletes.VisibleIndex = 6;
            // 
            // lblTotalClientCountVal
            // 
            this.lblTotalClientCountVal.Location = new System.Drawing.Point(142, 62);
            this.lblTotalClientCountVal.Name = "lblTotalClientCountVal";
            this.lblTotalClientCountVal.Size = new System.Drawing.Size(503, 13);
            this.lblTotalClientCountVal.StyleController = this.layoutControl1;
            this.lblTotalClientCountVal.TabIndex = 36;
            this.lblTotalClientCountVal.Text = "0";
            // 
            // lblTotalClientConnectionsVal
            // 
            this.lblTotalClientConnectionsVal.Location = new System.Drawing.Point(142, 85);
            this.lblTotalClientConnectionsVal.Name = "lblTotalClientConnectionsVal";
            this.lblTotalClientConnectionsVal.Size = new System.Drawing.Size(503, 13);
            this.lblTotalClientConnectionsVal.StyleController = this.layoutControl1;
            this.lblTotalClientConnectionsVal.TabIndex = 35;
            this.lblTotalClientConnectionsVal.Text = "0";
            // 
            // lblHostVal
            // 
            this.lblHostVal.Location = new System.Drawing.Point(566, 512);
            this.lblHostVal.Name = "lblHostVal";
            this.lblHostVal.Size = new System.Drawing.Size(63, 13);
            this.lblHostVal.StyleController = this.layoutControl1;
            this.lblHostVal.TabIndex = 34;
            this.lblHostVal.Text = "labelControl3";
            // 
            // lblPartStatusVal
            // 
            this.lblPartStatusVal.Location = new System.Drawing.Point(566, 489);
            this.lblPartStatusVal.Name = "lblPartStatusVal";
            this.lblPartStatusVal.Size = new System.Drawing.Size(63, 13);
            this.lblPartStatusVal.StyleController = this.layoutControl1;
            this.lblPartStatusVal.TabIndex = 33;
            this.lblPartStatusVal.Text = "labelControl2";
            // 
            // lblPartitionVal
            // 
            this.lblPartitionVal.Location = new System.Drawing.Point(566, 466);
            this.lblPartitionVal.Name = "lblPartitionVal";
            this.lblPartitionVal.Size = new System.Drawing.Size(63, 13);
            this.lblPartitionVal.StyleController = this.layoutControl1;
            this.lblPartitionVal.TabIndex = 32;
            this.lblPartitionVal.Text = "labelControl1";
            // 
            // statusGridLegend
            // 
            this.statusGridLegend.Location = new System.Drawing.Point(31, 421);
            this.statusGridLegend.Name = "statusGridLegend";
            this.statusGridLegend.Size = new System.Drawing.Size(402, 122);
            this.statusGridLegend.StatusGrid = null;
            this.statusGridLegend.TabIndex = 31;
            // 
            // storeMapGrid
            // 
            this.storeMapGrid.AutoScroll = true;
            this.storeMapGrid.CellCount = 1024;
            this.storeMapGrid.CellSize = new System.Drawing.Size(16, 16);
            this.storeMapGrid.DefaultCellState = 0;
            this.storeMapGrid.Location = new System.Drawing.Point(31, 60);
            this.storeMapGrid.Name = "storeMapGrid";
            this.storeMapGrid.SelectedCellIndex = -1;
            this.storeMapGrid.Size = new System.Drawing.Size(616, 339);
            this.storeMapGrid.SymbolsVisible = false;
            this.storeMapGrid.TabIndex = 30;
            this.storeMapGrid.SelectedItemChanged += new System.EventHandler<SelectedGridItemChangedEventArgs>(this.storeMapGrid_SelectedItemChanged);
            // 
            // btnCancelBackRest
            // 
            this.btnCancelBackRest.Location = new System.Drawing.Point(220, 420);
            this.btnCancelBackRest.Name = "btnCancelBackRest";
            this.btnCancelBackRest.Size = new System.Drawing.Size(79, 28);
            this.btnCancelBackRest.StyleController = this.layoutControl1;
            this.btnCancelBackRest.TabIndex = 29;
            this.btnCancelBackRest.Text = "&Cancel";
            this.btnCancelBackRest.Click += new System.EventHandler(this.btnCancelBackRest_Click);
            // 
            // btnRestore
            // 
            this.btnRestore.Location = new System.Drawing.Point(135, 420);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(79, 28);
            this.btnRestore.StyleController = this.layoutControl1;
            this.btnRestore.TabIndex = 28;
            this.btnRestore.Text = "&Restore...";
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // btnBackup
            // 
            this.btnBackup.Location = new System.Drawing.Point(50, 420);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new System.Drawing.Size(79, 28);
            this.btnBackup.StyleController = this.layoutControl1;
            this.btnBackup.TabIndex = 27;
            this.btnBackup.Text = "&Backup...";
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // lblBackRestFileFailVal
            // 
            this.lblBackRestFileFailVal.Location = new System.Drawing.Point(161, 334);
            this.lblBackRestFileFailVal.Name = "lblBackRestFileFailVal";
            this.lblBackRestFileFailVal.Size = new System.Drawing.Size(137, 13);
            this.lblBackRestFileFailVal.StyleController = this.layoutControl1;
            this.lblBackRestFileFailVal.TabIndex = 26;
            this.lblBackRestFileFailVal.Text = "labelControl8";
            // 
            // lblBackRestFileSuccVal
            // 
            this.lblBackRestFileSuccVal.Location = new System.Drawing.Point(161, 311);
            this.lblBackRestFileSuccVal.Name = "lblBackRestFileSuccVal";
            this.lblBackRestFileSuccVal.Size = new System.Drawing.Size(137, 13);
            this.lblBackRestFileSuccVal.StyleController = this.layoutControl1;
            this.lblBackRestFileSuccVal.TabIndex = 25;
            this.lblBackRestFileSuccVal.Text = "labelControl7";
            // 
            // lblBackRestObjSkipVal
            // 
            this.lblBackRestObjSkipVal.Location = new System.Drawing.Point(161, 223);
            this.lblBackRestObjSkipVal.Name = "lblBackRestObjSkipVal";
            this.lblBackRestObjSkipVal.Size = new System.Drawing.Size(137, 13);
            this.lblBackRestObjSkipVal.StyleController = this.layoutControl1;
            this.lblBackRestObjSkipVal.TabIndex = 24;
            this.lblBackRestObjSkipVal.Text = "labelControl6";
            // 
            // lblBackRestObjFailVal
            // 
            this.lblBackRestObjFailVal.Location = new System.Drawing.Point(161, 200);
            this.lblBackRestObjFailVal.Name = "lblBackRestObjFailVal";
            this.lblBackRestObjFailVal.Size = new System.Drawing.Size(137, 13);
            this.lblBackRestObjFailVal.StyleController = this.layoutControl1;
            this.lblBackRestObjFailVal.TabIndex = 23;
            this.lblBackRestObjFailVal.Text = "labelControl5";
            // 
            // lblBackRestObjSuccVal
            // 
            this.lblBackRestObjSuccVal.Location = new System.Drawing.Point(161, 177);
            this.lblBackRestObjSuccVal.Name = "lblBackRestObjSuccVal";
            this.lblBackRestObjSuccVal.Size = new System.Drawing.Size(137, 13);
            this.lblBackRestObjSuccVal.StyleController = this.layoutControl1;
            this.lblBackRestObjSuccVal.TabIndex = 22;
            this.lblBackRestObjSuccVal.Text = "labelControl4";
            // 
            // lblBackRestPathVal
            // 
            this.lblBackRestPathVal.Location = new System.Drawing.Point(142, 108);
            this.lblBackRestPathVal.Name = "lblBackRestPathVal";
            this.lblBackRestPathVal.Size = new System.Drawing.Size(503, 13);
            this.lblBackRestPathVal.StyleController = this.layoutControl1;
            this.lblBackRestPathVal.TabIndex = 21;
            this.lblBackRestPathVal.Text = "labelControl3";
            // 
            // lblBackRestIdVal
            // 
            this.lblBackRestIdVal.Location = new System.Drawing.Point(142, 85);
            this.lblBackRestIdVal.Name = "lblBackRestIdVal";
            this.lblBackRestIdVal.Size = new System.Drawing.Size(503, 13);
            this.lblBackRestIdVal.StyleController = this.layoutControl1;
            this.lblBackRestIdVal.TabIndex = 20;
            this.lblBackRestIdVal.Text = "labelControl2";
            // 
            // lblBackRestStatusVal
            // 
            this.lblBackRestStatusVal.Location = new System.Drawing.Point(142, 62);
            this.lblBackRestStatusVal.Name = "lblBackRestStatusVal";
            this.lblBackRestStatusVal.Size = new System.Drawing.Size(503, 13);
            this.lblBackRestStatusVal.StyleController = this.layoutControl1;
            this.lblBackRestStatusVal.TabIndex = 19;
            this.lblBackRestStatusVal.Text = "Status";
            // 
            // perfChart
            // 
            this.perfChart.LengthOfRecordHistory = 100;
            this.perfChart.Location = new System.Drawing.Point(31, 60);
            this.perfChart.Name = "perfChart";
            this.perfChart.Size = new System.Drawing.Size(616, 483);
            this.perfChart.TabIndex = 18;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(31, 378);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(122, 28);
            this.btnRefresh.StyleController = this.layoutControl1;
            this.btnRefresh.TabIndex = 16;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // lblSMIsVal
            // 
            this.lblSMIsVal.Location = new System.Drawing.Point(155, 338);
            this.lblSMIsVal.Name = "lblSMIsVal";
            this.lblSMIsVal.Size = new System.Drawing.Size(63, 13);
            this.lblSMIsVal.StyleController = this.layoutControl1;
            this.lblSMIsVal.TabIndex = 15;
            this.lblSMIsVal.Text = "labelControl8";
            // 
            // lblPostsVal
            // 
            this.lblPostsVal.Location = new System.Drawing.Point(155, 315);
            this.lblPostsVal.Name = "lblPostsVal";
            this.lblPostsVal.Size = new System.Drawing.Size(63, 13);
            this.lblPostsVal.StyleController = this.layoutControl1;
            this.lblPostsVal.TabIndex = 14;
            this.lblPostsVal.Text = "labelControl7";
            // 
            // lblDeletesVal
            // 
            this.lblDeletesVal.Location = new System.Drawing.Point(155, 292);
            this.lblDeletesVal.Name = "lblDeletesVal";
            this.lblDeletesVal.Size = new System.Drawing.Size(63, 13);
            this.lblDeletesVal.StyleController = this.layoutControl1;
            this.lblDeletesVal.TabIndex = 13;
            this.lblDeletesVal.Text = "labelControl6";
            // 
            // lblUpdatesVal
            // 
            this.lblUpdatesVal.Location = new System.Drawing.Point(155, 269);
            this.lblUpdatesVal.Name = "lblUpdatesVal";
            this.lblUpdatesVal.Size = new System.Drawing.Size(63, 13);
            this.lblUpdatesVal.StyleController = this.layoutControl1;
            this.lblUpdatesVal.TabIndex = 12;
            this.lblUpdatesVal.Text = "labelControl5";
            // 
            // lblReadsVal
            // 
            this.lblReadsVal.Location = new System.Drawing.Point(155, 246);
            this.lblReadsVal.Name = "lblReadsVal";
            this.lblReadsVal.Size = new System.Drawing.Size(63, 13);
            this.lblReadsVal.StyleController = this.layoutControl1;
            this.lblReadsVal.TabIndex = 11;
            this.lblReadsVal.Text = "labelControl4";
            // 
            // lblCreatesVal
            // 
            this.lblCreatesVal.Location = new System.Drawing.Point(155, 223);
            this.lblCreatesVal.Name = "lblCreatesVal";
            this.lblCreatesVal.Size = new System.Drawing.Size(63, 13);
            this.lblCreatesVal.StyleController = this.layoutControl1;
            this.lblCreatesVal.TabIndex = 10;
            this.lblCreatesVal.Text = "labelControl3";
            // 
            // lblMemVal
            // 
            this.lblMemVal.Location = new System.Drawing.Point(155, 200);
            this.lblMemVal.Name = "lblMemVal";
            this.lblMemVal.Size = new System.Drawing.Size(63, 13);
            this.lblMemVal.StyleController = this.layoutControl1;
            this.lblMemVal.TabIndex = 9;
            this.lblMemVal.Text = "labelControl2";
            // 
            // lblNumObjsVal
            // 
            this.lblNumObjsVal.Location = new System.Drawing.Point(155, 177);
            this.lblNumObjsVal.Name = "lblNumObjsVal";
            this.lblNumObjsVal.Size = new System.Drawing.Size(63, 13);
            this.lblNumObjsVal.StyleController = this.layoutControl1;
            this.lblNumObjsVal.TabIndex = 8;
            this.lblNumObjsVal.Text = "labelControl1";
            // 
            // lblNumHostsVal
            // 
            this.lblNumHostsVal.Location = new System.Drawing.Point(142, 108);
            this.lblNumHostsVal.Name = "lblNumHostsVal";
            this.lblNumHostsVal.Size = new System.Drawing.Size(6, 13);
            this.lblNumHostsVal.StyleController = this.layoutControl1;
            this.lblNumHostsVal.TabIndex = 7;
            this.lblNumHostsVal.Text = "8";
            // 
            // lblStatusVal
            // 
            this.lblStatusVal.Location = new System.Drawing.Point(142, 85);
            this.lblStatusVal.Name = "lblStatusVal";
            this.lblStatusVal.Size = new System.Drawing.Size(39, 13);
            this.lblStatusVal.StyleController = this.layoutControl1;
            this.lblStatusVal.TabIndex = 6;
            this.lblStatusVal.Text = "Inactive";
            // 
            // linkConfigStoreName
            // 
            this.linkConfigStoreName.Location = new System.Drawing.Point(203, 62);
            this.linkConfigStoreName.Name = "linkConfigStoreName";
            this.linkConfigStoreName.Size = new System.Drawing.Size(53, 13);
            this.linkConfigStoreName.StyleController = this.layoutControl1;
            this.linkConfigStoreName.TabIndex = 5;
            this.linkConfigStoreName.Text = "(configure)";
            this.linkConfigStoreName.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.linkConfigStoreName_HyperlinkClick);
            // 
            // lblStoreNameVal
            // 
            this.lblStoreNameVal.Location = new System.Drawing.Point(142, 62);
            this.lblStoreNameVal.Name = "lblStoreNameVal";
            this.lblStoreNameVal.Size = new System.Drawing.Size(51, 13);
            this.lblStoreNameVal.StyleController = this.layoutControl1;
            this.lblStoreNameVal.TabIndex = 4;
            this.lblStoreNameVal.Text = "<Not set>";
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.tabbedControlGroup1});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(674, 570);
            this.Root.TextVisible = false;
            // 
            // tabbedControlGroup1
            // 
            this.tabbedControlGroup1.CustomizationFormText = "tabbedControlGroup1";
            this.tabbedControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.tabbedControlGroup1.Name = "tabbedControlGroup1";
            this.tabbedControlGroup1.SelectedTabPage = this.storeInfoTab;
            this.tabbedControlGroup1.Size = new System.Drawing.Size(648, 544);
            this.tabbedControlGroup1.Spacing = new DevExpress.XtraLayout.Utils.Padding(2, -2, 2, -2);
            this.tabbedControlGroup1.TabPages.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.storeInfoTab,
            this.storeHostTab,
            this.storeChartTab,
            this.backRestTab,
            this.storeMapTab,
            this.remoteClientsTab});
            this.tabbedControlGroup1.Text = "Store Chart";
            // 
            // remoteClientsTab
            // 
            this.remoteClientsTab.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem32,
            this.layoutControlItem33,
            this.layoutControlItem34});
            this.remoteClientsTab.Location = new System.Drawing.Point(0, 0);
            this.remoteClientsTab.Name = "remoteClientsTab";
            this.remoteClientsTab.Size = new System.Drawing.Size(622, 489);
            this.remoteClientsTab.Text = "Remote Clients";
            // 
            // layoutControlItem32
            // 
            this.layoutControlItem32.Control = this.lblTotalClientConnectionsVal;
            this.layoutControlItem32.Location = new System.Drawing.Point(0, 23);
            this.layoutControlItem32.Name = "layoutControlItem32";
            this.layoutControlItem32.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem32.Size = new System.Drawing.Size(622, 23);
            this.layoutControlItem32.Text = "Total Connections:";
            this.layoutControlItem32.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem33
            // 
            this.layoutControlItem33.Control = this.lblTotalClientCountVal;
            this.layoutControlItem33.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem33.Name = "layoutControlItem33";
            this.layoutControlItem33.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem33.Size = new System.Drawing.Size(622, 23);
            this.layoutControlItem33.Text = "Total Clients:";
            this.layoutControlItem33.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem34
            // 
            this.layoutControlItem34.Control = this.lvRemoteClients;
            this.layoutControlItem34.Location = new System.Drawing.Point(0, 46);
            this.layoutControlItem34.Name = "layoutControlItem34";
            this.layoutControlItem34.Size = new System.Drawing.Size(622, 443);
            this.layoutControlItem34.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem34.TextVisible = false;
            // 
            // storeInfoTab
            // 
            this.storeInfoTab.CustomizationFormText = "Tab1";
            this.storeInfoTab.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.grpStats,
            this.layoutControlItem4,
            this.emptySpaceItem4,
            this.layoutControlItem13,
            this.emptySpaceItem3,
            this.emptySpaceItem2});
            this.storeInfoTab.Location = new System.Drawing.Point(0, 0);
            this.storeInfoTab.Name = "storeInfoTab";
            this.storeInfoTab.OptionsItemText.TextToControlDistance = 3;
            this.storeInfoTab.Size = new System.Drawing.Size(622, 489);
            this.storeInfoTab.Text = "Store Info";
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lblStoreNameVal;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem1.Size = new System.Drawing.Size(170, 23);
            this.layoutControlItem1.Text = "Local store name:";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.linkConfigStoreName;
            this.layoutControlItem2.Location = new System.Drawing.Point(170, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem2.Size = new System.Drawing.Size(452, 23);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.lblStatusVal;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 23);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem3.Size = new System.Drawing.Size(622, 23);
            this.layoutControlItem3.Text = "Status:";
            this.layoutControlItem3.TextSize = new System.Drawing.Size(93, 13);
            // 
            // grpStats
            // 
            this.grpStats.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItem7,
            this.layoutControlItem8,
            this.layoutControlItem9,
            this.layoutControlItem10,
            this.layoutControlItem11,
            this.layoutControlItem12});
            this.grpStats.Location = new System.Drawing.Point(0, 69);
            this.grpStats.Name = "grpStats";
            this.grpStats.Size = new System.Drawing.Size(214, 249);
            this.grpStats.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 6, 6, 6);
            this.grpStats.Text = "Statistics";
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.lblNumObjsVal;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem5.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem5.Text = "# Objects:";
            this.layoutControlItem5.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.lblMemVal;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 23);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem6.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem6.Text = "Memory (KB):";
            this.layoutControlItem6.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.lblCreatesVal;
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 46);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem7.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem7.Text = "Creates/sec:";
            this.layoutControlItem7.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.lblReadsVal;
            this.layoutControlItem8.Location = new System.Drawing.Point(0, 69);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem8.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem8.Text = "Reads/sec:";
            this.layoutControlItem8.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.lblUpdatesVal;
            this.layoutControlItem9.Location = new System.Drawing.Point(0, 92);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem9.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem9.Text = "Updates/sec:";
            this.layoutControlItem9.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.lblDeletesVal;
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 115);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem10.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem10.Text = "Deletes/sec:";
            this.layoutControlItem10.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.lblPostsVal;
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 138);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem11.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem11.Text = "Events Posted/sec:";
            this.layoutControlItem11.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.lblSMIsVal;
            this.layoutControlItem12.Location = new System.Drawing.Point(0, 161);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem12.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem12.Text = "SMI Requests/sec:";
            this.layoutControlItem12.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.lblNumHostsVal;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 46);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem4.Size = new System.Drawing.Size(622, 23);
            this.layoutControlItem4.Text = "# active hosts:";
            this.layoutControlItem4.TextSize = new System.Drawing.Size(93, 13);
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(0, 352);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(622, 137);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem13
            // 
            this.layoutControlItem13.Control = this.btnRefresh;
            this.layoutControlItem13.Location = new System.Drawing.Point(0, 318);
            this.layoutControlItem13.MaxSize = new System.Drawing.Size(128, 34);
            this.layoutControlItem13.MinSize = new System.Drawing.Size(128, 34);
            this.layoutControlItem13.Name = "layoutControlItem13";
            this.layoutControlItem13.Size = new System.Drawing.Size(128, 34);
            this.layoutControlItem13.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem13.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem13.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(128, 318);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(494, 34);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(214, 69);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(408, 249);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // storeHostTab
            // 
            this.storeHostTab.CustomizationFormText = "Tab2";
            this.storeHostTab.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem14});
            this.storeHostTab.Location = new System.Drawing.Point(0, 0);
            this.storeHostTab.Name = "storeHostTab";
            this.storeHostTab.OptionsItemText.TextToControlDistance = 3;
            this.storeHostTab.Size = new System.Drawing.Size(622, 489);
            this.storeHostTab.Text = "Store Hosts";
            // 
            // layoutControlItem14
            // 
            this.layoutControlItem14.Control = this.lvHosts;
            this.layoutControlItem14.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem14.Name = "layoutControlItem14";
            this.layoutControlItem14.Size = new System.Drawing.Size(622, 489);
            this.layoutControlItem14.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem14.TextVisible = false;
            // 
            // storeChartTab
            // 
            this.storeChartTab.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem15});
            this.storeChartTab.Location = new System.Drawing.Point(0, 0);
            this.storeChartTab.Name = "storeChartTab";
            this.storeChartTab.Size = new System.Drawing.Size(622, 489);
            this.storeChartTab.Text = "Store Chart";
            // 
            // layoutControlItem15
            // 
            this.layoutControlItem15.Control = this.perfChart;
            this.layoutControlItem15.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem15.Name = "layoutControlItem15";
            this.layoutControlItem15.Size = new System.Drawing.Size(622, 489);
            this.layoutControlItem15.Text = "perfChartLayoutItem";
            this.layoutControlItem15.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem15.TextVisible = false;
            // 
            // backRestTab
            // 
            this.backRestTab.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem16,
            this.layoutControlItem17,
            this.layoutControlItem18,
            this.backRestObjectStatsGroup,
            this.backRestFileStatsGroup,
            this.backRestControlGroup,
            this.emptySpaceItem7,
            this.emptySpaceItem5});
            this.backRestTab.Location = new System.Drawing.Point(0, 0);
            this.backRestTab.Name = "backRestTab";
            this.backRestTab.Size = new System.Drawing.Size(622, 489);
            this.backRestTab.Text = "Backup/Restore";
            // 
            // layoutControlItem16
            // 
            this.layoutControlItem16.Control = this.lblBackRestStatusVal;
            this.layoutControlItem16.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem16.Name = "layoutControlItem16";
            this.layoutControlItem16.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem16.Size = new System.Drawing.Size(622, 23);
            this.layoutControlItem16.Text = "Status:";
            this.layoutControlItem16.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem17
            // 
            this.layoutControlItem17.Control = this.lblBackRestIdVal;
            this.layoutControlItem17.Location = new System.Drawing.Point(0, 23);
            this.layoutControlItem17.Name = "layoutControlItem17";
            this.layoutControlItem17.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem17.Size = new System.Drawing.Size(622, 23);
            this.layoutControlItem17.Text = "ID:";
            this.layoutControlItem17.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem18
            // 
            this.layoutControlItem18.Control = this.lblBackRestPathVal;
            this.layoutControlItem18.Location = new System.Drawing.Point(0, 46);
            this.layoutControlItem18.Name = "layoutControlItem18";
            this.layoutControlItem18.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem18.Size = new System.Drawing.Size(622, 23);
            this.layoutControlItem18.Text = "File path:";
            this.layoutControlItem18.TextSize = new System.Drawing.Size(93, 13);
            // 
            // backRestObjectStatsGroup
            // 
            this.backRestObjectStatsGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem19,
            this.layoutControlItem20,
            this.layoutControlItem21});
            this.backRestObjectStatsGroup.Location = new System.Drawing.Point(0, 69);
            this.backRestObjectStatsGroup.Name = "backRestObjectStatsGroup";
            this.backRestObjectStatsGroup.Size = new System.Drawing.Size(294, 134);
            this.backRestObjectStatsGroup.Spacing = new DevExpress.XtraLayout.Utils.Padding(6, 6, 6, 6);
            this.backRestObjectStatsGroup.Text = "Object Statistics";
            // 
            // layoutControlItem19
            // 
            this.layoutControlItem19.Control = this.lblBackRestObjSuccVal;
            this.layoutControlItem19.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem19.Name = "layoutControlItem19";
            this.layoutControlItem19.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem19.Size = new System.Drawing.Size(256, 23);
            this.layoutControlItem19.Text = "Successful:";
            this.layoutControlItem19.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem20
            // 
            this.layoutControlItem20.Control = this.lblBackRestObjFailVal;
            this.layoutControlItem20.Location = new System.Drawing.Point(0, 23);
            this.layoutControlItem20.Name = "layoutControlItem20";
            this.layoutControlItem20.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem20.Size = new System.Drawing.Size(256, 23);
            this.layoutControlItem20.Text = "Failed:";
            this.layoutControlItem20.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem21
            // 
            this.layoutControlItem21.Control = this.lblBackRestObjSkipVal;
            this.layoutControlItem21.Location = new System.Drawing.Point(0, 46);
            this.layoutControlItem21.Name = "layoutControlItem21";
            this.layoutControlItem21.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem21.Size = new System.Drawing.Size(256, 23);
            this.layoutControlItem21.Text = "Skipped:";
            this.layoutControlItem21.TextSize = new System.Drawing.Size(93, 13);
            // 
            // backRestFileStatsGroup
            // 
            this.backRestFileStatsGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem22,
            this.layoutControlItem23});
            this.backRestFileStatsGroup.Location = new System.Drawing.Point(0, 203);
            this.backRestFileStatsGroup.Name = "backRestFileStatsGroup";
            this.backRestFileStatsGroup.Size = new System.Drawing.Size(294, 111);
            this.backRestFileStatsGroup.Spacing = new DevExpress.XtraLayout.Utils.Padding(6, 6, 6, 6);
            this.backRestFileStatsGroup.Text = "File Statistics";
            // 
            // layoutControlItem22
            // 
            this.layoutControlItem22.Control = this.lblBackRestFileSuccVal;
            this.layoutControlItem22.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem22.Name = "layoutControlItem22";
            this.layoutControlItem22.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem22.Size = new System.Drawing.Size(256, 23);
            this.layoutControlItem22.Text = "Successful:";
            this.layoutControlItem22.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem23
            // 
            this.layoutControlItem23.Control = this.lblBackRestFileFailVal;
            this.layoutControlItem23.Location = new System.Drawing.Point(0, 23);
            this.layoutControlItem23.Name = "layoutControlItem23";
            this.layoutControlItem23.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem23.Size = new System.Drawing.Size(256, 23);
            this.layoutControlItem23.Text = "Failed:";
            this.layoutControlItem23.TextSize = new System.Drawing.Size(93, 13);
            // 
            // backRestControlGroup
            // 
            this.backRestControlGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem24,
            this.layoutControlItem25,
            this.layoutControlItem26,
            this.emptySpaceItem6});
            this.backRestControlGroup.Location = new System.Drawing.Point(0, 314);
            this.backRestControlGroup.Name = "backRestControlGroup";
            this.backRestControlGroup.Size = new System.Drawing.Size(294, 99);
            this.backRestControlGroup.Spacing = new DevExpress.XtraLayout.Utils.Padding(6, 6, 6, 6);
            this.backRestControlGroup.Text = "Control";
            // 
            // layoutControlItem24
            // 
            this.layoutControlItem24.Control = this.btnBackup;
            this.layoutControlItem24.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem24.MaxSize = new System.Drawing.Size(0, 34);
            this.layoutControlItem24.MinSize = new System.Drawing.Size(85, 34);
            this.layoutControlItem24.Name = "layoutControlItem24";
            this.layoutControlItem24.Size = new System.Drawing.Size(85, 34);
            this.layoutControlItem24.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem24.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem24.TextVisible = false;
            // 
            // layoutControlItem25
            // 
            this.layoutControlItem25.Control = this.btnRestore;
            this.layoutControlItem25.Location = new System.Drawing.Point(85, 0);
            this.layoutControlItem25.MaxSize = new System.Drawing.Size(0, 34);
            this.layoutControlItem25.MinSize = new System.Drawing.Size(85, 34);
            this.layoutControlItem25.Name = "layoutControlItem25";
            this.layoutControlItem25.Size = new System.Drawing.Size(85, 34);
            this.layoutControlItem25.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem25.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem25.TextVisible = false;
            // 
            // layoutControlItem26
            // 
            this.layoutControlItem26.Control = this.btnCancelBackRest;
            this.layoutControlItem26.Location = new System.Drawing.Point(170, 0);
            this.layoutControlItem26.MaxSize = new System.Drawing.Size(0, 34);
            this.layoutControlItem26.MinSize = new System.Drawing.Size(85, 34);
            this.layoutControlItem26.Name = "layoutControlItem26";
            this.layoutControlItem26.Size = new System.Drawing.Size(85, 34);
            this.layoutControlItem26.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem26.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem26.TextVisible = false;
            // 
            // emptySpaceItem6
            // 
            this.emptySpaceItem6.AllowHotTrack = false;
            this.emptySpaceItem6.Location = new System.Drawing.Point(255, 0);
            this.emptySpaceItem6.MinSize = new System.Drawing.Size(1, 26);
            this.emptySpaceItem6.Name = "emptySpaceItem6";
            this.emptySpaceItem6.Size = new System.Drawing.Size(1, 34);
            this.emptySpaceItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.AllowHotTrack = false;
            this.emptySpaceItem7.Location = new System.Drawing.Point(0, 413);
            this.emptySpaceItem7.MinSize = new System.Drawing.Size(106, 26);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new System.Drawing.Size(622, 76);
            this.emptySpaceItem7.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(294, 69);
            this.emptySpaceItem5.MinSize = new System.Drawing.Size(106, 26);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(328, 344);
            this.emptySpaceItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // storeMapTab
            // 
            this.storeMapTab.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem28,
            this.splitterItem1,
            this.layoutControlItem27,
            this.layoutControlGroup2});
            this.storeMapTab.Location = new System.Drawing.Point(0, 0);
            this.storeMapTab.Name = "storeMapTab";
            this.storeMapTab.Size = new System.Drawing.Size(622, 489);
            this.storeMapTab.Text = "Store Map";
            // 
            // layoutControlItem28
            // 
            this.layoutControlItem28.Control = this.statusGridLegend;
            this.layoutControlItem28.Location = new System.Drawing.Point(0, 361);
            this.layoutControlItem28.Name = "layoutControlItem28";
            this.layoutControlItem28.Size = new System.Drawing.Size(408, 128);
            this.layoutControlItem28.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem28.TextVisible = false;
            // 
            // splitterItem1
            // 
            this.splitterItem1.AllowHotTrack = true;
            this.splitterItem1.Location = new System.Drawing.Point(0, 345);
            this.splitterItem1.Name = "splitterItem1";
            this.splitterItem1.Size = new System.Drawing.Size(622, 16);
            // 
            // layoutControlItem27
            // 
            this.layoutControlItem27.Control = this.storeMapGrid;
            this.layoutControlItem27.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem27.MinSize = new System.Drawing.Size(7, 7);
            this.layoutControlItem27.Name = "layoutControlItem27";
            this.layoutControlItem27.Size = new System.Drawing.Size(622, 345);
            this.layoutControlItem27.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem27.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem27.TextVisible = false;
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem29,
            this.layoutControlItem30,
            this.layoutControlItem31});
            this.layoutControlGroup2.Location = new System.Drawing.Point(408, 361);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new System.Drawing.Size(214, 128);
            this.layoutControlGroup2.Text = "Selected Region";
            // 
            // layoutControlItem29
            // 
            this.layoutControlItem29.Control = this.lblPartitionVal;
            this.layoutControlItem29.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem29.Name = "layoutControlItem29";
            this.layoutControlItem29.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem29.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem29.Text = "Region:";
            this.layoutControlItem29.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem30
            // 
            this.layoutControlItem30.Control = this.lblPartStatusVal;
            this.layoutControlItem30.Location = new System.Drawing.Point(0, 23);
            this.layoutControlItem30.Name = "layoutControlItem30";
            this.layoutControlItem30.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem30.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem30.Text = "Status:";
            this.layoutControlItem30.TextSize = new System.Drawing.Size(93, 13);
            // 
            // layoutControlItem31
            // 
            this.layoutControlItem31.Control = this.lblHostVal;
            this.layoutControlItem31.Location = new System.Drawing.Point(0, 46);
            this.layoutControlItem31.Name = "layoutControlItem31";
            this.layoutControlItem31.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem31.Size = new System.Drawing.Size(182, 23);
            this.layoutControlItem31.Text = "Host:";
            this.layoutControlItem31.TextSize = new System.Drawing.Size(93, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(596, 379);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.Location = new System.Drawing.Point(527, 417);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(101, 78);
            // 
            // timer1
            // 
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // StoreDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "StoreDetail";
            this.Size = new System.Drawing.Size(674, 570);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lvRemoteClients)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvHosts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.remoteClientsTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem32)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem33)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem34)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeInfoTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpStats)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeHostTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeChartTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem17)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem18)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestObjectStatsGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem19)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem21)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestFileStatsGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem23)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backRestControlGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem24)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem25)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem26)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.storeMapTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem28)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem27)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem29)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem30)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem31)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}

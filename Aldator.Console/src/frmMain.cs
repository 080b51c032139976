/*
 * The main window of a store management console: a flat BindingList of nav items is bound to the
 * treeNav tree, and the selected item's detail tab is shown in pnlDetail. Load wires store events,
 * adds the local store node first, starts the auto-refresh timer and adds the optional remote
 * client, remote stores, group config and cloud nodes. Shown runs first-run prompts and a
 * scheduled update check, and Closing saves window and skin settings. Timer ticks and async
 * callbacks run off the UI thread, so they change the tree and controls through Invoke, and a
 * shared counter stops ticks from overlapping. Menu handlers call into the store or root objects
 * and pass exceptions to ExceptionHandler.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraTreeList.Nodes;
using Sydavan.ClientMgt;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Microsoft.Win32;
using Aldator.Console.Azure;
using System.Net;

namespace Aldator.Console
{
    /// <summary>
    /// Application's main form.</summary>
    public partial class frmMain : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Used as both the first delay and the period of every timer this form creates (in Load,
        /// on local host availability change and on the menu toggle), so the first tick comes
        /// REFRESH_INTERVAL seconds after creation and the next ones follow at the same spacing.
        /// </summary>
        private const int REFRESH_INTERVAL = 2; // 2 second auto-refresh interval

        /// <summary>
        /// Returns the native handle of the window that has keyboard focus in the calling thread;
        /// GetFocusedControl maps it back to a WinForms Control.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetFocus();

        /// <summary>
        /// Used in Shown to make the taskbar entry flash before a first-run prompt; every call is
        /// guarded by IsWindows.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool FlashWindow(IntPtr hwnd, bool bInvert);

        // user32.dll exists on Windows only; elsewhere (Mono) the calls are skipped.
        static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Source of the local store, the remote client configuration, the store access
        /// configurations, the remote store list and the licensing flag read throughout the form.
        /// </summary>
        SydavanRoot _root = null;
        /// <summary>
        /// The root's local store, shared by UI handlers and timer callbacks; its three events are
        /// attached in Load and detached in Closing.
        /// </summary>
        IStore store = null;
        /// <summary>
        /// The item whose detail tab was last selected; its tab gets OnUnselected before the next
        /// selection's tab is shown.
        /// </summary>
        NavItems.NavItem _currentNavItem = null;
        /// <summary>
        /// Data source of treeNav: adding, inserting or removing an item here is how a node appears
        /// in or leaves the tree. GetStateImage and the popup handler index it by tree node Id, and
        /// the remote stores node is inserted at position 1 so it follows the local store node at
        /// position 0.
        /// </summary>
        BindingList<NavItems.NavItem> _navItems = new BindingList<NavItems.NavItem>();
        /// <summary>
        /// Static, created in Load and read by most handlers; Closing saves it, and frmUpdateCheck
        /// and the cloud nodes receive it too.
        /// </summary>
        static Config _config = null;
        /// <summary>
        /// First node added in Load; also the fallback selection when a cloud node is removed while
        /// selected.
        /// </summary>
        NavItems.StoreNavItem _localStoreNode = null;
        /// <summary>
        /// Non-null only while the root reports a license; CheckForGeoServerLicense creates and
        /// removes it.
        /// </summary>
        NavItems.RemoteListNavItem _remStoresNode = null;
        /// <summary>
        /// Created in Load only when the root has a remote client configuration; the store created
        /// and terminated handlers do nothing while it is null.
        /// </summary>
        NavItems.RemoteClientNavItem _remClientNode = null;
        /// <summary>
        /// Non-null only while the local host does not use multicast; CheckForManualDiscovery adds
        /// and removes it.
        /// </summary>
        NavItems.GroupConfigNavItem _groupConfigNode = null;
        /// <summary>
        /// Each cloud node is null while hidden; the matching Show menu handler creates or disposes
        /// it and flips the flag in the config.
        /// </summary>
        AzureNavItem _azureConfigNode = null;
        Aws.AwsNavItem _awsConfigNode = null;
        GoogleCloud.GoogleNavItem _googleConfigNode = null;

        /// <summary>
        /// A thread-pool timer, so OnTimerTick runs off the UI thread; every place that stops
        /// auto-refresh disposes it and sets it back to null.
        /// </summary>
        System.Threading.Timer timer = null;
        /// <summary>
        /// Incremented at the start of each tick and decremented in its finally block; a tick that
        /// sees a value above 1 returns at once, so only one tick body runs at a time.
        /// </summary>
        int activeThreads = 0;                   // Number of threads currently doing work 

        /// <summary>
        /// Stored in barStatus.Tag whenever the auto-refresh menu sets the status text.
        /// </summary>
        private const string autoRefresh = "Auto-Refresh";

        /// <summary>
        /// Non-null only while an automatic update check is running; CheckForUpdatesCallback clears
        /// it when it finishes.
        /// </summary>
        private ProductUpdateChecker _autoUpdateChecker = null;


        /// <summary>
        /// Zoom factor.
        /// </summary>
        internal static float DeviceScalingFactor { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="frmMain"/> class.
        /// </summary>
        public frmMain()
        {
            // Must run first, since treeNav, the menus and pnlDetail used below are created here.
            InitializeComponent();

            // Lets message boxes shown by this form wrap long text.
            DevExpress.XtraEditors.XtraMessageBox.SmartTextWrap = true;

            this.Text = Properties.Resources.PRODUCT_NAME;

            // The root and its local store are created here, before Load attaches any handlers, so
            // later handlers can assume store is set.
            _root = new SydavanRoot();
            store = _root.LocalStore;
            // Binding the list here means every later Add, Insert or Remove on _navItems updates
            // the tree without further calls.
            treeNav.DataSource = _navItems;
            // Items whose parent key equals Guid.Empty are shown as top-level nodes.
            treeNav.RootValue = Guid.Empty;

            // AWS and Google both feed the same two handlers, which accept a plain EventArgs and
            // pass it on unchanged to the remote client node.
            Aldator.Aws.AwsController.AwsStoreCreated += new EventHandler<Aldator.Aws.AwsStoreCreatedEventArgs>(StoreCreatedHandler);
            Aldator.Aws.AwsController.AwsStoreTerminated += new EventHandler<Aldator.Aws.AwsStoreTerminatedEventArgs>(StoreTerminatedHandler);
            Aldator.GoogleCloud.GoogleEnvironment.GoogleStoreCreated += new EventHandler<Aldator.GoogleCloud.GoogleStoreCreatedEventArgs>(StoreCreatedHandler);
            Aldator.GoogleCloud.GoogleEnvironment.GoogleStoreTerminated += new EventHandler<Aldator.GoogleCloud.GoogleStoreTerminatedEventArgs>(StoreTerminatedHandler);

        }

        /// <summary>
        /// Asks whether the remote client should connect to a newly created cloud store and, on
        /// Yes, lets the remote client node reconfigure itself from the event args. If there is no
        /// remote client node, it returns without asking.
        /// </summary>
        private void StoreCreatedHandler(object sender, EventArgs e)
        {
            if (_remClientNode == null)
                return;

            // The event may come from a worker thread; Invoke shows the question on the UI thread
            // and blocks the raising thread until the user answers. Both branches do the same
            // work.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    if (XtraMessageBox.Show(this, "Would you like to change this system's remote client configuration to connect to the new store?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        _remClientNode.AutoConfigureStoreAccess(e);
                });
            }
            else 
            {
                if (XtraMessageBox.Show(this, "Would you like to change this system's remote client configuration to connect to the new store?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    _remClientNode.AutoConfigureStoreAccess(e);
            }
        }

        /// <summary>
        /// Same pattern as StoreCreatedHandler, but offers to drop the terminated store from the
        /// remote client configuration; the args go to the same AutoConfigureStoreAccess call.
        /// </summary>
        private void StoreTerminatedHandler(object sender, EventArgs e)
        {
            if (_remClientNode == null)
                return;

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    if (XtraMessageBox.Show(this, "Would you like to remove this store from the system's remote client configuration?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        _remClientNode.AutoConfigureStoreAccess(e);
                });
            }
            else
            {
                if (XtraMessageBox.Show(this, "Would you like to remove this store from the system's remote client configuration?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    _remClientNode.AutoConfigureStoreAccess(e);
            }
        }

        /// <summary>
        /// Builds the initial tree and starts auto-refresh. A ClientManagementException thrown by
        /// the store work inside the try skips the rest of that block, such as the timer, the
        /// license check and the remote client node, but skin, window size and cloud nodes are
        /// still restored afterward.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            // A thread's Name can be set only once, so it is set only when still unnamed.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Main UI Thread";

            // Taken from the form's horizontal DPI; for example 144 DPI gives 1.5.
            DeviceScalingFactor = CalculateScalingFactor();

            // Created before the try block so the skin and window code after the catch always has
            // a config to read.
            _config = new Config();

            try
            {
                // Calling CreateControl now causes the tree list to immediately display itself.  Otherwise we don't see
                // any curretn child nodes until we complete our refresh below.
                //
                treeNav.CreateControl();

                // The handlers are attached before the first Refresh calls below; Closing detaches
                // the same three.
                store.LocalHostAvailabilityChanged += new LocalHostAvailabilityChangedHandler(store_LocalHostAvailabilityChanged);

                store.BackRest.BackRestChanged += new BackRestChangedEventHandler(BackRest_BackRestChanged);
                store.BackRest.BackRestComplete += new BackRestCompleteEventHandler(BackRest_BackRestComplete);

                // The local store node is always the first item in the list; the boolean tells it
                // whether this system runs as a remote client.
                _localStoreNode = new NavItems.StoreNavItem(store, _root.RemoteClientConfig != null, treeNav, _navItems);
                _navItems.Add(_localStoreNode);

                // Synchronous refresh of the store and then its host list on the UI thread, so the
                // tree has hosts before the timer starts.
                store.Refresh();
                store.Hosts.Refresh();

                // DoEvents afterward lets messages queued during the refresh and the pause be
                // processed before continuing.
                System.Threading.Thread.Sleep(500);  // Need to pause a little so stats are available on the very first refresh
                Application.DoEvents();

                // Auto-refresh starts only if the menu item is checked at this point; otherwise
                // the timer stays null until the user turns it on.
                if (mnuAutoRefresh.Checked)
                {
                    store.AutoRefresh = true;
                    timer = new System.Threading.Timer(new TimerCallback(OnTimerTick), null, new TimeSpan(0, 0, REFRESH_INTERVAL), new TimeSpan(0, 0, REFRESH_INTERVAL));
                }

                // May insert the remote stores node at position 1 when the root reports a license.
                CheckForGeoServerLicense();

                // The remote client node and its menu are present only when the root has a remote
                // client configuration; otherwise the menu is hidden.
                if (_root.RemoteClientConfig != null)
                {
                    _remClientNode = new NavItems.RemoteClientNavItem(_root.RemoteClientConfig, _root.StoreAccessConfigurations, _config, treeNav, _navItems);
                    _remClientNode.RemoteClientConfig.Refresh();
                    _navItems.Add(_remClientNode);
                    mnuRemoteClient.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                }
                else
                    mnuRemoteClient.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

                // Passing true forces a refresh of the local host's info before deciding whether
                // the group config node is needed; for a remote client setup the call returns at
                // once.
                CheckForManualDiscovery(true);
            }
            catch (ClientManagementException ex)
            {
                ExceptionHandler.DispatchException(ex);
            }

            // A saved skin is applied only when a name exists. Compact mode is forced before the
            // style is set, and the palette overload is used only when a palette name was saved.
            if (!String.IsNullOrEmpty(_config.SkinName))
            {
                if (_config.SkinCompactMode)
                    DevExpress.LookAndFeel.UserLookAndFeel.ForceCompactUIMode(true, false);
                if (!String.IsNullOrEmpty(_config.SkinPalette))
                    DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(_config.SkinName, _config.SkinPalette);
                else
                    DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(_config.SkinName);
            }

            // The saved size is used only when both dimensions are smaller than the primary
            // screen; for example a saved width of 1920 on a 1920-pixel-wide screen is not
            // smaller, so the designer size stays.
            if (_config.WindowWidth < Screen.PrimaryScreen.Bounds.Width)
            {
                if (_config.WindowHeight < Screen.PrimaryScreen.Bounds.Height)
                {
                    this.Width = _config.WindowWidth;
                    this.Height = _config.WindowHeight;
                }
            }
            // Closing saves only Normal or Maximized, and any value other than Maximized restores
            // as Normal.
            if (_config.WindowState == System.Windows.Forms.FormWindowState.Maximized)
                this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            else
                this.WindowState = System.Windows.Forms.FormWindowState.Normal;

            // Cloud nodes are added only when the saved config asks for them, each appended after
            // the nodes added above, and their menu check marks are set to match.
            if (_config.ShowAwsNode)
            {
                _awsConfigNode = new Aws.AwsNavItem(this.treeNav, _navItems, _config);
                _navItems.Add(_awsConfigNode);
            }
            if(_config.ShowGoogleNode)
            {
                _googleConfigNode = new GoogleCloud.GoogleNavItem(this.treeNav, _navItems, _config);
                _navItems.Add(_googleConfigNode);
                mnuShowGoogle.Checked = true;
                mnuShowGoogle_CheckedChanged(this, new DevExpress.XtraBars.ItemClickEventArgs(this.mnuShowGoogle, null));
            }
            if (_config.ShowAwsNode)
            {
                mnuShowAws.Checked = true;
                mnuShowAws_CheckedChanged(this, new DevExpress.XtraBars.ItemClickEventArgs(this.mnuShowAws, null));
            }
            if (_config.ShowAzureNode)
            {
                _azureConfigNode = new AzureNavItem(this.treeNav, _navItems, _config);
                _navItems.Add(_azureConfigNode);
                mnuShowAzure.Checked = true;
                mnuShowAzure_CheckedChanged(this, new DevExpress.XtraBars.ItemClickEventArgs(this.mnuShowAzure, null));
            }
        }

        /// <summary>
        /// Calculates the scaling factor.
        /// </summary>
        /// <returns></returns>
        private float CalculateScalingFactor()
        {
            // CreateGraphics gives the form's device context; the using block releases it after
            // the DPI is read.
            using (Graphics g = this.CreateGraphics())
            {
                // 96 DPI is the 100 % baseline, so 120 DPI gives 1.25 and 96 gives 1.0.
                return g.DpiX / 96f;
            }
        }

        /// <summary>
        /// Runs once the form is first visible. It may show one first-run prompt, then decides
        /// whether to start an automatic update check; any prompt, or the registry suppression,
        /// skips the update check.
        /// </summary>
        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Set by any prompt or by the registry suppression; while false the update check logic
            // below runs.
            bool bPromptsDisplayed = false;

            // If local GeoServer has not been configured, select and flash the client
            // node if its present, otherwise flash the local host node.

            if (_remClientNode != null && _remClientNode.RemoteClientConfig.Status == StoreStatus.Inactive)
            {
                // The remote client counts as configured when any store access configuration is
                // selected; the loop stops at the first one found.
                bool bConfigDetected = false;

                foreach (StoreAccess sa in _root.StoreAccessConfigurations)
                {
                    if (sa.IsSelected == true)
                    {
                        bConfigDetected = true;
                        break;
                    }
                }

                // With none selected, the remote client node is selected and the user is told to
                // configure it.
                if (!bConfigDetected)
                {
                    // Setting the selection raises SelectionChanged, which loads the node's detail
                    // tab into pnlDetail.
                    treeNav.SelectedNavItem = _remClientNode;

                    if (IsWindows) FlashWindow(this.Handle, true);

                    XtraMessageBox.Show(Properties.Resources.PROMPT_FOR_REMCLIENT_CONFIG,
                        Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    this.Focus();

                    bPromptsDisplayed = true;
                }
            }
            else if (_remClientNode == null)
            {
                // Detect loopback address configuration by examining local Host's IP address.

                NavItems.HostNavItem localHost = _localStoreNode.LocalHost;

                if (localHost != null)
                {
                    IPAddress hostIP = localHost.Host.Address;
                    IPAddress loopbackIP = IPAddress.Parse("127.0.0.1");

                    // The local host is selected and the config prompt shown only on the first run
                    // when it is bound to loopback.
                    if (hostIP.Equals(loopbackIP) && _config.FirstRun)
                    {
                        // The selection change puts the host's detail tab at
                        // pnlDetail.Controls[0]; the cast that follows expects it to be a
                        // HostDetail.
                        treeNav.SelectedNavItem = localHost;

                        ((Console.UserControls.HostDetail)pnlDetail.Controls[0]).SelectConfigTab();

                        if (IsWindows) FlashWindow(this.Handle, true);

                        XtraMessageBox.Show(Properties.Resources.PROMPT_FOR_CONFIG,
                            Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        this.Focus();

                        bPromptsDisplayed = true;
                    }
                }
            }

            // Check for suppress update check registry value.  We check in order to keep testers
            // from drowning in messages about beta versions being replaced.

            try
            {
                // Registry.GetValue returns the given default 0 when the value is missing and null
                // when the key is missing; read failures are swallowed by the catch below.
                object valRaw = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\AldaTor_Software\Console", "SuppressUpdateCheck", 0);

                // Only a positive DWORD value counts. It hides the manual update menu item and is
                // treated like a shown prompt so no automatic check starts.
                if (valRaw != null && valRaw is Int32 && (Int32)valRaw > 0)
                {
                    bPromptsDisplayed = true;
                    mnuUpdateCheck.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                }
            }
            catch
            {
                //
                // Ignore registry getting failed.
                //
            }

            // Skip checking for upgrades if a user-action picked from above displayed.  I.E. with local configuration
            // we need the user to click on something to display and the above code has done it.  Let's not pile on
            // with unexpected dialogs showing up () for no good reasons.  Also, skip if suppression was detected.

            if (!bPromptsDisplayed)
            {
                // With no frequency chosen yet, the update dialog is opened right away so the user
                // can pick one, and no scheduled check runs.
                if (_config.UpdateCheckFrequency == UpdateCheckFrequency.Unconfigured)
                {
                    mnuUpdateCheck_ItemClick(null, null);
                    return;
                }

                // Time after which a check is due, based on the last recorded check: Daily adds
                // one day, Weekly seven, Monthly one calendar month.
                DateTime nextCheckTime = DateTime.MaxValue;

                switch (_config.UpdateCheckFrequency)
                {
                    case UpdateCheckFrequency.Daily:
                        nextCheckTime = _config.LastUpdateCheckTime.AddDays(1);
                        break;
                    case UpdateCheckFrequency.Weekly:
                        nextCheckTime = _config.LastUpdateCheckTime.AddDays(7);
                        break;
                    case UpdateCheckFrequency.Monthly:
                        nextCheckTime = _config.LastUpdateCheckTime.AddMonths(1);
                        break;
                    // MinValue makes the comparison below always true, so a check runs on every
                    // start.
                    case UpdateCheckFrequency.EveryTime:
                        nextCheckTime = DateTime.MinValue;
                        break;
                    // MaxValue is never exceeded, so Never or any unknown value skips the check.
                    case UpdateCheckFrequency.Never:
                    default:
                        nextCheckTime = DateTime.MaxValue;
                        break;
                }

                // Compared in local time; for example a Weekly setting with a last check eight
                // days ago is due, one checked six days ago is not.
                if (DateTime.Now > nextCheckTime)
                {
                    // Only one updater can run at a time, and the fact that the user can run it themselves at any time
                    // means we have to coordinate.  While it's running, disable the manual update check menu item.

                    mnuUpdateCheck.Enabled = false;

                    // The check runs asynchronously and CheckForUpdatesCallback receives the
                    // result; the manual menu item stays disabled until then.
                    _autoUpdateChecker = new ProductUpdateChecker(_config);
                    _autoUpdateChecker.BeginCheck(new AsyncCallback(CheckForUpdatesCallback), null);
                }
            }
        }

        /// <summary>
        /// Completes the automatic update check started in Shown. It may run off the UI thread, so
        /// the dialog and the menu re-enable go through Invoke.
        /// </summary>
        private void CheckForUpdatesCallback(IAsyncResult ar)
        {
            // Returns before touching any control if the form was already disposed.
            if (this.IsDisposed)
                return;

            try
            {
                // Any exception from EndCheck or from showing the dialog is swallowed by the empty
                // catch, so the last check time is not updated in that case.
                ProductUpdateCheckResult checkResult = _autoUpdateChecker.EndCheck(ar);

                switch (checkResult.VersionStatus)
                {
                    // The last check time is recorded only for UpToDate and UpdateAvailable; after
                    // an error the check stays due for the next start.
                    case ProductVersionStatus.UpToDate:
                        _config.LastUpdateCheckTime = DateTime.Now;
                        // Do nothing when the version is current.
                        break;
                    case ProductVersionStatus.UpdateAvailable:
                        // Invoke blocks this callback until the user closes the dialog, so the
                        // time stored afterward is when the dialog closed.
                        this.Invoke((MethodInvoker)delegate
                        {
                            using (frmUpdateCheck dlg = new frmUpdateCheck(_config, checkResult))
                            {
                                dlg.ShowDialog();
                            }
                        });

                        _config.LastUpdateCheckTime = DateTime.Now;
                        break;
                    case ProductVersionStatus.ErrorDuringCheck:
                        // Do nothing on errors.
                        break;
                }
            }
            catch { }       // Ignore all errors

            // Cleared so the next scheduled check creates a fresh checker.
            _autoUpdateChecker = null;

            // Remove the disable of the manual update check menu item.

            this.Invoke((MethodInvoker)delegate
            {
                // Lets the user run a manual check again.
                mnuUpdateCheck.Enabled = true;
            });
        }
        
        /// <summary>
        /// Asks before closing while this process drives a backup or restore, then stops the timer,
        /// detaches store events, releases the local store node and saves window and skin settings.
        /// </summary>
        private void frmMain_Closing(object sender, FormClosingEventArgs e)
        {
            // No is the default button; answering No sets e.Cancel and returns, so nothing below
            // is torn down and the form stays open.
            if (store.BackRest.IsProcessDrivingCurrentBackRest)
            {
                if (XtraMessageBox.Show(Properties.Resources.WARN_BACKUP_RUNNING,
                    "Backup/Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // The timer is stopped before the store events are detached and the node disposed
            // below.
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            if (store != null)
            {
                // A new delegate built from the same method and instance equals the attached one,
                // so -= removes the handler attached in Load.
                store.LocalHostAvailabilityChanged -= new LocalHostAvailabilityChangedHandler(store_LocalHostAvailabilityChanged);
                store.BackRest.BackRestChanged -= new BackRestChangedEventHandler(BackRest_BackRestChanged);
                store.BackRest.BackRestComplete -= new BackRestCompleteEventHandler(BackRest_BackRestComplete);
            }

            // Releases the local store node.
            if (_localStoreNode != null)
                _localStoreNode.Dispose();  // Release our use of store resource

            if (_config != null)
            {
                // Size is saved only in Normal state, so a maximized session keeps the last normal
                // size; a minimized window saves nothing and keeps the previous values.
                if (this.WindowState == System.Windows.Forms.FormWindowState.Normal)
                {
                    _config.WindowWidth = this.Width;
                    _config.WindowHeight = this.Height;
                    _config.WindowState = this.WindowState;
                }
                else if(this.WindowState == System.Windows.Forms.FormWindowState.Maximized)
                {
                    _config.WindowState = this.WindowState;
                }

                // Skin name, SVG palette and compact mode are written back so Load can reapply
                // them next time.
                _config.SkinName = DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName;
                _config.SkinPalette = DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveSvgPaletteName;
                _config.SkinCompactMode = DevExpress.LookAndFeel.UserLookAndFeel.Default.CompactUIModeForced;
                // Save runs last so every setting above is included.
                _config.Save();
            }
        }

        /// <summary>
        /// Shows the selected item's title and detail tab in the right pane, then tells the old and
        /// new tabs about the change.
        /// </summary>
        private void treeNav_SelectionChanged(object sender, EventArgs e)
        {
            NavItems.NavItem navItem = treeNav.SelectedNavItem;

            if (navItem == null)
                return;

            // A null selection returns before the pane is touched, so the previous tab stays
            // visible.
            lblRightPane.Text = navItem.TitleText;

            // The panel holds a single control, the current detail tab; the DetailTab property
            // reads it back as Controls[0].
            pnlDetail.Controls.Clear();
            pnlDetail.Controls.Add(navItem.DetailTab);

            try
            {
                using (new WaitCursorManager(this))
                {
                    // Okay to call these events multiple times, so I don't worry about whether we're
                    // dealing with a new node or multiple clicks on the same node.

                    if (_currentNavItem != null)
                        _currentNavItem.DetailTab.OnUnselected();

                    // The item's own OnSelected runs before its tab's OnSelected.
                    navItem.OnSelected();
                    navItem.DetailTab.OnSelected();

                    navItem.DetailTab.Dock = DockStyle.Fill;

                    // Stored only after the calls above succeed; an exception leaves the previous
                    // item recorded.
                    _currentNavItem = navItem;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }

            // Expands the first selected node; the null-conditional skips this when nothing is
            // selected.
            treeNav.Selection[0]?.Expand();
        }

        /// <summary>
        /// Selects the local store node at once, then starts an asynchronous host refresh and
        /// passes the text prefix to ContinueSelectNode as the async state.
        /// </summary>
        internal void SelectNode(string nodeTextStart)
        {
            // Setting this raises SelectionChanged before the async host refresh starts.
            treeNav.SelectedNavItem = this._localStoreNode;

            // calling this method will initiate store discovery
            store.Hosts.BeginRefresh(new AsyncCallback(ContinueSelectNode), nodeTextStart);
        }

        /// <summary>
        /// Runs when the async host refresh completes, possibly off the UI thread. A
        /// LocalSvcConnectionException leads to a one-second pause and one synchronous retry; any
        /// other exception from EndRefresh is not caught here.
        /// </summary>
        private void ContinueSelectNode(IAsyncResult ar)
        {
            try
            {
                store.Hosts.EndRefresh(ar);
            }
            catch (LocalSvcConnectionException)
            {
                // pause
                System.Threading.Thread.Sleep(1000);

                // retry
                store.Hosts.Refresh();
            }

            // The prefix comes back as the async state given to BeginRefresh in SelectNode.
            string nodeTextStart = (string)ar.AsyncState;
            this.Invoke((MethodInvoker)delegate
            {
                NavItems.NavItem item = FindNode(nodeTextStart);
                if (item != null)
                    treeNav.SelectedNavItem = item;
            });
        }
         
        /// <summary>
        /// Linear scan of the flat item list in list order; the first item whose Text starts with
        /// the prefix wins, and null means no match. StartsWith(string) compares case-sensitively
        /// using the current culture.
        /// </summary>
        private NavItems.NavItem FindNode(string nodeTextStart)
        {
            foreach (NavItems.NavItem item in _navItems)
            {
                if (item.Text.StartsWith(nodeTextStart))
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Called whenever our auto-refresh timer expires.  This routine kicks off the auto-refresh process on all 
        /// children.
        /// </summary>
        /// <param name="ignored">The state.</param>
        void OnTimerTick(object ignored)
        {
            // Each step runs in order, and any exception stops the remaining steps for this tick
            // without reporting; the finally block still releases the counter.
            try
            {
                // Example: tick A raises the count to 1 and runs; tick B, arriving while A runs,
                // raises it to 2 and returns, its finally drops it to 1, and A's finally drops it
                // to 0.
                if (Interlocked.Increment(ref activeThreads) > 1)
                {
                    return;
                }

                // The right pane is refreshed before the store data, so it shows data from the
                // previous refresh.
                AutoRefreshRightPane();

                // The store itself is refreshed only when its status is known and the menu item is
                // still checked.
                if (store.Status != StoreStatus.Unknown && mnuAutoRefresh.Checked)
                {
                    store.Refresh();
                }

                // Re-checked every tick so the remote stores node appears or goes when the license
                // changes.
                CheckForGeoServerLicense();

                if (_remStoresNode != null)
                {
                    _remStoresNode.RemoteStores.Refresh();
                }

                if (_remClientNode != null)
                {
                    _remClientNode.RemoteClientConfig.Refresh();
                }

                // May raise BackRestChanged and update the status bar, or clear the bar when no
                // stats can be fetched.
                UpdateBackRestStats();
                // Passing false skips the forced host info refresh that Load requests.
                CheckForManualDiscovery(false);
            }
            catch
            {
                // Just try again next time...
            }
            finally
            {
                // Always runs, including for a tick that returned early, so the count is back at 0
                // once no tick is working.
                Interlocked.Decrement(ref activeThreads);
            }
        }

        /// <summary>
        /// Refreshes backup/restore state only when a live connection exists, otherwise clears the
        /// status bar; called from the timer thread.
        /// </summary>
        private void UpdateBackRestStats()
        {
            bool bCheckStats = false;         // assume no process currently driving Backup/Restore

            // For a remote client setup the connection counts as alive when the store status is
            // Active.
            if (_root.RemoteClientConfig != null)          // are we a GS client?
            {
                if (store.Status == StoreStatus.Active)   // make sure our connection is still alive
                {
                    bCheckStats = true;                    // refresh q/a always if remote client is active, regardless of server-side active status
                }
            }
            else  // this is a normal local GeoServer connection
            {
                // For a local setup only the first local host in the collection decides; both
                // branches break, so later hosts are not looked at.
                foreach (Host h in store.Hosts)
                {
                    if (h.IsLocal)
                    {
                        if (h.Status == HostStatus.Active)
                        {
                            bCheckStats = true;

                            break;
                        }

                        break;
                    }
                }
            }

            // Refresh may raise BackRestChanged, which sets the bar text; when skipped, the bar is
            // cleared on the UI thread.
            if (bCheckStats)
            {
                store.BackRest.Refresh();
            }
            else
            {
                if (this.InvokeRequired)
                    this.Invoke((MethodInvoker)delegate { barStatus.Text = String.Empty; });
                else
                    barStatus.Text = String.Empty;
            }
        }

        /// <summary>
        /// Refreshes the currently displayed right pane with fresh data.
        /// </summary>
        private void RefreshRightPane()
        {
            // Uses the DetailTab property, so nothing happens when the panel is empty or holds
            // another control type.
            Console.UserControls.DetailTab tab = DetailTab;

            if (tab != null)
            {
                tab.RefreshTabs();
            }
        }

        /// <summary>
        /// Performs an optimized refresh of the right pane to prevent excessive flicker.  Currently this is an area
        /// which could use further attention.
        /// </summary>
        private void AutoRefreshRightPane()
        {
            // Called from OnTimerTick on the timer thread; uses the tab's AutoRefresh rather than
            // RefreshTabs.
            Console.UserControls.DetailTab tab = DetailTab;

            if (tab != null)
            {
                tab.AutoRefresh();
            }
        }

        /// <summary>
        /// Gets the detail tab for the currently selected NavItem.
        /// </summary>
        private Console.UserControls.DetailTab DetailTab
        {
            get
            {
                // The first child of pnlDetail, cast with as, so a control that is not a DetailTab
                // also yields null.
                if (pnlDetail.Controls.Count > 0)
                {
                    return pnlDetail.Controls[0] as Console.UserControls.DetailTab;
                }

                return null;
            }
        }

        /// <summary>
        /// Called whenever the store indicates that there has been a change in the availability of its local host.
        /// </summary>
        /// <param name="isUnavailable">Is the local host unavailable.</param>
        void store_LocalHostAvailabilityChanged(bool isUnavailable)
        {
            // An unavailable local host stops auto-refresh and shows the can't-connect status;
            // when it becomes available, a new timer starts only if the menu item is checked, and
            // the status is cleared.
            if (isUnavailable)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }

                barStatus.Text = Properties.Resources.STATUS_CANT_CONNECT_LOCAL;
            }
            else
            {
                // The timer starts with the same delay and period as in Load.
                if (mnuAutoRefresh.Checked)
                {
                    timer = new System.Threading.Timer(new TimerCallback(OnTimerTick), null, new TimeSpan(0, 0, REFRESH_INTERVAL), new TimeSpan(0, 0, REFRESH_INTERVAL));
                }

                barStatus.Text = String.Empty;
            }
        }

        /// <summary>
        /// Called whenever we have a change in our Backup/Restore state.
        /// </summary>
        /// <param name="backrest">The backup/restore object.</param>
        void BackRest_BackRestChanged(BackupRestore backrest)
        {
            // Maps the backup/restore status to status bar text; any other status leaves the
            // current text.
            switch (backrest.Status)
            {
                case BackRestStatus.Backup:
                    barStatus.Text = "Backup in progress.";
                    break;
                case BackRestStatus.Restore:
                    barStatus.Text = "Restore in progress.";
                    break;
                case BackRestStatus.Inactive:
                    barStatus.Text = String.Empty;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called by the backup/restore subsystem whenever a backup or restore operation is complete.
        /// </summary>
        /// <param name="backrest">The backup/restore object</param>
        void BackRest_BackRestComplete(BackupRestore backrest)
        {
            // Shows the summary of the run that just ended.
            XtraMessageBox.Show(backrest.LastRunSummary, "Backup/Restore",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        /// <summary>
        /// Called by the XtraTreeList widget on a variety of events.  We're only interested in the GetStateImage event
        /// here, and this simply supplies back a NavItem's ImageIndex to the TreeList.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void treeNav_GetStateImage(object sender, DevExpress.XtraTreeList.GetStateImageEventArgs e)
        {
            // e.Node.Id is used as an index into _navItems, so node ids and list positions must
            // line up; if the lookup throws, the exception is swallowed and the node keeps its
            // default image.
            try
            {
                // Panels are built on the fly by the NavItems as needed.

                e.NodeImageIndex = _navItems[e.Node.Id].ImageIndex;
            }
            catch (Exception)
            {
                // This really shouldn't happen, but it does.  I think this may be a bug with the XtraTreeList.
                // The NodeId, which refers to NavItem.NavId, references NavItem.DetailPanel.Host.Key, i.e. the GUID
                // of the Host instance which defines the DetailPanel...somehow the IList returned from the data source
                // occassionally doesn't have that Key as an index in the collection?

                // Ignore it and move on.
            }
        }

        /// <summary>
        /// Called whenever a popup menu is winding up for action in our tree control.  We use this to select the
        /// current context node, and to pop our custom menu.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DevExpress.XtraTreeList.PopupMenuShowingEventHandler"/> instance containing the event data.</param>
        void treeNav_PopupMenuShowing(object sender, DevExpress.XtraTreeList.PopupMenuShowingEventArgs e)
        {
            // Hit-tests the click point; a node under it becomes the selection before its menu
            // appears, so the menu handlers act on that node.
            TreeListNode node = treeNav.CalcHitInfo(e.Point).Node;
            if (node != null)
            {
                // The node Id indexes _navItems, as in GetStateImage.
                NavItems.NavItem navItem = _navItems[node.Id];
                treeNav.SelectedNavItem = navItem;
                if (navItem is NavItems.HostNavItem)
                    mnuHostPopup.ShowPopup(treeNav.PointToScreen(e.Point));
                else if (navItem is NavItems.StoreNavItem)
                    mnuStorePopup.ShowPopup(treeNav.PointToScreen(e.Point));
                else if (navItem is NavItems.RemoteClientNavItem)
                    mnuRemoteClientPopup.ShowPopup(treeNav.PointToScreen(e.Point));
                else if (navItem is NavItems.RemoteListNavItem)
                    mnuRemotePopup.ShowPopup(treeNav.PointToScreen(e.Point));
                else if (navItem is NavItems.RemoteStoreNavItem)
                    mnuSitePopup.ShowPopup(treeNav.PointToScreen(e.Point));
                else if (navItem is Aldator.Console.Aws.AwsNavItem)
                    mnuAwsPopup.ShowPopup(treeNav.PointToScreen(e.Point));
            }

            // Set in every case, so the tree's built-in menu never shows; a click on empty space
            // or on an item type not listed shows no menu.
            e.Allow = false;
        }

        private void mnuAbout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Shown modally over this form.
            new AboutBox().ShowDialog(this);
        }

        private void mnuUpdateCheck_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Manual update check; Shown also calls this with null arguments when no update
            // frequency has been set yet.
            using (frmUpdateCheck dlg = new frmUpdateCheck(_config))
            {
                dlg.ShowDialog();
            }
        }

        private void mnuAwsConnections_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            new Aws.frmAwsCredentials(_config).ShowDialog(this);
        }

        /// <summary>
        /// Enables host commands only when a host is selected. The Join/Leave caption is set from
        /// the host status, and mnuJoinLeaveStore_Click chooses Stop or Start by comparing this
        /// exact caption, so the two strings must stay in step.
        /// </summary>
        private void mnuHost_Popup(object sender, EventArgs e)
        {
            if (treeNav.SelectedNavItem is Console.NavItems.HostNavItem)
            {
                mnuRefreshHostInfo.Enabled = true;
                mnuJoinLeaveStore.Enabled = true;
                mnuRestartService.Enabled = true;

                // Any host status other than Inactive or Active disables Join/Leave and keeps the
                // previous caption.
                switch (((NavItems.HostNavItem)treeNav.SelectedNavItem).Host.Status)
                {
                    case HostStatus.Inactive:
                        mnuJoinLeaveStore.Caption = "&Join Store";
                        break;
                    case HostStatus.Active:
                        mnuJoinLeaveStore.Caption = "&Leave Store";
                        break;
                    default:
                        mnuJoinLeaveStore.Enabled = false;
                        break;
                }
            }
            else
            {
                mnuRefreshHostInfo.Enabled = false;
                mnuJoinLeaveStore.Enabled = false;
                mnuRestartService.Enabled = false;
            }
        }

        /// <summary>
        /// Called each time our "Store" popup is shown.  We use this to enable and/or disable commands as necessary.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void mnuStore_Popup(object sender, EventArgs e)
        {
            // With the store disconnected, Join All, Leave All and Clear are disabled; if the
            // selection is not a store, the items keep their previous state.
            if (treeNav.SelectedNavItem is Aldator.Console.NavItems.StoreNavItem)
            {
                if (store.Status == StoreStatus.Disconnected)
                {
                    mnuJoinAll.Enabled = false;
                    mnuLeaveAll.Enabled = false;
                    mnuClearAllObjects.Enabled = false;
                }
                else
                {
                    mnuJoinAll.Enabled = true;
                    mnuLeaveAll.Enabled = true;
                    mnuClearAllObjects.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Called each time our "Remote" popup is shown.  We use this to enable and/or disable commands as necessary.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void mnuRemote_Popup(object sender, EventArgs e)
        {
            // Enables the bulk remote commands only when the remote stores node has children; this
            // node exists only while licensed.
            if (_remStoresNode.Children.Any())
            {
                mnuStartAllRemote.Enabled = true;
                mnuStopAllRemote.Enabled = true;
                mnuSyncAllRemote.Enabled = true;
            }
            else
            {
                mnuStartAllRemote.Enabled = false;
                mnuStopAllRemote.Enabled = false;
                mnuSyncAllRemote.Enabled = false;
            }
        }

        /// <summary>
        /// Called each time our "Site" popup is shown.  We use this to enable and/or disable commands as necessary.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void mnuSite_Popup(object sender, EventArgs e)
        {
            // Enables remote store commands from the selected store's status, then overrides
            // Start, Sync and Stop when the local store is not Active; with no remote store
            // selected, everything is disabled.
            if (treeNav.SelectedNavItem is Aldator.Console.NavItems.RemoteStoreNavItem)
            {
                Aldator.Console.NavItems.RemoteStoreNavItem item = treeNav.SelectedNavItem as Aldator.Console.NavItems.RemoteStoreNavItem;

                switch (item.RemoteStore.Status)
                {
                    case StoreStatus.Active:
                        mnuStartRemote.Enabled = false;
                        mnuSyncRemote.Enabled = false;
                        mnuStopRemote.Enabled = true;
                        mnuTestRemote.Enabled = true;
                        mnuRemoveRemote.Enabled = true;
                        break;
                    case StoreStatus.Inactive:
                        mnuStartRemote.Enabled = true;
                        mnuStopRemote.Enabled = false;
                        mnuTestRemote.Enabled = true;
                        mnuRemoveRemote.Enabled = true;
                        // In Inactive state Sync is offered only for the Standard access mode.
                        if (item.RemoteStore.AccessMode == RemoteStoreAccessMode.Standard)
                            mnuSyncRemote.Enabled = true;
                        else
                            mnuSyncRemote.Enabled = false;
                        break;
                    case StoreStatus.Unknown:
                        mnuStartRemote.Enabled = false;
                        mnuSyncRemote.Enabled = false;
                        mnuStopRemote.Enabled = true;
                        mnuTestRemote.Enabled = false;
                        mnuRemoveRemote.Enabled = false;
                        break;
                }

                // Example: a remote store that is Active while the local store is Inactive ends
                // with Start, Sync and Stop disabled and Test and Remove enabled.
                if (store.Status != StoreStatus.Active)
                {
                    mnuStartRemote.Enabled = false;
                    mnuSyncRemote.Enabled = false;
                    mnuStopRemote.Enabled = false;
                }
            }
            else
            {
                mnuStartRemote.Enabled = false;
                mnuSyncRemote.Enabled = false;
                mnuStopRemote.Enabled = false;
                mnuTestRemote.Enabled = false;
                mnuRemoveRemote.Enabled = false;
            }
        }

        /// <summary>
        /// Called each time our "Remote Client" popup is shown.  We use this to enable and/or disable commands as necessary.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void mnuRemoteClient_Popup(object sender, EventArgs e)
        {
            // With no remote client configuration the Populate item keeps its previous state;
            // otherwise it is enabled only while the configuration is Active.
            if (_root.RemoteClientConfig != null)
            {
                if (_root.RemoteClientConfig.Status == StoreStatus.Active)
                    mnuPopulateRemoteClient.Enabled = true;
                else
                    mnuPopulateRemoteClient.Enabled = false;
            }
        }

        

        /// <summary>
        /// Handles the CheckedChanged event of the mnuAutoRefresh control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.XtraBars.ItemClickEventArgs"/> instance containing the event data.</param>
        private void mnuAutoRefresh_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Mirrors the check state into the store's AutoRefresh flag, and starts or stops the
            // timer to match.
            store.AutoRefresh = mnuAutoRefresh.Checked;

            if (mnuAutoRefresh.Checked)
            {
                barStatus.Tag = autoRefresh;
                barStatus.Text = Properties.Resources.STATUS_AUTO_REFRESH_ENABLED;
                // Each check creates a new timer with the same delay and period as in Load.
                timer = new System.Threading.Timer(new TimerCallback(OnTimerTick), null, new TimeSpan(0, 0, REFRESH_INTERVAL), new TimeSpan(0, 0, REFRESH_INTERVAL));
            }
            else
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }

                barStatus.Tag = autoRefresh;
                barStatus.Text = Properties.Resources.STATUS_AUTO_REFRESH_DISABLED;
            }
        }

        /// <summary>
        /// Invoked when File --> Exit is picked.  Close our main form, which will exit the program.
        /// </summary>
        /// <param name="sender">NA.</param>
        /// <param name="e">NA.</param>
        private void mnuExit_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Turning validation off first means Close does not validate the focused control and
            // its container.
            TurnOffValidation();
            this.Close();
        }

        /// <summary>
        /// Invoked when Store --> Clear Store is selected.  We confirm the user's choice and call the store object to
        /// clear all objects.
        /// </summary>
        /// <param name="sender">Unused here.</param>
        /// <param name="e">Unsued here.</param>
        private void mnuClearAllObjects_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Clears only after a Yes; the call runs on the UI thread under a wait cursor, and any
            // failure goes to ExceptionHandler.
            if (XtraMessageBox.Show(Properties.Resources.PROMPT_FOR_CLEAR, Properties.Resources.PRODUCT_NAME,
                   MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    using (new WaitCursorManager(this))
                    {
                        store.ClearAllObjects();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DispatchException(ex);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the mnuTestStore control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.XtraBars.ItemClickEventArgs"/> instance containing the event data.</param>
        private void mnuTestStore_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The menu item stays disabled and the testing status stays shown until
            // ReportTestResult runs.
            mnuTestStore.Enabled = false;
            barStatus.Text = Properties.Resources.TESTING_STORE;

            // Asynchronous, so the UI stays responsive; TestStoreCallback gets the result.
            store.BeginTestStore(new AsyncCallback(TestStoreCallback), null);
        }
        

        /// <summary>
        /// Callback called when our test operation completes.
        /// </summary>
        /// <param name="ar">The state (unused).</param>
        private void TestStoreCallback(IAsyncResult ar)
        {
            // The callback may arrive off the UI thread, so the result handling is marshaled over
            // with the async result as its argument.
            this.Invoke(new Action<IAsyncResult>(ReportTestResult), ar);
        }

        private void ReportTestResult(IAsyncResult ar)
        {
            // Returns before touching controls if the form was disposed while the test ran.
            if (IsDisposed) return;
            mnuTestStore.Enabled = true;
            barStatus.Text = String.Empty;

            try
            {
                // An exception from EndTestStore skips the success message and goes to
                // ExceptionHandler instead.
                store.EndTestStore(ar);
                XtraMessageBox.Show(Properties.Resources.TEST_STORE_SUCCEEDED, Properties.Resources.PRODUCT_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the mnuJoinAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.XtraBars.ItemClickEventArgs"/> instance containing the event data.</param>
        private void mnuJoinAll_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Starts every host right away with no confirmation, unlike Leave All and Restart All
            // below.
            store.StartAllHosts();
        }

        /// <summary>
        /// Handles the Click event of the mnuLeaveAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.XtraBars.ItemClickEventArgs"/> instance containing the event data.</param>
        private void mnuLeaveAll_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Stops all hosts only after the user confirms.
            if (XtraMessageBox.Show(Properties.Resources.PROMPT_FOR_LEAVE_ALL, Properties.Resources.PRODUCT_NAME,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                store.StopAllHosts();
            }
        }


        /// <summary>
        /// Handles the Click event of the mnuRestartAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.XtraBars.ItemClickEventArgs"/> instance containing the event data.</param>
        private void mnuRestartAll_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (XtraMessageBox.Show(Properties.Resources.PROMPT_FOR_RESTART_ALL, Properties.Resources.PRODUCT_NAME,
                   MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                store.RestartAllHosts();
            }
        }

        /// <summary>
        /// Synchronous host list refresh under a wait cursor; failures go to ExceptionHandler.
        /// </summary>
        private void mnuRefreshHostList_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    store.Hosts.Refresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuRefreshStoreInfo_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    // Uses the tab's AutoRefresh, the same call the timer makes; nothing happens
                    // when no detail tab is shown.
                    DetailTab?.AutoRefresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuJoinLeaveStore_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    NavItems.HostNavItem navItem = treeNav.SelectedNavItem as NavItems.HostNavItem;
                    if (navItem != null)
                    {
                        // The caption set by mnuHost_Popup decides the action: the Leave caption
                        // stops the host, any other caption starts it.
                        if (mnuJoinLeaveStore.Caption == "&Leave Store")
                            navItem.Host.Stop();
                        else
                            navItem.Host.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuRefreshHostInfo_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // Depends on mnuHost_Popup enabling this item only while a host is selected.
                using (new WaitCursorManager(this))
                {
                    (treeNav.SelectedNavItem as NavItems.HostNavItem).Host.Refresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuRestartService_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // Same precondition as the host info refresh: mnuHost_Popup enables this item only
                // for a host selection.
                using (new WaitCursorManager(this))
                {
                    (treeNav.SelectedNavItem as NavItems.HostNavItem).Host.RestartService();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        /// <summary>
        /// The handlers from here to StopAll act on the root's whole remote store collection under
        /// a wait cursor, and each failure goes to ExceptionHandler.
        /// </summary>
        private void mnuRefreshRemoteList_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    _root.RemoteStores.Refresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuStartAllRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    _root.RemoteStores.StartAll();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuSyncAllRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    _root.RemoteStores.SyncAll();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuStopAllRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    _root.RemoteStores.StopAll();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuStartRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    Aldator.Console.NavItems.RemoteStoreNavItem navItem = treeNav.SelectedNavItem as 
                        Aldator.Console.NavItems.RemoteStoreNavItem;
                    // Each single-store handler does nothing when the selection is not a remote
                    // store.
                    if (navItem != null)
                    {
                        navItem.RemoteStore.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuSyncRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    Aldator.Console.NavItems.RemoteStoreNavItem navItem = treeNav.SelectedNavItem as 
                        Aldator.Console.NavItems.RemoteStoreNavItem;
                    if (navItem != null)
                    {
                        navItem.RemoteStore.Sync();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuStopRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    Aldator.Console.NavItems.RemoteStoreNavItem navItem = treeNav.SelectedNavItem as
                        Aldator.Console.NavItems.RemoteStoreNavItem;
                    if (navItem != null)
                    {
                        navItem.RemoteStore.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuTestRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    Aldator.Console.NavItems.RemoteStoreNavItem navItem = treeNav.SelectedNavItem as
                        Aldator.Console.NavItems.RemoteStoreNavItem;
                    if (navItem != null)
                    {
                        // The success message is shown only if Test returns without throwing.
                        navItem.RemoteStore.Test();
                        XtraMessageBox.Show(Properties.Resources.TEST_REMOTE_STORE_SUCCEEDED, Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuRemoveRemote_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    Aldator.Console.NavItems.RemoteStoreNavItem navItem = treeNav.SelectedNavItem as
                         Aldator.Console.NavItems.RemoteStoreNavItem;
                    if (navItem != null)
                    {
                        if (XtraMessageBox.Show(string.Format(Properties.Resources.PROMPT_FOR_REMOVE_REMOTE, navItem.Text),
                            Properties.Resources.PRODUCT_NAME,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // Removed by the store's name after a Yes; the prompt shows the node's
                            // text.
                            _root.RemoteStores.Remove(navItem.RemoteStore.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }

        }

        private void mnuRefreshRemoteClient_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    // Refreshes the configuration and then its gateway list.
                    _root.RemoteClientConfig.Refresh();
                    _root.RemoteClientConfig.Gateways.Refresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuPopulateRemoteClient_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                using (new WaitCursorManager(this))
                {
                    // Refreshes after Populate so the new gateway list is shown.
                    _root.RemoteClientConfig.Gateways.Populate();
                    _root.RemoteClientConfig.Gateways.Refresh();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DispatchException(ex);
            }
        }

        private void mnuHelpContents_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // Reading HelpPath throws if the help file cannot be opened; the message includes
                // the exception text.
                Help.ShowHelp(this, HelpPath);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(String.Format(Properties.Resources.ERR_CANT_LAUNCH_HELP, ex.Message), 
                    Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void mnuHelpIndex_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // Same help file and error handling as Help Contents, opened at the index.
                Help.ShowHelpIndex(this, HelpPath);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(String.Format(Properties.Resources.ERR_CANT_LAUNCH_HELP, ex.Message),
                    Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Shows or hides the AWS node based on the saved flag, not the menu check state. Example:
        /// with the flag false and no node, a node is created and appended and the flag becomes
        /// true; with the flag true and an attached node, the node is removed and the flag becomes
        /// false.
        /// </summary>
        private void mnuShowAws_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (_config.ShowAwsNode)
            {
                if (_awsConfigNode == null)
                    return;

                if (_awsConfigNode.TreeList == null)
                    return;

                // Selection moves to the local store node first so the pane does not keep showing
                // a removed node's tab.
                if (treeNav.SelectedNavItem == _awsConfigNode)
                {
                    treeNav.SelectedNavItem = _localStoreNode;
                }

                _navItems.Remove(_awsConfigNode);

                // Disposed after removal from the list, then cleared so a later show builds a new
                // node.
                _awsConfigNode.Dispose();
                _awsConfigNode = null;
            }
            else
            {
                if (_awsConfigNode != null)
                    return;

                _awsConfigNode = new Aws.AwsNavItem(this.treeNav, _navItems, _config);
                _navItems.Add(_awsConfigNode);
            }

            // Reached only when no early return happened, so the flag flips only when the node was
            // actually added or removed.
            _config.ShowAwsNode = !_config.ShowAwsNode;
        }

        /// <summary>
        /// Same show and hide rules as the AWS toggle, for the Azure node and its config flag.
        /// </summary>
        private void mnuShowAzure_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (_config.ShowAzureNode)
            {
                if (_azureConfigNode == null)
                    return;

                if (_azureConfigNode.TreeList == null)
                    return;

                if (treeNav.SelectedNavItem == _azureConfigNode)
                {
                    treeNav.SelectedNavItem = _localStoreNode;
                }

                _navItems.Remove(_azureConfigNode);

                _azureConfigNode.Dispose();
                _azureConfigNode = null;
            }
            else
            {
                if (_azureConfigNode != null)
                    return;

                _azureConfigNode = new AzureNavItem(this.treeNav, _navItems, _config);
                _navItems.Add(_azureConfigNode);
            }

            _config.ShowAzureNode = !_config.ShowAzureNode;
        }

        /// <summary>
        /// Same show and hide rules as the AWS toggle, for the Google node and its config flag.
        /// </summary>
        private void mnuShowGoogle_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (_config.ShowGoogleNode)
            {
                if (_googleConfigNode == null)
                    return;

                if (_googleConfigNode.TreeList == null)
                    return;

                if (treeNav.SelectedNavItem == _googleConfigNode)
                {
                    treeNav.SelectedNavItem = _localStoreNode;
                }

                _navItems.Remove(_googleConfigNode);

                _googleConfigNode.Dispose();
                _googleConfigNode = null;
            }
            else
            {
                if (_googleConfigNode != null)
                    return;

                _googleConfigNode = new GoogleCloud.GoogleNavItem(this.treeNav, _navItems, _config);
                _navItems.Add(_googleConfigNode);
            }

            _config.ShowGoogleNode = !_config.ShowGoogleNode;
        }

        /// <summary>
        /// Gets the help path.
        /// </summary>
        private string HelpPath
        {
            get
            {
                // Find the complete path to the help file from whence we are...
                //
                // NOTE: There will never be multiple versions of this file present on one machine, so
                // our whence installed path approach should always work.

                string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "..\\sydavan_user_guide.chm");

                // Make sure we can open the path...

                using (FileStream fs = File.OpenRead(path))
                {
                }

                // Path.Combine leaves the ".." segment in place, so the returned path is relative
                // to the executable's folder; opening it above throws if the file is missing or
                // unreadable.
                return path;
            }
        }

        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows <see cref="T:System.Windows.Forms.Message"/> to process.</param>
        protected override void WndProc(ref Message m)
        {
            // WM_SYSCOMMAND with SC_CLOSE is the system-menu close request, as sent by the title
            // bar close button or Alt+F4.
            const int WM_SYSCOMMAND = 0x0112;
            const int SC_CLOSE = 0xF060;

            // Validation is turned off before base handling starts the close, matching what File >
            // Exit does.
            if ((m.Msg == WM_SYSCOMMAND) && ((int)m.WParam == SC_CLOSE))
            {
                TurnOffValidation();
            }

            // Every message, including the close request, still goes through normal processing.
            base.WndProc(ref m);
        }

        private static void TurnOffValidation()
        {
            // Turns off validation on the focused control and on its container, if it has one;
            // nothing happens when no focused control is found.
            Control control = GetFocusedControl();

            if (control != null)
            {
                control.CausesValidation = false;
                Control container = control.GetContainerControl() as Control;

                if (container != null)
                {
                    container.CausesValidation = false;
                }
            }
        }

        private static Control GetFocusedControl()
        {
            Control focusedControl = null;

            // Outside Windows user32 is not available, so the active form's active control is used
            // instead, and it may be null.
            if (!IsWindows)
                return Form.ActiveForm?.ActiveControl;

            IntPtr focusedHandle = GetFocus();

            // Control.FromHandle returns null for a handle that does not belong to a WinForms
            // control.
            if (focusedHandle != IntPtr.Zero)
            {
                // Returns null if control is unknown.
                focusedControl = Control.FromHandle(focusedHandle);
            }

            return focusedControl;
        }

        public void CheckForGeoServerLicense()
        {
            // Called from Load on the UI thread and from the timer thread; locking on treeNav
            // keeps two calls from both creating or both removing the node.
            lock (treeNav)
            {
                // If GeoServer has been licensed and we don't have a node defined, create one
                if (_root.IsGeosLicensed && _remStoresNode == null)
                {
                    // The node is built on the calling thread, but the list insert and menu
                    // changes happen on the UI thread through Invoke.
                    _remStoresNode = new Console.NavItems.RemoteListNavItem(_root, _config, treeNav, _navItems);

                    // Both branches do the same work; Invoke is used only when called from a
                    // non-UI thread.
                    if (treeNav.InvokeRequired)
                    {
                        treeNav.Invoke((MethodInvoker)delegate
                       {
                           // Position 1 puts the remote stores node right after the local store
                           // node, which Load adds first.
                           _navItems.Insert(1, _remStoresNode);
                           _remStoresNode.TreeListNode.Expand();

                           mnuRemote.Visibility = mnuSite.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                       });
                    }
                    else
                    {
                        _navItems.Insert(1, _remStoresNode);
                        _remStoresNode.TreeListNode.Expand();

                        mnuRemote.Visibility = mnuSite.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                    }
                }
                // If we have been unlicensed and have a REMOTE STORES top node, dump it
                else if (!_root.IsGeosLicensed && _remStoresNode != null)
                {
                    if (treeNav.InvokeRequired)
                    {
                        treeNav.Invoke((MethodInvoker)delegate
                        {
                            _navItems.Remove(_remStoresNode);
                            _remStoresNode.Dispose();

                            mnuRemote.Visibility = mnuSite.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                        });
                    }
                    else
                    {
                        _navItems.Remove(_remStoresNode);
                        _remStoresNode.Dispose();

                        mnuRemote.Visibility = mnuSite.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    }

                    // Cleared after Invoke returns, so the next license check sees no node and can
                    // create a new one.
                    _remStoresNode = null;
                }
            }
        }
 
        public void CheckForManualDiscovery(bool forceHostInfoRefresh)
        {
            // Keeps the group config node in step with the local host: present only while the
            // local host does not use multicast, and rebuilt when the local host changes.
            if (_root.RemoteClientConfig != null)
                return;         // skip if we're a GS remote client config

            IHost localHost = null;

            foreach (IHost h in store.Hosts)
            {
                if (h.IsLocal)
                {
                    localHost = h;
                    break;
                }
            }

            // Throws when no host in the store is local; in a timer tick this is swallowed by the
            // tick's catch.
            if (localHost == null)
                throw new InvalidOperationException("Local host could not be found in the Store's host collection.");

            // Only Load passes true; timer ticks use the cached host data.
            if (forceHostInfoRefresh)
                localHost.Refresh();

            // Example: multicast off and no node gives a new node; multicast turned on removes it;
            // a different local host (CompareTo not 0) removes it, and the next tick recreates it
            // for the current host because the field is null again.
            if (_groupConfigNode == null && localHost.UseMulticast == false)
            {
                _groupConfigNode = new NavItems.GroupConfigNavItem(localHost, treeNav, _navItems);

                if (treeNav.InvokeRequired)
                {
                    treeNav.Invoke((MethodInvoker)delegate
                    {
                        AddGroupConfigNode();
                    });
                }
                else
                {
                    AddGroupConfigNode();
                }

            }
            else if (_groupConfigNode != null && localHost.UseMulticast == true)
            {
                if (treeNav.InvokeRequired)
                {
                    treeNav.Invoke((MethodInvoker)delegate
                    {
                        RemoveGroupConfigNode();
                    });
                }
                else
                {
                    RemoveGroupConfigNode();
                }
            }
            else if(_groupConfigNode != null && localHost.CompareTo(_groupConfigNode.LocalHost) != 0)
            {
                // Local configuration data change causing local host reconfiguration
                if (treeNav.InvokeRequired)
                {
                    // Removal runs on the UI thread when called from the timer.
                    treeNav.Invoke((MethodInvoker)delegate
                    {
                        RemoveGroupConfigNode();
                    });
                }
                else
                {
                    RemoveGroupConfigNode();
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread; appends the node so it follows the items already in the list.
        /// </summary>
        private void AddGroupConfigNode()
        {
            if (_groupConfigNode != null)
            {
                _navItems.Add(_groupConfigNode);
            }
        }

        /// <summary>
        /// Removes, disposes and clears the node; does nothing if there is none.
        /// </summary>
        private void RemoveGroupConfigNode()
        {
            if (_groupConfigNode != null)
            {
                _navItems.Remove(_groupConfigNode);
                _groupConfigNode.Dispose();
                _groupConfigNode = null;
            }
        }
            
        /// <summary>
        /// Cancels every close request for the dock panel, so the navigation panel cannot be
        /// closed.
        /// </summary>
        private void dockNavPanel_ClosingPanel(object sender, DevExpress.XtraBars.Docking.DockPanelCancelEventArgs e)
        {
            e.Cancel = true;
        }
    }
}

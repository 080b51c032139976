namespace Aldator.Console
{
    partial class frmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager1 = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(global::Aldator.Console.SplashScreen1), false, false);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barMenu = new DevExpress.XtraBars.Bar();
            this.mnuFile = new DevExpress.XtraBars.BarSubItem();
            this.mnuExit = new DevExpress.XtraBars.BarButtonItem();
            this.mnuStore = new DevExpress.XtraBars.BarSubItem();
            this.mnuRefreshHostList = new DevExpress.XtraBars.BarButtonItem();
            this.mnuRefreshStoreInfo = new DevExpress.XtraBars.BarButtonItem();
            this.mnuClearAllObjects = new DevExpress.XtraBars.BarButtonItem();
            this.mnuTestStore = new DevExpress.XtraBars.BarButtonItem();
            this.mnuJoinAll = new DevExpress.XtraBars.BarButtonItem();
            this.mnuLeaveAll = new DevExpress.XtraBars.BarButtonItem();
            this.mnuRestartAll = new DevExpress.XtraBars.BarButtonItem();
            this.mnuAutoRefresh = new DevExpress.XtraBars.BarCheckItem();
            this.mnuHost = new DevExpress.XtraBars.BarSubItem();
            this.mnuRefreshHostInfo = new DevExpress.XtraBars.BarButtonItem();
            this.mnuJoinLeaveStore = new DevExpress.XtraBars.BarButtonItem();
            this.mnuRestartService = new DevExpress.XtraBars.BarButtonItem();
            this.mnuRemote = new DevExpress.XtraBars.BarSubItem();
            this.mnuRefreshRemoteList = new DevExpress.XtraBars.BarButtonItem();
            this.mnuStartAllRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuSyncAllRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuStopAllRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuSite = new DevExpress.XtraBars.BarSubItem();
            this.mnuStartRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuSyncRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuStopRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuTestRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuRemoveRemote = new DevExpress.XtraBars.BarButtonItem();
            this.mnuRemoteClient = new DevExpress.XtraBars.BarSubItem();
            this.mnuRefreshRemoteClient = new DevExpress.XtraBars.BarButtonItem();
            this.mnuPopulateRemoteClient = new DevExpress.XtraBars.BarButtonItem();
            this.mnuView = new DevExpress.XtraBars.BarSubItem();
            this.mnuShowAws = new DevExpress.XtraBars.BarCheckItem();
            this.mnuShowGoogle = new DevExpress.XtraBars.BarCheckItem();
            this.mnuShowAzure = new DevExpress.XtraBars.BarCheckItem();
            this.skinPaletteDropDownButtonItem1 = new DevExpress.XtraBars.SkinPaletteDropDownButtonItem();
            this.mnuHelp = new DevExpress.XtraBars.BarSubItem();
            this.mnuHelpContents = new DevExpress.XtraBars.BarButtonItem();
            this.mnuHelpIndex = new DevExpress.XtraBars.BarButtonItem();
            this.mnuUpdateCheck = new DevExpress.XtraBars.BarButtonItem();
            this.mnuAbout = new DevExpress.XtraBars.BarButtonItem();
            this.barStatus = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.skinBarSubItem1 = new DevExpress.XtraBars.SkinBarSubItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.mnuAwsConnections = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.panelAlert = new DevExpress.XtraEditors.PanelControl();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.treeNav = new Aldator.Console.UserControls.NavTree();
            this.colText = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.svgImageCollection1 = new DevExpress.Utils.SvgImageCollection(this.components);
            this.pnlDetail = new DevExpress.XtraEditors.PanelControl();
            this.lblRightPane = new DevExpress.XtraEditors.LabelControl();
            this.bar4 = new DevExpress.XtraBars.Bar();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.mnuHostPopup = new DevExpress.XtraBars.PopupMenu(this.components);
            this.mnuStorePopup = new DevExpress.XtraBars.PopupMenu(this.components);
            this.mnuSitePopup = new DevExpress.XtraBars.PopupMenu(this.components);
            this.mnuRemoteClientPopup = new DevExpress.XtraBars.PopupMenu(this.components);
            this.mnuRemotePopup = new DevExpress.XtraBars.PopupMenu(this.components);
            this.mnuAwsPopup = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAlert)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
            this.splitContainerControl1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
            this.splitContainerControl1.Panel2.SuspendLayout();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeNav)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.svgImageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuHostPopup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuStorePopup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuSitePopup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuRemoteClientPopup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuRemotePopup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuAwsPopup)).BeginInit();
            this.SuspendLayout();
            // 
            // splashScreenManager1
            // 
            splashScreenManager1.ClosingDelay = 500;
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barMenu,
            this.barStatus});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.mnuFile,
            this.mnuStore,
            this.mnuHost,
            this.mnuRemote,
            this.mnuSite,
            this.mnuView,
            this.mnuHelp,
            this.skinBarSubItem1,
            this.mnuAutoRefresh,
            this.mnuRemoteClient,
            this.mnuRefreshHostList,
            this.mnuRefreshStoreInfo,
            this.mnuClearAllObjects,
            this.mnuTestStore,
            this.mnuJoinAll,
            this.mnuLeaveAll,
            this.mnuRestartAll,
            this.mnuRefreshHostInfo,
            this.mnuJoinLeaveStore,
            this.mnuRestartService,
            this.mnuExit,
            this.mnuRefreshRemoteList,
            this.mnuStartAllRemote,
            this.mnuSyncAllRemote,
            this.mnuStopAllRemote,
            this.mnuStartRemote,
            this.mnuSyncRemote,
            this.mnuStopRemote,
            this.mnuTestRemote,
            this.mnuRemoveRemote,
            this.barButtonItem3,
            this.mnuRefreshRemoteClient,
            this.mnuPopulateRemoteClient,
            this.skinPaletteDropDownButtonItem1,
            this.mnuAwsConnections,
            this.barButtonItem1,
            this.mnuHelpContents,
            this.mnuHelpIndex,
            this.mnuUpdateCheck,
            this.mnuAbout,
            this.mnuShowAws,
            this.mnuShowAzure,
            this.mnuShowGoogle});
            this.barManager1.MainMenu = this.barMenu;
            this.barManager1.MaxItemId = 49;
            this.barManager1.ShowFullMenus = true;
            this.barManager1.StatusBar = this.barStatus;
            // 
            // barMenu
            // 
            this.barMenu.BarName = "Main menu";
            this.barMenu.DockCol = 0;
            this.barMenu.DockRow = 0;
            this.barMenu.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuFile),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStore),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuHost),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuSite),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRemoteClient),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuView),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuHelp)});
            this.barMenu.OptionsBar.AllowQuickCustomization = false;
            this.barMenu.OptionsBar.DisableClose = true;
            this.barMenu.OptionsBar.DisableCustomization = true;
            this.barMenu.OptionsBar.DrawBorder = false;
            this.barMenu.OptionsBar.DrawDragBorder = false;
            this.barMenu.OptionsBar.MultiLine = true;
            this.barMenu.OptionsBar.UseWholeRow = true;
            this.barMenu.Text = "Main menu";
            // 
            // mnuFile
            // 
            this.mnuFile.Caption = "&File";
            this.mnuFile.Id = 0;
            this.mnuFile.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuExit)});
            this.mnuFile.Name = "mnuFile";
            // 
            // mnuExit
            // 
            this.mnuExit.Caption = "E&xit";
            this.mnuExit.Id = 24;
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuExit_Click);
            // 
            // mnuStore
            // 
            this.mnuStore.Caption = "&Store";
            this.mnuStore.Id = 1;
            this.mnuStore.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshHostList),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshStoreInfo),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuClearAllObjects, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuTestStore),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuJoinAll, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuLeaveAll),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRestartAll),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuAutoRefresh, true)});
            this.mnuStore.Name = "mnuStore";
            this.mnuStore.Popup += new System.EventHandler(this.mnuStore_Popup);
            // 
            // mnuRefreshHostList
            // 
            this.mnuRefreshHostList.Caption = "Refresh &Host List";
            this.mnuRefreshHostList.Id = 14;
            this.mnuRefreshHostList.Name = "mnuRefreshHostList";
            this.mnuRefreshHostList.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRefreshHostList_Click);
            // 
            // mnuRefreshStoreInfo
            // 
            this.mnuRefreshStoreInfo.Caption = "Refresh &Store Info";
            this.mnuRefreshStoreInfo.Id = 15;
            this.mnuRefreshStoreInfo.Name = "mnuRefreshStoreInfo";
            this.mnuRefreshStoreInfo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRefreshStoreInfo_Click);
            // 
            // mnuClearAllObjects
            // 
            this.mnuClearAllObjects.Caption = "&Clear Store";
            this.mnuClearAllObjects.Id = 16;
            this.mnuClearAllObjects.Name = "mnuClearAllObjects";
            this.mnuClearAllObjects.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuClearAllObjects_Click);
            // 
            // mnuTestStore
            // 
            this.mnuTestStore.Caption = "&Test Store";
            this.mnuTestStore.Id = 17;
            this.mnuTestStore.Name = "mnuTestStore";
            this.mnuTestStore.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuTestStore_Click);
            // 
            // mnuJoinAll
            // 
            this.mnuJoinAll.Caption = "&Join All Hosts";
            this.mnuJoinAll.Id = 18;
            this.mnuJoinAll.Name = "mnuJoinAll";
            this.mnuJoinAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuJoinAll_Click);
            // 
            // mnuLeaveAll
            // 
            this.mnuLeaveAll.Caption = "&Leave All Hosts";
            this.mnuLeaveAll.Id = 19;
            this.mnuLeaveAll.Name = "mnuLeaveAll";
            this.mnuLeaveAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuLeaveAll_Click);
            // 
            // mnuRestartAll
            // 
            this.mnuRestartAll.Caption = "R&estart All Hosts";
            this.mnuRestartAll.Id = 20;
            this.mnuRestartAll.Name = "mnuRestartAll";
            this.mnuRestartAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRestartAll_Click);
            // 
            // mnuAutoRefresh
            // 
            this.mnuAutoRefresh.BindableChecked = true;
            this.mnuAutoRefresh.Caption = "Auto-Refresh";
            this.mnuAutoRefresh.Checked = true;
            this.mnuAutoRefresh.Id = 12;
            this.mnuAutoRefresh.Name = "mnuAutoRefresh";
            this.mnuAutoRefresh.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuAutoRefresh_CheckedChanged);
            // 
            // mnuHost
            // 
            this.mnuHost.Caption = "H&ost";
            this.mnuHost.Id = 3;
            this.mnuHost.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshHostInfo),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuJoinLeaveStore),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRestartService)});
            this.mnuHost.Name = "mnuHost";
            this.mnuHost.Popup += new System.EventHandler(this.mnuHost_Popup);
            // 
            // mnuRefreshHostInfo
            // 
            this.mnuRefreshHostInfo.Caption = "&Refresh Host Info";
            this.mnuRefreshHostInfo.Id = 21;
            this.mnuRefreshHostInfo.Name = "mnuRefreshHostInfo";
            this.mnuRefreshHostInfo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRefreshHostInfo_Click);
            // 
            // mnuJoinLeaveStore
            // 
            this.mnuJoinLeaveStore.Caption = "&Join Store";
            this.mnuJoinLeaveStore.Id = 22;
            this.mnuJoinLeaveStore.Name = "mnuJoinLeaveStore";
            this.mnuJoinLeaveStore.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuJoinLeaveStore_Click);
            // 
            // mnuRestartService
            // 
            this.mnuRestartService.Caption = "R&estart Service";
            this.mnuRestartService.Id = 23;
            this.mnuRestartService.Name = "mnuRestartService";
            this.mnuRestartService.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRestartService_Click);
            // 
            // mnuRemote
            // 
            this.mnuRemote.Caption = "&Remote";
            this.mnuRemote.Id = 4;
            this.mnuRemote.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshRemoteList),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStartAllRemote, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuSyncAllRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStopAllRemote)});
            this.mnuRemote.Name = "mnuRemote";
            this.mnuRemote.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.mnuRemote.Popup += new System.EventHandler(this.mnuRemote_Popup);
            // 
            // mnuRefreshRemoteList
            // 
            this.mnuRefreshRemoteList.Caption = "&Refresh Remote Store List";
            this.mnuRefreshRemoteList.Id = 26;
            this.mnuRefreshRemoteList.Name = "mnuRefreshRemoteList";
            this.mnuRefreshRemoteList.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRefreshRemoteList_Click);
            // 
            // mnuStartAllRemote
            // 
            this.mnuStartAllRemote.Caption = "&Start Replicating All Remote Stores";
            this.mnuStartAllRemote.Id = 28;
            this.mnuStartAllRemote.Name = "mnuStartAllRemote";
            this.mnuStartAllRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuStartAllRemote_Click);
            // 
            // mnuSyncAllRemote
            // 
            this.mnuSyncAllRemote.Caption = "S&ync All Remote Stores";
            this.mnuSyncAllRemote.Id = 29;
            this.mnuSyncAllRemote.Name = "mnuSyncAllRemote";
            this.mnuSyncAllRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuSyncAllRemote_Click);
            // 
            // mnuStopAllRemote
            // 
            this.mnuStopAllRemote.Caption = "S&top Replicating All Remote Stores";
            this.mnuStopAllRemote.Id = 30;
            this.mnuStopAllRemote.Name = "mnuStopAllRemote";
            this.mnuStopAllRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuStopAllRemote_Click);
            // 
            // mnuSite
            // 
            this.mnuSite.Caption = "S&ite";
            this.mnuSite.Id = 5;
            this.mnuSite.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStartRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuSyncRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStopRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuTestRemote, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRemoveRemote)});
            this.mnuSite.Name = "mnuSite";
            this.mnuSite.Popup += new System.EventHandler(this.mnuSite_Popup);
            // 
            // mnuStartRemote
            // 
            this.mnuStartRemote.Caption = "&Start Replication";
            this.mnuStartRemote.Id = 31;
            this.mnuStartRemote.Name = "mnuStartRemote";
            this.mnuStartRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuStartRemote_Click);
            // 
            // mnuSyncRemote
            // 
            this.mnuSyncRemote.Caption = "S&ynchronize && Start Replication";
            this.mnuSyncRemote.Id = 32;
            this.mnuSyncRemote.Name = "mnuSyncRemote";
            this.mnuSyncRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuSyncRemote_Click);
            // 
            // mnuStopRemote
            // 
            this.mnuStopRemote.Caption = "Sto&p Replication";
            this.mnuStopRemote.Id = 33;
            this.mnuStopRemote.Name = "mnuStopRemote";
            this.mnuStopRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuStopRemote_Click);
            // 
            // mnuTestRemote
            // 
            this.mnuTestRemote.Caption = "&Test Remote Store";
            this.mnuTestRemote.Id = 34;
            this.mnuTestRemote.Name = "mnuTestRemote";
            this.mnuTestRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuTestRemote_Click);
            // 
            // mnuRemoveRemote
            // 
            this.mnuRemoveRemote.Caption = "&Remove Remote Store";
            this.mnuRemoveRemote.Id = 35;
            this.mnuRemoveRemote.Name = "mnuRemoveRemote";
            this.mnuRemoveRemote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRemoveRemote_Click);
            // 
            // mnuRemoteClient
            // 
            this.mnuRemoteClient.Caption = "&Client";
            this.mnuRemoteClient.Id = 13;
            this.mnuRemoteClient.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshRemoteClient),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuPopulateRemoteClient)});
            this.mnuRemoteClient.Name = "mnuRemoteClient";
            this.mnuRemoteClient.Popup += new System.EventHandler(this.mnuRemoteClient_Popup);
            // 
            // mnuRefreshRemoteClient
            // 
            this.mnuRefreshRemoteClient.Caption = "&Refresh";
            this.mnuRefreshRemoteClient.Id = 37;
            this.mnuRefreshRemoteClient.Name = "mnuRefreshRemoteClient";
            this.mnuRefreshRemoteClient.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuRefreshRemoteClient_Click);
            // 
            // mnuPopulateRemoteClient
            // 
            this.mnuPopulateRemoteClient.Caption = "&Populate";
            this.mnuPopulateRemoteClient.Id = 38;
            this.mnuPopulateRemoteClient.Name = "mnuPopulateRemoteClient";
            this.mnuPopulateRemoteClient.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuPopulateRemoteClient_Click);
            // 
            // mnuView
            // 
            this.mnuView.Caption = "&View";
            this.mnuView.Id = 6;
            this.mnuView.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuShowAws),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuShowGoogle),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuShowAzure),
            new DevExpress.XtraBars.LinkPersistInfo(this.skinPaletteDropDownButtonItem1)});
            this.mnuView.Name = "mnuView";
            // 
            // mnuShowAws
            // 
            this.mnuShowAws.Caption = "Show AWS Management";
            this.mnuShowAws.Id = 46;
            this.mnuShowAws.Name = "mnuShowAws";
            this.mnuShowAws.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuShowAws_CheckedChanged);
            // 
            // mnuShowGoogle
            // 
            this.mnuShowGoogle.Caption = "Show Google Cloud Management";
            this.mnuShowGoogle.Id = 48;
            this.mnuShowGoogle.Name = "mnuShowGoogle";
            this.mnuShowGoogle.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuShowGoogle_CheckedChanged);
            // 
            // mnuShowAzure
            // 
            this.mnuShowAzure.Caption = "Show Azure Management";
            this.mnuShowAzure.Id = 49;
            this.mnuShowAzure.Name = "mnuShowAzure";
            this.mnuShowAzure.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuShowAzure_CheckedChanged);
            // 
            // skinPaletteDropDownButtonItem1
            // 
            this.skinPaletteDropDownButtonItem1.Id = 39;
            this.skinPaletteDropDownButtonItem1.Name = "skinPaletteDropDownButtonItem1";
            // 
            // mnuHelp
            // 
            this.mnuHelp.Caption = "&Help";
            this.mnuHelp.Id = 7;
            this.mnuHelp.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuHelpContents),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuHelpIndex),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuUpdateCheck, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuAbout)});
            this.mnuHelp.Name = "mnuHelp";
            // 
            // mnuHelpContents
            // 
            this.mnuHelpContents.Caption = "&Contents...";
            this.mnuHelpContents.Id = 42;
            this.mnuHelpContents.Name = "mnuHelpContents";
            this.mnuHelpContents.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuHelpContents_Click);
            // 
            // mnuHelpIndex
            // 
            this.mnuHelpIndex.Caption = "&Index...";
            this.mnuHelpIndex.Id = 43;
            this.mnuHelpIndex.Name = "mnuHelpIndex";
            this.mnuHelpIndex.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuHelpIndex_Click);
            // 
            // mnuUpdateCheck
            // 
            this.mnuUpdateCheck.Caption = "Check for &Updates...";
            this.mnuUpdateCheck.Id = 44;
            this.mnuUpdateCheck.Name = "mnuUpdateCheck";
            this.mnuUpdateCheck.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuUpdateCheck_ItemClick);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Caption = "&About AldaTor Managment Console";
            this.mnuAbout.Id = 45;
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuAbout_ItemClick);
            // 
            // barStatus
            // 
            this.barStatus.BarName = "Status bar";
            this.barStatus.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.barStatus.DockCol = 0;
            this.barStatus.DockRow = 0;
            this.barStatus.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.barStatus.OptionsBar.AllowQuickCustomization = false;
            this.barStatus.OptionsBar.DrawDragBorder = false;
            this.barStatus.OptionsBar.UseWholeRow = true;
            this.barStatus.Text = "Status bar";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.barDockControlTop.Size = new System.Drawing.Size(2882, 86);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 1960);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.barDockControlBottom.Size = new System.Drawing.Size(2882, 40);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 86);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 1874);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(2882, 86);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 1874);
            // 
            // skinBarSubItem1
            // 
            this.skinBarSubItem1.Caption = "Skins";
            this.skinBarSubItem1.Id = 10;
            this.skinBarSubItem1.Name = "skinBarSubItem1";
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "barButtonItem3";
            this.barButtonItem3.Id = 36;
            this.barButtonItem3.Name = "barButtonItem3";
            // 
            // mnuAwsConnections
            // 
            this.mnuAwsConnections.Caption = "&Manage Connections...";
            this.mnuAwsConnections.Id = 40;
            this.mnuAwsConnections.Name = "mnuAwsConnections";
            this.mnuAwsConnections.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.mnuAwsConnections_Click);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 41;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 1;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.Text = "Tools";
            // 
            // panelAlert
            // 
            this.panelAlert.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelAlert.Location = new System.Drawing.Point(0, 1754);
            this.panelAlert.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.panelAlert.Name = "panelAlert";
            this.panelAlert.Size = new System.Drawing.Size(2882, 206);
            this.panelAlert.TabIndex = 4;
            this.panelAlert.Visible = false;
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 86);
            this.splitContainerControl1.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.treeNav);
            this.splitContainerControl1.Panel1.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.pnlDetail);
            this.splitContainerControl1.Panel2.Controls.Add(this.lblRightPane);
            this.splitContainerControl1.Size = new System.Drawing.Size(2882, 1668);
            this.splitContainerControl1.SplitterPosition = 540;
            this.splitContainerControl1.TabIndex = 5;
            // 
            // treeNav
            // 
            this.treeNav.ActiveFilterEnabled = false;
            this.treeNav.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colText});
            this.treeNav.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeNav.FixedLineWidth = 5;
            this.treeNav.HorzScrollStep = 7;
            this.treeNav.ImageIndexFieldName = "NavImageIndex";
            this.treeNav.KeyFieldName = "NavId";
            this.treeNav.Location = new System.Drawing.Point(5, 5);
            this.treeNav.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.treeNav.MenuManager = this.barManager1;
            this.treeNav.MinWidth = 50;
            this.treeNav.Name = "treeNav";
            this.treeNav.OptionsBehavior.Editable = false;
            this.treeNav.OptionsFilter.AllowFilterEditor = false;
            this.treeNav.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeNav.OptionsSelection.SelectNodesOnRightClick = true;
            this.treeNav.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.RowFullFocus;
            this.treeNav.ParentFieldName = "ParentNavId";
            this.treeNav.SelectedNavItem = null;
            this.treeNav.Size = new System.Drawing.Size(530, 1658);
            this.treeNav.StateImageList = this.svgImageCollection1;
            this.treeNav.TabIndex = 0;
            this.treeNav.TreeLevelWidth = 60;
            this.treeNav.TreeViewFieldName = "Text";
            this.treeNav.ViewStyle = DevExpress.XtraTreeList.TreeListViewStyle.TreeView;
            this.treeNav.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.treeNav_GetStateImage);
            this.treeNav.SelectionChanged += new System.EventHandler(this.treeNav_SelectionChanged);
            this.treeNav.PopupMenuShowing += new DevExpress.XtraTreeList.PopupMenuShowingEventHandler(this.treeNav_PopupMenuShowing);
            // 
            // colText
            // 
            this.colText.Caption = "treeListColumn1";
            this.colText.FieldName = "Text";
            this.colText.MinWidth = 50;
            this.colText.Name = "colText";
            this.colText.Visible = true;
            this.colText.VisibleIndex = 0;
            this.colText.Width = 187;
            // 
            // svgImageCollection1
            // 
            this.svgImageCollection1.ImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.CommonPalette;
            this.svgImageCollection1.ImageSize = new System.Drawing.Size(20, 20);
            this.svgImageCollection1.Add("ConsoleIcons_active", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_active"))));
            this.svgImageCollection1.Add("ConsoleIcons_inactive", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_inactive"))));
            this.svgImageCollection1.Add("ConsoleIcons_joining", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_joining"))));
            this.svgImageCollection1.Add("ConsoleIcons_leaving", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_leaving"))));
            this.svgImageCollection1.Add("ConsoleIcons_isolated", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_isolated"))));
            this.svgImageCollection1.Add("ConsoleIcons_readonly", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_readonly"))));
            this.svgImageCollection1.Add("ConsoleIcons_unknown", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_unknown"))));
            this.svgImageCollection1.Add("ConsoleIcons_disconnected", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_disconnected"))));
            this.svgImageCollection1.Add("ConsoleIcons_cloud", ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("svgImageCollection1.ConsoleIcons_cloud"))));
            // 
            // pnlDetail
            // 
            this.pnlDetail.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDetail.Location = new System.Drawing.Point(0, 81);
            this.pnlDetail.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.pnlDetail.Name = "pnlDetail";
            this.pnlDetail.Size = new System.Drawing.Size(2302, 1587);
            this.pnlDetail.TabIndex = 1;
            // 
            // lblRightPane
            // 
            this.lblRightPane.Appearance.Font = new System.Drawing.Font("Tahoma", 12F);
            this.lblRightPane.Appearance.Options.UseFont = true;
            this.lblRightPane.Appearance.Options.UseTextOptions = true;
            this.lblRightPane.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblRightPane.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblRightPane.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblRightPane.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblRightPane.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblRightPane.Location = new System.Drawing.Point(0, 0);
            this.lblRightPane.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.lblRightPane.Name = "lblRightPane";
            this.lblRightPane.Size = new System.Drawing.Size(2302, 81);
            this.lblRightPane.TabIndex = 0;
            this.lblRightPane.Text = "Title";
            // 
            // bar4
            // 
            this.bar4.BarName = "Custom 4";
            this.bar4.DockCol = 0;
            this.bar4.DockRow = 1;
            this.bar4.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar4.Text = "Custom 4";
            // 
            // bar2
            // 
            this.bar2.BarName = "Custom 4";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 1;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.Text = "Custom 4";
            // 
            // mnuHostPopup
            // 
            this.mnuHostPopup.DrawMenuSideStrip = DevExpress.Utils.DefaultBoolean.False;
            this.mnuHostPopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshHostInfo),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuJoinLeaveStore),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRestartService)});
            this.mnuHostPopup.Manager = this.barManager1;
            this.mnuHostPopup.Name = "mnuHostPopup";
            this.mnuHostPopup.Popup += new System.EventHandler(this.mnuHost_Popup);
            // 
            // mnuStorePopup
            // 
            this.mnuStorePopup.DrawMenuSideStrip = DevExpress.Utils.DefaultBoolean.False;
            this.mnuStorePopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshHostList),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshStoreInfo),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuClearAllObjects, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuTestStore),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuJoinAll, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuLeaveAll),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRestartAll)});
            this.mnuStorePopup.Manager = this.barManager1;
            this.mnuStorePopup.Name = "mnuStorePopup";
            this.mnuStorePopup.Popup += new System.EventHandler(this.mnuStore_Popup);
            // 
            // mnuSitePopup
            // 
            this.mnuSitePopup.DrawMenuSideStrip = DevExpress.Utils.DefaultBoolean.False;
            this.mnuSitePopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStartRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuSyncRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStopRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuTestRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRemoveRemote)});
            this.mnuSitePopup.Manager = this.barManager1;
            this.mnuSitePopup.Name = "mnuSitePopup";
            this.mnuSitePopup.Popup += new System.EventHandler(this.mnuSite_Popup);
            // 
            // mnuRemoteClientPopup
            // 
            this.mnuRemoteClientPopup.DrawMenuSideStrip = DevExpress.Utils.DefaultBoolean.False;
            this.mnuRemoteClientPopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshRemoteClient),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuPopulateRemoteClient)});
            this.mnuRemoteClientPopup.Manager = this.barManager1;
            this.mnuRemoteClientPopup.Name = "mnuRemoteClientPopup";
            this.mnuRemoteClientPopup.Popup += new System.EventHandler(this.mnuRemoteClient_Popup);
            // 
            // mnuRemotePopup
            // 
            this.mnuRemotePopup.DrawMenuSideStrip = DevExpress.Utils.DefaultBoolean.False;
            this.mnuRemotePopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuRefreshRemoteList),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStartAllRemote, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuSyncAllRemote),
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuStopAllRemote)});
            this.mnuRemotePopup.Manager = this.barManager1;
            this.mnuRemotePopup.Name = "mnuRemotePopup";
            this.mnuRemotePopup.Popup += new System.EventHandler(this.mnuRemote_Popup);
            // 
            // mnuAwsPopup
            // 
            this.mnuAwsPopup.DrawMenuSideStrip = DevExpress.Utils.DefaultBoolean.False;
            this.mnuAwsPopup.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.mnuAwsConnections)});
            this.mnuAwsPopup.Manager = this.barManager1;
            this.mnuAwsPopup.Name = "mnuAwsPopup";
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(15F, 33F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(2882, 2000);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.panelAlert);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.IconOptions.Image = ((System.Drawing.Image)(resources.GetObject("frmMain.IconOptions.Image")));
            this.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.Name = "frmMain";
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_Closing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAlert)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
            this.splitContainerControl1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
            this.splitContainerControl1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeNav)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.svgImageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuHostPopup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuStorePopup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuSitePopup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuRemoteClientPopup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuRemotePopup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mnuAwsPopup)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.Bar barMenu;
        private DevExpress.XtraBars.Bar barStatus;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.PanelControl panelAlert;
        private DevExpress.XtraBars.BarSubItem mnuFile;
        private DevExpress.XtraBars.BarSubItem mnuStore;
        private DevExpress.XtraBars.Bar bar4;
        private DevExpress.XtraBars.BarSubItem mnuHost;
        private DevExpress.XtraBars.BarSubItem mnuRemote;
        private DevExpress.XtraBars.BarSubItem mnuSite;
        private DevExpress.XtraBars.BarSubItem mnuView;
        private DevExpress.XtraBars.BarSubItem mnuHelp;
        private DevExpress.XtraBars.SkinBarSubItem skinBarSubItem1;
        private DevExpress.XtraEditors.LabelControl lblRightPane;
        private DevExpress.XtraEditors.PanelControl pnlDetail;
        private DevExpress.Utils.SvgImageCollection svgImageCollection1;
        public DevExpress.XtraBars.BarCheckItem mnuAutoRefresh;
        private Aldator.Console.UserControls.NavTree treeNav;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colText;
        private DevExpress.XtraBars.BarSubItem mnuRemoteClient;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarButtonItem mnuRefreshHostList;
        private DevExpress.XtraBars.BarButtonItem mnuRefreshStoreInfo;
        private DevExpress.XtraBars.BarButtonItem mnuClearAllObjects;
        private DevExpress.XtraBars.BarButtonItem mnuTestStore;
        private DevExpress.XtraBars.BarButtonItem mnuJoinAll;
        private DevExpress.XtraBars.BarButtonItem mnuLeaveAll;
        private DevExpress.XtraBars.BarButtonItem mnuRestartAll;
        private DevExpress.XtraBars.BarButtonItem mnuRefreshHostInfo;
        private DevExpress.XtraBars.BarButtonItem mnuJoinLeaveStore;
        private DevExpress.XtraBars.BarButtonItem mnuRestartService;
        private DevExpress.XtraBars.PopupMenu mnuHostPopup;
        private DevExpress.XtraBars.PopupMenu mnuStorePopup;
        private DevExpress.XtraBars.BarButtonItem mnuExit;
        private DevExpress.XtraBars.BarButtonItem mnuRefreshRemoteList;
        private DevExpress.XtraBars.BarButtonItem mnuStartAllRemote;
        private DevExpress.XtraBars.BarButtonItem mnuSyncAllRemote;
        private DevExpress.XtraBars.BarButtonItem mnuStopAllRemote;
        private DevExpress.XtraBars.BarButtonItem mnuStartRemote;
        private DevExpress.XtraBars.BarButtonItem mnuSyncRemote;
        private DevExpress.XtraBars.BarButtonItem mnuStopRemote;
        private DevExpress.XtraBars.BarButtonItem mnuTestRemote;
        private DevExpress.XtraBars.BarButtonItem mnuRemoveRemote;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.BarButtonItem mnuRefreshRemoteClient;
        private DevExpress.XtraBars.BarButtonItem mnuPopulateRemoteClient;
        private DevExpress.XtraBars.SkinPaletteDropDownButtonItem skinPaletteDropDownButtonItem1;
        private DevExpress.XtraBars.PopupMenu mnuSitePopup;
        private DevExpress.XtraBars.PopupMenu mnuRemoteClientPopup;
        private DevExpress.XtraBars.PopupMenu mnuRemotePopup;
        private DevExpress.XtraBars.BarButtonItem mnuAwsConnections;
        private DevExpress.XtraBars.PopupMenu mnuAwsPopup;
        private DevExpress.XtraBars.BarButtonItem mnuHelpContents;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem mnuHelpIndex;
        private DevExpress.XtraBars.BarButtonItem mnuUpdateCheck;
        private DevExpress.XtraBars.BarButtonItem mnuAbout;
        private DevExpress.XtraBars.BarCheckItem mnuShowAws;
        private DevExpress.XtraBars.BarCheckItem mnuShowAzure;
        private DevExpress.XtraBars.BarCheckItem mnuShowGoogle;
    }
}

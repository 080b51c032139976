namespace Aldator.Console.UserControls {
    partial class RemoteListDetail {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.btnStopAll = new DevExpress.XtraEditors.SimpleButton();
            this.btnSyncAll = new DevExpress.XtraEditors.SimpleButton();
            this.btnStartAll = new DevExpress.XtraEditors.SimpleButton();
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.chkUseSsl = new DevExpress.XtraEditors.CheckEdit();
            this.rdoPublicGateway = new DevExpress.XtraEditors.CheckEdit();
            this.txtStoreName = new DevExpress.XtraEditors.TextEdit();
            this.cbLocation = new DevExpress.XtraEditors.ComboBoxEdit();
            this.rbAccessModePull = new DevExpress.XtraEditors.CheckEdit();
            this.rbAccessModePush = new DevExpress.XtraEditors.CheckEdit();
            this.btnRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemove = new DevExpress.XtraEditors.SimpleButton();
            this.lvRemStores = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colRemStoreName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRemStoreStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRemStoreReqRate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAccessMode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSync = new DevExpress.XtraGrid.Columns.GridColumn();
            this.txtMgtPort = new DevExpress.XtraEditors.SpinEdit();
            this.ipGateway = new DevExpress.XtraEditors.TextEdit();
            this.txtSvrPort = new DevExpress.XtraEditors.SpinEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.pnlGateway = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.cbProvider = new DevExpress.XtraEditors.ComboBoxEdit();
            this.pnlStoreAccess = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem15 = new DevExpress.XtraLayout.LayoutControlItem();
            this.awsConnectionPicker = new Aldator.Console.Aws.AwsConnectionPicker();
            this.layoutAwsConnPicker = new DevExpress.XtraLayout.LayoutControlItem();
            this.azureConnectionPicker = new Aldator.Console.Azure.AzureConnectionPicker();
            this.layoutAzureConnPicker = new DevExpress.XtraLayout.LayoutControlItem();
            this.cbStore = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutControlItem18 = new DevExpress.XtraLayout.LayoutControlItem();
            this.rdoPrivateGateway = new DevExpress.XtraEditors.CheckEdit();
            this.layoutControlItem19 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem14 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem16 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem17 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem20 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem8 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.comboBoxEdit1 = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutGoogleConnPicker = new DevExpress.XtraLayout.LayoutControlItem();
            this.googleConnectionPicker = new Aldator.Console.GoogleCloud.GoogleConnectionPicker();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSsl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoPublicGateway.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStoreName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbLocation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAccessModePull.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAccessModePush.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvRemStores)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMgtPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ipGateway.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSvrPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProvider.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbStore.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoPrivateGateway.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGateway)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlStoreAccess)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAwsConnPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAzureConnPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem18)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem19)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem17)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGoogleConnPicker)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.btnStopAll);
            this.layoutControl1.Controls.Add(this.btnSyncAll);
            this.layoutControl1.Controls.Add(this.btnStartAll);
            this.layoutControl1.Controls.Add(this.btnClear);
            this.layoutControl1.Controls.Add(this.btnAdd);
            this.layoutControl1.Controls.Add(this.chkUseSsl);
            this.layoutControl1.Controls.Add(this.rdoPublicGateway);
            this.layoutControl1.Controls.Add(this.txtStoreName);
            this.layoutControl1.Controls.Add(this.cbLocation);
            this.layoutControl1.Controls.Add(this.rbAccessModePull);
            this.layoutControl1.Controls.Add(this.rbAccessModePush);
            this.layoutControl1.Controls.Add(this.btnRefresh);
            this.layoutControl1.Controls.Add(this.btnRemove);
            this.layoutControl1.Controls.Add(this.lvRemStores);
            this.layoutControl1.Controls.Add(this.txtMgtPort);
            this.layoutControl1.Controls.Add(this.ipGateway);
            this.layoutControl1.Controls.Add(this.txtSvrPort);
            this.layoutControl1.Controls.Add(this.cbProvider);
            this.layoutControl1.Controls.Add(this.awsConnectionPicker);
            this.layoutControl1.Controls.Add(this.azureConnectionPicker);
            this.layoutControl1.Controls.Add(this.cbStore);
            this.layoutControl1.Controls.Add(this.rdoPrivateGateway);
            this.layoutControl1.Controls.Add(this.googleConnectionPicker);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(645, 356, 650, 684);
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(562, 967);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btnStopAll
            // 
            this.btnStopAll.Location = new System.Drawing.Point(242, 760);
            this.btnStopAll.Name = "btnStopAll";
            this.btnStopAll.Size = new System.Drawing.Size(99, 28);
            this.btnStopAll.StyleController = this.layoutControl1;
            this.btnStopAll.TabIndex = 38;
            this.btnStopAll.Text = "Stop All";
            this.btnStopAll.Click += new System.EventHandler(this.btnStopAll_Click);
            // 
            // btnSyncAll
            // 
            this.btnSyncAll.Location = new System.Drawing.Point(137, 760);
            this.btnSyncAll.Name = "btnSyncAll";
            this.btnSyncAll.Size = new System.Drawing.Size(99, 28);
            this.btnSyncAll.StyleController = this.layoutControl1;
            this.btnSyncAll.TabIndex = 37;
            this.btnSyncAll.Text = "Sync All";
            this.btnSyncAll.Click += new System.EventHandler(this.btnSyncAll_Click);
            // 
            // btnStartAll
            // 
            this.btnStartAll.Location = new System.Drawing.Point(32, 760);
            this.btnStartAll.Name = "btnStartAll";
            this.btnStartAll.Size = new System.Drawing.Size(99, 28);
            this.btnStartAll.StyleController = this.layoutControl1;
            this.btnStartAll.TabIndex = 36;
            this.btnStartAll.Text = "Start All";
            this.btnStartAll.Click += new System.EventHandler(this.btnStartAll_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(137, 667);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(99, 28);
            this.btnClear.StyleController = this.layoutControl1;
            this.btnClear.TabIndex = 35;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(32, 667);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(99, 28);
            this.btnAdd.StyleController = this.layoutControl1;
            this.btnAdd.TabIndex = 34;
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // chkUseSsl
            // 
            this.chkUseSsl.Location = new System.Drawing.Point(32, 639);
            this.chkUseSsl.Name = "chkUseSsl";
            this.chkUseSsl.Properties.Caption = "Use secure ports";
            this.chkUseSsl.Size = new System.Drawing.Size(355, 22);
            this.chkUseSsl.StyleController = this.layoutControl1;
            this.chkUseSsl.TabIndex = 33;
            this.chkUseSsl.CheckedChanged += new System.EventHandler(this.chkUseSsl_CheckedChanged);
            // 
            // rdoPublicGateway
            // 
            this.rdoPublicGateway.EditValue = true;
            this.rdoPublicGateway.Location = new System.Drawing.Point(219, 611);
            this.rdoPublicGateway.Name = "rdoPublicGateway";
            this.rdoPublicGateway.Properties.Caption = "Public (Gateway)";
            this.rdoPublicGateway.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton2;
            this.rdoPublicGateway.Properties.RadioGroupIndex = 2;
            this.rdoPublicGateway.Size = new System.Drawing.Size(168, 22);
            this.rdoPublicGateway.StyleController = this.layoutControl1;
            this.rdoPublicGateway.TabIndex = 32;
            // 
            // txtStoreName
            // 
            this.txtStoreName.Location = new System.Drawing.Point(172, 305);
            this.txtStoreName.Name = "txtStoreName";
            this.txtStoreName.Properties.MaxLength = 79;
            this.txtStoreName.Size = new System.Drawing.Size(215, 28);
            this.txtStoreName.StyleController = this.layoutControl1;
            this.txtStoreName.TabIndex = 23;
            // 
            // cbLocation
            // 
            this.cbLocation.EditValue = "Datacenter";
            this.cbLocation.Location = new System.Drawing.Point(172, 271);
            this.cbLocation.Name = "cbLocation";
            this.cbLocation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbLocation.Properties.Items.AddRange(new object[] {
            "Datacenter",
            "Cloud"});
            this.cbLocation.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbLocation.Size = new System.Drawing.Size(215, 28);
            this.cbLocation.StyleController = this.layoutControl1;
            this.cbLocation.TabIndex = 14;
            this.cbLocation.SelectedIndexChanged += new System.EventHandler(this.cbLocation_SelectedIndexChanged);
            // 
            // rbAccessModePull
            // 
            this.rbAccessModePull.Location = new System.Drawing.Point(224, 243);
            this.rbAccessModePull.Name = "rbAccessModePull";
            this.rbAccessModePull.Properties.Caption = "Pull";
            this.rbAccessModePull.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton2;
            this.rbAccessModePull.Properties.RadioGroupIndex = 1;
            this.rbAccessModePull.Size = new System.Drawing.Size(163, 22);
            this.rbAccessModePull.StyleController = this.layoutControl1;
            this.rbAccessModePull.TabIndex = 13;
            this.rbAccessModePull.TabStop = false;
            // 
            // rbAccessModePush
            // 
            this.rbAccessModePush.EditValue = true;
            this.rbAccessModePush.Location = new System.Drawing.Point(172, 243);
            this.rbAccessModePush.Name = "rbAccessModePush";
            this.rbAccessModePush.Properties.Caption = "Push";
            this.rbAccessModePush.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton2;
            this.rbAccessModePush.Properties.RadioGroupIndex = 1;
            this.rbAccessModePush.Size = new System.Drawing.Size(46, 22);
            this.rbAccessModePush.StyleController = this.layoutControl1;
            this.rbAccessModePush.TabIndex = 12;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(121, 166);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(99, 28);
            this.btnRefresh.StyleController = this.layoutControl1;
            this.btnRefresh.TabIndex = 11;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(16, 166);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(99, 28);
            this.btnRemove.StyleController = this.layoutControl1;
            this.btnRemove.TabIndex = 10;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lvRemStores
            // 
            this.lvRemStores.Location = new System.Drawing.Point(16, 16);
            this.lvRemStores.MainView = this.gridView1;
            this.lvRemStores.Name = "lvRemStores";
            this.lvRemStores.Size = new System.Drawing.Size(474, 144);
            this.lvRemStores.TabIndex = 9;
            this.lvRemStores.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colRemStoreName,
            this.colRemStoreStatus,
            this.colRemStoreReqRate,
            this.colAccessMode,
            this.colSync});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView1.GridControl = this.lvRemStores;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowColumnMoving = false;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridView1.OptionsCustomization.AllowSort = false;
            this.gridView1.OptionsFind.AllowFindPanel = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView1_SelectionChanged);
            // 
            // colRemStoreName
            // 
            this.colRemStoreName.Caption = "Name";
            this.colRemStoreName.FieldName = "Name";
            this.colRemStoreName.Name = "colRemStoreName";
            this.colRemStoreName.OptionsColumn.AllowEdit = false;
            this.colRemStoreName.Visible = true;
            this.colRemStoreName.VisibleIndex = 0;
            this.colRemStoreName.Width = 129;
            // 
            // colRemStoreStatus
            // 
            this.colRemStoreStatus.AppearanceCell.Options.UseTextOptions = true;
            this.colRemStoreStatus.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colRemStoreStatus.Caption = "Replication Status";
            this.colRemStoreStatus.FieldName = "Status";
            this.colRemStoreStatus.Name = "colRemStoreStatus";
            this.colRemStoreStatus.OptionsColumn.AllowEdit = false;
            this.colRemStoreStatus.Visible = true;
            this.colRemStoreStatus.VisibleIndex = 1;
            this.colRemStoreStatus.Width = 103;
            // 
            // colRemStoreReqRate
            // 
            this.colRemStoreReqRate.Caption = "Request Rate";
            this.colRemStoreReqRate.FieldName = "RequestRate";
            this.colRemStoreReqRate.Name = "colRemStoreReqRate";
            this.colRemStoreReqRate.OptionsColumn.AllowEdit = false;
            this.colRemStoreReqRate.Visible = true;
            this.colRemStoreReqRate.VisibleIndex = 2;
            this.colRemStoreReqRate.Width = 83;
            // 
            // colAccessMode
            // 
            this.colAccessMode.Caption = "Access Mode";
            this.colAccessMode.FieldName = "AccessMode";
            this.colAccessMode.Name = "colAccessMode";
            this.colAccessMode.OptionsColumn.AllowEdit = false;
            this.colAccessMode.Visible = true;
            this.colAccessMode.VisibleIndex = 3;
            this.colAccessMode.Width = 82;
            // 
            // colSync
            // 
            this.colSync.Caption = "Sync";
            this.colSync.Name = "colSync";
            this.colSync.OptionsColumn.AllowEdit = false;
            this.colSync.UnboundDataType = typeof(string);
            this.colSync.UnboundExpression = "Iif([Syncing], \'Pending\', \'\')";
            this.colSync.Visible = true;
            this.colSync.VisibleIndex = 4;
            // 
            // txtMgtPort
            // 
            this.txtMgtPort.EditValue = new decimal(new int[] {
            720,
            0,
            0,
            0});
            this.txtMgtPort.Location = new System.Drawing.Point(172, 339);
            this.txtMgtPort.Name = "txtMgtPort";
            this.txtMgtPort.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.txtMgtPort.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.txtMgtPort.Properties.IsFloatValue = false;
            this.txtMgtPort.Properties.MaskSettings.Set("mask", "d");
            this.txtMgtPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.txtMgtPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtMgtPort.Size = new System.Drawing.Size(49, 28);
            this.txtMgtPort.StyleController = this.layoutControl1;
            this.txtMgtPort.TabIndex = 20;
            // 
            // ipGateway
            // 
            this.ipGateway.CausesValidation = false;
            this.ipGateway.Location = new System.Drawing.Point(172, 373);
            this.ipGateway.Name = "ipGateway";
            this.ipGateway.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            this.ipGateway.Properties.MaskSettings.Set("MaskManagerSignature", "isOptimistic=False");
            this.ipGateway.Properties.MaskSettings.Set("mask", "(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))");
            this.ipGateway.Properties.MaskSettings.Set("allowBlankInput", true);
            this.ipGateway.Size = new System.Drawing.Size(108, 28);
            this.ipGateway.StyleController = this.layoutControl1;
            this.ipGateway.TabIndex = 21;
            // 
            // txtSvrPort
            // 
            this.txtSvrPort.EditValue = new decimal(new int[] {
            721,
            0,
            0,
            0});
            this.txtSvrPort.Location = new System.Drawing.Point(172, 407);
            this.txtSvrPort.Name = "txtSvrPort";
            this.txtSvrPort.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.txtSvrPort.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.txtSvrPort.Properties.IsFloatValue = false;
            this.txtSvrPort.Properties.MaskSettings.Set("mask", "d");
            this.txtSvrPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.txtSvrPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtSvrPort.Size = new System.Drawing.Size(49, 28);
            this.txtSvrPort.StyleController = this.layoutControl1;
            this.txtSvrPort.TabIndex = 22;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.emptySpaceItem1,
            this.layoutControlGroup1,
            this.emptySpaceItem8,
            this.emptySpaceItem4,
            this.layoutControlGroup2,
            this.emptySpaceItem9});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(562, 967);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.lvRemStores;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(480, 150);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(480, 150);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(480, 150);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnRemove;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 150);
            this.layoutControlItem2.MaxSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem2.MinSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(105, 34);
            this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.btnRefresh;
            this.layoutControlItem3.Location = new System.Drawing.Point(105, 150);
            this.layoutControlItem3.MaxSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem3.MinSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(105, 34);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(210, 150);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(326, 34);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem4,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.pnlGateway,
            this.pnlStoreAccess,
            this.layoutControlItem12,
            this.layoutControlItem13,
            this.layoutControlItem14,
            this.emptySpaceItem3});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 184);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(393, 517);
            this.layoutControlGroup1.Text = "Add Remote Store";
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.rbAccessModePush;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(192, 28);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(192, 28);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(192, 28);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.Text = "Access Mode:";
            this.layoutControlItem4.TextSize = new System.Drawing.Size(124, 13);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.rbAccessModePull;
            this.layoutControlItem5.Location = new System.Drawing.Point(192, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(169, 28);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.cbLocation;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 28);
            this.layoutControlItem6.MaxSize = new System.Drawing.Size(361, 34);
            this.layoutControlItem6.MinSize = new System.Drawing.Size(361, 34);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(361, 34);
            this.layoutControlItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem6.Text = "Location:";
            this.layoutControlItem6.TextSize = new System.Drawing.Size(124, 13);
            // 
            // pnlGateway
            // 
            this.pnlGateway.GroupBordersVisible = false;
            this.pnlGateway.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem9,
            this.layoutControlItem10,
            this.layoutControlItem11,
            this.layoutControlItem7,
            this.emptySpaceItem5,
            this.emptySpaceItem6,
            this.emptySpaceItem7});
            this.pnlGateway.Location = new System.Drawing.Point(0, 62);
            this.pnlGateway.Name = "pnlGateway";
            this.pnlGateway.Size = new System.Drawing.Size(361, 136);
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.txtMgtPort;
            this.layoutControlItem9.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutControlItem9.CustomizationFormText = "Management Port";
            this.layoutControlItem9.Location = new System.Drawing.Point(0, 34);
            this.layoutControlItem9.MaxSize = new System.Drawing.Size(195, 34);
            this.layoutControlItem9.MinSize = new System.Drawing.Size(195, 34);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.Size = new System.Drawing.Size(195, 34);
            this.layoutControlItem9.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem9.Text = "Management Port:";
            this.layoutControlItem9.TextSize = new System.Drawing.Size(124, 13);
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.ipGateway;
            this.layoutControlItem10.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutControlItem10.CustomizationFormText = "IP Address:";
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 68);
            this.layoutControlItem10.MaxSize = new System.Drawing.Size(254, 34);
            this.layoutControlItem10.MinSize = new System.Drawing.Size(254, 34);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(254, 34);
            this.layoutControlItem10.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem10.Text = "IP Address:";
            this.layoutControlItem10.TextSize = new System.Drawing.Size(124, 13);
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.txtSvrPort;
            this.layoutControlItem11.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutControlItem11.CustomizationFormText = "Server Port:";
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 102);
            this.layoutControlItem11.MaxSize = new System.Drawing.Size(195, 34);
            this.layoutControlItem11.MinSize = new System.Drawing.Size(195, 34);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(195, 34);
            this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem11.Text = "Server Port:";
            this.layoutControlItem11.TextSize = new System.Drawing.Size(124, 13);
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.txtStoreName;
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Size = new System.Drawing.Size(361, 34);
            this.layoutControlItem7.Text = "Name:";
            this.layoutControlItem7.TextSize = new System.Drawing.Size(124, 13);
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(195, 102);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(166, 34);
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem6
            // 
            this.emptySpaceItem6.AllowHotTrack = false;
            this.emptySpaceItem6.Location = new System.Drawing.Point(195, 34);
            this.emptySpaceItem6.Name = "emptySpaceItem6";
            this.emptySpaceItem6.Size = new System.Drawing.Size(166, 34);
            this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.AllowHotTrack = false;
            this.emptySpaceItem7.Location = new System.Drawing.Point(254, 68);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new System.Drawing.Size(107, 34);
            this.emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // cbProvider
            // 
            this.cbProvider.EditValue = "Amazon EC2";
            this.cbProvider.Location = new System.Drawing.Point(172, 441);
            this.cbProvider.Name = "cbProvider";
            this.cbProvider.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbProvider.Properties.Items.AddRange(new object[] {
            "Amazon EC2",
            "Microsoft Azure",
            "Google Cloud"});
            this.cbProvider.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbProvider.Size = new System.Drawing.Size(215, 28);
            this.cbProvider.StyleController = this.layoutControl1;
            this.cbProvider.TabIndex = 26;
            this.cbProvider.SelectedIndexChanged += new System.EventHandler(this.cbProvider_SelectedIndexChanged);
            // 
            // pnlStoreAccess
            // 
            this.pnlStoreAccess.GroupBordersVisible = false;
            this.pnlStoreAccess.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem15,
            this.layoutAwsConnPicker,
            this.layoutAzureConnPicker,
            this.layoutControlItem18,
            this.layoutControlItem19,
            this.layoutControlItem8,
            this.layoutGoogleConnPicker});
            this.pnlStoreAccess.Location = new System.Drawing.Point(0, 198);
            this.pnlStoreAccess.Name = "pnlStoreAccess";
            this.pnlStoreAccess.Size = new System.Drawing.Size(361, 198);
            this.pnlStoreAccess.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // layoutControlItem15
            // 
            this.layoutControlItem15.Control = this.cbProvider;
            this.layoutControlItem15.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutControlItem15.CustomizationFormText = "Cloud Provider:";
            this.layoutControlItem15.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem15.Name = "layoutControlItem15";
            this.layoutControlItem15.Size = new System.Drawing.Size(361, 34);
            this.layoutControlItem15.Text = "Cloud Provider:";
            this.layoutControlItem15.TextSize = new System.Drawing.Size(124, 13);
            // 
            // awsConnectionPicker
            // 
            this.awsConnectionPicker.ConsoleConfig = null;
            this.awsConnectionPicker.Location = new System.Drawing.Point(172, 475);
            this.awsConnectionPicker.Name = "awsConnectionPicker";
            this.awsConnectionPicker.SelectedConnection = null;
            this.awsConnectionPicker.Size = new System.Drawing.Size(215, 28);
            this.awsConnectionPicker.TabIndex = 27;
            this.awsConnectionPicker.ConnectionSelected += new System.EventHandler<System.EventArgs>(this.connectionPicker_ConnectionSelected);
            // 
            // layoutAwsConnPicker
            // 
            this.layoutAwsConnPicker.Control = this.awsConnectionPicker;
            this.layoutAwsConnPicker.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutAwsConnPicker.CustomizationFormText = "AWS Connection:";
            this.layoutAwsConnPicker.Location = new System.Drawing.Point(0, 34);
            this.layoutAwsConnPicker.MaxSize = new System.Drawing.Size(0, 34);
            this.layoutAwsConnPicker.MinSize = new System.Drawing.Size(115, 34);
            this.layoutAwsConnPicker.Name = "layoutAwsConnPicker";
            this.layoutAwsConnPicker.Size = new System.Drawing.Size(361, 34);
            this.layoutAwsConnPicker.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutAwsConnPicker.Text = "AWS Connection:";
            this.layoutAwsConnPicker.TextSize = new System.Drawing.Size(124, 13);
            // 
            // azureConnectionPicker
            // 
            this.azureConnectionPicker.ConsoleConfig = null;
            this.azureConnectionPicker.Location = new System.Drawing.Point(172, 543);
            this.azureConnectionPicker.Name = "azureConnectionPicker";
            this.azureConnectionPicker.SelectedConnection = null;
            this.azureConnectionPicker.Size = new System.Drawing.Size(215, 28);
            this.azureConnectionPicker.TabIndex = 28;
            this.azureConnectionPicker.ConnectionSelected += new System.EventHandler<System.EventArgs>(this.connectionPicker_ConnectionSelected);
            // 
            // layoutAzureConnPicker
            // 
            this.layoutAzureConnPicker.Control = this.azureConnectionPicker;
            this.layoutAzureConnPicker.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutAzureConnPicker.CustomizationFormText = "Azure Connection:";
            this.layoutAzureConnPicker.Location = new System.Drawing.Point(0, 102);
            this.layoutAzureConnPicker.MaxSize = new System.Drawing.Size(0, 34);
            this.layoutAzureConnPicker.MinSize = new System.Drawing.Size(115, 34);
            this.layoutAzureConnPicker.Name = "layoutAzureConnPicker";
            this.layoutAzureConnPicker.Size = new System.Drawing.Size(361, 34);
            this.layoutAzureConnPicker.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutAzureConnPicker.Text = "Azure Connection:";
            this.layoutAzureConnPicker.TextSize = new System.Drawing.Size(124, 13);
            this.layoutAzureConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // cbStore
            // 
            this.cbStore.Location = new System.Drawing.Point(172, 577);
            this.cbStore.Name = "cbStore";
            this.cbStore.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbStore.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbStore.Size = new System.Drawing.Size(215, 28);
            this.cbStore.StyleController = this.layoutControl1;
            this.cbStore.TabIndex = 29;
            // 
            // layoutControlItem18
            // 
            this.layoutControlItem18.Control = this.cbStore;
            this.layoutControlItem18.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutControlItem18.CustomizationFormText = "Store:";
            this.layoutControlItem18.Location = new System.Drawing.Point(0, 136);
            this.layoutControlItem18.Name = "layoutControlItem18";
            this.layoutControlItem18.Size = new System.Drawing.Size(361, 34);
            this.layoutControlItem18.Text = "Store:";
            this.layoutControlItem18.TextSize = new System.Drawing.Size(124, 13);
            // 
            // rdoPrivateGateway
            // 
            this.rdoPrivateGateway.Location = new System.Drawing.Point(172, 611);
            this.rdoPrivateGateway.Name = "rdoPrivateGateway";
            this.rdoPrivateGateway.Properties.Caption = "Private";
            this.rdoPrivateGateway.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton2;
            this.rdoPrivateGateway.Properties.RadioGroupIndex = 2;
            this.rdoPrivateGateway.Size = new System.Drawing.Size(41, 22);
            this.rdoPrivateGateway.StyleController = this.layoutControl1;
            this.rdoPrivateGateway.TabIndex = 30;
            this.rdoPrivateGateway.TabStop = false;
            // 
            // layoutControlItem19
            // 
            this.layoutControlItem19.Control = this.rdoPrivateGateway;
            this.layoutControlItem19.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutControlItem19.CustomizationFormText = "IP Address:";
            this.layoutControlItem19.Location = new System.Drawing.Point(0, 170);
            this.layoutControlItem19.MaxSize = new System.Drawing.Size(187, 28);
            this.layoutControlItem19.MinSize = new System.Drawing.Size(187, 28);
            this.layoutControlItem19.Name = "layoutControlItem19";
            this.layoutControlItem19.Size = new System.Drawing.Size(187, 28);
            this.layoutControlItem19.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem19.Text = "IP Address:";
            this.layoutControlItem19.TextSize = new System.Drawing.Size(124, 13);
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.rdoPublicGateway;
            this.layoutControlItem8.Location = new System.Drawing.Point(187, 170);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Size = new System.Drawing.Size(174, 28);
            this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.chkUseSsl;
            this.layoutControlItem12.Location = new System.Drawing.Point(0, 396);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Size = new System.Drawing.Size(361, 28);
            this.layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem12.TextVisible = false;
            // 
            // layoutControlItem13
            // 
            this.layoutControlItem13.Control = this.btnAdd;
            this.layoutControlItem13.Location = new System.Drawing.Point(0, 424);
            this.layoutControlItem13.MaxSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem13.MinSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem13.Name = "layoutControlItem13";
            this.layoutControlItem13.Size = new System.Drawing.Size(105, 34);
            this.layoutControlItem13.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem13.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem13.TextVisible = false;
            // 
            // layoutControlItem14
            // 
            this.layoutControlItem14.Control = this.btnClear;
            this.layoutControlItem14.Location = new System.Drawing.Point(105, 424);
            this.layoutControlItem14.MaxSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem14.MinSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem14.Name = "layoutControlItem14";
            this.layoutControlItem14.Size = new System.Drawing.Size(105, 34);
            this.layoutControlItem14.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem14.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem14.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(210, 424);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(151, 34);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem16,
            this.layoutControlItem17,
            this.layoutControlItem20,
            this.emptySpaceItem2});
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 701);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new System.Drawing.Size(393, 93);
            this.layoutControlGroup2.Text = "Replication Control";
            // 
            // layoutControlItem16
            // 
            this.layoutControlItem16.Control = this.btnStartAll;
            this.layoutControlItem16.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem16.MaxSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem16.MinSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem16.Name = "layoutControlItem16";
            this.layoutControlItem16.Size = new System.Drawing.Size(105, 34);
            this.layoutControlItem16.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem16.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem16.TextVisible = false;
            // 
            // layoutControlItem17
            // 
            this.layoutControlItem17.Control = this.btnSyncAll;
            this.layoutControlItem17.Location = new System.Drawing.Point(105, 0);
            this.layoutControlItem17.MaxSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem17.MinSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem17.Name = "layoutControlItem17";
            this.layoutControlItem17.Size = new System.Drawing.Size(105, 34);
            this.layoutControlItem17.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem17.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem17.TextVisible = false;
            // 
            // layoutControlItem20
            // 
            this.layoutControlItem20.Control = this.btnStopAll;
            this.layoutControlItem20.Location = new System.Drawing.Point(210, 0);
            this.layoutControlItem20.MaxSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem20.MinSize = new System.Drawing.Size(105, 34);
            this.layoutControlItem20.Name = "layoutControlItem20";
            this.layoutControlItem20.Size = new System.Drawing.Size(105, 34);
            this.layoutControlItem20.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem20.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem20.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(315, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(46, 34);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem8
            // 
            this.emptySpaceItem8.AllowHotTrack = false;
            this.emptySpaceItem8.Location = new System.Drawing.Point(0, 794);
            this.emptySpaceItem8.Name = "emptySpaceItem8";
            this.emptySpaceItem8.Size = new System.Drawing.Size(536, 147);
            this.emptySpaceItem8.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(393, 184);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(143, 610);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem9
            // 
            this.emptySpaceItem9.AllowHotTrack = false;
            this.emptySpaceItem9.Location = new System.Drawing.Point(480, 0);
            this.emptySpaceItem9.Name = "emptySpaceItem9";
            this.emptySpaceItem9.Size = new System.Drawing.Size(56, 150);
            this.emptySpaceItem9.TextSize = new System.Drawing.Size(0, 0);
            // 
            // comboBoxEdit1
            // 
            this.comboBoxEdit1.Location = new System.Drawing.Point(172, 509);
            this.comboBoxEdit1.Name = "comboBoxEdit1";
            this.comboBoxEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEdit1.Size = new System.Drawing.Size(215, 28);
            this.comboBoxEdit1.StyleController = this.layoutControl1;
            this.comboBoxEdit1.TabIndex = 39;
            // 
            // layoutGoogleConnPicker
            // 
            this.layoutGoogleConnPicker.Control = this.googleConnectionPicker;
            this.layoutGoogleConnPicker.Location = new System.Drawing.Point(0, 68);
            this.layoutGoogleConnPicker.Name = "layoutControlItem21";
            this.layoutGoogleConnPicker.Size = new System.Drawing.Size(361, 34);
            this.layoutGoogleConnPicker.Text = "Google Cloud Connection:";
            this.layoutGoogleConnPicker.TextSize = new System.Drawing.Size(124, 13);
            this.layoutGoogleConnPicker.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // googleConnectionPicker
            // 
            this.googleConnectionPicker.ConsoleConfig = null;
            this.googleConnectionPicker.Location = new System.Drawing.Point(172, 509);
            this.googleConnectionPicker.Name = "googleConnectionPicker";
            this.googleConnectionPicker.SelectedConnection = null;
            this.googleConnectionPicker.Size = new System.Drawing.Size(215, 28);
            this.googleConnectionPicker.TabIndex = 27;
            this.googleConnectionPicker.ConnectionSelected += new System.EventHandler<System.EventArgs>(this.connectionPicker_ConnectionSelected);
            // 
            // RemoteListDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "RemoteListDetail";
            this.Size = new System.Drawing.Size(562, 967);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSsl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoPublicGateway.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStoreName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbLocation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAccessModePull.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAccessModePush.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvRemStores)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMgtPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ipGateway.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSvrPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProvider.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbStore.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoPrivateGateway.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGateway)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlStoreAccess)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAwsConnPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAzureConnPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem18)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem19)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem17)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGoogleConnPicker)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraGrid.GridControl lvRemStores;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn colRemStoreName;
        private DevExpress.XtraGrid.Columns.GridColumn colRemStoreStatus;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.CheckEdit rbAccessModePull;
        private DevExpress.XtraEditors.CheckEdit rbAccessModePush;
        private DevExpress.XtraEditors.SimpleButton btnRefresh;
        private DevExpress.XtraEditors.SimpleButton btnRemove;
        private DevExpress.XtraGrid.Columns.GridColumn colRemStoreReqRate;
        private DevExpress.XtraGrid.Columns.GridColumn colAccessMode;
        private DevExpress.XtraGrid.Columns.GridColumn colSync;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraEditors.ComboBoxEdit cbLocation;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraEditors.SpinEdit txtMgtPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraEditors.TextEdit ipGateway;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraEditors.SpinEdit txtSvrPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraLayout.LayoutControlGroup pnlGateway;
        private DevExpress.XtraEditors.TextEdit txtStoreName;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraEditors.ComboBoxEdit cbProvider;
        private DevExpress.XtraLayout.LayoutControlGroup pnlStoreAccess;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem15;
        private Aldator.Console.Aws.AwsConnectionPicker awsConnectionPicker;
        private DevExpress.XtraLayout.LayoutControlItem layoutAwsConnPicker;
        private Aldator.Console.Azure.AzureConnectionPicker azureConnectionPicker;
        private DevExpress.XtraLayout.LayoutControlItem layoutAzureConnPicker;
        private DevExpress.XtraEditors.ComboBoxEdit cbStore;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem18;
        private DevExpress.XtraEditors.CheckEdit rdoPrivateGateway;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem19;
        private DevExpress.XtraEditors.CheckEdit rdoPublicGateway;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraEditors.CheckEdit chkUseSsl;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private DevExpress.XtraEditors.SimpleButton btnClear;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem14;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraEditors.SimpleButton btnStopAll;
        private DevExpress.XtraEditors.SimpleButton btnSyncAll;
        private DevExpress.XtraEditors.SimpleButton btnStartAll;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem16;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem17;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem20;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem8;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit1;
        private DevExpress.XtraLayout.LayoutControlItem layoutGoogleConnPicker;
        private Aldator.Console.GoogleCloud.GoogleConnectionPicker googleConnectionPicker;
    }
}

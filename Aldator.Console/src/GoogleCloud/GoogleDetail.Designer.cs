namespace Aldator.Console.GoogleCloud {
	partial class GoogleDetail {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose (bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent () {
			this.components = new System.ComponentModel.Container();
			this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
			this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
			this.btnResize = new DevExpress.XtraEditors.SimpleButton();
			this.lblInstanceCount = new DevExpress.XtraEditors.LabelControl();
			this.spinNewInstanceCount = new DevExpress.XtraEditors.SpinEdit();
			this.cbExistingStoreNames = new DevExpress.XtraEditors.ComboBoxEdit();
			this.btnRefreshStores = new DevExpress.XtraEditors.SimpleButton();
			this.btnLaunchNew = new DevExpress.XtraEditors.SimpleButton();
			this.btnReboot = new DevExpress.XtraEditors.SimpleButton();
			this.btnRefresh = new DevExpress.XtraEditors.SimpleButton();
			this.googleConnectionPicker = new Aldator.Console.GoogleCloud.GoogleConnectionPicker();
			this.lvInstances = new DevExpress.XtraGrid.GridControl();
			this.gridView11 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colInstance = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colPrivateIp = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colState = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colZone = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colSecurityGrp = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colKeyPairName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colPublicIp = new DevExpress.XtraGrid.Columns.GridColumn();
			this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutGoogleConnPicker = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
			this.pnlLaunchAndScale = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.grpLaunch = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
			this.grpScaling = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.refreshTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
			this.layoutControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.spinNewInstanceCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbExistingStoreNames.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lvInstances)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutGoogleConnPicker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlLaunchAndScale)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpLaunch)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpScaling)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
			this.SuspendLayout();
			// 
			// layoutControl1
			// 
			this.layoutControl1.AllowCustomization = false;
			this.layoutControl1.Controls.Add(this.btnDelete);
			this.layoutControl1.Controls.Add(this.btnResize);
			this.layoutControl1.Controls.Add(this.lblInstanceCount);
			this.layoutControl1.Controls.Add(this.spinNewInstanceCount);
			this.layoutControl1.Controls.Add(this.cbExistingStoreNames);
			this.layoutControl1.Controls.Add(this.btnRefreshStores);
			this.layoutControl1.Controls.Add(this.btnLaunchNew);
			this.layoutControl1.Controls.Add(this.btnReboot);
			this.layoutControl1.Controls.Add(this.btnRefresh);
			this.layoutControl1.Controls.Add(this.googleConnectionPicker);
			this.layoutControl1.Controls.Add(this.lvInstances);
			this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutControl1.Location = new System.Drawing.Point(0, 0);
			this.layoutControl1.Name = "layoutControl1";
			this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(3308, 170, 1204, 1050);
			this.layoutControl1.OptionsItemText.TextAlignMode = DevExpress.XtraLayout.TextAlignMode.AlignInGroups;
			this.layoutControl1.Root = this.Root;
			this.layoutControl1.Size = new System.Drawing.Size(634, 657);
			this.layoutControl1.TabIndex = 0;
			this.layoutControl1.Text = "layoutControl1";
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(217, 496);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(179, 28);
			this.btnDelete.StyleController = this.layoutControl1;
			this.btnDelete.TabIndex = 38;
			this.btnDelete.Text = "Delete Entire Store";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnResize
			// 
			this.btnResize.Location = new System.Drawing.Point(32, 496);
			this.btnResize.Name = "btnResize";
			this.btnResize.Size = new System.Drawing.Size(179, 28);
			this.btnResize.StyleController = this.layoutControl1;
			this.btnResize.TabIndex = 37;
			this.btnResize.Text = "Resize Store";
			this.btnResize.Click += new System.EventHandler(this.btnResize_Click);
			// 
			// lblInstanceCount
			// 
			this.lblInstanceCount.Location = new System.Drawing.Point(304, 469);
			this.lblInstanceCount.Name = "lblInstanceCount";
			this.lblInstanceCount.Size = new System.Drawing.Size(4, 13);
			this.lblInstanceCount.StyleController = this.layoutControl1;
			this.lblInstanceCount.TabIndex = 34;
			this.lblInstanceCount.Text = "-";
			// 
			// spinNewInstanceCount
			// 
			this.spinNewInstanceCount.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.spinNewInstanceCount.Location = new System.Drawing.Point(176, 462);
			this.spinNewInstanceCount.Name = "spinNewInstanceCount";
			this.spinNewInstanceCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.spinNewInstanceCount.Properties.IsFloatValue = false;
			this.spinNewInstanceCount.Properties.MaskSettings.Set("mask", "N00");
			this.spinNewInstanceCount.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.spinNewInstanceCount.Size = new System.Drawing.Size(71, 28);
			this.spinNewInstanceCount.StyleController = this.layoutControl1;
			this.spinNewInstanceCount.TabIndex = 33;
			// 
			// cbExistingStoreNames
			// 
			this.cbExistingStoreNames.Location = new System.Drawing.Point(176, 428);
			this.cbExistingStoreNames.Name = "cbExistingStoreNames";
			this.cbExistingStoreNames.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbExistingStoreNames.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbExistingStoreNames.Properties.SelectedIndexChanged += new System.EventHandler(this.cbExistingStoreNames_SelectedIndexChanged);
			this.cbExistingStoreNames.Size = new System.Drawing.Size(220, 28);
			this.cbExistingStoreNames.StyleController = this.layoutControl1;
			this.cbExistingStoreNames.TabIndex = 32;
			// 
			// btnRefreshStores
			// 
			this.btnRefreshStores.Location = new System.Drawing.Point(217, 335);
			this.btnRefreshStores.Name = "btnRefreshStores";
			this.btnRefreshStores.Size = new System.Drawing.Size(179, 28);
			this.btnRefreshStores.StyleController = this.layoutControl1;
			this.btnRefreshStores.TabIndex = 31;
			this.btnRefreshStores.Text = "Refresh Stores";
			this.btnRefreshStores.Click += new System.EventHandler(this.btnRefreshStores_Click);
			// 
			// btnLaunchNew
			// 
			this.btnLaunchNew.Location = new System.Drawing.Point(32, 335);
			this.btnLaunchNew.Name = "btnLaunchNew";
			this.btnLaunchNew.Size = new System.Drawing.Size(179, 28);
			this.btnLaunchNew.StyleController = this.layoutControl1;
			this.btnLaunchNew.TabIndex = 30;
			this.btnLaunchNew.Text = "Launch New Store...";
			this.btnLaunchNew.Click += new System.EventHandler(this.btnLaunchNew_Click);
			// 
			// btnReboot
			// 
			this.btnReboot.Location = new System.Drawing.Point(201, 258);
			this.btnReboot.Name = "btnReboot";
			this.btnReboot.Size = new System.Drawing.Size(179, 28);
			this.btnReboot.StyleController = this.layoutControl1;
			this.btnReboot.TabIndex = 29;
			this.btnReboot.Text = "Reboot Selected";
			this.btnReboot.Click += new System.EventHandler(this.btnReboot_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Location = new System.Drawing.Point(16, 258);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(179, 28);
			this.btnRefresh.StyleController = this.layoutControl1;
			this.btnRefresh.TabIndex = 28;
			this.btnRefresh.Text = "Refresh Instances";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// googleConnectionPicker
			// 
			this.googleConnectionPicker.ConsoleConfig = null;
			this.googleConnectionPicker.Location = new System.Drawing.Point(156, 16);
			this.googleConnectionPicker.Name = "googleConnectionPicker";
			this.googleConnectionPicker.SelectedConnection = null;
			this.googleConnectionPicker.Size = new System.Drawing.Size(254, 24);
			this.googleConnectionPicker.TabIndex = 27;
			this.googleConnectionPicker.ConnectionSelected += new System.EventHandler<System.EventArgs>(this.googleConnectionPicker_ConnectionSelected);
			// 
			// lvInstances
			// 
			this.lvInstances.Location = new System.Drawing.Point(16, 46);
			this.lvInstances.MainView = this.gridView11;
			this.lvInstances.Name = "lvInstances";
			this.lvInstances.Size = new System.Drawing.Size(602, 206);
			this.lvInstances.TabIndex = 8;
			this.lvInstances.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView11});
			// 
			// gridView11
			// 
			this.gridView11.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colInstance,
            this.colPrivateIp,
            this.colType,
            this.colState,
            this.colZone,
            this.colSecurityGrp,
            this.colKeyPairName,
            this.colPublicIp});
			this.gridView11.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.gridView11.GridControl = this.lvInstances;
			this.gridView11.Name = "gridView11";
			this.gridView11.OptionsCustomization.AllowColumnMoving = false;
			this.gridView11.OptionsCustomization.AllowFilter = false;
			this.gridView11.OptionsCustomization.AllowGroup = false;
			this.gridView11.OptionsCustomization.AllowQuickHideColumns = false;
			this.gridView11.OptionsCustomization.AllowSort = false;
			this.gridView11.OptionsFind.AllowFindPanel = false;
			this.gridView11.OptionsMenu.EnableColumnMenu = false;
			this.gridView11.OptionsMenu.EnableFooterMenu = false;
			this.gridView11.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridView11.OptionsSelection.MultiSelect = true;
			this.gridView11.OptionsView.ShowGroupPanel = false;
			this.gridView11.OptionsView.ShowIndicator = false;
			this.gridView11.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridView11_PopupMenuShowing);
			// 
			// colName
			// 
			this.colName.Caption = "Instance";
			this.colName.FieldName = "Name";
			this.colName.Name = "colName";
			this.colName.OptionsColumn.AllowEdit = false;
			this.colName.Visible = true;
			this.colName.VisibleIndex = 0;
			// 
			// colInstance
			// 
			this.colInstance.AppearanceCell.Options.UseTextOptions = true;
			this.colInstance.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.colInstance.Caption = "Store";
			this.colInstance.FieldName = "StoreName";
			this.colInstance.Name = "colInstance";
			this.colInstance.OptionsColumn.AllowEdit = false;
			this.colInstance.Visible = true;
			this.colInstance.VisibleIndex = 1;
			// 
			// colPrivateIp
			// 
			this.colPrivateIp.Caption = "Private IP";
			this.colPrivateIp.FieldName = "PrivateIp";
			this.colPrivateIp.Name = "colPrivateIp";
			this.colPrivateIp.OptionsColumn.AllowEdit = false;
			this.colPrivateIp.Visible = true;
			this.colPrivateIp.VisibleIndex = 4;
			// 
			// colType
			// 
			this.colType.Caption = "Machine Type";
			this.colType.FieldName = "MachineType";
			this.colType.Name = "colType";
			this.colType.OptionsColumn.AllowFocus = false;
			this.colType.Visible = true;
			this.colType.VisibleIndex = 8;
			// 
			// colState
			// 
			this.colState.Caption = "Status";
			this.colState.FieldName = "Status";
			this.colState.Name = "colState";
			this.colState.OptionsColumn.AllowEdit = false;
			this.colState.Visible = true;
			this.colState.VisibleIndex = 3;
			// 
			// colZone
			// 
			this.colZone.Caption = "Zone";
			this.colZone.FieldName = "Zone";
			this.colZone.Name = "colZone";
			this.colZone.OptionsColumn.AllowEdit = false;
			this.colZone.Visible = true;
			this.colZone.VisibleIndex = 6;
			// 
			// colSecurityGrp
			// 
			this.colSecurityGrp.Caption = "VPC Name";
			this.colSecurityGrp.FieldName = "VpcName";
			this.colSecurityGrp.Name = "colSecurityGrp";
			this.colSecurityGrp.OptionsColumn.AllowEdit = false;
			this.colSecurityGrp.Visible = true;
			this.colSecurityGrp.VisibleIndex = 7;
			// 
			// colKeyPairName
			// 
			this.colKeyPairName.Caption = "AldaTor Version";
			this.colKeyPairName.FieldName = "SydavanVersion";
			this.colKeyPairName.Name = "colKeyPairName";
			this.colKeyPairName.OptionsColumn.AllowEdit = false;
			this.colKeyPairName.Visible = true;
			this.colKeyPairName.VisibleIndex = 2;
			// 
			// colPublicIp
			// 
			this.colPublicIp.Caption = "Public IP";
			this.colPublicIp.FieldName = "PublicIp";
			this.colPublicIp.Name = "colPublicIp";
			this.colPublicIp.OptionsColumn.AllowEdit = false;
			this.colPublicIp.Visible = true;
			this.colPublicIp.VisibleIndex = 5;
			// 
			// Root
			// 
			this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.Root.GroupBordersVisible = false;
			this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutGoogleConnPicker,
            this.emptySpaceItem1,
            this.emptySpaceItem2,
            this.layoutControlItem5,
            this.pnlLaunchAndScale,
            this.emptySpaceItem4});
			this.Root.Name = "Root";
			this.Root.Size = new System.Drawing.Size(634, 657);
			this.Root.TextVisible = false;
			// 
			// layoutGoogleConnPicker
			// 
			this.layoutGoogleConnPicker.Control = this.googleConnectionPicker;
			this.layoutGoogleConnPicker.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.layoutGoogleConnPicker.CustomizationFormText = "Google Cloud Connection:";
			this.layoutGoogleConnPicker.Location = new System.Drawing.Point(0, 0);
			this.layoutGoogleConnPicker.MaxSize = new System.Drawing.Size(400, 30);
			this.layoutGoogleConnPicker.MinSize = new System.Drawing.Size(400, 30);
			this.layoutGoogleConnPicker.Name = "layoutAwsConnPicker";
			this.layoutGoogleConnPicker.Size = new System.Drawing.Size(400, 30);
			this.layoutGoogleConnPicker.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutGoogleConnPicker.Text = "Google Cloud Connection:";
			this.layoutGoogleConnPicker.TextSize = new System.Drawing.Size(124, 13);
			// 
			// emptySpaceItem1
			// 
			this.emptySpaceItem1.AllowHotTrack = false;
			this.emptySpaceItem1.Location = new System.Drawing.Point(0, 530);
			this.emptySpaceItem1.Name = "emptySpaceItem1";
			this.emptySpaceItem1.Size = new System.Drawing.Size(608, 101);
			this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
			// 
			// emptySpaceItem2
			// 
			this.emptySpaceItem2.AllowHotTrack = false;
			this.emptySpaceItem2.Location = new System.Drawing.Point(400, 0);
			this.emptySpaceItem2.Name = "emptySpaceItem2";
			this.emptySpaceItem2.Size = new System.Drawing.Size(208, 30);
			this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem5
			// 
			this.layoutControlItem5.Control = this.lvInstances;
			this.layoutControlItem5.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
			this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
			this.layoutControlItem5.Location = new System.Drawing.Point(0, 30);
			this.layoutControlItem5.MaxSize = new System.Drawing.Size(0, 212);
			this.layoutControlItem5.MinSize = new System.Drawing.Size(106, 212);
			this.layoutControlItem5.Name = "layoutControlItem5";
			this.layoutControlItem5.Size = new System.Drawing.Size(608, 212);
			this.layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem5.TextVisible = false;
			// 
			// pnlLaunchAndScale
			// 
			this.pnlLaunchAndScale.Enabled = false;
			this.pnlLaunchAndScale.GroupBordersVisible = false;
			this.pnlLaunchAndScale.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.emptySpaceItem3,
            this.grpLaunch,
            this.grpScaling});
			this.pnlLaunchAndScale.Location = new System.Drawing.Point(0, 242);
			this.pnlLaunchAndScale.Name = "pnlLaunchAndScale";
			this.pnlLaunchAndScale.Size = new System.Drawing.Size(402, 288);
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.btnRefresh;
			this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem1.MaxSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem1.MinSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Size = new System.Drawing.Size(185, 34);
			this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem1.TextVisible = false;
			// 
			// layoutControlItem2
			// 
			this.layoutControlItem2.Control = this.btnReboot;
			this.layoutControlItem2.Location = new System.Drawing.Point(185, 0);
			this.layoutControlItem2.MaxSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem2.MinSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Size = new System.Drawing.Size(185, 34);
			this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem2.TextVisible = false;
			// 
			// emptySpaceItem3
			// 
			this.emptySpaceItem3.AllowHotTrack = false;
			this.emptySpaceItem3.Location = new System.Drawing.Point(370, 0);
			this.emptySpaceItem3.Name = "emptySpaceItem3";
			this.emptySpaceItem3.Size = new System.Drawing.Size(32, 34);
			this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
			// 
			// grpLaunch
			// 
			this.grpLaunch.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3,
            this.layoutControlItem4});
			this.grpLaunch.Location = new System.Drawing.Point(0, 34);
			this.grpLaunch.Name = "grpLaunch";
			this.grpLaunch.Size = new System.Drawing.Size(402, 93);
			this.grpLaunch.Text = "AldaTor Group Creation";
			// 
			// layoutControlItem3
			// 
			this.layoutControlItem3.Control = this.btnLaunchNew;
			this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem3.MaxSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem3.MinSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem3.Name = "layoutControlItem3";
			this.layoutControlItem3.Size = new System.Drawing.Size(185, 34);
			this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem3.TextVisible = false;
			// 
			// layoutControlItem4
			// 
			this.layoutControlItem4.Control = this.btnRefreshStores;
			this.layoutControlItem4.Location = new System.Drawing.Point(185, 0);
			this.layoutControlItem4.MaxSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem4.MinSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem4.Name = "layoutControlItem4";
			this.layoutControlItem4.Size = new System.Drawing.Size(185, 34);
			this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem4.TextVisible = false;
			// 
			// grpScaling
			// 
			this.grpScaling.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem6,
            this.layoutControlItem7,
            this.layoutControlItem8,
            this.emptySpaceItem5,
            this.layoutControlItem11,
            this.layoutControlItem12});
			this.grpScaling.Location = new System.Drawing.Point(0, 127);
			this.grpScaling.Name = "grpScaling";
			this.grpScaling.Size = new System.Drawing.Size(402, 161);
			this.grpScaling.Text = "AldaTor Group Scaling";
			// 
			// layoutControlItem6
			// 
			this.layoutControlItem6.Control = this.cbExistingStoreNames;
			this.layoutControlItem6.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem6.Name = "layoutControlItem6";
			this.layoutControlItem6.Size = new System.Drawing.Size(370, 34);
			this.layoutControlItem6.Text = "AldaTor Store to Scale:";
			this.layoutControlItem6.TextSize = new System.Drawing.Size(128, 13);
			// 
			// layoutControlItem7
			// 
			this.layoutControlItem7.Control = this.spinNewInstanceCount;
			this.layoutControlItem7.Location = new System.Drawing.Point(0, 34);
			this.layoutControlItem7.Name = "layoutControlItem7";
			this.layoutControlItem7.Size = new System.Drawing.Size(221, 34);
			this.layoutControlItem7.Text = "New Number of Instances:";
			this.layoutControlItem7.TextSize = new System.Drawing.Size(128, 13);
			// 
			// layoutControlItem8
			// 
			this.layoutControlItem8.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
			this.layoutControlItem8.Control = this.lblInstanceCount;
			this.layoutControlItem8.Location = new System.Drawing.Point(221, 34);
			this.layoutControlItem8.Name = "layoutControlItem8";
			this.layoutControlItem8.Size = new System.Drawing.Size(61, 34);
			this.layoutControlItem8.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 0, 0, 0);
			this.layoutControlItem8.Text = "Current:";
			this.layoutControlItem8.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItem8.TextSize = new System.Drawing.Size(41, 13);
			this.layoutControlItem8.TextToControlDistance = 5;
			// 
			// emptySpaceItem5
			// 
			this.emptySpaceItem5.AllowHotTrack = false;
			this.emptySpaceItem5.Location = new System.Drawing.Point(282, 34);
			this.emptySpaceItem5.Name = "emptySpaceItem5";
			this.emptySpaceItem5.Size = new System.Drawing.Size(88, 34);
			this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem11
			// 
			this.layoutControlItem11.Control = this.btnResize;
			this.layoutControlItem11.Location = new System.Drawing.Point(0, 68);
			this.layoutControlItem11.MaxSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem11.MinSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem11.Name = "layoutControlItem11";
			this.layoutControlItem11.Size = new System.Drawing.Size(185, 34);
			this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem11.TextVisible = false;
			// 
			// layoutControlItem12
			// 
			this.layoutControlItem12.Control = this.btnDelete;
			this.layoutControlItem12.Location = new System.Drawing.Point(185, 68);
			this.layoutControlItem12.MaxSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem12.MinSize = new System.Drawing.Size(185, 34);
			this.layoutControlItem12.Name = "layoutControlItem12";
			this.layoutControlItem12.Size = new System.Drawing.Size(185, 34);
			this.layoutControlItem12.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem12.TextVisible = false;
			// 
			// emptySpaceItem4
			// 
			this.emptySpaceItem4.AllowHotTrack = false;
			this.emptySpaceItem4.Location = new System.Drawing.Point(402, 242);
			this.emptySpaceItem4.Name = "emptySpaceItem4";
			this.emptySpaceItem4.Size = new System.Drawing.Size(206, 288);
			this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
			// 
			// refreshTimer
			// 
			this.refreshTimer.Interval = 3000;
			this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
			// 
			// GoogleDetail
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.layoutControl1);
			this.Name = "GoogleDetail";
			this.Size = new System.Drawing.Size(634, 657);
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
			this.layoutControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.spinNewInstanceCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbExistingStoreNames.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lvInstances)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutGoogleConnPicker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlLaunchAndScale)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpLaunch)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpScaling)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		DevExpress.XtraLayout.LayoutControl layoutControl1;
		DevExpress.XtraLayout.LayoutControlGroup Root;
		GoogleConnectionPicker googleConnectionPicker;
		DevExpress.XtraLayout.LayoutControlItem layoutGoogleConnPicker;
		DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
		DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
		DevExpress.XtraGrid.GridControl lvInstances;
		DevExpress.XtraGrid.Views.Grid.GridView gridView11;
		DevExpress.XtraGrid.Columns.GridColumn colName;
		DevExpress.XtraGrid.Columns.GridColumn colInstance;
		DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
		DevExpress.XtraGrid.Columns.GridColumn colPrivateIp;
		DevExpress.XtraGrid.Columns.GridColumn colType;
		DevExpress.XtraGrid.Columns.GridColumn colState;
		DevExpress.XtraGrid.Columns.GridColumn colZone;
		DevExpress.XtraGrid.Columns.GridColumn colSecurityGrp;
		DevExpress.XtraGrid.Columns.GridColumn colKeyPairName;
		DevExpress.XtraGrid.Columns.GridColumn colPublicIp;
		DevExpress.XtraEditors.SimpleButton btnReboot;
		DevExpress.XtraEditors.SimpleButton btnRefresh;
		DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
		DevExpress.XtraEditors.SimpleButton btnLaunchNew;
		DevExpress.XtraLayout.LayoutControlGroup grpLaunch;
		DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
		DevExpress.XtraEditors.SimpleButton btnRefreshStores;
		DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
		DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
		DevExpress.XtraEditors.ComboBoxEdit cbExistingStoreNames;
		DevExpress.XtraLayout.LayoutControlGroup grpScaling;
		DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
		private DevExpress.XtraEditors.LabelControl lblInstanceCount;
		private DevExpress.XtraEditors.SpinEdit spinNewInstanceCount;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
		private DevExpress.XtraEditors.SimpleButton btnDelete;
		private DevExpress.XtraEditors.SimpleButton btnResize;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
		private System.Windows.Forms.Timer refreshTimer;
		DevExpress.XtraLayout.LayoutControlGroup pnlLaunchAndScale;
	}
}

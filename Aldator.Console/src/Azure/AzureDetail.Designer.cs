namespace Aldator.Console.Azure
{
    partial class AzureDetail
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.btnUpgrade = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancelUpgrade = new DevExpress.XtraEditors.SimpleButton();
            this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
            this.btnResize = new DevExpress.XtraEditors.SimpleButton();
            this.cbVMInstanceSize = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblInstanceCount = new DevExpress.XtraEditors.LabelControl();
            this.spinNewInstanceCount = new DevExpress.XtraEditors.SpinEdit();
            this.cbExistingStoreNames = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnRefreshStores = new DevExpress.XtraEditors.SimpleButton();
            this.btnLaunchNew = new DevExpress.XtraEditors.SimpleButton();
            this.btnReboot = new DevExpress.XtraEditors.SimpleButton();
            this.btnRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.azureConnectionPicker = new Aldator.Console.Azure.AzureConnectionPicker();
            this.lvInstances = new DevExpress.XtraGrid.GridControl();
            this.gridView11 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colDeployment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colResourceGroup = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLocation = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colInstance = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colState = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colVMSize = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPrivateIp = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPublicIp = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colVirtualNetwork = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSecurityGroup = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPublicDNS = new DevExpress.XtraGrid.Columns.GridColumn();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutAzureConnPicker = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.pnlLaunchAndScale = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.grpLaunch = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.grpScaling = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.grpUpgrade = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbVMInstanceSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinNewInstanceCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbExistingStoreNames.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvInstances)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAzureConnPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlLaunchAndScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpLaunch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpScaling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpUpgrade)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.btnUpgrade);
            this.layoutControl1.Controls.Add(this.btnCancelUpgrade);
            this.layoutControl1.Controls.Add(this.btnDelete);
            this.layoutControl1.Controls.Add(this.btnResize);
            this.layoutControl1.Controls.Add(this.cbVMInstanceSize);
            this.layoutControl1.Controls.Add(this.lblInstanceCount);
            this.layoutControl1.Controls.Add(this.spinNewInstanceCount);
            this.layoutControl1.Controls.Add(this.cbExistingStoreNames);
            this.layoutControl1.Controls.Add(this.btnRefreshStores);
            this.layoutControl1.Controls.Add(this.btnLaunchNew);
            this.layoutControl1.Controls.Add(this.btnReboot);
            this.layoutControl1.Controls.Add(this.btnRefresh);
            this.layoutControl1.Controls.Add(this.azureConnectionPicker);
            this.layoutControl1.Controls.Add(this.lvInstances);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(966, 186, 738, 1021);
            this.layoutControl1.OptionsItemText.TextAlignMode = DevExpress.XtraLayout.TextAlignMode.AlignInGroups;
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(634, 657);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.Location = new System.Drawing.Point(217, 623);
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new System.Drawing.Size(179, 28);
            this.btnUpgrade.StyleController = this.layoutControl1;
            this.btnUpgrade.TabIndex = 39;
            this.btnUpgrade.Text = "Upgrade";
            this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            // 
            // btnCancelUpgrade
            // 
            this.btnCancelUpgrade.Location = new System.Drawing.Point(32, 623);
            this.btnCancelUpgrade.Name = "btnCancelUpgrade";
            this.btnCancelUpgrade.Size = new System.Drawing.Size(179, 28);
            this.btnCancelUpgrade.StyleController = this.layoutControl1;
            this.btnCancelUpgrade.TabIndex = 40;
            this.btnCancelUpgrade.Text = "Cancel";
            this.btnCancelUpgrade.Click += new System.EventHandler(this.btnCancelUpgrade_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(217, 530);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(179, 28);
            this.btnDelete.StyleController = this.layoutControl1;
            this.btnDelete.TabIndex = 38;
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnResize
            // 
            this.btnResize.Location = new System.Drawing.Point(32, 530);
            this.btnResize.Name = "btnResize";
            this.btnResize.Size = new System.Drawing.Size(179, 28);
            this.btnResize.StyleController = this.layoutControl1;
            this.btnResize.TabIndex = 37;
            this.btnResize.Text = "Resize/Update";
            this.btnResize.Click += new System.EventHandler(this.btnResize_Click);
            // 
            // cbVMInstanceSize
            // 
            this.cbVMInstanceSize.Location = new System.Drawing.Point(176, 496);
            this.cbVMInstanceSize.Name = "cbVMInstanceSize";
            this.cbVMInstanceSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbVMInstanceSize.Size = new System.Drawing.Size(220, 28);
            this.cbVMInstanceSize.StyleController = this.layoutControl1;
            this.cbVMInstanceSize.TabIndex = 35;
            this.cbVMInstanceSize.Popup += new System.EventHandler(this.cbVMInstanceSize_Popup);
            this.cbVMInstanceSize.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.cbVMInstanceSize_CloseUp);
            // 
            // lblInstanceCount
            // 
            this.lblInstanceCount.Location = new System.Drawing.Point(291, 469);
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
            this.spinNewInstanceCount.Properties.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.spinNewInstanceCount_EditValueChanging);
            this.spinNewInstanceCount.Properties.IsFloatValue = false;
            this.spinNewInstanceCount.Properties.MaskSettings.Set("mask", "N00");
            this.spinNewInstanceCount.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spinNewInstanceCount.Size = new System.Drawing.Size(58, 28);
            this.spinNewInstanceCount.StyleController = this.layoutControl1;
            this.spinNewInstanceCount.TabIndex = 33;
            // 
            // cbExistingStoreNames
            // 
            this.cbExistingStoreNames.Location = new System.Drawing.Point(176, 428);
            this.cbExistingStoreNames.Name = "cbExistingStoreNames";
            this.cbExistingStoreNames.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbExistingStoreNames.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.cbExistingStoreNames_CloseUp);
            this.cbExistingStoreNames.Properties.Popup += new System.EventHandler(this.cbExistingStoreNames_Popup);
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
            this.btnReboot.Location = new System.Drawing.Point(217, 258);
            this.btnReboot.Name = "btnReboot";
            this.btnReboot.Size = new System.Drawing.Size(195, 28);
            this.btnReboot.StyleController = this.layoutControl1;
            this.btnReboot.TabIndex = 29;
            this.btnReboot.Text = "Reboot Selected";
            this.btnReboot.Click += new System.EventHandler(this.btnReboot_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(16, 258);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(195, 28);
            this.btnRefresh.StyleController = this.layoutControl1;
            this.btnRefresh.TabIndex = 28;
            this.btnRefresh.Text = "Refresh Instances";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // azureConnectionPicker
            // 
            this.azureConnectionPicker.ConsoleConfig = null;
            this.azureConnectionPicker.Location = new System.Drawing.Point(121, 16);
            this.azureConnectionPicker.Margin = new System.Windows.Forms.Padding(7);
            this.azureConnectionPicker.Name = "azureConnectionPicker";
            this.azureConnectionPicker.SelectedConnection = null;
            this.azureConnectionPicker.Size = new System.Drawing.Size(289, 24);
            this.azureConnectionPicker.TabIndex = 27;
            this.azureConnectionPicker.ConnectionSelected += new System.EventHandler<System.EventArgs>(this.azureConnectionPicker_ConnectionSelected);
            // 
            // lvInstances
            // 
            this.lvInstances.Location = new System.Drawing.Point(16, 46);
            this.lvInstances.MainView = this.gridView11;
            this.lvInstances.Name = "lvInstances";
            this.lvInstances.Size = new System.Drawing.Size(585, 206);
            this.lvInstances.TabIndex = 8;
            this.lvInstances.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView11});
            // 
            // gridView11
            // 
            this.gridView11.ColumnPanelRowHeight = 0;
            this.gridView11.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colDeployment,
            this.colResourceGroup,
            this.colLocation,
            this.colInstance,
            this.colState,
            this.colVMSize,
            this.colPrivateIp,
            this.colPublicIp,
            this.colVirtualNetwork,
            this.colSecurityGroup,
            this.colPublicDNS});
            this.gridView11.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView11.FooterPanelHeight = 0;
            this.gridView11.GridControl = this.lvInstances;
            this.gridView11.GroupRowHeight = 0;
            this.gridView11.LevelIndent = 0;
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
            this.gridView11.PreviewIndent = 0;
            this.gridView11.RowHeight = 0;
            this.gridView11.ViewCaptionHeight = 0;
            this.gridView11.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridView11_PopupMenuShowing);
            // 
            // colDeployment
            // 
            this.colDeployment.Caption = "Store Name";
            this.colDeployment.FieldName = "StoreName";
            this.colDeployment.Name = "colDeployment";
            this.colDeployment.OptionsColumn.AllowEdit = false;
            this.colDeployment.Visible = true;
            this.colDeployment.VisibleIndex = 0;
            // 
            // colResourceGroup
            // 
            this.colResourceGroup.Caption = "Resource Group";
            this.colResourceGroup.FieldName = "ResourceGroup";
            this.colResourceGroup.Name = "colResourceGroup";
            this.colResourceGroup.OptionsColumn.AllowEdit = false;
            this.colResourceGroup.Visible = true;
            this.colResourceGroup.VisibleIndex = 1;
            // 
            // colLocation
            // 
            this.colLocation.Caption = "Location";
            this.colLocation.FieldName = "Location";
            this.colLocation.Name = "colLocation";
            this.colLocation.OptionsColumn.AllowEdit = false;
            this.colLocation.Visible = true;
            this.colLocation.VisibleIndex = 2;
            // 
            // colInstance
            // 
            this.colInstance.AppearanceCell.Options.UseTextOptions = true;
            this.colInstance.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colInstance.Caption = "Instance ID";
            this.colInstance.FieldName = "InstanceId";
            this.colInstance.Name = "colInstance";
            this.colInstance.OptionsColumn.AllowEdit = false;
            this.colInstance.Visible = true;
            this.colInstance.VisibleIndex = 3;
            // 
            // colState
            // 
            this.colState.Caption = "Status";
            this.colState.FieldName = "Status";
            this.colState.Name = "colState";
            this.colState.OptionsColumn.AllowEdit = false;
            this.colState.Visible = true;
            this.colState.VisibleIndex = 4;
            // 
            // colVMSize
            // 
            this.colVMSize.Caption = "VM Size";
            this.colVMSize.FieldName = "VMSize";
            this.colVMSize.Name = "colVMSize";
            this.colVMSize.OptionsColumn.AllowFocus = false;
            this.colVMSize.Visible = true;
            this.colVMSize.VisibleIndex = 5;
            // 
            // colPrivateIp
            // 
            this.colPrivateIp.Caption = "Private IP";
            this.colPrivateIp.FieldName = "PrivateIP";
            this.colPrivateIp.Name = "colPrivateIp";
            this.colPrivateIp.OptionsColumn.AllowEdit = false;
            this.colPrivateIp.Visible = true;
            this.colPrivateIp.VisibleIndex = 6;
            // 
            // colPublicIp
            // 
            this.colPublicIp.Caption = "Public IP";
            this.colPublicIp.FieldName = "PublicIP";
            this.colPublicIp.Name = "colPublicIp";
            this.colPublicIp.OptionsColumn.AllowEdit = false;
            this.colPublicIp.Visible = true;
            this.colPublicIp.VisibleIndex = 7;
            // 
            // colVirtualNetwork
            // 
            this.colVirtualNetwork.Caption = "Virtual Network";
            this.colVirtualNetwork.FieldName = "VirtualNetwork";
            this.colVirtualNetwork.Name = "colVirtualNetwork";
            this.colVirtualNetwork.OptionsColumn.AllowEdit = false;
            this.colVirtualNetwork.Visible = true;
            this.colVirtualNetwork.VisibleIndex = 9;
            // 
            // colSecurityGroup
            // 
            this.colSecurityGroup.Caption = "Security Group";
            this.colSecurityGroup.FieldName = "SecurityGroup";
            this.colSecurityGroup.Name = "colSecurityGroup";
            this.colSecurityGroup.OptionsColumn.AllowEdit = false;
            this.colSecurityGroup.Visible = true;
            this.colSecurityGroup.VisibleIndex = 10;
            // 
            // colPublicDNS
            // 
            this.colPublicDNS.Caption = "Public DNS Name";
            this.colPublicDNS.FieldName = "PublicDNS";
            this.colPublicDNS.Name = "colPublicDNS";
            this.colPublicDNS.OptionsColumn.AllowEdit = false;
            this.colPublicDNS.Visible = true;
            this.colPublicDNS.VisibleIndex = 8;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutAzureConnPicker,
            this.emptySpaceItem1,
            this.emptySpaceItem2,
            this.layoutControlItem5,
            this.pnlLaunchAndScale,
            this.emptySpaceItem4});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(617, 693);
            this.Root.TextVisible = false;
            // 
            // layoutAzureConnPicker
            // 
            this.layoutAzureConnPicker.Control = this.azureConnectionPicker;
            this.layoutAzureConnPicker.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutAzureConnPicker.CustomizationFormText = "Azure Connection:";
            this.layoutAzureConnPicker.Location = new System.Drawing.Point(0, 0);
            this.layoutAzureConnPicker.MaxSize = new System.Drawing.Size(400, 30);
            this.layoutAzureConnPicker.MinSize = new System.Drawing.Size(400, 30);
            this.layoutAzureConnPicker.Name = "layoutAzureConnPicker";
            this.layoutAzureConnPicker.Size = new System.Drawing.Size(400, 30);
            this.layoutAzureConnPicker.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutAzureConnPicker.Text = "Azure Connection:";
            this.layoutAzureConnPicker.TextSize = new System.Drawing.Size(89, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 657);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(591, 10);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(400, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(191, 30);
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
            this.layoutControlItem5.Size = new System.Drawing.Size(591, 212);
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
            this.grpLaunch,
            this.grpScaling,
            this.grpUpgrade});
            this.pnlLaunchAndScale.Location = new System.Drawing.Point(0, 242);
            this.pnlLaunchAndScale.Name = "pnlLaunchAndScale";
            this.pnlLaunchAndScale.Size = new System.Drawing.Size(402, 415);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnRefresh;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(201, 34);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(201, 34);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(201, 34);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnReboot;
            this.layoutControlItem2.Location = new System.Drawing.Point(201, 0);
            this.layoutControlItem2.MaxSize = new System.Drawing.Size(201, 34);
            this.layoutControlItem2.MinSize = new System.Drawing.Size(201, 34);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(201, 34);
            this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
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
            this.layoutControlItem9,
            this.layoutControlItem11,
            this.layoutControlItem12});
            this.grpScaling.Location = new System.Drawing.Point(0, 127);
            this.grpScaling.Name = "grpScaling";
            this.grpScaling.Size = new System.Drawing.Size(402, 195);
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
            this.layoutControlItem7.Size = new System.Drawing.Size(208, 34);
            this.layoutControlItem7.Text = "New Number of Instances:";
            this.layoutControlItem7.TextSize = new System.Drawing.Size(128, 13);
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.layoutControlItem8.Control = this.lblInstanceCount;
            this.layoutControlItem8.Location = new System.Drawing.Point(208, 34);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 0, 0, 0);
            this.layoutControlItem8.Size = new System.Drawing.Size(61, 34);
            this.layoutControlItem8.Text = "Current:";
            this.layoutControlItem8.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.layoutControlItem8.TextSize = new System.Drawing.Size(41, 13);
            this.layoutControlItem8.TextToControlDistance = 5;
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(269, 34);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(101, 34);
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.cbVMInstanceSize;
            this.layoutControlItem9.CustomizationFormText = "VM Instance Size:";
            this.layoutControlItem9.Location = new System.Drawing.Point(0, 68);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.Size = new System.Drawing.Size(370, 34);
            this.layoutControlItem9.Text = "VM Instance Size:";
            this.layoutControlItem9.TextSize = new System.Drawing.Size(128, 13);
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.btnResize;
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 102);
            this.layoutControlItem11.MaxSize = new System.Drawing.Size(185, 34);
            this.layoutControlItem11.MinSize = new System.Drawing.Size(155, 34);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(185, 34);
            this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem11.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.btnDelete;
            this.layoutControlItem12.Location = new System.Drawing.Point(185, 102);
            this.layoutControlItem12.MaxSize = new System.Drawing.Size(185, 34);
            this.layoutControlItem12.MinSize = new System.Drawing.Size(155, 34);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Size = new System.Drawing.Size(185, 34);
            this.layoutControlItem12.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem12.TextVisible = false;
            // 
            // grpUpgrade
            // 
            this.grpUpgrade.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem13,
            this.layoutControlItem10});
            this.grpUpgrade.Location = new System.Drawing.Point(0, 322);
            this.grpUpgrade.Name = "grpUpgrade";
            this.grpUpgrade.Size = new System.Drawing.Size(402, 93);
            this.grpUpgrade.Text = "AldaTor Group Rolling Upgrade";
            // 
            // layoutControlItem13
            // 
            this.layoutControlItem13.Control = this.btnUpgrade;
            this.layoutControlItem13.Location = new System.Drawing.Point(185, 0);
            this.layoutControlItem13.MaxSize = new System.Drawing.Size(185, 34);
            this.layoutControlItem13.MinSize = new System.Drawing.Size(185, 34);
            this.layoutControlItem13.Name = "layoutControlItem13";
            this.layoutControlItem13.Size = new System.Drawing.Size(185, 34);
            this.layoutControlItem13.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem13.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem13.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.btnCancelUpgrade;
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem10.MaxSize = new System.Drawing.Size(185, 34);
            this.layoutControlItem10.MinSize = new System.Drawing.Size(185, 34);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(185, 34);
            this.layoutControlItem10.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem10.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(402, 242);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(189, 415);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 3000;
            this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
            // 
            // AzureDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Margin = new System.Windows.Forms.Padding(8);
            this.Name = "AzureDetail";
            this.Size = new System.Drawing.Size(634, 657);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbVMInstanceSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinNewInstanceCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbExistingStoreNames.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvInstances)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutAzureConnPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlLaunchAndScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpLaunch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpScaling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpUpgrade)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private Azure.AzureConnectionPicker azureConnectionPicker;
        private DevExpress.XtraLayout.LayoutControlItem layoutAzureConnPicker;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraGrid.GridControl lvInstances;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView11;
        private DevExpress.XtraGrid.Columns.GridColumn colDeployment;
        private DevExpress.XtraGrid.Columns.GridColumn colInstance;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraGrid.Columns.GridColumn colPrivateIp;
        private DevExpress.XtraGrid.Columns.GridColumn colVMSize;
        private DevExpress.XtraGrid.Columns.GridColumn colState;
        private DevExpress.XtraGrid.Columns.GridColumn colVirtualNetwork;
        private DevExpress.XtraGrid.Columns.GridColumn colSecurityGroup;
        private DevExpress.XtraGrid.Columns.GridColumn colLocation;
        private DevExpress.XtraGrid.Columns.GridColumn colPublicDNS;
        private DevExpress.XtraGrid.Columns.GridColumn colPublicIp;
        private DevExpress.XtraEditors.SimpleButton btnReboot;
        private DevExpress.XtraEditors.SimpleButton btnRefresh;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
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
        private DevExpress.XtraEditors.ComboBoxEdit cbVMInstanceSize;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraEditors.SimpleButton btnDelete;
        private DevExpress.XtraEditors.SimpleButton btnResize;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private System.Windows.Forms.Timer refreshTimer;
        private DevExpress.XtraLayout.LayoutControlGroup pnlLaunchAndScale;
        private DevExpress.XtraEditors.SimpleButton btnUpgrade;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.LayoutControlGroup grpUpgrade;
        private DevExpress.XtraGrid.Columns.GridColumn colResourceGroup;
        private DevExpress.XtraEditors.SimpleButton btnCancelUpgrade;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
    }
}

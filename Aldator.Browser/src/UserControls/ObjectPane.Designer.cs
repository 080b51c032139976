namespace Aldator.Browser.UserControls
{
    partial class ObjectPane
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.tabSydavanInfo = new DevExpress.XtraTab.XtraTabPage();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.lbParents = new DevExpress.XtraEditors.ListBoxControl();
            this.txtUpdateTime = new DevExpress.XtraEditors.TextEdit();
            this.txtCreateTime = new DevExpress.XtraEditors.TextEdit();
            this.txtIsProxy = new DevExpress.XtraEditors.TextEdit();
            this.txtGeosCoherencyInterval = new DevExpress.XtraEditors.TextEdit();
            this.txtGeosCoherencyPolicy = new DevExpress.XtraEditors.TextEdit();
            this.txtGeosPullPolicy = new DevExpress.XtraEditors.TextEdit();
            this.txtBackingStoreInterval = new DevExpress.XtraEditors.TextEdit();
            this.txtPreemptPriority = new DevExpress.XtraEditors.TextEdit();
            this.txtReplAllowed = new DevExpress.XtraEditors.TextEdit();
            this.txtTimeoutType = new DevExpress.XtraEditors.TextEdit();
            this.txtTimeout = new DevExpress.XtraEditors.TextEdit();
            this.txtBackingStoreMode = new DevExpress.XtraEditors.TextEdit();
            this.txtKey = new DevExpress.XtraEditors.TextEdit();
            this.txtSize = new DevExpress.XtraEditors.TextEdit();
            this.txtId = new DevExpress.XtraEditors.TextEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlBackStoreMode = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem14 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem15 = new DevExpress.XtraLayout.LayoutControlItem();
            this.tabObjInfo = new DevExpress.XtraTab.XtraTabPage();
            this.objectTreeView = new ObjectTreeView();
            this.txtError = new DevExpress.XtraEditors.MemoEdit();
            this.tabBinary = new DevExpress.XtraTab.XtraTabPage();
            this._byteViewerCtl = new Be.Windows.Forms.HexBox();
            this.txtReadCount = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlItem16 = new DevExpress.XtraLayout.LayoutControlItem();
            this.txtUpdateCount = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlItem17 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.tabSydavanInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbParents)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUpdateTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreateTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIsProxy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGeosCoherencyInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGeosCoherencyPolicy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGeosPullPolicy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBackingStoreInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPreemptPriority.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReplAllowed.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTimeoutType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTimeout.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBackingStoreMode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtKey.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlBackStoreMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).BeginInit();
            this.tabObjInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtError.Properties)).BeginInit();
            this.tabBinary.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtReadCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUpdateCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem17)).BeginInit();
            this.SuspendLayout();
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.tabSydavanInfo;
            this.xtraTabControl1.Size = new System.Drawing.Size(577, 771);
            this.xtraTabControl1.TabIndex = 0;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabSydavanInfo,
            this.tabObjInfo,
            this.tabBinary});
            // 
            // tabSydavanInfo
            // 
            this.tabSydavanInfo.Controls.Add(this.layoutControl1);
            this.tabSydavanInfo.Name = "tabSydavanInfo";
            this.tabSydavanInfo.Size = new System.Drawing.Size(575, 740);
            this.tabSydavanInfo.Text = "SYDAVAN Info";
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.txtUpdateCount);
            this.layoutControl1.Controls.Add(this.txtReadCount);
            this.layoutControl1.Controls.Add(this.lbParents);
            this.layoutControl1.Controls.Add(this.txtUpdateTime);
            this.layoutControl1.Controls.Add(this.txtCreateTime);
            this.layoutControl1.Controls.Add(this.txtIsProxy);
            this.layoutControl1.Controls.Add(this.txtGeosCoherencyInterval);
            this.layoutControl1.Controls.Add(this.txtGeosCoherencyPolicy);
            this.layoutControl1.Controls.Add(this.txtGeosPullPolicy);
            this.layoutControl1.Controls.Add(this.txtBackingStoreInterval);
            this.layoutControl1.Controls.Add(this.txtPreemptPriority);
            this.layoutControl1.Controls.Add(this.txtReplAllowed);
            this.layoutControl1.Controls.Add(this.txtTimeoutType);
            this.layoutControl1.Controls.Add(this.txtTimeout);
            this.layoutControl1.Controls.Add(this.txtBackingStoreMode);
            this.layoutControl1.Controls.Add(this.txtKey);
            this.layoutControl1.Controls.Add(this.txtSize);
            this.layoutControl1.Controls.Add(this.txtId);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(880, 342, 1086, 879);
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(575, 740);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // lbParents
            // 
            this.lbParents.Location = new System.Drawing.Point(16, 618);
            this.lbParents.Name = "lbParents";
            this.lbParents.Size = new System.Drawing.Size(543, 85);
            this.lbParents.StyleController = this.layoutControl1;
            this.lbParents.TabIndex = 19;
            // 
            // txtUpdateTime
            // 
            this.txtUpdateTime.Location = new System.Drawing.Point(172, 492);
            this.txtUpdateTime.Name = "txtUpdateTime";
            this.txtUpdateTime.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtUpdateTime.Properties.ReadOnly = true;
            this.txtUpdateTime.Size = new System.Drawing.Size(387, 28);
            this.txtUpdateTime.StyleController = this.layoutControl1;
            this.txtUpdateTime.TabIndex = 18;
            // 
            // txtCreateTime
            // 
            this.txtCreateTime.Location = new System.Drawing.Point(172, 458);
            this.txtCreateTime.Name = "txtCreateTime";
            this.txtCreateTime.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreateTime.Properties.ReadOnly = true;
            this.txtCreateTime.Size = new System.Drawing.Size(387, 28);
            this.txtCreateTime.StyleController = this.layoutControl1;
            this.txtCreateTime.TabIndex = 17;
            // 
            // txtIsProxy
            // 
            this.txtIsProxy.Location = new System.Drawing.Point(172, 424);
            this.txtIsProxy.Name = "txtIsProxy";
            this.txtIsProxy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIsProxy.Properties.ReadOnly = true;
            this.txtIsProxy.Size = new System.Drawing.Size(387, 28);
            this.txtIsProxy.StyleController = this.layoutControl1;
            this.txtIsProxy.TabIndex = 16;
            // 
            // txtGeosCoherencyInterval
            // 
            this.txtGeosCoherencyInterval.Location = new System.Drawing.Point(172, 390);
            this.txtGeosCoherencyInterval.Name = "txtGeosCoherencyInterval";
            this.txtGeosCoherencyInterval.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtGeosCoherencyInterval.Properties.ReadOnly = true;
            this.txtGeosCoherencyInterval.Size = new System.Drawing.Size(387, 28);
            this.txtGeosCoherencyInterval.StyleController = this.layoutControl1;
            this.txtGeosCoherencyInterval.TabIndex = 15;
            // 
            // txtGeosCoherencyPolicy
            // 
            this.txtGeosCoherencyPolicy.Location = new System.Drawing.Point(172, 356);
            this.txtGeosCoherencyPolicy.Name = "txtGeosCoherencyPolicy";
            this.txtGeosCoherencyPolicy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtGeosCoherencyPolicy.Properties.ReadOnly = true;
            this.txtGeosCoherencyPolicy.Size = new System.Drawing.Size(387, 28);
            this.txtGeosCoherencyPolicy.StyleController = this.layoutControl1;
            this.txtGeosCoherencyPolicy.TabIndex = 14;
            // 
            // txtGeosPullPolicy
            // 
            this.txtGeosPullPolicy.Location = new System.Drawing.Point(172, 322);
            this.txtGeosPullPolicy.Name = "txtGeosPullPolicy";
            this.txtGeosPullPolicy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtGeosPullPolicy.Properties.ReadOnly = true;
            this.txtGeosPullPolicy.Size = new System.Drawing.Size(387, 28);
            this.txtGeosPullPolicy.StyleController = this.layoutControl1;
            this.txtGeosPullPolicy.TabIndex = 13;
            // 
            // txtBackingStoreInterval
            // 
            this.txtBackingStoreInterval.Location = new System.Drawing.Point(172, 288);
            this.txtBackingStoreInterval.Name = "txtBackingStoreInterval";
            this.txtBackingStoreInterval.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtBackingStoreInterval.Properties.ReadOnly = true;
            this.txtBackingStoreInterval.Size = new System.Drawing.Size(387, 28);
            this.txtBackingStoreInterval.StyleController = this.layoutControl1;
            this.txtBackingStoreInterval.TabIndex = 12;
            // 
            // txtPreemptPriority
            // 
            this.txtPreemptPriority.Location = new System.Drawing.Point(172, 220);
            this.txtPreemptPriority.Name = "txtPreemptPriority";
            this.txtPreemptPriority.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtPreemptPriority.Properties.ReadOnly = true;
            this.txtPreemptPriority.Size = new System.Drawing.Size(387, 28);
            this.txtPreemptPriority.StyleController = this.layoutControl1;
            this.txtPreemptPriority.TabIndex = 11;
            // 
            // txtReplAllowed
            // 
            this.txtReplAllowed.Location = new System.Drawing.Point(172, 186);
            this.txtReplAllowed.Name = "txtReplAllowed";
            this.txtReplAllowed.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtReplAllowed.Properties.ReadOnly = true;
            this.txtReplAllowed.Size = new System.Drawing.Size(387, 28);
            this.txtReplAllowed.StyleController = this.layoutControl1;
            this.txtReplAllowed.TabIndex = 10;
            // 
            // txtTimeoutType
            // 
            this.txtTimeoutType.Location = new System.Drawing.Point(172, 152);
            this.txtTimeoutType.Name = "txtTimeoutType";
            this.txtTimeoutType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtTimeoutType.Properties.ReadOnly = true;
            this.txtTimeoutType.Size = new System.Drawing.Size(387, 28);
            this.txtTimeoutType.StyleController = this.layoutControl1;
            this.txtTimeoutType.TabIndex = 9;
            // 
            // txtTimeout
            // 
            this.txtTimeout.Location = new System.Drawing.Point(172, 118);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtTimeout.Properties.ReadOnly = true;
            this.txtTimeout.Size = new System.Drawing.Size(387, 28);
            this.txtTimeout.StyleController = this.layoutControl1;
            this.txtTimeout.TabIndex = 8;
            // 
            // txtBackingStoreMode
            // 
            this.txtBackingStoreMode.Location = new System.Drawing.Point(172, 254);
            this.txtBackingStoreMode.Name = "txtBackingStoreMode";
            this.txtBackingStoreMode.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtBackingStoreMode.Properties.ReadOnly = true;
            this.txtBackingStoreMode.Size = new System.Drawing.Size(387, 28);
            this.txtBackingStoreMode.StyleController = this.layoutControl1;
            this.txtBackingStoreMode.TabIndex = 7;
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(172, 50);
            this.txtKey.Name = "txtKey";
            this.txtKey.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtKey.Properties.ReadOnly = true;
            this.txtKey.Size = new System.Drawing.Size(387, 28);
            this.txtKey.StyleController = this.layoutControl1;
            this.txtKey.TabIndex = 6;
            // 
            // txtSize
            // 
            this.txtSize.Location = new System.Drawing.Point(172, 84);
            this.txtSize.Name = "txtSize";
            this.txtSize.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtSize.Properties.ReadOnly = true;
            this.txtSize.Size = new System.Drawing.Size(387, 28);
            this.txtSize.StyleController = this.layoutControl1;
            this.txtSize.TabIndex = 5;
            // 
            // txtId
            // 
            this.txtId.Location = new System.Drawing.Point(172, 16);
            this.txtId.Name = "txtId";
            this.txtId.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtId.Properties.ReadOnly = true;
            this.txtId.Size = new System.Drawing.Size(387, 28);
            this.txtId.StyleController = this.layoutControl1;
            this.txtId.TabIndex = 4;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.emptySpaceItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItem7,
            this.layoutControlItem8,
            this.layoutControlBackStoreMode,
            this.layoutControlItem4,
            this.layoutControlItem9,
            this.layoutControlItem10,
            this.layoutControlItem11,
            this.layoutControlItem12,
            this.layoutControlItem13,
            this.layoutControlItem14,
            this.layoutControlItem15,
            this.layoutControlItem16,
            this.layoutControlItem17});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(575, 740);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.txtId;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem1.Text = "ID";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(140, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 693);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(549, 21);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.txtSize;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 68);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem2.Text = "Size";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.txtKey;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 34);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem3.Text = "Key";
            this.layoutControlItem3.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.txtTimeout;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 102);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem5.Text = "Timeout";
            this.layoutControlItem5.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.txtTimeoutType;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 136);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem6.Text = "Timeout Type";
            this.layoutControlItem6.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.txtReplAllowed;
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 170);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem7.Text = "Push Replication Allowed";
            this.layoutControlItem7.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.txtPreemptPriority;
            this.layoutControlItem8.Location = new System.Drawing.Point(0, 204);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem8.Text = "Preemption Priority";
            this.layoutControlItem8.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlBackStoreMode
            // 
            this.layoutControlBackStoreMode.Control = this.txtBackingStoreMode;
            this.layoutControlBackStoreMode.Location = new System.Drawing.Point(0, 238);
            this.layoutControlBackStoreMode.Name = "layoutControlBackStoreMode";
            this.layoutControlBackStoreMode.Size = new System.Drawing.Size(549, 34);
            this.layoutControlBackStoreMode.Text = "Backing Store Mode";
            this.layoutControlBackStoreMode.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.txtBackingStoreInterval;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 272);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem4.Text = "Backing Store Interval";
            this.layoutControlItem4.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.txtGeosPullPolicy;
            this.layoutControlItem9.Location = new System.Drawing.Point(0, 306);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem9.Text = "Geos Remote Access Allowed";
            this.layoutControlItem9.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.txtGeosCoherencyPolicy;
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 340);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem10.Text = "Geos Coherency Policy";
            this.layoutControlItem10.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.txtGeosCoherencyInterval;
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 374);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem11.Text = "Coherency Interval";
            this.layoutControlItem11.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.txtIsProxy;
            this.layoutControlItem12.Location = new System.Drawing.Point(0, 408);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem12.Text = "GeoServer Proxy";
            this.layoutControlItem12.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem13
            // 
            this.layoutControlItem13.Control = this.txtCreateTime;
            this.layoutControlItem13.Location = new System.Drawing.Point(0, 442);
            this.layoutControlItem13.Name = "layoutControlItem13";
            this.layoutControlItem13.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem13.Text = "Create Time";
            this.layoutControlItem13.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem14
            // 
            this.layoutControlItem14.Control = this.txtUpdateTime;
            this.layoutControlItem14.Location = new System.Drawing.Point(0, 476);
            this.layoutControlItem14.Name = "layoutControlItem14";
            this.layoutControlItem14.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem14.Text = "Update Time";
            this.layoutControlItem14.TextSize = new System.Drawing.Size(140, 13);
            // 
            // layoutControlItem15
            // 
            this.layoutControlItem15.Control = this.lbParents;
            this.layoutControlItem15.Location = new System.Drawing.Point(0, 578);
            this.layoutControlItem15.MinSize = new System.Drawing.Size(146, 115);
            this.layoutControlItem15.Name = "layoutControlItem15";
            this.layoutControlItem15.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 8, 3);
            this.layoutControlItem15.Size = new System.Drawing.Size(549, 115);
            this.layoutControlItem15.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem15.Text = "Parents";
            this.layoutControlItem15.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem15.TextSize = new System.Drawing.Size(140, 13);
            // 
            // tabObjInfo
            // 
            this.tabObjInfo.Controls.Add(this.objectTreeView);
            this.tabObjInfo.Controls.Add(this.txtError);
            this.tabObjInfo.Name = "tabObjInfo";
            this.tabObjInfo.Size = new System.Drawing.Size(575, 740);
            this.tabObjInfo.Text = "Object Info";
            // 
            // objectTreeView
            // 
            this.objectTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectTreeView.Location = new System.Drawing.Point(0, 0);
            this.objectTreeView.Name = "objectTreeView";
            this.objectTreeView.Size = new System.Drawing.Size(575, 740);
            this.objectTreeView.TabIndex = 0;
            // 
            // txtError
            // 
            this.txtError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtError.Location = new System.Drawing.Point(0, 0);
            this.txtError.Name = "txtError";
            this.txtError.Properties.ReadOnly = true;
            this.txtError.Size = new System.Drawing.Size(575, 740);
            this.txtError.TabIndex = 1;
            // 
            // tabBinary
            // 
            this.tabBinary.Controls.Add(this._byteViewerCtl);
            this.tabBinary.Name = "tabBinary";
            this.tabBinary.Size = new System.Drawing.Size(575, 740);
            this.tabBinary.Text = "Contents";
            // 
            // _byteViewerCtl
            // 
            this._byteViewerCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._byteViewerCtl.Appearance.Font = new System.Drawing.Font("Consolas", 10F);
            this._byteViewerCtl.Appearance.Options.UseBackColor = true;
            this._byteViewerCtl.Appearance.Options.UseFont = true;
            ((System.Windows.Forms.UserControl)this._byteViewerCtl).BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._byteViewerCtl.ColumnInfoVisible = true;
            this._byteViewerCtl.LineInfoVisible = true;
            this._byteViewerCtl.Location = new System.Drawing.Point(10, 10);
            this._byteViewerCtl.Name = "_byteViewerCtl";
            this._byteViewerCtl.ReadOnly = true;
            this._byteViewerCtl.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this._byteViewerCtl.ShadowSelectionColor = System.Drawing.Color.FromArgb(100, 60, 188, 255);
            this._byteViewerCtl.Size = new System.Drawing.Size(554, 719);
            this._byteViewerCtl.StringViewVisible = true;
            this._byteViewerCtl.TabIndex = 0;
            this._byteViewerCtl.UseFixedBytesPerLine = true;
            this._byteViewerCtl.VScrollBarVisible = true;
            // 
            // txtReadCount
            // 
            this.txtReadCount.Location = new System.Drawing.Point(172, 526);
            this.txtReadCount.Name = "txtReadCount";
            this.txtReadCount.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtReadCount.Properties.ReadOnly = true;
            this.txtReadCount.Size = new System.Drawing.Size(387, 28);
            this.txtReadCount.StyleController = this.layoutControl1;
            this.txtReadCount.TabIndex = 20;
            // 
            // layoutControlItem16
            // 
            this.layoutControlItem16.Control = this.txtReadCount;
            this.layoutControlItem16.Location = new System.Drawing.Point(0, 510);
            this.layoutControlItem16.Name = "layoutControlItem16";
            this.layoutControlItem16.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem16.Text = "Read Count";
            this.layoutControlItem16.TextSize = new System.Drawing.Size(140, 13);
            // 
            // txtUpdateCount
            // 
            this.txtUpdateCount.Location = new System.Drawing.Point(172, 560);
            this.txtUpdateCount.Name = "txtUpdateCount";
            this.txtUpdateCount.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtUpdateCount.Properties.ReadOnly = true;
            this.txtUpdateCount.Size = new System.Drawing.Size(387, 28);
            this.txtUpdateCount.StyleController = this.layoutControl1;
            this.txtUpdateCount.TabIndex = 21;
            // 
            // layoutControlItem17
            // 
            this.layoutControlItem17.Control = this.txtUpdateCount;
            this.layoutControlItem17.Location = new System.Drawing.Point(0, 544);
            this.layoutControlItem17.Name = "layoutControlItem17";
            this.layoutControlItem17.Size = new System.Drawing.Size(549, 34);
            this.layoutControlItem17.Text = "Update Count";
            this.layoutControlItem17.TextSize = new System.Drawing.Size(140, 13);
            // 
            // ObjectPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.xtraTabControl1);
            this.Name = "ObjectPane";
            this.Size = new System.Drawing.Size(577, 771);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.tabSydavanInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbParents)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUpdateTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreateTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIsProxy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGeosCoherencyInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGeosCoherencyPolicy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGeosPullPolicy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBackingStoreInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPreemptPriority.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReplAllowed.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTimeoutType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTimeout.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBackingStoreMode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtKey.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlBackStoreMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).EndInit();
            this.tabObjInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtError.Properties)).EndInit();
            this.tabBinary.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtReadCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUpdateCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem17)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage tabSydavanInfo;
        private DevExpress.XtraTab.XtraTabPage tabObjInfo;
        private DevExpress.XtraTab.XtraTabPage tabBinary;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.TextEdit txtSize;
        private DevExpress.XtraEditors.TextEdit txtId;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.TextEdit txtPreemptPriority;
        private DevExpress.XtraEditors.TextEdit txtReplAllowed;
        private DevExpress.XtraEditors.TextEdit txtTimeoutType;
        private DevExpress.XtraEditors.TextEdit txtTimeout;
        private DevExpress.XtraEditors.TextEdit txtBackingStoreMode;
        private DevExpress.XtraEditors.TextEdit txtKey;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlBackStoreMode;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraEditors.TextEdit txtBackingStoreInterval;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraEditors.TextEdit txtGeosPullPolicy;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraEditors.TextEdit txtGeosCoherencyPolicy;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraEditors.TextEdit txtUpdateTime;
        private DevExpress.XtraEditors.TextEdit txtCreateTime;
        private DevExpress.XtraEditors.TextEdit txtIsProxy;
        private DevExpress.XtraEditors.TextEdit txtGeosCoherencyInterval;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem14;
        private DevExpress.XtraEditors.MemoEdit txtError;
        private ObjectTreeView objectTreeView;
        private Be.Windows.Forms.HexBox _byteViewerCtl;
        private DevExpress.XtraEditors.ListBoxControl lbParents;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem15;
        private DevExpress.XtraEditors.TextEdit txtUpdateCount;
        private DevExpress.XtraEditors.TextEdit txtReadCount;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem16;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem17;
    }
}

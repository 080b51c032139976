using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DotNetBrowser
{
	/// <summary>
	/// Summary description for frmMain.
	/// </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
      // WinXP : expand/collapse TreeView buttons don't show with XP Visual Styles.
      // This is a workaround that will fix the issue.
      [DllImport("uxtheme.dll",CharSet=CharSet.Unicode)] 
      internal extern static int SetWindowTheme(
         IntPtr hWnd, string pszSubAppName, string 
         pszSubIdList);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

      private StatusStrip statusStrip1;
      private ToolStripMenuItem fileToolStripMenuItem;
      private ToolStripMenuItem exitToolStripMenuItem;
      private ToolStripMenuItem editToolStripMenuItem;
      private ToolStripMenuItem mnuFind;
      private ToolStripMenuItem mnuCopy;
      private ToolStripMenuItem toolsToolStripMenuItem;
      private ToolStripMenuItem viewToolStripMenuItem;
      public ToolStripMenuItem objectInspectionToolStripMenuItem;
      private ToolStripMenuItem helpToolStripMenuItem;
      private ToolStripMenuItem helpContentsToolStripMenuItem;
      private ToolStripMenuItem aboutToolStripMenuItem;
      private MenuStrip menuStrip1;
      private DevExpress.XtraBars.Docking.DockManager dockManager1;
      private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
      private DevExpress.XtraBars.Docking.DockPanel dockApps;
      private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
      private DevExpress.XtraBars.Docking.DockPanel dockObjectList;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer1;
      private DotNetBrowser.UserControls.ObjectList objectList;
      public System.Windows.Forms.Panel pnlDetail;
      private ToolStripStatusLabel lblCount;
      private DotNetBrowser.UserControls.AppList appList;
      private ToolStripMenuItem defaultDeserializationToolStripMenuItem;
      private ToolStripMenuItem clearStoreToolStripMenuItem;
      private ToolStripMenuItem viewToolStripMenuItem1;
      public ToolStripMenuItem mnuHideEmpty;
      private DevExpress.XtraBars.Docking.DockPanel dockLoadedAssemblies;
      private DevExpress.XtraBars.Docking.ControlContainer controlContainer2;
      private DotNetBrowser.UserControls.AssemblyManager assemblyManager;
      private DevExpress.XtraBars.Docking.AutoHideContainer hideContainerRight;
      private ToolStripMenuItem mnuAssemblies;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
         this.statusStrip1 = new System.Windows.Forms.StatusStrip();
         this.lblCount = new System.Windows.Forms.ToolStripStatusLabel();
         this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.mnuFind = new System.Windows.Forms.ToolStripMenuItem();
         this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
         this.clearStoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.defaultDeserializationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.mnuAssemblies = new System.Windows.Forms.ToolStripMenuItem();
         this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.objectInspectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.helpContentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.menuStrip1 = new System.Windows.Forms.MenuStrip();
         this.viewToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
         this.mnuHideEmpty = new System.Windows.Forms.ToolStripMenuItem();
         this.dockManager1 = new DevExpress.XtraBars.Docking.DockManager(this.components);
         this.hideContainerRight = new DevExpress.XtraBars.Docking.AutoHideContainer();
         this.dockLoadedAssemblies = new DevExpress.XtraBars.Docking.DockPanel();
         this.controlContainer2 = new DevExpress.XtraBars.Docking.ControlContainer();
         this.assemblyManager = new DotNetBrowser.UserControls.AssemblyManager();
         this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
         this.dockObjectList = new DevExpress.XtraBars.Docking.DockPanel();
         this.controlContainer1 = new DevExpress.XtraBars.Docking.ControlContainer();
         this.objectList = new DotNetBrowser.UserControls.ObjectList();
         this.dockApps = new DevExpress.XtraBars.Docking.DockPanel();
         this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
         this.appList = new DotNetBrowser.UserControls.AppList();
         this.pnlDetail = new System.Windows.Forms.Panel();
         this.statusStrip1.SuspendLayout();
         this.menuStrip1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).BeginInit();
         this.hideContainerRight.SuspendLayout();
         this.dockLoadedAssemblies.SuspendLayout();
         this.controlContainer2.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
         this.dockObjectList.SuspendLayout();
         this.controlContainer1.SuspendLayout();
         this.dockApps.SuspendLayout();
         this.dockPanel1_Container.SuspendLayout();
         this.SuspendLayout();
         // 
         // statusStrip1
         // 
         this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblCount});
         this.statusStrip1.Location = new System.Drawing.Point(0, 675);
         this.statusStrip1.Name = "statusStrip1";
         this.statusStrip1.Size = new System.Drawing.Size(985, 22);
         this.statusStrip1.TabIndex = 3;
         this.statusStrip1.Text = "statusStrip1";
         // 
         // lblCount
         // 
         this.lblCount.Name = "lblCount";
         this.lblCount.Size = new System.Drawing.Size(38, 17);
         this.lblCount.Text = "count";
         // 
         // fileToolStripMenuItem
         // 
         this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
         this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
         this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
         this.fileToolStripMenuItem.Text = "&File";
         // 
         // exitToolStripMenuItem
         // 
         this.exitToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.Close;
         this.exitToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.exitToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
         this.exitToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
         this.exitToolStripMenuItem.Text = "E&xit";
         this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
         // 
         // editToolStripMenuItem
         // 
         this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFind,
            this.mnuCopy,
            this.clearStoreToolStripMenuItem});
         this.editToolStripMenuItem.Name = "editToolStripMenuItem";
         this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
         this.editToolStripMenuItem.Text = "&Edit";
         // 
         // mnuFind
         // 
         this.mnuFind.Image = global::DotNetBrowser.Properties.Resources.Find;
         this.mnuFind.Name = "mnuFind";
         this.mnuFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
         this.mnuFind.Size = new System.Drawing.Size(146, 22);
         this.mnuFind.Text = "&Find...";
         this.mnuFind.Click += new System.EventHandler(this.mnuFind_Click);
         // 
         // mnuCopy
         // 
         this.mnuCopy.Image = global::DotNetBrowser.Properties.Resources.Copy;
         this.mnuCopy.Name = "mnuCopy";
         this.mnuCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
         this.mnuCopy.Size = new System.Drawing.Size(146, 22);
         this.mnuCopy.Text = "&Copy";
         this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
         // 
         // clearStoreToolStripMenuItem
         // 
         this.clearStoreToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.Clear;
         this.clearStoreToolStripMenuItem.Name = "clearStoreToolStripMenuItem";
         this.clearStoreToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
         this.clearStoreToolStripMenuItem.Text = "C&lear Store";
         this.clearStoreToolStripMenuItem.Click += new System.EventHandler(this.clearStoreToolStripMenuItem_Click);
         // 
         // toolsToolStripMenuItem
         // 
         this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.defaultDeserializationToolStripMenuItem,
            this.mnuAssemblies});
         this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
         this.toolsToolStripMenuItem.Size = new System.Drawing.Size(46, 20);
         this.toolsToolStripMenuItem.Text = "&Tools";
         // 
         // defaultDeserializationToolStripMenuItem
         // 
         this.defaultDeserializationToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.Function;
         this.defaultDeserializationToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.defaultDeserializationToolStripMenuItem.Name = "defaultDeserializationToolStripMenuItem";
         this.defaultDeserializationToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
         this.defaultDeserializationToolStripMenuItem.Text = "&Default Deserialization...";
         this.defaultDeserializationToolStripMenuItem.Click += new System.EventHandler(this.defaultDeserializationToolStripMenuItem_Click);
         // 
         // mnuAssemblies
         // 
         this.mnuAssemblies.Image = global::DotNetBrowser.Properties.Resources._assembly;
         this.mnuAssemblies.ImageTransparentColor = System.Drawing.Color.Fuchsia;
         this.mnuAssemblies.Name = "mnuAssemblies";
         this.mnuAssemblies.Size = new System.Drawing.Size(200, 22);
         this.mnuAssemblies.Text = "&Loaded Assemblies";
         this.mnuAssemblies.Click += new System.EventHandler(this.mnuAssemblies_Click);
         // 
         // viewToolStripMenuItem
         // 
         this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.objectInspectionToolStripMenuItem});
         this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
         this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
         this.viewToolStripMenuItem.Text = "&View";
         this.viewToolStripMenuItem.Visible = false;
         // 
         // objectInspectionToolStripMenuItem
         // 
         this.objectInspectionToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.magnify;
         this.objectInspectionToolStripMenuItem.Name = "objectInspectionToolStripMenuItem";
         this.objectInspectionToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
         this.objectInspectionToolStripMenuItem.Text = "&Object Inspection";
         this.objectInspectionToolStripMenuItem.Click += new System.EventHandler(this.objectInspectionToolStripMenuItem_Click);
         // 
         // helpToolStripMenuItem
         // 
         this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpContentsToolStripMenuItem,
            this.aboutToolStripMenuItem});
         this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
         this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
         this.helpToolStripMenuItem.Text = "&Help";
         // 
         // helpContentsToolStripMenuItem
         // 
         this.helpContentsToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.Help;
         this.helpContentsToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.helpContentsToolStripMenuItem.Name = "helpContentsToolStripMenuItem";
         this.helpContentsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
         this.helpContentsToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
         this.helpContentsToolStripMenuItem.Text = "&Contents...";
         this.helpContentsToolStripMenuItem.Click += new System.EventHandler(this.helpContentsToolStripMenuItem_Click);
         // 
         // aboutToolStripMenuItem
         // 
         this.aboutToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("aboutToolStripMenuItem.Image")));
         this.aboutToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
         this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
         this.aboutToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
         this.aboutToolStripMenuItem.Text = "&About";
         this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
         // 
         // menuStrip1
         // 
         this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem1,
            this.toolsToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
         this.menuStrip1.Location = new System.Drawing.Point(0, 0);
         this.menuStrip1.Name = "menuStrip1";
         this.menuStrip1.Size = new System.Drawing.Size(985, 24);
         this.menuStrip1.TabIndex = 0;
         this.menuStrip1.Text = "menuStrip1";
         // 
         // viewToolStripMenuItem1
         // 
         this.viewToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHideEmpty});
         this.viewToolStripMenuItem1.Name = "viewToolStripMenuItem1";
         this.viewToolStripMenuItem1.Size = new System.Drawing.Size(44, 20);
         this.viewToolStripMenuItem1.Text = "&View";
         // 
         // mnuHideEmpty
         // 
         this.mnuHideEmpty.Name = "mnuHideEmpty";
         this.mnuHideEmpty.Size = new System.Drawing.Size(206, 22);
         this.mnuHideEmpty.Text = "&Hide Empty Namespaces";
         this.mnuHideEmpty.Click += new System.EventHandler(this.mnuHideEmpty_Click);
         // 
         // dockManager1
         // 
         this.dockManager1.AutoHideContainers.AddRange(new DevExpress.XtraBars.Docking.AutoHideContainer[] {
            this.hideContainerRight});
         this.dockManager1.Controller = this.barAndDockingController1;
         this.dockManager1.Form = this;
         this.dockManager1.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.dockApps,
            this.dockObjectList});
         this.dockManager1.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusStrip",
            "System.Windows.Forms.MenuStrip",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"});
         this.dockManager1.LayoutUpgrade += new DevExpress.Utils.LayoutUpgradeEventHandler(this.dockManager1_LayoutUpgrade);
         // 
         // hideContainerRight
         // 
         this.hideContainerRight.BackColor = System.Drawing.SystemColors.Control;
         this.hideContainerRight.Controls.Add(this.dockLoadedAssemblies);
         this.hideContainerRight.Dock = System.Windows.Forms.DockStyle.Right;
         this.hideContainerRight.Location = new System.Drawing.Point(966, 24);
         this.hideContainerRight.Name = "hideContainerRight";
         this.hideContainerRight.Size = new System.Drawing.Size(19, 651);
         // 
         // dockLoadedAssemblies
         // 
         this.dockLoadedAssemblies.Controls.Add(this.controlContainer2);
         this.dockLoadedAssemblies.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
         this.dockLoadedAssemblies.FloatSize = new System.Drawing.Size(594, 380);
         this.dockLoadedAssemblies.ID = new System.Guid("689f495e-e789-4b8d-aa37-ec47dae4945f");
         this.dockLoadedAssemblies.Location = new System.Drawing.Point(0, 0);
         this.dockLoadedAssemblies.Name = "dockLoadedAssemblies";
         this.dockLoadedAssemblies.Options.ShowCloseButton = false;
         this.dockLoadedAssemblies.Options.ShowMaximizeButton = false;
         this.dockLoadedAssemblies.OriginalSize = new System.Drawing.Size(200, 200);
         this.dockLoadedAssemblies.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Right;
         this.dockLoadedAssemblies.SavedIndex = 1;
         this.dockLoadedAssemblies.Size = new System.Drawing.Size(200, 651);
         this.dockLoadedAssemblies.Text = "Loaded Assemblies";
         this.dockLoadedAssemblies.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
         // 
         // controlContainer2
         // 
         this.controlContainer2.Controls.Add(this.assemblyManager);
         this.controlContainer2.Location = new System.Drawing.Point(4, 28);
         this.controlContainer2.Name = "controlContainer2";
         this.controlContainer2.Size = new System.Drawing.Size(192, 619);
         this.controlContainer2.TabIndex = 0;
         // 
         // assemblyManager
         // 
         this.assemblyManager.Dock = System.Windows.Forms.DockStyle.Fill;
         this.assemblyManager.Location = new System.Drawing.Point(0, 0);
         this.assemblyManager.Name = "assemblyManager";
         this.assemblyManager.Size = new System.Drawing.Size(192, 619);
         this.assemblyManager.TabIndex = 0;
         // 
         // barAndDockingController1
         // 
         this.barAndDockingController1.AppearancesDocking.HideContainer.BackColor = System.Drawing.SystemColors.Control;
         this.barAndDockingController1.AppearancesDocking.HideContainer.BackColor2 = System.Drawing.SystemColors.Control;
         this.barAndDockingController1.AppearancesDocking.HideContainer.Options.UseBackColor = true;
         this.barAndDockingController1.LookAndFeel.SkinName = "iMaginary";
         this.barAndDockingController1.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
         this.barAndDockingController1.LookAndFeel.UseDefaultLookAndFeel = false;
         this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
         this.barAndDockingController1.PropertiesDocking.ViewStyle = DevExpress.XtraBars.Docking2010.Views.DockingViewStyle.Light;
         // 
         // dockObjectList
         // 
         this.dockObjectList.Appearance.BackColor = System.Drawing.SystemColors.Control;
         this.dockObjectList.Appearance.Options.UseBackColor = true;
         this.dockObjectList.Controls.Add(this.controlContainer1);
         this.dockObjectList.Dock = DevExpress.XtraBars.Docking.DockingStyle.Top;
         this.dockObjectList.FloatSize = new System.Drawing.Size(763, 339);
         this.dockObjectList.ID = new System.Guid("bf9ab603-b5b2-45b6-90e1-4f866caa3165");
         this.dockObjectList.Location = new System.Drawing.Point(197, 24);
         this.dockObjectList.Name = "dockObjectList";
         this.dockObjectList.Options.ShowCloseButton = false;
         this.dockObjectList.Options.ShowMaximizeButton = false;
         this.dockObjectList.OriginalSize = new System.Drawing.Size(200, 280);
         this.dockObjectList.Size = new System.Drawing.Size(769, 280);
         this.dockObjectList.Text = "Objects";
         this.dockObjectList.ClosingPanel += new DevExpress.XtraBars.Docking.DockPanelCancelEventHandler(this.dockPanel_ClosingPanel);
         // 
         // controlContainer1
         // 
         this.controlContainer1.Controls.Add(this.objectList);
         this.controlContainer1.Location = new System.Drawing.Point(4, 28);
         this.controlContainer1.Name = "controlContainer1";
         this.controlContainer1.Size = new System.Drawing.Size(761, 248);
         this.controlContainer1.TabIndex = 0;
         // 
         // objectList
         // 
         this.objectList.Dock = System.Windows.Forms.DockStyle.Fill;
         this.objectList.Location = new System.Drawing.Point(0, 0);
         this.objectList.Name = "objectList";
         this.objectList.RefreshId = 0;
         this.objectList.Size = new System.Drawing.Size(761, 248);
         this.objectList.TabIndex = 0;
         // 
         // dockApps
         // 
         this.dockApps.Appearance.BackColor = System.Drawing.SystemColors.Control;
         this.dockApps.Appearance.Options.UseBackColor = true;
         this.dockApps.Controls.Add(this.dockPanel1_Container);
         this.dockApps.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
         this.dockApps.FloatSize = new System.Drawing.Size(235, 389);
         this.dockApps.FloatVertical = true;
         this.dockApps.ID = new System.Guid("f0147b09-e5b5-41e5-ae64-cc871ca03b56");
         this.dockApps.Location = new System.Drawing.Point(0, 24);
         this.dockApps.Name = "dockApps";
         this.dockApps.Options.ShowCloseButton = false;
         this.dockApps.Options.ShowMaximizeButton = false;
         this.dockApps.OriginalSize = new System.Drawing.Size(197, 303);
         this.dockApps.Size = new System.Drawing.Size(197, 651);
         this.dockApps.Text = "Application Caches";
         this.dockApps.ClosingPanel += new DevExpress.XtraBars.Docking.DockPanelCancelEventHandler(this.dockPanel_ClosingPanel);
         // 
         // dockPanel1_Container
         // 
         this.dockPanel1_Container.Controls.Add(this.appList);
         this.dockPanel1_Container.Location = new System.Drawing.Point(4, 28);
         this.dockPanel1_Container.Name = "dockPanel1_Container";
         this.dockPanel1_Container.Size = new System.Drawing.Size(189, 619);
         this.dockPanel1_Container.TabIndex = 0;
         // 
         // appList
         // 
         this.appList.Dock = System.Windows.Forms.DockStyle.Fill;
         this.appList.Location = new System.Drawing.Point(0, 0);
         this.appList.Name = "appList";
         this.appList.Size = new System.Drawing.Size(189, 619);
         this.appList.TabIndex = 0;
         // 
         // pnlDetail
         // 
         this.pnlDetail.BackColor = System.Drawing.Color.Transparent;
         this.pnlDetail.Dock = System.Windows.Forms.DockStyle.Fill;
         this.pnlDetail.Location = new System.Drawing.Point(197, 304);
         this.pnlDetail.Name = "pnlDetail";
         this.pnlDetail.Size = new System.Drawing.Size(769, 371);
         this.pnlDetail.TabIndex = 4;
         // 
         // frmMain
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(985, 697);
         this.Controls.Add(this.pnlDetail);
         this.Controls.Add(this.dockObjectList);
         this.Controls.Add(this.dockApps);
         this.Controls.Add(this.hideContainerRight);
         this.Controls.Add(this.menuStrip1);
         this.Controls.Add(this.statusStrip1);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.Name = "frmMain";
         this.Text = "AldaTor Object Browser";
         this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
         this.Load += new System.EventHandler(this.frmMain_Load);
         this.statusStrip1.ResumeLayout(false);
         this.statusStrip1.PerformLayout();
         this.menuStrip1.ResumeLayout(false);
         this.menuStrip1.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).EndInit();
         this.hideContainerRight.ResumeLayout(false);
         this.dockLoadedAssemblies.ResumeLayout(false);
         this.controlContainer2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
         this.dockObjectList.ResumeLayout(false);
         this.controlContainer1.ResumeLayout(false);
         this.dockApps.ResumeLayout(false);
         this.dockPanel1_Container.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();

		}
    #endregion
	}
}

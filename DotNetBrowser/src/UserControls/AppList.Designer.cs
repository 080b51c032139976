namespace DotNetBrowser.UserControls
{
    partial class AppList {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppList));
            this.lvApps = new System.Windows.Forms.ListView();
            this.colAppName = new System.Windows.Forms.ColumnHeader();
            this.colObjCount = new System.Windows.Forms.ColumnHeader();
            this.colTotalMem = new System.Windows.Forms.ColumnHeader();
            this.colMaxObjSize = new System.Windows.Forms.ColumnHeader();
            this.colMinObjSize = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deserializationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listViewImages = new System.Windows.Forms.ImageList(this.components);
            this.toolStripApps = new System.Windows.Forms.ToolStrip();
            this.toolRefreshAppList = new System.Windows.Forms.ToolStripButton();
            this.toolClearApp = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStripApps.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvApps
            // 
            this.lvApps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colAppName,
            this.colObjCount,
            this.colTotalMem,
            this.colMaxObjSize,
            this.colMinObjSize});
            this.lvApps.ContextMenuStrip = this.contextMenuStrip1;
            this.lvApps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvApps.FullRowSelect = true;
            this.lvApps.HideSelection = false;
            this.lvApps.Location = new System.Drawing.Point(0, 25);
            this.lvApps.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lvApps.MultiSelect = false;
            this.lvApps.Name = "lvApps";
            this.lvApps.Size = new System.Drawing.Size(198, 285);
            this.lvApps.SmallImageList = this.listViewImages;
            this.lvApps.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvApps.TabIndex = 4;
            this.lvApps.UseCompatibleStateImageBehavior = false;
            this.lvApps.View = System.Windows.Forms.View.Details;
            this.lvApps.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvApps_ColumnClick);
            this.lvApps.SelectedIndexChanged += new System.EventHandler(this.lvApps_SelectedIndexChanged);
            // 
            // colAppName
            // 
            this.colAppName.Text = "Cache Name";
            this.colAppName.Width = 225;
            // 
            // colObjCount
            // 
            this.colObjCount.Text = "Obj Count";
            this.colObjCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colObjCount.Width = 90;
            // 
            // colTotalMem
            // 
            this.colTotalMem.Text = "Memory (bytes)";
            this.colTotalMem.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colTotalMem.Width = 90;
            // 
            // colMaxObjSize
            // 
            this.colMaxObjSize.Text = "Largest Obj (bytes)";
            this.colMaxObjSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colMaxObjSize.Width = 90;
            // 
            // colMinObjSize
            // 
            this.colMinObjSize.Text = "Smallest Obj (bytes)";
            this.colMinObjSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colMinObjSize.Width = 90;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearToolStripMenuItem,
            this.copyNameToolStripMenuItem,
            this.deserializationMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(181, 92);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.Clear;
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.clearToolStripMenuItem.Text = "C&lear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // copyNameToolStripMenuItem
            // 
            this.copyNameToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.Copy;
            this.copyNameToolStripMenuItem.Name = "copyNameToolStripMenuItem";
            this.copyNameToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.copyNameToolStripMenuItem.Text = "&Copy Name";
            this.copyNameToolStripMenuItem.Click += new System.EventHandler(this.copyNameToolStripMenuItem_Click);
            // 
            // deserializationMenuItem
            // 
            this.deserializationMenuItem.Image = global::DotNetBrowser.Properties.Resources.Function;
            this.deserializationMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.deserializationMenuItem.Name = "deserializationMenuItem";
            this.deserializationMenuItem.Size = new System.Drawing.Size(180, 22);
            this.deserializationMenuItem.Text = "&Deserialization...";
            this.deserializationMenuItem.Click += new System.EventHandler(this.selectDeserializerMenuItem_Click);
            // 
            // listViewImages
            // 
            this.listViewImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("listViewImages.ImageStream")));
            this.listViewImages.TransparentColor = System.Drawing.Color.Fuchsia;
            this.listViewImages.Images.SetKeyName(0, "servers.ico");
            this.listViewImages.Images.SetKeyName(1, "folder_closed.ico");
            this.listViewImages.Images.SetKeyName(2, "folder_open.ico");
            this.listViewImages.Images.SetKeyName(3, "class.bmp");
            this.listViewImages.Images.SetKeyName(4, "delete.ico");
            this.listViewImages.Images.SetKeyName(5, "user.ico");
            this.listViewImages.Images.SetKeyName(6, "Table.bmp");
            // 
            // toolStripApps
            // 
            this.toolStripApps.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripApps.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolRefreshAppList,
            this.toolClearApp});
            this.toolStripApps.Location = new System.Drawing.Point(0, 0);
            this.toolStripApps.Name = "toolStripApps";
            this.toolStripApps.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.toolStripApps.Size = new System.Drawing.Size(198, 25);
            this.toolStripApps.TabIndex = 5;
            this.toolStripApps.Text = "toolStrip2";
            // 
            // toolRefreshAppList
            // 
            this.toolRefreshAppList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolRefreshAppList.Image = global::DotNetBrowser.Properties.Resources.Refresh;
            this.toolRefreshAppList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolRefreshAppList.Name = "toolRefreshAppList";
            this.toolRefreshAppList.Size = new System.Drawing.Size(23, 22);
            this.toolRefreshAppList.Text = "Refresh cache list";
            this.toolRefreshAppList.Click += new System.EventHandler(this.toolRefreshAppList_Click);
            // 
            // toolClearApp
            // 
            this.toolClearApp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolClearApp.Image = global::DotNetBrowser.Properties.Resources.Clear;
            this.toolClearApp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolClearApp.Name = "toolClearApp";
            this.toolClearApp.Size = new System.Drawing.Size(23, 22);
            this.toolClearApp.Text = "Clear selected cache";
            this.toolClearApp.Click += new System.EventHandler(this.toolClearApp_Click);
            // 
            // AppList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvApps);
            this.Controls.Add(this.toolStripApps);
            this.Name = "AppList";
            this.Size = new System.Drawing.Size(198, 310);
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStripApps.ResumeLayout(false);
            this.toolStripApps.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        internal System.Windows.Forms.ListView lvApps;
        private System.Windows.Forms.ColumnHeader colAppName;
        private System.Windows.Forms.ToolStrip toolStripApps;
        private System.Windows.Forms.ToolStripButton toolRefreshAppList;
        private System.Windows.Forms.ToolStripButton toolClearApp;
        private System.Windows.Forms.ImageList listViewImages;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyNameToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader colObjCount;
        private System.Windows.Forms.ColumnHeader colTotalMem;
        private System.Windows.Forms.ColumnHeader colMaxObjSize;
        private System.Windows.Forms.ColumnHeader colMinObjSize;
        private System.Windows.Forms.ToolStripMenuItem deserializationMenuItem;
    }
}

namespace DotNetBrowser.UserControls
{
    partial class ObjectPane
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabCtl;
        private System.Windows.Forms.TabPage tabSydavanInfo;
        private System.Windows.Forms.TabPage tabObjInfo;
        private System.Windows.Forms.TabPage tabBinary;
        private System.Windows.Forms.ImageList imageListTabs;
        private System.Windows.Forms.TextBox txtError;
        private ObjectViewerDevExpress objectViewer;
        private SydavanInfoViewer sydavanInfoViewer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripComboBox cboContentsView;
        private System.Windows.Forms.ToolStripButton toolSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectPane));
            this.tabCtl = new System.Windows.Forms.TabControl();
            this.tabSydavanInfo = new System.Windows.Forms.TabPage();
            this.sydavanInfoViewer1 = new SydavanInfoViewer();
            this.tabObjInfo = new System.Windows.Forms.TabPage();
            this.objectViewer = new ObjectViewerDevExpress();
            this.txtError = new System.Windows.Forms.TextBox();
            this.tabBinary = new System.Windows.Forms.TabPage();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cboContentsView = new System.Windows.Forms.ToolStripComboBox();
            this.imageListTabs = new System.Windows.Forms.ImageList(this.components);
            this.tabCtl.SuspendLayout();
            this.tabSydavanInfo.SuspendLayout();
            this.tabObjInfo.SuspendLayout();
            this.tabBinary.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabCtl
            // 
            this.tabCtl.Controls.Add(this.tabSydavanInfo);
            this.tabCtl.Controls.Add(this.tabObjInfo);
            this.tabCtl.Controls.Add(this.tabBinary);
            this.tabCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCtl.ImageList = this.imageListTabs;
            this.tabCtl.Location = new System.Drawing.Point(0, 0);
            this.tabCtl.Name = "tabCtl";
            this.tabCtl.SelectedIndex = 0;
            this.tabCtl.Size = new System.Drawing.Size(459, 445);
            this.tabCtl.TabIndex = 0;
            // 
            // tabSydavanInfo
            // 
            this.tabSydavanInfo.Controls.Add(this.sydavanInfoViewer1);
            this.tabSydavanInfo.ImageIndex = 0;
            this.tabSydavanInfo.Location = new System.Drawing.Point(4, 23);
            this.tabSydavanInfo.Name = "tabSydavanInfo";
            this.tabSydavanInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabSydavanInfo.Size = new System.Drawing.Size(451, 418);
            this.tabSydavanInfo.TabIndex = 0;
            this.tabSydavanInfo.Text = "SYDAVAN Info";
            this.tabSydavanInfo.UseVisualStyleBackColor = true;
            // 
            // sydavanInfoViewer1
            // 
            this.sydavanInfoViewer1.BackColor = System.Drawing.Color.Transparent;
            this.sydavanInfoViewer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.sydavanInfoViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sydavanInfoViewer1.Location = new System.Drawing.Point(3, 3);
            this.sydavanInfoViewer1.Name = "sydavanInfoViewer1";
            this.sydavanInfoViewer1.Size = new System.Drawing.Size(445, 412);
            this.sydavanInfoViewer1.TabIndex = 0;
            // 
            // tabObjInfo
            // 
            this.tabObjInfo.Controls.Add(this.objectViewer);
            this.tabObjInfo.Controls.Add(this.txtError);
            this.tabObjInfo.ImageIndex = 1;
            this.tabObjInfo.Location = new System.Drawing.Point(4, 23);
            this.tabObjInfo.Name = "tabObjInfo";
            this.tabObjInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabObjInfo.Size = new System.Drawing.Size(451, 418);
            this.tabObjInfo.TabIndex = 1;
            this.tabObjInfo.Text = "Object Info";
            this.tabObjInfo.UseVisualStyleBackColor = true;
            // 
            // objectViewer
            // 
            this.objectViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectViewer.Location = new System.Drawing.Point(3, 3);
            this.objectViewer.Name = "objectViewer";
            this.objectViewer.Size = new System.Drawing.Size(445, 412);
            this.objectViewer.TabIndex = 2;
            // 
            // txtError
            // 
            this.txtError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtError.Location = new System.Drawing.Point(3, 3);
            this.txtError.Multiline = true;
            this.txtError.Name = "txtError";
            this.txtError.ReadOnly = true;
            this.txtError.Size = new System.Drawing.Size(445, 412);
            this.txtError.TabIndex = 1;
            // 
            // tabBinary
            // 
            this.tabBinary.Controls.Add(this.toolStrip1);
            this.tabBinary.ImageIndex = 2;
            this.tabBinary.Location = new System.Drawing.Point(4, 23);
            this.tabBinary.Name = "tabBinary";
            this.tabBinary.Padding = new System.Windows.Forms.Padding(3);
            this.tabBinary.Size = new System.Drawing.Size(451, 418);
            this.tabBinary.TabIndex = 2;
            this.tabBinary.Text = "Contents";
            this.tabBinary.UseVisualStyleBackColor = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolSave,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.cboContentsView});
            this.toolStrip1.Location = new System.Drawing.Point(3, 3);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(445, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolSave
            // 
            this.toolSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolSave.Image = global::DotNetBrowser.Properties.Resources.Save;
            this.toolSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolSave.Name = "toolSave";
            this.toolSave.Size = new System.Drawing.Size(23, 22);
            this.toolSave.Text = "toolStripButton1";
            this.toolSave.ToolTipText = "Save Serialized Object to File";
            this.toolSave.Click += new System.EventHandler(this.toolSave_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator1.Visible = false;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(35, 22);
            this.toolStripLabel1.Text = "View:";
            this.toolStripLabel1.Visible = false;
            // 
            // cboContentsView
            // 
            this.cboContentsView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboContentsView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cboContentsView.Items.AddRange(new object[] {
            "Hex",
            "ANSI",
            "Unicode"});
            this.cboContentsView.Name = "cboContentsView";
            this.cboContentsView.Size = new System.Drawing.Size(90, 25);
            this.cboContentsView.Visible = false;
            // 
            // imageListTabs
            // 
            this.imageListTabs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTabs.ImageStream")));
            this.imageListTabs.TransparentColor = System.Drawing.Color.Magenta;
            this.imageListTabs.Images.SetKeyName(0, "scalout_small.ico");
            this.imageListTabs.Images.SetKeyName(1, "class.bmp");
            this.imageListTabs.Images.SetKeyName(2, "binary.bmp");
            // 
            // ObjectPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabCtl);
            this.Name = "ObjectPane";
            this.Size = new System.Drawing.Size(459, 445);
            this.Load += new System.EventHandler(this.ObjectPane_Load);
            this.tabCtl.ResumeLayout(false);
            this.tabSydavanInfo.ResumeLayout(false);
            this.tabObjInfo.ResumeLayout(false);
            this.tabObjInfo.PerformLayout();
            this.tabBinary.ResumeLayout(false);
            this.tabBinary.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

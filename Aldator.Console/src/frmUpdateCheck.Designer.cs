using System.ComponentModel;
using System.Windows.Forms;

namespace Aldator.Console
{
    partial class frmUpdateCheck
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            webBrowser = new WebBrowser();
            btnClose = new DevExpress.XtraEditors.SimpleButton();
            btnCheck = new DevExpress.XtraEditors.SimpleButton();
            cbUpdateInterest = new DevExpress.XtraEditors.ComboBoxEdit();
            cbCheckFrequency = new DevExpress.XtraEditors.ComboBoxEdit();
            lblCurrentVersion = new DevExpress.XtraEditors.LabelControl();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            ((ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            ((ISupportInitialize)cbUpdateInterest.Properties).BeginInit();
            ((ISupportInitialize)cbCheckFrequency.Properties).BeginInit();
            ((ISupportInitialize)Root).BeginInit();
            ((ISupportInitialize)layoutControlItem1).BeginInit();
            ((ISupportInitialize)layoutControlItem2).BeginInit();
            ((ISupportInitialize)layoutControlItem3).BeginInit();
            ((ISupportInitialize)emptySpaceItem1).BeginInit();
            ((ISupportInitialize)layoutControlItem5).BeginInit();
            ((ISupportInitialize)layoutControlItem6).BeginInit();
            ((ISupportInitialize)layoutControlItem4).BeginInit();
            SuspendLayout();
            // 
            // layoutControl1
            // 
            layoutControl1.AllowCustomization = false;
            layoutControl1.Controls.Add(webBrowser);
            layoutControl1.Controls.Add(btnClose);
            layoutControl1.Controls.Add(btnCheck);
            layoutControl1.Controls.Add(cbUpdateInterest);
            layoutControl1.Controls.Add(cbCheckFrequency);
            layoutControl1.Controls.Add(lblCurrentVersion);
            layoutControl1.Dock = DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1096, 336, 870, 747);
            layoutControl1.Root = Root;
            layoutControl1.Size = new System.Drawing.Size(449, 335);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // webBrowser
            // 
            webBrowser.Location = new System.Drawing.Point(16, 118);
            webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            webBrowser.Name = "webBrowser";
            webBrowser.Size = new System.Drawing.Size(417, 167);
            webBrowser.TabIndex = 10;
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new System.Drawing.Point(322, 291);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(111, 28);
            btnClose.StyleController = layoutControl1;
            btnClose.TabIndex = 9;
            btnClose.Text = "Close";
            btnClose.Click += new System.EventHandler(btnClose_Click);
            // 
            // btnCheck
            // 
            btnCheck.Location = new System.Drawing.Point(201, 291);
            btnCheck.Name = "btnCheck";
            btnCheck.Size = new System.Drawing.Size(115, 28);
            btnCheck.StyleController = layoutControl1;
            btnCheck.TabIndex = 8;
            btnCheck.Text = "&Check Now";
            btnCheck.Click += new System.EventHandler(btnCheck_Click);
            // 
            // cbUpdateInterest
            // 
            cbUpdateInterest.Location = new System.Drawing.Point(218, 84);
            cbUpdateInterest.Name = "cbUpdateInterest";
            cbUpdateInterest.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbUpdateInterest.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbUpdateInterest.Size = new System.Drawing.Size(204, 28);
            cbUpdateInterest.StyleController = layoutControl1;
            cbUpdateInterest.TabIndex = 6;
            cbUpdateInterest.SelectedIndexChanged += cbUpdateInterest_SelectedIndexChanged;
            // 
            // cbCheckFrequency
            // 
            cbCheckFrequency.Location = new System.Drawing.Point(218, 50);
            cbCheckFrequency.Name = "cbCheckFrequency";
            cbCheckFrequency.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbCheckFrequency.Properties.Items.AddRange(new object[] { "Every time", "Daily", "Weekly", "Monthly", "Never" });
            cbCheckFrequency.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbCheckFrequency.Size = new System.Drawing.Size(204, 28);
            cbCheckFrequency.StyleController = layoutControl1;
            cbCheckFrequency.TabIndex = 5;
            cbCheckFrequency.SelectedIndexChanged += cbCheckFrequency_SelectedIndexChanged;
            // 
            // lblCurrentVersion
            // 
            lblCurrentVersion.Location = new System.Drawing.Point(218, 16);
            lblCurrentVersion.Name = "lblCurrentVersion";
            lblCurrentVersion.Size = new System.Drawing.Size(204, 28);
            lblCurrentVersion.StyleController = layoutControl1;
            lblCurrentVersion.TabIndex = 4;
            lblCurrentVersion.Text = "Unknown";
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem1, layoutControlItem2, layoutControlItem3, emptySpaceItem1, layoutControlItem5, layoutControlItem6, layoutControlItem4 });
            Root.Name = "Root";
            Root.Size = new System.Drawing.Size(449, 335);
            Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = lblCurrentVersion;
            layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            layoutControlItem1.MaxSize = new System.Drawing.Size(412, 34);
            layoutControlItem1.MinSize = new System.Drawing.Size(412, 34);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(423, 34);
            layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem1.Text = "Currently installed version:";
            layoutControlItem1.TextSize = new System.Drawing.Size(186, 13);
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = cbCheckFrequency;
            layoutControlItem2.Location = new System.Drawing.Point(0, 34);
            layoutControlItem2.MaxSize = new System.Drawing.Size(412, 34);
            layoutControlItem2.MinSize = new System.Drawing.Size(412, 34);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new System.Drawing.Size(423, 34);
            layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem2.Text = "Check for updates on Console startup:";
            layoutControlItem2.TextSize = new System.Drawing.Size(186, 13);
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = cbUpdateInterest;
            layoutControlItem3.Location = new System.Drawing.Point(0, 68);
            layoutControlItem3.MaxSize = new System.Drawing.Size(412, 34);
            layoutControlItem3.MinSize = new System.Drawing.Size(412, 34);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new System.Drawing.Size(423, 34);
            layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem3.Text = "Notify me about:";
            layoutControlItem3.TextSize = new System.Drawing.Size(186, 13);
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(0, 275);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(185, 34);
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = btnCheck;
            layoutControlItem5.Location = new System.Drawing.Point(185, 275);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new System.Drawing.Size(121, 34);
            layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            layoutControlItem6.Control = btnClose;
            layoutControlItem6.Location = new System.Drawing.Point(306, 275);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.Size = new System.Drawing.Size(117, 34);
            layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = webBrowser;
            layoutControlItem4.Location = new System.Drawing.Point(0, 102);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new System.Drawing.Size(423, 173);
            layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // frmUpdateCheck
            // 
            AcceptButton = btnCheck;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(449, 335);
            Controls.Add(layoutControl1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmUpdateCheck";
            Text = "Check for Updates";
            Load += frmUpdateCheck_Load;
            ((ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((ISupportInitialize)cbUpdateInterest.Properties).EndInit();
            ((ISupportInitialize)cbCheckFrequency.Properties).EndInit();
            ((ISupportInitialize)Root).EndInit();
            ((ISupportInitialize)layoutControlItem1).EndInit();
            ((ISupportInitialize)layoutControlItem2).EndInit();
            ((ISupportInitialize)layoutControlItem3).EndInit();
            ((ISupportInitialize)emptySpaceItem1).EndInit();
            ((ISupportInitialize)layoutControlItem5).EndInit();
            ((ISupportInitialize)layoutControlItem6).EndInit();
            ((ISupportInitialize)layoutControlItem4).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraEditors.LabelControl lblCurrentVersion;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.ComboBoxEdit cbCheckFrequency;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.ComboBoxEdit cbUpdateInterest;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraEditors.SimpleButton btnCheck;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private WebBrowser webBrowser;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
    }
}

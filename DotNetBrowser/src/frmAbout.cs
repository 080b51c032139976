/*
 * Shows the product name from resources and the version of the running assembly in a fixed-size
 * dialog; OK serves as both accept and cancel button, so Enter and Escape also close it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DotNetBrowser
{
    /// <summary>The product's name and version.</summary>
    public class frmAbout : Form
    {
        private Label lblProduct;
        private Button btnOK;

        public frmAbout()
        {
            InitializeComponent();
            Text = "About " + Properties.Resources.PRODUCT_NAME;
            lblProduct.Text = Properties.Resources.PRODUCT_NAME + "\r\nVersion " + Assembly.GetExecutingAssembly().GetName().Version;
            Icon = Properties.Resources.Icon_4;
        }

        private void InitializeComponent()
        {
            this.lblProduct = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Location = new System.Drawing.Point(12, 12);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(296, 40);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(233, 60);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // frmAbout
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(320, 95);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}

/*
 * Builds a small fixed dialog with no control box or buttons; a padded, centered label fills it
 * and shows the constructor's message under its title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetBrowser
{
    /// <summary>
    /// A modal wait message shown while a background query runs; the caller closes it when the work is done.
    /// </summary>
    public class frmStatus : Form
    {
        private Label lblMessage;

        public frmStatus(string title, string message)
        {
            InitializeComponent();
            Text = title;
            lblMessage.Text = message;
        }

        private void InitializeComponent()
        {
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Padding = new System.Windows.Forms.Padding(12);
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmStatus
            // 
            this.ClientSize = new System.Drawing.Size(360, 90);
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmStatus";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}

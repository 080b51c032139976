/*
 * Builds a fixed-size progress dialog whose title and message come from the constructor.
 * PercentComplete moves the bar, and Escape triggers the Cancel button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetBrowser
{
    /// <summary>
    /// A modal progress bar with a message and a Cancel button; ShowDialog returns Cancel when the user cancels.
    /// </summary>
    public class frmProgress : Form
    {
        private ProgressBar progressBar;
        public Label lblProgressMsg;
        public Button btnCancel;

        public frmProgress(string title, string message)
        {
            InitializeComponent();
            Text = title;
            lblProgressMsg.Text = message;
        }

        public int PercentComplete
        {
            get { return progressBar.Value; }
            // Out-of-range values are clamped; with the default 0-100 range, 150 becomes 100 and
            // -5 becomes 0.
            set { progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value)); }
        }

        private void InitializeComponent()
        {
            this.lblProgressMsg = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProgressMsg
            // 
            this.lblProgressMsg.Location = new System.Drawing.Point(12, 12);
            this.lblProgressMsg.Name = "lblProgressMsg";
            this.lblProgressMsg.Size = new System.Drawing.Size(336, 20);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 38);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(336, 20);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(273, 66);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // frmProgress
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(360, 100);
            this.ControlBox = false;
            this.Controls.Add(this.lblProgressMsg);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}

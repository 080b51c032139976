/*
 * Shows a wait message and, when the form loads, awaits an optional job supplied by the caller.
 * The designer wires Load and the Cancel click to the handlers here. Cancel may ask for
 * confirmation, then disables itself and raises CancelClicked. Nothing here closes the form, so
 * the caller must stop the work and close it.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;

namespace Aldator.Console
{
    public partial class frmStatus : XtraForm
    {
        private string _cancelConfirmationPrompt;
        private Func<Task> _loadTask;

        public event EventHandler<EventArgs> CancelClicked;

        public string StatusMessage
        {
            get
            {
                // Returns an empty string when the panel is null, and the setter ignores writes in
                // that case.
                if (progressPanel == null)
                {
                    return string.Empty;
                }

                return progressPanel.Description;
            }
            set
            {
                if (progressPanel != null)
                {
                    progressPanel.Description = value;
                }
            }
        }

        public frmStatus(
            string title, 
            string message, 
            bool isCancelButtonVisible, 
            string cancelConfirmationPrompt, 
            Func<Task> task = null)
        {
            InitializeComponent();

            Text = title;
            progressPanel.Description = message;
            btnCancel.Visible = isCancelButtonVisible;
            _cancelConfirmationPrompt = cancelConfirmationPrompt;
            _loadTask = task;

        }

        private async void frmStatus_LoadAsync(object sender, System.EventArgs e)
        {
            // Without a job, the dialog only shows its message.
            if(_loadTask == null)
            {
                return;
            }

            // The job starts once the dialog's loop runs, so a job that ends at once closes a shown form:
            // Mono's modal loop never ends for a form closed and disposed in its own Load.
            await Task.Yield();
            await _loadTask.Invoke();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Defaults to Yes, so a null or empty prompt cancels without asking.
            var result = DialogResult.Yes;

            if (string.IsNullOrEmpty(_cancelConfirmationPrompt) == false)
            {
                result = XtraMessageBox.Show(
                    text: _cancelConfirmationPrompt,
                    caption: "Cancel",
                    buttons: MessageBoxButtons.YesNo,
                    icon: MessageBoxIcon.Question);
            }

            if (result == DialogResult.Yes)
            {
                // Disabled first, so a later click cannot raise CancelClicked again.
                btnCancel.Enabled = false;

                CancelClicked?.Invoke(this, e);
            }
        }
    }
}

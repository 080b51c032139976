/*
 * Shows the installed library version, lets the user choose how often to check for updates and
 * which releases to hear about, and runs an update check on demand. Load fills both combo boxes
 * from the shared Config, and each SelectedIndexChanged handler writes the chosen index back into
 * that same Config. "Check Now" starts an asynchronous ProductUpdateChecker. Its callback calls
 * EndCheck and passes the UI updates through InvokeIfAlive. Every message appears in the embedded
 * browser, either as ready HTML from a result or as a fragment wrapped in a resource template.
 */
using System;

using System.Windows.Forms;

namespace Aldator.Console
{
    public partial class frmUpdateCheck : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Optional result supplied by the second constructor; when set, Load shows its HTML
        /// instead of a prompt.
        /// </summary>
        private ProductUpdateCheckResult _checkResult;
        /// <summary>
        /// Non-null only while a check is running; btnCheck_Click uses it to refuse a second
        /// concurrent check.
        /// </summary>
        private ProductUpdateChecker _checker;
        /// <summary>
        /// The caller's Config, changed in place by the combo box handlers.
        /// </summary>
        private Config _config;

        public frmUpdateCheck(Config config)
        {
            InitializeComponent();

            _config = config;
        }

        public frmUpdateCheck(Config config, ProductUpdateCheckResult checkResult) 
        {
            InitializeComponent();

            _checkResult = checkResult;
            _config = config;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void frmUpdateCheck_Load(object sender, EventArgs e)
        {
            lblCurrentVersion.Text = Sydavan.ClientMgt.Library.Version.ToString();

            cbUpdateInterest.Properties.Items.Add("All updates (both major and minor)");
            // For a library version of 3.2 this item reads "Only version 3.x releases".
            cbUpdateInterest.Properties.Items.Add(string.Format("Only version {0}.x releases", Sydavan.ClientMgt.Library.Version.Major));

            // Any value other than AllUpdates selects index 1, so a round trip through the handler
            // stores MaintenanceReleasesOnly.
            if (_config.UpdateInterest == UpdateInterest.AllUpdates)
            {
                cbUpdateInterest.SelectedIndex = 0;
            }
            else
            {
                cbUpdateInterest.SelectedIndex = 1;
            }

            // This test must run before the frequency switch below, because that switch can
            // rewrite Unconfigured in the config.
            if (_checkResult != null)
            {
                UpdateHtml(_checkResult.UpdateInfoHtml);
            }
            else if (_config.UpdateCheckFrequency == UpdateCheckFrequency.Unconfigured)
            {
                UpdateText("<p>Use the settings above to configure the AldaTor Management Console to automatically check for updates when it starts.</p><p>An update check will download information about the latest version available from <a href=\"http://www.product-updates.example\" target=\"_blank\">product-updates.example</a>. No information about you or your system is sent to AldaTor Software, Inc.</p>");
            }
            else
            {
                UpdateText("<p>Click \"Check Now\" to check for product updates.</p><p>An update check will download information about the latest version available from <a href=\"http://www.product-updates.example\" target=\"_blank\">product-updates.example</a>. No information about you or your system is sent to AldaTor Software, Inc.</p>");
            }

            // The SelectedIndexChanged handlers are already attached, so each assignment here
            // writes back into _config. Unconfigured is shown as index 4, which the handler stores
            // as Never.
            switch (_config.UpdateCheckFrequency)
            {
                case UpdateCheckFrequency.EveryTime:
                    cbCheckFrequency.SelectedIndex = 0;
                    break;

                case UpdateCheckFrequency.Daily:
                    cbCheckFrequency.SelectedIndex = 1;
                    break;

                case UpdateCheckFrequency.Weekly:
                    cbCheckFrequency.SelectedIndex = 2;
                    break;

                case UpdateCheckFrequency.Monthly:
                    cbCheckFrequency.SelectedIndex = 3;
                    break;

                case UpdateCheckFrequency.Never:
                    cbCheckFrequency.SelectedIndex = 4;
                    break;

                case UpdateCheckFrequency.Unconfigured:
                    cbCheckFrequency.SelectedIndex = 4;
                    break;
            }

            btnCheck.Select();
        }

        private void frmUpdateCheck_FormClosed(object sender, FormClosedEventArgs e)
        {
            webBrowser.Dispose();
        }

        /// <summary>
        /// The resource template is a string.Format pattern whose {0} receives the fragment, so any
        /// literal braces in the template must be doubled.
        /// </summary>
        private void UpdateText(string rawText)
        {
            string html = string.Format(Aldator.Console.Properties.Resources.PRODUCT_UPDATE_HTML_TEMPLATE, rawText);
            UpdateHtml(html);
        }

        private void UpdateHtml(string htmlContent)
        {
            // On first use there is no document yet, so the content is set through DocumentText;
            // after that the existing document is cleared and rewritten.
            if (webBrowser.Document == null)
            {
                webBrowser.DocumentText = htmlContent;
            }
            else
            {
                webBrowser.Document.OpenNew(false);
                webBrowser.Document.Write(htmlContent);
            }
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            if (_checker != null)
            {
                return;
            }

            // The button stays disabled until the callback re-enables it.
            btnCheck.Enabled = false;

            _checker = new ProductUpdateChecker(_config);
            UpdateText("Checking for updates...");
            _checker.BeginCheck(CheckForUpdatesCallback, null);
        }

        /// <summary>
        /// The callback may run off the UI thread, so every control update goes through
        /// InvokeIfAlive.
        /// </summary>
        private void CheckForUpdatesCallback(IAsyncResult ar)
        {
            if (IsDisposed || webBrowser.IsDisposed)
            {
                return;
            }

            // A VersionStatus not listed below leaves "Checking for updates..." on screen.
            ProductUpdateCheckResult result = _checker.EndCheck(ar);

            switch (result.VersionStatus)
            {
                case ProductVersionStatus.UpToDate:
                    InvokeIfAlive(() => UpdateText("The check completed successfully. You are currently running the latest release."));
                    break;

                case ProductVersionStatus.UpdateAvailable:
                    InvokeIfAlive(() => UpdateHtml(result.UpdateInfoHtml));
                    break;

                case ProductVersionStatus.ErrorDuringCheck:
                    InvokeIfAlive(() => UpdateText("Unable to download version information. Please try again later."));
                    break;
            }

            // _checker is cleared before the button is re-enabled, so the next click passes the
            // guard in btnCheck_Click.
            _checker = null;
            InvokeIfAlive(() => btnCheck.Enabled = true);
        }

        /// <summary>
        /// Invoke throws ObjectDisposedException or InvalidOperationException if the form or its
        /// handle goes away during the check. Both are ignored, so a late result is simply dropped.
        /// </summary>
        private void InvokeIfAlive(MethodInvoker action)
        {
            try
            {
                Invoke(action);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Index order matches the designer items: Every time, Daily, Weekly, Monthly, Never. Any
        /// other index, such as -1 when nothing is selected, is stored as Never.
        /// </summary>
        private void cbCheckFrequency_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cbCheckFrequency.SelectedIndex)
            {
                case 0:
                    _config.UpdateCheckFrequency = UpdateCheckFrequency.EveryTime;
                    break;

                case 1:
                    _config.UpdateCheckFrequency = UpdateCheckFrequency.Daily;
                    break;

                case 2:
                    _config.UpdateCheckFrequency = UpdateCheckFrequency.Weekly;
                    break;

                case 3:
                    _config.UpdateCheckFrequency = UpdateCheckFrequency.Monthly;
                    break;

                case 4:
                    _config.UpdateCheckFrequency = UpdateCheckFrequency.Never;
                    break;

                default:
                    _config.UpdateCheckFrequency = UpdateCheckFrequency.Never;
                    break;
            }
        }

        private void cbUpdateInterest_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the "All updates" item added in Load. Any index other than 1 falls back
            // to AllUpdates.
            switch (cbUpdateInterest.SelectedIndex)
            {
                case 0:
                    _config.UpdateInterest = UpdateInterest.AllUpdates;
                    break;

                case 1:
                    _config.UpdateInterest = UpdateInterest.MaintenanceReleasesOnly;
                    break;

                default:
                    _config.UpdateInterest = UpdateInterest.AllUpdates;
                    break;
            }
        }
    }
}

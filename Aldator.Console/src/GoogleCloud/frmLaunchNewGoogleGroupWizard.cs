/*
 * Collects the settings for a new group of Compute Engine hosts and launches that group through
 * GoogleEnvironment. The constructor loads a deployment configuration for the running assembly
 * version and appends account, project and config id properties. InitDialog, which reads that
 * configuration, must run after it to fill the combo boxes, with single-entry fallbacks for each.
 * Reaching the summary page copies editor values into labels and relabels Next as Launch. Pressing
 * it writes the editor values into the configuration's properties, validates them, checks secret
 * access and the storage bucket, and then runs CreateStoreAsync behind a modal status form. That
 * form's cancel event trips the shared CancellationTokenSource, and progress messages reach it
 * through _progress.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTreeList.Nodes;
using Aldator.GoogleCloud;
using Aldator.Console.UserControls;
using Aldator.Console.Properties;

namespace Aldator.Console.GoogleCloud
{
    /// <summary>
    /// Wizard form whose pages, in Pages order, are welcome (0), pageComputeEngine (1),
    /// pageSydavanSettings (2), pageSummary (3) and completionPage (4). NextClick relies on these
    /// indexes when it jumps back after a failed check.
    /// </summary>
    public class frmLaunchNewGoogleGroupWizard : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// InitDialog uses this as the only version choice when the configuration has no
        /// sydavan_version property or that property has no allowed values.
        /// </summary>
        private const string defaultSydavanVersion = "6.1.3-402";    // Used when the download property cannot be retrieved from S3 template

        GoogleServiceAccountCredentials _serviceAccountCreds;
        GoogleEnvironment _googleEnvironment;
        GoogleConnection _googleConnection;
        /// <summary>
        /// Shared state for the whole launch. The constructor creates and extends it, InitDialog
        /// reads its defaults and allowed values, and NextClick overwrites StringValue entries
        /// before validation. The same object is then passed to ValidateSecretRetrieval and
        /// CreateStoreAsync.
        /// </summary>
        GoogleDeploymentConfiguration _deploymentConfiguration;
        /// <summary>
        /// Non-null only while the launch status dialog exists. The launch action's finally block
        /// closes and nulls it, and the progress callback checks it for null before writing a
        /// message.
        /// </summary>
        private frmStatus _statusForm;
        /// <summary>
        /// Progress&lt;T&gt; posts each report to the SynchronizationContext captured at
        /// construction. Because the constructor builds it on the UI thread, the callback can set
        /// StatusMessage on the status form directly.
        /// </summary>
        private IProgress<string> _progress;
        /// <summary>
        /// Created once in the constructor. Its token goes to CreateStoreAsync, and
        /// _statusForm_CancelClicked cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage1;
        private DevExpress.XtraWizard.WizardPage pageComputeEngine;
        private DevExpress.XtraWizard.CompletionWizardPage completionPage;
        internal DevExpress.XtraWizard.WizardControl wizardControl;
        private DevExpress.XtraWizard.WizardPage pageSydavanSettings;
        private DevExpress.XtraWizard.WizardPage pageSummary;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private Aldator.Console.UserControls.WizardNav wizardNav1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.TextEdit tbSecretVersion;
        private DevExpress.XtraEditors.TextEdit tbSecretName;
        private DevExpress.XtraEditors.ComboBoxEdit cbVpc;
        private DevExpress.XtraEditors.ComboBoxEdit cbZone;
        private DevExpress.XtraEditors.ComboBoxEdit cbInstanceType;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutVPC;
        private DevExpress.XtraLayout.LayoutControlItem layoutSubnet;
        private DevExpress.XtraLayout.LayoutControlItem layoutSecGroup;
        private DevExpress.Utils.DefaultToolTipController defaultToolTipController;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;
        private DevExpress.XtraLayout.LayoutControl layoutControl2;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private Aldator.Console.UserControls.WizardNav wizardNav11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraEditors.SpinEdit spinMgtPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraEditors.SpinEdit spinSvrPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraEditors.CheckEdit chkEnableClientRestService;
        private DevExpress.XtraEditors.CheckEdit chkEnableManagementRestService;
        private DevExpress.XtraEditors.ComboBoxEdit cbNetworkBinding;
        private DevExpress.XtraEditors.SpinEdit spinIntPort;
        private DevExpress.XtraEditors.SpinEdit spinSecureMgtPort;
        private DevExpress.XtraEditors.SpinEdit spinSecureSvrPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem14;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem16;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem17;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem15;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControl layoutControl3;
        private Aldator.Console.UserControls.WizardNav wizardNav111;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem18;
        private DevExpress.XtraEditors.CheckEdit chkMyIp;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem19;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator3;
        private DevExpress.XtraEditors.TextEdit ipMyIp;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem20;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem21;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraEditors.TextEdit ipAddAdditional;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem22;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem23;
        private DevExpress.XtraEditors.SimpleButton btnAddAdditionalIp;
        private DevExpress.XtraEditors.SpinEdit spinCidrPrefix;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem24;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem25;
        private DevExpress.XtraEditors.SimpleButton btnRemoveAdditionalIp;
        private DevExpress.XtraEditors.ListBoxControl lbAdditionalIps;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem26;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem27;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem10;
        private DevExpress.XtraLayout.LayoutControl layoutControl4;
        private Aldator.Console.UserControls.WizardNav wizardNav1111;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem28;
        private DevExpress.XtraEditors.TextEdit txtStoreName;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem29;
        private DevExpress.XtraEditors.SpinEdit spinNewInstanceCount;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem30;
        private DevExpress.XtraEditors.HyperlinkLabelControl linkSumEC2;
        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
        private DevExpress.XtraLayout.LayoutControl layoutControl5;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem32;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem40;
        private DevExpress.XtraEditors.LabelControl lblSumMachineType;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem35;
        private DevExpress.XtraEditors.LabelControl lblSumZone;
        private DevExpress.XtraEditors.LabelControl lblSumVpc;
        private DevExpress.XtraEditors.LabelControl lblSydavanVersion;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem33;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem34;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem36;
        private DevExpress.XtraEditors.HyperlinkLabelControl linkSumPorts;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem37;
        private DevExpress.XtraEditors.LabelControl lblSumMgtPort;
        private DevExpress.XtraEditors.LabelControl lblSumSvrPort;
        private DevExpress.XtraEditors.LabelControl lblSumIntPort;
        private DevExpress.XtraEditors.LabelControl lblSumSecureMgtPort;
        private DevExpress.XtraEditors.LabelControl lblSumSecureSvrPort;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem38;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem39;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem41;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem42;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem43;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator4;
        private DevExpress.XtraEditors.LabelControl lblSumNetworkBinding;
        private DevExpress.XtraEditors.LabelControl lblSumEnableClientRestService;
        private DevExpress.XtraEditors.LabelControl lblSumEnableManagementRestService;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem44;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem45;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem46;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem11;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem13;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem12;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraEditors.ComboBoxEdit cbSydavanVersion;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;

        /// <summary>
        /// Fills the compute and settings editors from _googleEnvironment, _googleConnection and
        /// _deploymentConfiguration, so the constructor must have run first. No combo box is left
        /// empty, because each list gets a fallback entry before its SelectedIndex is set. The
        /// shown code always returns true.
        /// </summary>
        public bool InitDialog()
        {
            cbInstanceType.Properties.Items.Clear();
            // Count() and ToList() each enumerate the sequence, so a lazily built sequence is
            // walked twice.
            IEnumerable<string> machineTypes = _googleEnvironment.GetAvailableMachineTypes();
            if (machineTypes.Count() > 0)
            {
                cbInstanceType.Properties.Items.AddRange(machineTypes.ToList());
            }
            else
            {
                // The fallback keeps the list non-empty, so setting SelectedIndex to 0 below stays
                // valid.
                cbInstanceType.Properties.Items.Add("e2-standard-4");
            }
            // Index 0 is selected first so that something is chosen when no entry matches. The
            // scan has no break, so the last matching entry wins. For example, with items
            // [n1-standard-2, e2-standard-4, e2-highmem-4] the index ends at 1, and with no
            // e2-standard-4 it stays at 0.
            cbInstanceType.SelectedIndex = 0;
            int count = 0;
            foreach (Object item in cbInstanceType.Properties.Items)
            {
                if (item.ToString() == "e2-standard-4")
                {
                    cbInstanceType.SelectedIndex = count;
                }
                count++;
            }

            cbSydavanVersion.Properties.Items.Clear();
            // The null-conditional yields null when the property is missing or its AllowedValues
            // is null. A null then fails the Count > 0 test below and falls through to the default
            // version.
            List<string> downloadCandidates = _deploymentConfiguration.Properties.FirstOrDefault(p => p.Name == "sydavan_version")?.AllowedValues;
            if (downloadCandidates?.Count > 0)
            {
                cbSydavanVersion.Properties.Items.AddRange(downloadCandidates);
            }
            else
            {
                cbSydavanVersion.Properties.Items.Add(defaultSydavanVersion);      // Just in case we cannot grab the download candidates from Google Cloud Storage
            }

            cbSydavanVersion.SelectedIndex = 0;
            // Index 0 is "External (GCP public IP)", the first item the designer adds to
            // cbNetworkBinding.
            cbNetworkBinding.SelectedIndex = 0;     // Default to external

            // A null or empty result from GetVpcs falls back to a single "default" entry.
            List<string> vpcs = _googleEnvironment.GetVpcs();
            if (vpcs?.Count > 0)
            {
                cbVpc.Properties.Items.AddRange(vpcs);
            }
            else
            {
                cbVpc.Properties.Items.Add("default");  // Google Cloud default VPC name
            }

            // The match ignores case and breaks on the first hit, so "Default" or "DEFAULT" is
            // also selected. If nothing matches, the VPC at index 0 stays selected.
            count = 0;
            cbVpc.SelectedIndex = 0;
            foreach (Object item in cbVpc.Properties.Items)
            {
                if (item.ToString().ToLower() == "default")
                {
                    cbVpc.SelectedIndex = count;
                    break;
                }
                count++;
            }

            // The zone combo gets exactly one item, and its text editor is disabled in the
            // designer. NextClick reads the zone from _googleConnection.Zone rather than from this
            // combo.
            cbZone.Properties.Items.Add(_googleConnection.Zone);
            cbZone.SelectedIndex = 0;

            tbSecretName.Text = string.Empty;
            // Both secret boxes start empty and take the template's DefaultValue only when the
            // property exists and its default is non-empty.
            string secretName = _deploymentConfiguration.Properties.FirstOrDefault(p => p.Name == "sydavan_license_key_secret_name")?.DefaultValue;
            if (!string.IsNullOrEmpty(secretName))
            {
                tbSecretName.Text = secretName;
            }

            tbSecretVersion.Text = string.Empty;
            string secretVersion = _deploymentConfiguration.Properties.FirstOrDefault(p => p.Name == "sydavan_license_key_secret_version")?.DefaultValue;
            if (!string.IsNullOrEmpty(secretVersion))
            {
                tbSecretVersion.Text = secretVersion;
            }

            return true;
        }

        internal frmLaunchNewGoogleGroupWizard(GoogleServiceAccountCredentials serviceAccountCredentials,
                GoogleEnvironment googleEnvironment, GoogleConnection connection)
        {
            InitializeComponent();

            _serviceAccountCreds = serviceAccountCredentials;
            _googleEnvironment = googleEnvironment;
            _googleConnection = connection;

            string consoleVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            _deploymentConfiguration = GoogleDeploymentConfiguration.GetConfigurationFromS3(consoleVersion, ConfigurationType.AldatorGroup);

            // These three properties are appended to the end of the list. If the template already
            // holds one of these names, the name lookups elsewhere, which use FirstOrDefault, find
            // the template's entry first.
            _deploymentConfiguration.Properties.Add(new GoogleDeploymentProperty() { StringValue = _serviceAccountCreds.ClientEmail, Name = "service_account", Type = PropertyType.String });
            _deploymentConfiguration.Properties.Add(new GoogleDeploymentProperty() { StringValue = _serviceAccountCreds.ProjectId, Name = "project", Type = PropertyType.String });
            _deploymentConfiguration.Properties.Add(new GoogleDeploymentProperty() { StringValue = _deploymentConfiguration.ConfigId, Name = "config_id", Type = PropertyType.String });

            _cancellationTokenSource = new CancellationTokenSource();

            // Replaces the designer's maximum of 1000 with the library's host limit. The designer
            // minimum of 1 stays.
            spinNewInstanceCount.Properties.MaxValue = Sydavan.ClientMgt.Library.MaxHosts;
            // Reports that arrive while no status form exists are dropped.
            _progress = new Progress<string>(message =>
            {
                if (_statusForm != null)
                {
                    _statusForm.StatusMessage = message;
                }
            });
        }

        /// <summary>
        /// Refreshing on every arrival keeps the labels current after the user jumps back through
        /// the summary links and edits values. The ampersand marks the mnemonic letter, so Alt+L
        /// triggers Launch.
        /// </summary>
        private void wizardControl_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
        {
            if (wizardControl.SelectedPage == pageSummary)
            {
                RefreshLaunchSummary();
                wizardControl.NextText = "&Launch";
            }
            else
            {
                wizardControl.NextText = "&Next >";
            }
        }

        /// <summary>
        /// The WAN IP box is editable only while its checkbox is ticked. The designer ticks the
        /// checkbox by default.
        /// </summary>
        private void chkMyIp_CheckedChanged(object sender, EventArgs e)
        {
            ipMyIp.Enabled = chkMyIp.Checked;
        }

        private void btnAddAdditionalIp_Click(object sender, EventArgs e)
        {
            if (!IPAddress.TryParse(ipAddAdditional.Text, out IPAddress address))
            {
                // Text that does not parse as an IP address is ignored without any message.
                return;
            }

            string mask = address.ToString() + "/" + spinCidrPrefix.Text;

            // Duplicates are detected by exact string match. On a duplicate the typed text stays
            // in place, and only a successful add clears the box and refocuses it.
            if (!lbAdditionalIps.Items.Contains(mask))
            {
                lbAdditionalIps.Items.Add(mask);
                ipAddAdditional.Text = string.Empty;
                ipAddAdditional.Focus();
            }
        }

        private void btnRemoveAdditionalIp_Click(object sender, EventArgs e)
        {
            // The selection is copied first because removing items changes SelectedItems, and
            // changing a collection while enumerating it throws.
            List<object> selectedItems = new List<object>(lbAdditionalIps.SelectedItems);

            foreach (object item in selectedItems)
            {
                lbAdditionalIps.Items.Remove(item);
            }
        }

        /// <summary>
        /// Acts only when Next is pressed on the summary page, and every other page keeps the
        /// wizard's default navigation. On the summary page the method copies editor values into
        /// configuration properties and then passes three gates: config validation, secret access,
        /// and the storage bucket. It starts the launch only when all three succeed.
        /// </summary>
        private void wizardControl_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            if (wizardControl.SelectedPage == pageSummary)
            {
                // Make sure properties are up to date
                // IMPORTANT: do not include associated_secret_version property here, or else fingerprinting will fail if new version comes
                // out of band from Google Secret Manager. The Terraform manager will automatically update the instances with the newer version,
                // as it monitors this property.
                Dictionary<string, string> propertyValues = new Dictionary<string, string>
                {
                    {"store_name", txtStoreName.Text},
                    {"vpc_name", cbVpc.SelectedItem.ToString()},
                    {"zone", _googleConnection.Zone},
                    {"sydavan_version", cbSydavanVersion.SelectedItem.ToString()},
                    {"service_network_binding", cbNetworkBinding.SelectedItem.ToString().ToLower().Contains("xternal") ? "external" : "internal"},
                    {"enable_client_rest_service", chkEnableClientRestService.Checked ? "True" : "False"},
                    {"enable_management_rest_service", chkEnableManagementRestService.Checked ? "True" : "False"},
                    {"machine_type", cbInstanceType.SelectedItem.ToString()},
                    {"management_port", spinMgtPort.Text },
                    {"server_port", spinSvrPort.Text},
                    {"interconnect_port", spinIntPort.Text},
                    {"secure_management_port", spinSecureMgtPort.Text},
                    {"secure_server_port", spinSecureSvrPort.Text},
                    {"instance_count", spinNewInstanceCount.Text},
                    {"sydavan_license_key_secret_name", tbSecretName.Text},
                    {"sydavan_license_key_secret_version", tbSecretVersion.Text},
                    {"ManagementRestServicePort", null},
                    {"ClientRestServicePort", null}
                };

                // Grab new property values
                foreach (KeyValuePair<string, string> kvp in propertyValues)
                {
                    // Keys that have no property of the same name in the configuration are skipped
                    // without error.
                    GoogleDeploymentProperty prop = _deploymentConfiguration.Properties.FirstOrDefault(p => p.Name == kvp.Key);
                    if (prop != null)
                    {
                        // A null value resets the property to its DefaultValue. In this dictionary
                        // only the two REST service port keys are null, so they return to their
                        // defaults on every launch. The bindings are written as "external" or
                        // "internal", the flags as "True" or "False", and each port as its spin
                        // editor's text.
                        prop.StringValue = kvp.Value ?? prop.DefaultValue;
                    }
                }

                // Validate config props for modified template.
                List<string> missingProps = _deploymentConfiguration.ValidateConfigValues();
                // Each returned string is one problem, and the problems are joined with CRLF. The
                // first problem sits on the same line as the colon, and each later one gets its
                // own line.
                if (missingProps.Count > 0)
                {
                    string errMsg = "Please check the following issue(s) with configuration properties: ";
                    errMsg += string.Join("\r\n", missingProps);
                    XtraMessageBox.Show(this, errMsg, "Launch error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Index 2 is pageSydavanSettings in the Pages order set by the designer.
                    wizardControl.SelectedPageIndex = 2;    // SYDAVAN settings page
                    return;
                }

                // Need to validate that the current service account has access to the license key and Google Storage bucket that hosts the Terraform files (applicable only when using the AldaTor runner script), which may have cross-project permissions
                string error = _googleEnvironment.ValidateSecretRetrieval(_deploymentConfiguration);
                // An empty or null result means the secret could be retrieved, and any other
                // string is shown to the user as the reason it could not.
                if (!string.IsNullOrEmpty(error))
                {
                    string errMsg = "There was a problem with the secret containing the license key: ";
                    errMsg += error;
                    XtraMessageBox.Show(this, errMsg, "Launch error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    wizardControl.SelectedPageIndex = 2;    // SYDAVAN settings page
                    return;
                }

                // Check for Terraform store (part of the Google Infrastructure Manager execution)
                try
                {
                    // The bucket is created only with the user's consent. Pressing Cancel returns
                    // and leaves the wizard on the summary page, and any exception from checking
                    // or creating the bucket is caught below and shown.
                    if (!_googleEnvironment.CheckTerraformBucket())
                    {
                        if (XtraMessageBox.Show(this, "Google Infrastructure Manager requires us to create a Cloud Storage bucket in your project to host the Terraform deployment files.",
                                                "Create a Cloud Storage bucket", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        {
                            return;
                        }

                        // Create
                        error = _googleEnvironment.CreateTerraformBucket();
                        if (!string.IsNullOrEmpty(error))
                        {
                            string errMsg = "There was a problem with creating the Google Storage bucket: ";
                            errMsg += error;
                            XtraMessageBox.Show(this, errMsg, "Launch error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string errMsg = "Google Infrastructure Manager requires us to create a Cloud Storage bucket in your project to host the Terraform deployment files. There was a problem while retrieving information about the Google Storage bucket that holds the AldaTor Terraform deployment files: " + ex.Message;
                    XtraMessageBox.Show(this, errMsg, "Launch error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The launch work is wrapped in a delegate and handed to the status form instead
                // of being awaited here. Cancellation and errors never escape the delegate. Each
                // outcome is recorded in the completion page's FinishText, and the status form is
                // closed on every path.
                Func<Task> launchAction = async () =>
                {
                    try
                    {
                        // The token is the one _statusForm_CancelClicked cancels.
                        await _googleEnvironment.CreateStoreAsync(_deploymentConfiguration, _progress, _cancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // Reached when CreateStoreAsync reacts to the cancelled token by throwing
                        // OperationCanceledException.
                        completionPage.FinishText = "The launch operation was cancelled and any created resources are now terminating. It may take several minutes for all resources to fully terminate.";
                    }
                    catch (Exception ex)
                    {
                        XtraMessageBox.Show(this, ex.Message, "Launch error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        completionPage.FinishText = "An error was encountered during the launch operation.\r\n\r\n" + ex.Message;
                    }
                    finally
                    {
                        // Closing the status form ends its ShowDialog call below, which returns
                        // control to NextClick. The IsDisposed check avoids closing a form that
                        // has already been torn down.
                        if (_statusForm != null && !_statusForm.IsDisposed)
                        {
                            _statusForm.Close();
                            _statusForm.Dispose();
                            _statusForm = null;
                        }
                    }
                };

                _statusForm = new frmStatus("Google Cloud Launch Status", "Starting launch worker...", true,
                                            "Are you sure that you want to cancel the Launch operation? This will delete any resources that have already been created.",
                                            launchAction);

                // The handler is attached before ShowDialog because ShowDialog blocks until the
                // form closes.
                _statusForm.CancelClicked += _statusForm_CancelClicked;
                _statusForm.ShowDialog();
            }
        }

        /// <summary>
        /// Shows that cancellation is pending and trips the shared token. It does not wait for the
        /// launch to stop; the launch action's finally block closes the form when the work unwinds.
        /// </summary>
        private void _statusForm_CancelClicked(object sender, EventArgs e)
        {
            _statusForm.StatusMessage = "Cancellation pending...";
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Copies each editor's displayed Text into its summary label, and shows the two checkboxes
        /// as Yes or No. NextClick does not read these labels; it takes its values from the editors
        /// themselves.
        /// </summary>
        private void RefreshLaunchSummary()
        {
            lblSumMachineType.Text = cbInstanceType.Text;
            lblSumZone.Text = cbZone.Text;
            lblSumVpc.Text = cbVpc.Text;
            lblSydavanVersion.Text = cbSydavanVersion.Text;
            lblSumMgtPort.Text = spinMgtPort.Text;
            lblSumSvrPort.Text = spinSvrPort.Text;
            lblSumIntPort.Text = spinIntPort.Text;
            lblSumSecureMgtPort.Text = spinSecureMgtPort.Text;
            lblSumSecureSvrPort.Text = spinSecureSvrPort.Text;
            lblSumNetworkBinding.Text = cbNetworkBinding.Text;
            lblSumEnableClientRestService.Text = chkEnableClientRestService.Checked ? "Yes" : "No";
            lblSumEnableManagementRestService.Text = chkEnableManagementRestService.Checked ? "Yes" : "No";
        }

        /// <summary>
        /// Jumps back to the compute page. Returning to the summary page reruns
        /// RefreshLaunchSummary through SelectedPageChanged.
        /// </summary>
        private void linkSumEC2_LinkClicked(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            wizardControl.SelectedPage = pageComputeEngine;
        }

        /// <summary>
        /// Jumps back to the settings page, which holds the version, binding, port and REST fields.
        /// </summary>
        private void linkSumPorts_LinkClicked(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            wizardControl.SelectedPage = pageSydavanSettings;
        }

        private void cbInstanceType_TextChanged(object sender, EventArgs e)
        {
            Object item = cbZone.SelectedItem;
            string instanceType = cbInstanceType.Text.Trim().ToLower();
        }

        /// <summary>
        /// Returns an empty string when no VPC item is selected, and otherwise the editor's
        /// SelectedText.
        /// </summary>
        string GetSelectedVpcId()
        {
            if (cbVpc.SelectedItem == null)
            {
                return string.Empty;
            }
            return cbVpc.SelectedText;
        }

        /// <summary>
        /// Opens a tooltip hyperlink with the shell "open" verb, which hands the link to whatever
        /// handler the system has registered. Any exception from starting the process is swallowed,
        /// so the tooltip click never brings down the form.
        /// </summary>
        private void defaultToolTipController1_DefaultController_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            Process p = new Process();
            p.StartInfo.FileName = e.Link;
            p.StartInfo.Verb = "open";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            try
            {
                p.Start();
            }
            catch (Exception)
            {
                // Just eat it
            }
        }

        /// <summary>
        /// Attached to cbZone.InvalidValue in InitializeComponent. It replaces the default error
        /// text and sets DisplayError so the message is shown to the user.
        /// </summary>
        private void cbAMI_InvalidValue(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
        {
            e.ErrorText = "The selected AMI requires a more recent version of the AldaTor Management Console. Please select another AMI or update the console to the latest version.";
            e.ExceptionMode = ExceptionMode.DisplayError;
        }

        /// <summary>
        /// The components container owns defaultToolTipController, which is created with it in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the five wizard pages and sets the defaults that the rest of the form relies on.
        /// The ports are 720 to 724 and accept 1 to 65535. The instance count starts at 3 with a
        /// minimum of 1, and its maximum is replaced in the constructor. The CIDR prefix starts at
        /// 32 with a maximum of 32. The store name is limited to 79 characters and its mask rejects
        /// spaces and commas.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem1 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipItem toolTipItem2 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem3 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem2 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipItem toolTipItem4 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem5 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem3 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipItem toolTipItem6 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem7 = new DevExpress.Utils.ToolTipItem();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLaunchNewGoogleGroupWizard));
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem4 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipItem toolTipItem8 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem5 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem9 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipSeparatorItem toolTipSeparatorItem5 = new DevExpress.Utils.ToolTipSeparatorItem();
            DevExpress.Utils.ToolTipItem toolTipItem10 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip6 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem6 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem11 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip7 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipItem toolTipItem12 = new DevExpress.Utils.ToolTipItem();
            wizardControl = new DevExpress.XtraWizard.WizardControl();
            welcomeWizardPage1 = new DevExpress.XtraWizard.WelcomeWizardPage();
            pageComputeEngine = new DevExpress.XtraWizard.WizardPage();
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            tbSecretVersion = new DevExpress.XtraEditors.TextEdit();
            tbSecretName = new DevExpress.XtraEditors.TextEdit();
            cbVpc = new DevExpress.XtraEditors.ComboBoxEdit();
            cbZone = new DevExpress.XtraEditors.ComboBoxEdit();
            cbInstanceType = new DevExpress.XtraEditors.ComboBoxEdit();
            wizardNav1 = new Aldator.Console.UserControls.WizardNav();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutVPC = new DevExpress.XtraLayout.LayoutControlItem();
            layoutSubnet = new DevExpress.XtraLayout.LayoutControlItem();
            layoutSecGroup = new DevExpress.XtraLayout.LayoutControlItem();
            simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
            completionPage = new DevExpress.XtraWizard.CompletionWizardPage();
            pageSydavanSettings = new DevExpress.XtraWizard.WizardPage();
            layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
            chkEnableClientRestService = new DevExpress.XtraEditors.CheckEdit();
            chkEnableManagementRestService = new DevExpress.XtraEditors.CheckEdit();
            cbNetworkBinding = new DevExpress.XtraEditors.ComboBoxEdit();
            spinMgtPort = new DevExpress.XtraEditors.SpinEdit();
            wizardNav11 = new Aldator.Console.UserControls.WizardNav();
            spinSvrPort = new DevExpress.XtraEditors.SpinEdit();
            spinIntPort = new DevExpress.XtraEditors.SpinEdit();
            spinSecureMgtPort = new DevExpress.XtraEditors.SpinEdit();
            spinSecureSvrPort = new DevExpress.XtraEditors.SpinEdit();
            cbSydavanVersion = new DevExpress.XtraEditors.ComboBoxEdit();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem14 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem16 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem17 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem15 = new DevExpress.XtraLayout.LayoutControlItem();
            simpleSeparator2 = new DevExpress.XtraLayout.SimpleSeparator();
            emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            pageSummary = new DevExpress.XtraWizard.WizardPage();
            layoutControl4 = new DevExpress.XtraLayout.LayoutControl();
            xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
            layoutControl5 = new DevExpress.XtraLayout.LayoutControl();
            linkSumEC2 = new DevExpress.XtraEditors.HyperlinkLabelControl();
            lblSumMachineType = new DevExpress.XtraEditors.LabelControl();
            lblSumZone = new DevExpress.XtraEditors.LabelControl();
            lblSumVpc = new DevExpress.XtraEditors.LabelControl();
            lblSydavanVersion = new DevExpress.XtraEditors.LabelControl();
            linkSumPorts = new DevExpress.XtraEditors.HyperlinkLabelControl();
            lblSumMgtPort = new DevExpress.XtraEditors.LabelControl();
            lblSumSvrPort = new DevExpress.XtraEditors.LabelControl();
            lblSumIntPort = new DevExpress.XtraEditors.LabelControl();
            lblSumSecureMgtPort = new DevExpress.XtraEditors.LabelControl();
            lblSumSecureSvrPort = new DevExpress.XtraEditors.LabelControl();
            lblSumNetworkBinding = new DevExpress.XtraEditors.LabelControl();
            lblSumEnableClientRestService = new DevExpress.XtraEditors.LabelControl();
            lblSumEnableManagementRestService = new DevExpress.XtraEditors.LabelControl();
            layoutControlGroup5 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem32 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem35 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem33 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem34 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem37 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem38 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem39 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem41 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem42 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem43 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem44 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem45 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem46 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem12 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem36 = new DevExpress.XtraLayout.LayoutControlItem();
            spinNewInstanceCount = new DevExpress.XtraEditors.SpinEdit();
            txtStoreName = new DevExpress.XtraEditors.TextEdit();
            wizardNav1111 = new Aldator.Console.UserControls.WizardNav();
            layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem28 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem29 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem30 = new DevExpress.XtraLayout.LayoutControlItem();
            simpleSeparator4 = new DevExpress.XtraLayout.SimpleSeparator();
            emptySpaceItem11 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem13 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem40 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControl3 = new DevExpress.XtraLayout.LayoutControl();
            btnRemoveAdditionalIp = new DevExpress.XtraEditors.SimpleButton();
            lbAdditionalIps = new DevExpress.XtraEditors.ListBoxControl();
            btnAddAdditionalIp = new DevExpress.XtraEditors.SimpleButton();
            spinCidrPrefix = new DevExpress.XtraEditors.SpinEdit();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            ipMyIp = new DevExpress.XtraEditors.TextEdit();
            chkMyIp = new DevExpress.XtraEditors.CheckEdit();
            wizardNav111 = new Aldator.Console.UserControls.WizardNav();
            ipAddAdditional = new DevExpress.XtraEditors.TextEdit();
            layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem18 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem19 = new DevExpress.XtraLayout.LayoutControlItem();
            simpleSeparator3 = new DevExpress.XtraLayout.SimpleSeparator();
            layoutControlItem20 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem21 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem22 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem23 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem24 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem8 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem25 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem26 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem27 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem10 = new DevExpress.XtraLayout.EmptySpaceItem();
            defaultToolTipController = new DevExpress.Utils.DefaultToolTipController(components);
            ((System.ComponentModel.ISupportInitialize)(wizardControl)).BeginInit();
            wizardControl.SuspendLayout();
            pageComputeEngine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(tbSecretVersion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tbSecretName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbVpc.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbZone.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbInstanceType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutVPC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutSubnet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutSecGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator1)).BeginInit();
            pageSydavanSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControl2)).BeginInit();
            layoutControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(chkEnableClientRestService.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkEnableManagementRestService.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbNetworkBinding.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinMgtPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinSvrPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinIntPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinSecureMgtPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinSecureSvrPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbSydavanVersion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem14)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem17)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem15)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).BeginInit();
            pageSummary.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControl4)).BeginInit();
            layoutControl4.SuspendLayout();
            xtraScrollableControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControl5)).BeginInit();
            layoutControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem32)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem35)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem33)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem34)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem37)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem38)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem39)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem41)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem42)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem43)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem44)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem45)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem46)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem36)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinNewInstanceCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtStoreName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem28)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem29)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem30)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem40)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControl3)).BeginInit();
            layoutControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(lbAdditionalIps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinCidrPrefix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ipMyIp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkMyIp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ipAddAdditional.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem18)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem19)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem21)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem22)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem23)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem24)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem25)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem26)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem27)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem10)).BeginInit();
            SuspendLayout();
            // 
            // wizardControl
            // 
            defaultToolTipController.SetAllowHtmlText(wizardControl, DevExpress.Utils.DefaultBoolean.Default);
            wizardControl.Controls.Add(welcomeWizardPage1);
            wizardControl.Controls.Add(pageComputeEngine);
            wizardControl.Controls.Add(completionPage);
            wizardControl.Controls.Add(pageSydavanSettings);
            wizardControl.Controls.Add(pageSummary);
            wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
            wizardControl.ImageOptions.ImageWidth = 1;
            wizardControl.Name = "wizardControl";
            wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            welcomeWizardPage1,
            pageComputeEngine,
            pageSydavanSettings,
            pageSummary,
            completionPage});
            wizardControl.Size = new System.Drawing.Size(725, 514);
            wizardControl.Text = "Launch AldaTor group in Google Cloud";
            wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(wizardControl_SelectedPageChanged);
            wizardControl.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(wizardControl_NextClick);
            // 
            // welcomeWizardPage1
            // 
            defaultToolTipController.SetAllowHtmlText(welcomeWizardPage1, DevExpress.Utils.DefaultBoolean.Default);
            welcomeWizardPage1.IntroductionText = "This wizard allows you to launch a group of AldaTor StateServer hosts in Google Cloud.";
            welcomeWizardPage1.Name = "welcomeWizardPage1";
            welcomeWizardPage1.Size = new System.Drawing.Size(692, 382);
            welcomeWizardPage1.Text = "Launch New Group Wizard";
            // 
            // pageComputeEngine
            // 
            defaultToolTipController.SetAllowHtmlText(pageComputeEngine, DevExpress.Utils.DefaultBoolean.Default);
            pageComputeEngine.Controls.Add(layoutControl1);
            pageComputeEngine.DescriptionText = "This page allows you to fine-tune the settings for your Compute Engine instances";
            pageComputeEngine.Name = "pageComputeEngine";
            pageComputeEngine.Size = new System.Drawing.Size(693, 371);
            pageComputeEngine.Text = "Compute Engine Settings";
            // 
            // layoutControl1
            // 
            layoutControl1.AllowCustomization = false;
            layoutControl1.Controls.Add(tbSecretVersion);
            layoutControl1.Controls.Add(tbSecretName);
            layoutControl1.Controls.Add(cbVpc);
            layoutControl1.Controls.Add(cbZone);
            layoutControl1.Controls.Add(cbInstanceType);
            layoutControl1.Controls.Add(wizardNav1);
            layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(772, 107, 1115, 668);
            layoutControl1.Root = Root;
            layoutControl1.Size = new System.Drawing.Size(693, 371);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // tbSecretVersion
            // 
            tbSecretVersion.Location = new System.Drawing.Point(385, 152);
            tbSecretVersion.Name = "tbSecretVersion";
            tbSecretVersion.Size = new System.Drawing.Size(292, 28);
            tbSecretVersion.StyleController = layoutControl1;
            toolTipTitleItem1.Text = "Secret version";
            toolTipItem1.Text = "The AldaTor license key must be stored in a secret, whose version is provided here. Google Secret Manager securely stores API keys, passwords, and other sensitive information.";
            toolTipItem2.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            toolTipItem2.Text = "To learn more, see <href=https://cloud.google.com/functions/docs/configuring/secrets>Google Cloud documentation</href>.";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            superToolTip1.Items.Add(toolTipSeparatorItem1);
            superToolTip1.Items.Add(toolTipItem2);
            tbSecretVersion.SuperTip = superToolTip1;
            tbSecretVersion.TabIndex = 10;
            // 
            // tbSecretName
            // 
            tbSecretName.Location = new System.Drawing.Point(385, 118);
            tbSecretName.Name = "tbSecretName";
            tbSecretName.Size = new System.Drawing.Size(292, 28);
            tbSecretName.StyleController = layoutControl1;
            toolTipTitleItem2.Text = "Secret name";
            toolTipItem3.Text = "The AldaTor license key must be stored in a secret, whose name is provided here. Google Secret Manager securely stores API keys, passwords, and other sensitive information.";
            toolTipItem4.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            toolTipItem4.Text = "To learn more, see <href=https://cloud.google.com/functions/docs/configuring/secrets>Google Cloud documentation</href>.";
            superToolTip2.Items.Add(toolTipTitleItem2);
            superToolTip2.Items.Add(toolTipItem3);
            superToolTip2.Items.Add(toolTipSeparatorItem2);
            superToolTip2.Items.Add(toolTipItem4);
            tbSecretName.SuperTip = superToolTip2;
            tbSecretName.TabIndex = 9;
            // 
            // cbVpc
            // 
            cbVpc.Location = new System.Drawing.Point(385, 84);
            cbVpc.Name = "cbVpc";
            cbVpc.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbVpc.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbVpc.Size = new System.Drawing.Size(292, 28);
            cbVpc.StyleController = layoutControl1;
            toolTipTitleItem3.Text = "Virtual Private Cloud (VPC)";
            toolTipItem5.Text = "Google Cloud Virtual Private Cloud (VPC) provides networking functionality to Compute Engine virtual machine (VM) instances.";
            toolTipItem6.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            toolTipItem6.Text = "To learn more, see <href=https://cloud.google.com/vpc/docs>Google Cloud documentation</href>.";
            superToolTip3.Items.Add(toolTipTitleItem3);
            superToolTip3.Items.Add(toolTipItem5);
            superToolTip3.Items.Add(toolTipSeparatorItem3);
            superToolTip3.Items.Add(toolTipItem6);
            cbVpc.SuperTip = superToolTip3;
            cbVpc.TabIndex = 8;
            // 
            // cbZone
            // 
            cbZone.Location = new System.Drawing.Point(385, 50);
            cbZone.Name = "cbZone";
            cbZone.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbZone.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbZone.Size = new System.Drawing.Size(292, 28);
            cbZone.StyleController = layoutControl1;
            toolTipTitleItem4.Text = "Zone";
            toolTipItem7.Text = resources.GetString("toolTipItem7.Text");
            toolTipItem8.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            toolTipItem8.Text = "To learn more, see <href=https://cloud.google.com/compute/docs/regions-zones>Google Cloud documentation</href>.";
            superToolTip4.Items.Add(toolTipTitleItem4);
            superToolTip4.Items.Add(toolTipItem7);
            superToolTip4.Items.Add(toolTipSeparatorItem4);
            superToolTip4.Items.Add(toolTipItem8);
            cbZone.SuperTip = superToolTip4;
            cbZone.TabIndex = 6;
            cbZone.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(cbAMI_InvalidValue);
            // 
            // cbInstanceType
            // 
            cbInstanceType.Location = new System.Drawing.Point(385, 16);
            cbInstanceType.Name = "cbInstanceType";
            cbInstanceType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbInstanceType.Size = new System.Drawing.Size(292, 28);
            cbInstanceType.StyleController = layoutControl1;
            toolTipTitleItem5.Text = "Instance Type";
            toolTipItem9.Text = resources.GetString("toolTipItem9.Text");
            toolTipItem10.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            toolTipItem10.Text = "To learn more, see <href=https://cloud.google.com/compute/docs/machine-resource>Google Cloud documentation</href>.";
            superToolTip5.Items.Add(toolTipTitleItem5);
            superToolTip5.Items.Add(toolTipItem9);
            superToolTip5.Items.Add(toolTipSeparatorItem5);
            superToolTip5.Items.Add(toolTipItem10);
            cbInstanceType.SuperTip = superToolTip5;
            cbInstanceType.TabIndex = 5;
            cbInstanceType.TextChanged += new System.EventHandler(cbInstanceType_TextChanged);
            // 
            // wizardNav1
            // 
            defaultToolTipController.SetAllowHtmlText(wizardNav1, DevExpress.Utils.DefaultBoolean.Default);
            wizardNav1.Location = new System.Drawing.Point(16, 16);
            wizardNav1.Name = "wizardNav1";
            wizardNav1.Size = new System.Drawing.Size(189, 339);
            wizardNav1.TabIndex = 4;
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem1,
            layoutControlItem2,
            layoutControlItem3,
            emptySpaceItem1,
            layoutVPC,
            layoutSubnet,
            layoutSecGroup,
            simpleSeparator1});
            Root.Name = "Root";
            Root.Size = new System.Drawing.Size(693, 371);
            Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = wizardNav1;
            layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(195, 345);
            layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = cbInstanceType;
            layoutControlItem2.CustomizationFormText = "Machine Type:";
            layoutControlItem2.Location = new System.Drawing.Point(221, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new System.Drawing.Size(446, 34);
            layoutControlItem2.Text = "Machine Type:";
            layoutControlItem2.TextSize = new System.Drawing.Size(132, 13);
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = cbZone;
            layoutControlItem3.CustomizationFormText = "Zone:";
            layoutControlItem3.Location = new System.Drawing.Point(221, 34);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new System.Drawing.Size(446, 34);
            layoutControlItem3.Text = "Zone:";
            layoutControlItem3.TextSize = new System.Drawing.Size(132, 13);
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(221, 170);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(446, 175);
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutVPC
            // 
            layoutVPC.Control = cbVpc;
            layoutVPC.CustomizationFormText = "VPC Name:";
            layoutVPC.Location = new System.Drawing.Point(221, 68);
            layoutVPC.Name = "layoutVPC";
            layoutVPC.Size = new System.Drawing.Size(446, 34);
            layoutVPC.Text = "VPC Name:";
            layoutVPC.TextSize = new System.Drawing.Size(132, 13);
            // 
            // layoutSubnet
            // 
            layoutSubnet.Control = tbSecretName;
            layoutSubnet.CustomizationFormText = "License Key Secret Name:";
            layoutSubnet.Location = new System.Drawing.Point(221, 102);
            layoutSubnet.Name = "layoutSubnet";
            layoutSubnet.Size = new System.Drawing.Size(446, 34);
            layoutSubnet.Text = "License Key Secret Name:";
            layoutSubnet.TextSize = new System.Drawing.Size(132, 13);
            // 
            // layoutSecGroup
            // 
            layoutSecGroup.Control = tbSecretVersion;
            layoutSecGroup.CustomizationFormText = "License Key Secret Version:";
            layoutSecGroup.Location = new System.Drawing.Point(221, 136);
            layoutSecGroup.Name = "layoutSecGroup";
            layoutSecGroup.Size = new System.Drawing.Size(446, 34);
            layoutSecGroup.Text = "License Key Secret Version:";
            layoutSecGroup.TextSize = new System.Drawing.Size(132, 13);
            // 
            // simpleSeparator1
            // 
            simpleSeparator1.AllowHotTrack = false;
            simpleSeparator1.Location = new System.Drawing.Point(195, 0);
            simpleSeparator1.Name = "simpleSeparator1";
            simpleSeparator1.Size = new System.Drawing.Size(26, 345);
            simpleSeparator1.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 25, 0, 0);
            // 
            // completionPage
            // 
            defaultToolTipController.SetAllowHtmlText(completionPage, DevExpress.Utils.DefaultBoolean.Default);
            completionPage.Name = "completionPage";
            completionPage.Size = new System.Drawing.Size(692, 382);
            // 
            // pageSydavanSettings
            // 
            defaultToolTipController.SetAllowHtmlText(pageSydavanSettings, DevExpress.Utils.DefaultBoolean.Default);
            pageSydavanSettings.Controls.Add(layoutControl2);
            pageSydavanSettings.DescriptionText = "You can customize the ports that are used by the AldaTor StateServer daemon. Use of the default ports is recommended.";
            pageSydavanSettings.Name = "pageSydavanSettings";
            pageSydavanSettings.Size = new System.Drawing.Size(693, 371);
            pageSydavanSettings.Text = "AldaTor Settings";
            // 
            // layoutControl2
            // 
            layoutControl2.AllowCustomization = false;
            layoutControl2.Controls.Add(chkEnableClientRestService);
            layoutControl2.Controls.Add(chkEnableManagementRestService);
            layoutControl2.Controls.Add(cbNetworkBinding);
            layoutControl2.Controls.Add(spinMgtPort);
            layoutControl2.Controls.Add(wizardNav11);
            layoutControl2.Controls.Add(spinSvrPort);
            layoutControl2.Controls.Add(spinIntPort);
            layoutControl2.Controls.Add(spinSecureMgtPort);
            layoutControl2.Controls.Add(spinSecureSvrPort);
            layoutControl2.Controls.Add(cbSydavanVersion);
            layoutControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl2.Location = new System.Drawing.Point(0, 0);
            layoutControl2.Name = "layoutControl2";
            layoutControl2.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(868, 278, 650, 668);
            layoutControl2.Root = layoutControlGroup1;
            layoutControl2.Size = new System.Drawing.Size(693, 371);
            layoutControl2.TabIndex = 0;
            layoutControl2.Text = "layoutControl2";
            // 
            // chkEnableClientRestService
            // 
            chkEnableClientRestService.Location = new System.Drawing.Point(237, 282);
            chkEnableClientRestService.Name = "chkEnableClientRestService";
            chkEnableClientRestService.Properties.Caption = "Enable Client REST API Service";
            chkEnableClientRestService.Size = new System.Drawing.Size(440, 22);
            chkEnableClientRestService.StyleController = layoutControl2;
            chkEnableClientRestService.TabIndex = 32;
            // 
            // chkEnableManagementRestService
            // 
            chkEnableManagementRestService.EditValue = true;
            chkEnableManagementRestService.Location = new System.Drawing.Point(237, 254);
            chkEnableManagementRestService.Name = "chkEnableManagementRestService";
            chkEnableManagementRestService.Properties.Caption = "Enable Management REST API Service";
            chkEnableManagementRestService.Size = new System.Drawing.Size(440, 22);
            chkEnableManagementRestService.StyleController = layoutControl2;
            chkEnableManagementRestService.TabIndex = 31;
            // 
            // cbNetworkBinding
            // 
            cbNetworkBinding.Location = new System.Drawing.Point(378, 50);
            cbNetworkBinding.Name = "cbNetworkBinding";
            cbNetworkBinding.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbNetworkBinding.Properties.Items.AddRange(new object[] {
            "External (GCP public IP)",
            "Internal (VPC private IP)"});
            cbNetworkBinding.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbNetworkBinding.Size = new System.Drawing.Size(205, 28);
            cbNetworkBinding.StyleController = layoutControl2;
            toolTipTitleItem6.Text = "Service Network Binding";
            toolTipItem11.Text = "Specifies whether the configured client gateway should be bound to the allocated public, external IP address (Internet-addressable), or private, internal IP address (restricted to VPC traffic only).";
            superToolTip6.Items.Add(toolTipTitleItem6);
            superToolTip6.Items.Add(toolTipItem11);
            cbNetworkBinding.SuperTip = superToolTip6;
            cbNetworkBinding.TabIndex = 30;
            // 
            // spinMgtPort
            // 
            spinMgtPort.EditValue = new decimal(new int[] {
            720,
            0,
            0,
            0});
            spinMgtPort.Location = new System.Drawing.Point(378, 84);
            spinMgtPort.Name = "spinMgtPort";
            spinMgtPort.Properties.IsFloatValue = false;
            spinMgtPort.Properties.MaskSettings.Set("mask", "d");
            spinMgtPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            spinMgtPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            spinMgtPort.Size = new System.Drawing.Size(71, 28);
            spinMgtPort.StyleController = layoutControl2;
            spinMgtPort.TabIndex = 29;
            // 
            // wizardNav11
            // 
            defaultToolTipController.SetAllowHtmlText(wizardNav11, DevExpress.Utils.DefaultBoolean.Default);
            wizardNav11.Location = new System.Drawing.Point(16, 16);
            wizardNav11.Name = "wizardNav11";
            wizardNav11.Size = new System.Drawing.Size(189, 339);
            wizardNav11.TabIndex = 4;
            // 
            // spinSvrPort
            // 
            spinSvrPort.EditValue = new decimal(new int[] {
            721,
            0,
            0,
            0});
            spinSvrPort.Location = new System.Drawing.Point(378, 118);
            spinSvrPort.Name = "spinSvrPort";
            spinSvrPort.Properties.IsFloatValue = false;
            spinSvrPort.Properties.MaskSettings.Set("mask", "d");
            spinSvrPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            spinSvrPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            spinSvrPort.Size = new System.Drawing.Size(71, 28);
            spinSvrPort.StyleController = layoutControl2;
            spinSvrPort.TabIndex = 29;
            // 
            // spinIntPort
            // 
            spinIntPort.EditValue = new decimal(new int[] {
            722,
            0,
            0,
            0});
            spinIntPort.Location = new System.Drawing.Point(378, 152);
            spinIntPort.Name = "spinIntPort";
            spinIntPort.Properties.IsFloatValue = false;
            spinIntPort.Properties.MaskSettings.Set("mask", "d");
            spinIntPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            spinIntPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            spinIntPort.Size = new System.Drawing.Size(71, 28);
            spinIntPort.StyleController = layoutControl2;
            spinIntPort.TabIndex = 29;
            // 
            // spinSecureMgtPort
            // 
            spinSecureMgtPort.EditValue = new decimal(new int[] {
            723,
            0,
            0,
            0});
            spinSecureMgtPort.Location = new System.Drawing.Point(378, 186);
            spinSecureMgtPort.Name = "spinSecureMgtPort";
            spinSecureMgtPort.Properties.IsFloatValue = false;
            spinSecureMgtPort.Properties.MaskSettings.Set("mask", "d");
            spinSecureMgtPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            spinSecureMgtPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            spinSecureMgtPort.Size = new System.Drawing.Size(71, 28);
            spinSecureMgtPort.StyleController = layoutControl2;
            spinSecureMgtPort.TabIndex = 29;
            // 
            // spinSecureSvrPort
            // 
            spinSecureSvrPort.EditValue = new decimal(new int[] {
            724,
            0,
            0,
            0});
            spinSecureSvrPort.Location = new System.Drawing.Point(378, 220);
            spinSecureSvrPort.Name = "spinSecureSvrPort";
            spinSecureSvrPort.Properties.IsFloatValue = false;
            spinSecureSvrPort.Properties.MaskSettings.Set("mask", "d");
            spinSecureSvrPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            spinSecureSvrPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            spinSecureSvrPort.Size = new System.Drawing.Size(71, 28);
            spinSecureSvrPort.StyleController = layoutControl2;
            spinSecureSvrPort.TabIndex = 29;
            // 
            // cbSydavanVersion
            // 
            cbSydavanVersion.Location = new System.Drawing.Point(378, 16);
            cbSydavanVersion.Name = "cbSydavanVersion";
            cbSydavanVersion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            cbSydavanVersion.Size = new System.Drawing.Size(205, 28);
            cbSydavanVersion.StyleController = layoutControl2;
            cbSydavanVersion.TabIndex = 33;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem9,
            layoutControlItem10,
            emptySpaceItem2,
            layoutControlItem11,
            layoutControlItem12,
            layoutControlItem13,
            layoutControlItem14,
            layoutControlItem16,
            layoutControlItem17,
            emptySpaceItem3,
            simpleSeparator2,
            emptySpaceItem4,
            layoutControlItem5,
            layoutControlItem15});
            layoutControlGroup1.Name = "Root";
            layoutControlGroup1.Size = new System.Drawing.Size(693, 371);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem9
            // 
            layoutControlItem9.Control = wizardNav11;
            layoutControlItem9.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem9.CustomizationFormText = "layoutControlItem1";
            layoutControlItem9.Location = new System.Drawing.Point(0, 0);
            layoutControlItem9.MinSize = new System.Drawing.Size(195, 137);
            layoutControlItem9.Name = "layoutControlItem9";
            layoutControlItem9.Size = new System.Drawing.Size(195, 345);
            layoutControlItem9.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem9.Text = "layoutControlItem1";
            layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem9.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            layoutControlItem10.Control = spinMgtPort;
            layoutControlItem10.Location = new System.Drawing.Point(221, 68);
            layoutControlItem10.MaxSize = new System.Drawing.Size(218, 34);
            layoutControlItem10.MinSize = new System.Drawing.Size(218, 34);
            layoutControlItem10.Name = "layoutControlItem10";
            layoutControlItem10.Size = new System.Drawing.Size(218, 34);
            layoutControlItem10.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem10.Text = "Management Port:";
            layoutControlItem10.TextSize = new System.Drawing.Size(125, 13);
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new System.Drawing.Point(221, 294);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new System.Drawing.Size(446, 51);
            emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem11
            // 
            layoutControlItem11.Control = spinSvrPort;
            layoutControlItem11.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem11.CustomizationFormText = "layoutControlItem10";
            layoutControlItem11.Location = new System.Drawing.Point(221, 102);
            layoutControlItem11.MaxSize = new System.Drawing.Size(218, 34);
            layoutControlItem11.MinSize = new System.Drawing.Size(218, 34);
            layoutControlItem11.Name = "layoutControlItem11";
            layoutControlItem11.Size = new System.Drawing.Size(218, 34);
            layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem11.Text = "Server Port:";
            layoutControlItem11.TextSize = new System.Drawing.Size(125, 13);
            // 
            // layoutControlItem12
            // 
            layoutControlItem12.Control = spinIntPort;
            layoutControlItem12.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem12.CustomizationFormText = "layoutControlItem10";
            layoutControlItem12.Location = new System.Drawing.Point(221, 136);
            layoutControlItem12.MaxSize = new System.Drawing.Size(218, 34);
            layoutControlItem12.MinSize = new System.Drawing.Size(218, 34);
            layoutControlItem12.Name = "layoutControlItem12";
            layoutControlItem12.Size = new System.Drawing.Size(218, 34);
            layoutControlItem12.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem12.Text = "Interconnect Port:";
            layoutControlItem12.TextSize = new System.Drawing.Size(125, 13);
            // 
            // layoutControlItem13
            // 
            layoutControlItem13.Control = spinSecureMgtPort;
            layoutControlItem13.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem13.CustomizationFormText = "layoutControlItem10";
            layoutControlItem13.Location = new System.Drawing.Point(221, 170);
            layoutControlItem13.MaxSize = new System.Drawing.Size(218, 34);
            layoutControlItem13.MinSize = new System.Drawing.Size(218, 34);
            layoutControlItem13.Name = "layoutControlItem13";
            layoutControlItem13.Size = new System.Drawing.Size(218, 34);
            layoutControlItem13.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem13.Text = "Secure Management Port:";
            layoutControlItem13.TextSize = new System.Drawing.Size(125, 13);
            // 
            // layoutControlItem14
            // 
            layoutControlItem14.Control = spinSecureSvrPort;
            layoutControlItem14.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem14.CustomizationFormText = "layoutControlItem10";
            layoutControlItem14.Location = new System.Drawing.Point(221, 204);
            layoutControlItem14.MaxSize = new System.Drawing.Size(218, 34);
            layoutControlItem14.MinSize = new System.Drawing.Size(218, 34);
            layoutControlItem14.Name = "layoutControlItem14";
            layoutControlItem14.Size = new System.Drawing.Size(218, 34);
            layoutControlItem14.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem14.Text = "Secure Server Port:";
            layoutControlItem14.TextSize = new System.Drawing.Size(125, 13);
            // 
            // layoutControlItem16
            // 
            layoutControlItem16.Control = chkEnableManagementRestService;
            layoutControlItem16.Location = new System.Drawing.Point(221, 238);
            layoutControlItem16.Name = "layoutControlItem16";
            layoutControlItem16.Size = new System.Drawing.Size(446, 28);
            layoutControlItem16.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem16.TextVisible = false;
            // 
            // layoutControlItem17
            // 
            layoutControlItem17.Control = chkEnableClientRestService;
            layoutControlItem17.Location = new System.Drawing.Point(221, 266);
            layoutControlItem17.Name = "layoutControlItem17";
            layoutControlItem17.Size = new System.Drawing.Size(446, 28);
            layoutControlItem17.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem17.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new System.Drawing.Point(439, 68);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new System.Drawing.Size(228, 170);
            emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem15
            // 
            layoutControlItem15.Control = cbNetworkBinding;
            layoutControlItem15.Location = new System.Drawing.Point(221, 34);
            layoutControlItem15.MaxSize = new System.Drawing.Size(352, 34);
            layoutControlItem15.MinSize = new System.Drawing.Size(352, 34);
            layoutControlItem15.Name = "layoutControlItem15";
            layoutControlItem15.Size = new System.Drawing.Size(352, 34);
            layoutControlItem15.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem15.Text = "Service Network Binding:";
            layoutControlItem15.TextSize = new System.Drawing.Size(125, 13);
            // 
            // simpleSeparator2
            // 
            simpleSeparator2.AllowHotTrack = false;
            simpleSeparator2.Location = new System.Drawing.Point(195, 0);
            simpleSeparator2.Name = "simpleSeparator2";
            simpleSeparator2.Size = new System.Drawing.Size(26, 345);
            simpleSeparator2.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 25, 0, 0);
            // 
            // emptySpaceItem4
            // 
            emptySpaceItem4.AllowHotTrack = false;
            emptySpaceItem4.Location = new System.Drawing.Point(573, 0);
            emptySpaceItem4.Name = "emptySpaceItem4";
            emptySpaceItem4.Size = new System.Drawing.Size(94, 68);
            emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = cbSydavanVersion;
            layoutControlItem5.CustomizationFormText = "AldaTor Version:";
            layoutControlItem5.Location = new System.Drawing.Point(221, 0);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new System.Drawing.Size(352, 34);
            layoutControlItem5.Text = "AldaTor Version:";
            layoutControlItem5.TextSize = new System.Drawing.Size(125, 13);
            // 
            // pageSummary
            // 
            defaultToolTipController.SetAllowHtmlText(pageSummary, DevExpress.Utils.DefaultBoolean.Default);
            pageSummary.Controls.Add(layoutControl4);
            pageSummary.DescriptionText = "Please review your AldaTor group settings and click \"Launch\" to continue.";
            pageSummary.Name = "pageSummary";
            pageSummary.Size = new System.Drawing.Size(693, 371);
            pageSummary.Text = "Summary";
            // 
            // layoutControl4
            // 
            layoutControl4.AllowCustomization = false;
            layoutControl4.Controls.Add(xtraScrollableControl1);
            layoutControl4.Controls.Add(spinNewInstanceCount);
            layoutControl4.Controls.Add(txtStoreName);
            layoutControl4.Controls.Add(wizardNav1111);
            layoutControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl4.Location = new System.Drawing.Point(0, 0);
            layoutControl4.Name = "layoutControl4";
            layoutControl4.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(760, 440, 1160, 600);
            layoutControl4.Root = layoutControlGroup3;
            layoutControl4.Size = new System.Drawing.Size(693, 371);
            layoutControl4.TabIndex = 0;
            layoutControl4.Text = "layoutControl4";
            // 
            // xtraScrollableControl1
            // 
            defaultToolTipController.SetAllowHtmlText(xtraScrollableControl1, DevExpress.Utils.DefaultBoolean.Default);
            xtraScrollableControl1.Controls.Add(layoutControl5);
            xtraScrollableControl1.Location = new System.Drawing.Point(251, 115);
            xtraScrollableControl1.Name = "xtraScrollableControl1";
            xtraScrollableControl1.Size = new System.Drawing.Size(422, 236);
            xtraScrollableControl1.TabIndex = 10;
            // 
            // layoutControl5
            // 
            layoutControl5.AllowCustomization = false;
            layoutControl5.Controls.Add(linkSumEC2);
            layoutControl5.Controls.Add(lblSumMachineType);
            layoutControl5.Controls.Add(lblSumZone);
            layoutControl5.Controls.Add(lblSumVpc);
            layoutControl5.Controls.Add(lblSydavanVersion);
            layoutControl5.Controls.Add(linkSumPorts);
            layoutControl5.Controls.Add(lblSumMgtPort);
            layoutControl5.Controls.Add(lblSumSvrPort);
            layoutControl5.Controls.Add(lblSumIntPort);
            layoutControl5.Controls.Add(lblSumSecureMgtPort);
            layoutControl5.Controls.Add(lblSumSecureSvrPort);
            layoutControl5.Controls.Add(lblSumNetworkBinding);
            layoutControl5.Controls.Add(lblSumEnableClientRestService);
            layoutControl5.Controls.Add(lblSumEnableManagementRestService);
            layoutControl5.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl5.Location = new System.Drawing.Point(0, 0);
            layoutControl5.Name = "layoutControl5";
            layoutControl5.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1179, 653, 834, 577);
            layoutControl5.OptionsPrint.AppearanceItem.Options.UseTextOptions = true;
            layoutControl5.OptionsPrint.AppearanceItem.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            layoutControl5.OptionsPrint.AppearanceItem.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            layoutControl5.Root = layoutControlGroup5;
            layoutControl5.Size = new System.Drawing.Size(422, 236);
            layoutControl5.TabIndex = 0;
            layoutControl5.Text = "layoutControl5";
            // 
            // linkSumEC2
            // 
            linkSumEC2.Location = new System.Drawing.Point(3, 3);
            linkSumEC2.Name = "linkSumEC2";
            linkSumEC2.Size = new System.Drawing.Size(120, 13);
            linkSumEC2.StyleController = layoutControl5;
            linkSumEC2.TabIndex = 8;
            linkSumEC2.Text = "Compute Engine Settings";
            linkSumEC2.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(linkSumEC2_LinkClicked);
            // 
            // lblSumMachineType
            // 
            lblSumMachineType.Location = new System.Drawing.Point(212, 22);
            lblSumMachineType.Name = "lblSumMachineType";
            lblSumMachineType.Size = new System.Drawing.Size(18, 13);
            lblSumMachineType.StyleController = layoutControl5;
            lblSumMachineType.TabIndex = 9;
            lblSumMachineType.Text = "N/A";
            // 
            // lblSumZone
            // 
            lblSumZone.Location = new System.Drawing.Point(212, 41);
            lblSumZone.Name = "lblSumZone";
            lblSumZone.Size = new System.Drawing.Size(18, 13);
            lblSumZone.StyleController = layoutControl5;
            lblSumZone.TabIndex = 9;
            lblSumZone.Text = "N/A";
            // 
            // lblSumVpc
            // 
            lblSumVpc.Location = new System.Drawing.Point(212, 60);
            lblSumVpc.Name = "lblSumVpc";
            lblSumVpc.Size = new System.Drawing.Size(18, 13);
            lblSumVpc.StyleController = layoutControl5;
            lblSumVpc.TabIndex = 9;
            lblSumVpc.Text = "N/A";
            // 
            // lblSydavanVersion
            // 
            lblSydavanVersion.Location = new System.Drawing.Point(212, 98);
            lblSydavanVersion.Name = "lblSydavanVersion";
            lblSydavanVersion.Size = new System.Drawing.Size(18, 13);
            lblSydavanVersion.StyleController = layoutControl5;
            lblSydavanVersion.TabIndex = 9;
            lblSydavanVersion.Text = "N/A";
            // 
            // linkSumPorts
            // 
            linkSumPorts.Location = new System.Drawing.Point(3, 79);
            linkSumPorts.Name = "linkSumPorts";
            linkSumPorts.Size = new System.Drawing.Size(85, 13);
            linkSumPorts.StyleController = layoutControl5;
            linkSumPorts.TabIndex = 8;
            linkSumPorts.Text = "AldaTor Settings";
            linkSumPorts.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(linkSumPorts_LinkClicked);
            // 
            // lblSumMgtPort
            // 
            lblSumMgtPort.Location = new System.Drawing.Point(212, 117);
            lblSumMgtPort.Name = "lblSumMgtPort";
            lblSumMgtPort.Size = new System.Drawing.Size(18, 13);
            lblSumMgtPort.StyleController = layoutControl5;
            lblSumMgtPort.TabIndex = 9;
            lblSumMgtPort.Text = "N/A";
            // 
            // lblSumSvrPort
            // 
            lblSumSvrPort.Location = new System.Drawing.Point(212, 136);
            lblSumSvrPort.Name = "lblSumSvrPort";
            lblSumSvrPort.Size = new System.Drawing.Size(18, 13);
            lblSumSvrPort.StyleController = layoutControl5;
            lblSumSvrPort.TabIndex = 9;
            lblSumSvrPort.Text = "N/A";
            // 
            // lblSumIntPort
            // 
            lblSumIntPort.Location = new System.Drawing.Point(212, 155);
            lblSumIntPort.Name = "lblSumIntPort";
            lblSumIntPort.Size = new System.Drawing.Size(18, 13);
            lblSumIntPort.StyleController = layoutControl5;
            lblSumIntPort.TabIndex = 9;
            lblSumIntPort.Text = "N/A";
            // 
            // lblSumSecureMgtPort
            // 
            lblSumSecureMgtPort.Location = new System.Drawing.Point(212, 174);
            lblSumSecureMgtPort.Name = "lblSumSecureMgtPort";
            lblSumSecureMgtPort.Size = new System.Drawing.Size(18, 13);
            lblSumSecureMgtPort.StyleController = layoutControl5;
            lblSumSecureMgtPort.TabIndex = 9;
            lblSumSecureMgtPort.Text = "N/A";
            // 
            // lblSumSecureSvrPort
            // 
            lblSumSecureSvrPort.Location = new System.Drawing.Point(212, 193);
            lblSumSecureSvrPort.Name = "lblSumSecureSvrPort";
            lblSumSecureSvrPort.Size = new System.Drawing.Size(18, 13);
            lblSumSecureSvrPort.StyleController = layoutControl5;
            lblSumSecureSvrPort.TabIndex = 9;
            lblSumSecureSvrPort.Text = "N/A";
            // 
            // lblSumNetworkBinding
            // 
            lblSumNetworkBinding.Location = new System.Drawing.Point(212, 212);
            lblSumNetworkBinding.Name = "lblUsePrivateGateway";
            lblSumNetworkBinding.Size = new System.Drawing.Size(18, 13);
            lblSumNetworkBinding.StyleController = layoutControl5;
            lblSumNetworkBinding.TabIndex = 9;
            lblSumNetworkBinding.Text = "N/A";
            // 
            // lblSumEnableClientRestService
            // 
            lblSumEnableClientRestService.Location = new System.Drawing.Point(212, 231);
            lblSumEnableClientRestService.Name = "lblSumEnableClientRestService";
            lblSumEnableClientRestService.Size = new System.Drawing.Size(18, 13);
            lblSumEnableClientRestService.StyleController = layoutControl5;
            lblSumEnableClientRestService.TabIndex = 9;
            lblSumEnableClientRestService.Text = "N/A";
            // 
            // lblSumEnableManagementRestService
            // 
            lblSumEnableManagementRestService.Location = new System.Drawing.Point(212, 250);
            lblSumEnableManagementRestService.Name = "lblSumEnableManagementRestService";
            lblSumEnableManagementRestService.Size = new System.Drawing.Size(18, 13);
            lblSumEnableManagementRestService.StyleController = layoutControl5;
            lblSumEnableManagementRestService.TabIndex = 9;
            lblSumEnableManagementRestService.Text = "N/A";
            // 
            // layoutControlGroup5
            // 
            layoutControlGroup5.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup5.GroupBordersVisible = false;
            layoutControlGroup5.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem32,
            layoutControlItem35,
            layoutControlItem33,
            layoutControlItem34,
            layoutControlItem37,
            layoutControlItem38,
            layoutControlItem39,
            layoutControlItem41,
            layoutControlItem42,
            layoutControlItem43,
            layoutControlItem44,
            layoutControlItem45,
            layoutControlItem46,
            emptySpaceItem12,
            layoutControlItem36});
            layoutControlGroup5.Name = "Root";
            layoutControlGroup5.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroup5.Size = new System.Drawing.Size(405, 276);
            layoutControlGroup5.TextLocation = DevExpress.Utils.Locations.Default;
            layoutControlGroup5.TextVisible = false;
            // 
            // layoutControlItem32
            // 
            layoutControlItem32.Control = linkSumEC2;
            layoutControlItem32.Location = new System.Drawing.Point(0, 0);
            layoutControlItem32.Name = "layoutControlItem32";
            layoutControlItem32.Size = new System.Drawing.Size(405, 19);
            layoutControlItem32.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem32.TextVisible = false;
            // 
            // layoutControlItem35
            // 
            layoutControlItem35.Control = lblSumMachineType;
            layoutControlItem35.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem35.CustomizationFormText = "layoutControlItem33";
            layoutControlItem35.Location = new System.Drawing.Point(0, 19);
            layoutControlItem35.Name = "layoutControlItem35";
            layoutControlItem35.Size = new System.Drawing.Size(405, 19);
            layoutControlItem35.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem35.Text = "Machine Type:";
            layoutControlItem35.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem33
            // 
            layoutControlItem33.Control = lblSumZone;
            layoutControlItem33.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem33.CustomizationFormText = "layoutControlItem33";
            layoutControlItem33.Location = new System.Drawing.Point(0, 38);
            layoutControlItem33.Name = "layoutControlItem33";
            layoutControlItem33.Size = new System.Drawing.Size(405, 19);
            layoutControlItem33.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem33.Text = "Zone:";
            layoutControlItem33.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem34
            // 
            layoutControlItem34.Control = lblSumVpc;
            layoutControlItem34.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem34.CustomizationFormText = "layoutControlItem33";
            layoutControlItem34.Location = new System.Drawing.Point(0, 57);
            layoutControlItem34.Name = "layoutControlItem34";
            layoutControlItem34.Size = new System.Drawing.Size(405, 19);
            layoutControlItem34.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem34.Text = "VPC:";
            layoutControlItem34.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem37
            // 
            layoutControlItem37.Control = linkSumPorts;
            layoutControlItem37.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem37.CustomizationFormText = "layoutControlItem32";
            layoutControlItem37.Location = new System.Drawing.Point(0, 76);
            layoutControlItem37.Name = "layoutControlItem37";
            layoutControlItem37.Size = new System.Drawing.Size(405, 19);
            layoutControlItem37.Text = "layoutControlItem32";
            layoutControlItem37.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem37.TextVisible = false;
            // 
            // layoutControlItem38
            // 
            layoutControlItem38.Control = lblSumMgtPort;
            layoutControlItem38.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem38.CustomizationFormText = "layoutControlItem33";
            layoutControlItem38.Location = new System.Drawing.Point(0, 114);
            layoutControlItem38.Name = "layoutControlItem38";
            layoutControlItem38.Size = new System.Drawing.Size(405, 19);
            layoutControlItem38.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem38.Text = "Management Port:";
            layoutControlItem38.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem39
            // 
            layoutControlItem39.Control = lblSumSvrPort;
            layoutControlItem39.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem39.CustomizationFormText = "layoutControlItem33";
            layoutControlItem39.Location = new System.Drawing.Point(0, 133);
            layoutControlItem39.Name = "layoutControlItem39";
            layoutControlItem39.Size = new System.Drawing.Size(405, 19);
            layoutControlItem39.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem39.Text = "Server Port:";
            layoutControlItem39.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem41
            // 
            layoutControlItem41.Control = lblSumIntPort;
            layoutControlItem41.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem41.CustomizationFormText = "layoutControlItem33";
            layoutControlItem41.Location = new System.Drawing.Point(0, 152);
            layoutControlItem41.Name = "layoutControlItem41";
            layoutControlItem41.Size = new System.Drawing.Size(405, 19);
            layoutControlItem41.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem41.Text = "Interconnect Port:";
            layoutControlItem41.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem42
            // 
            layoutControlItem42.Control = lblSumSecureMgtPort;
            layoutControlItem42.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem42.CustomizationFormText = "layoutControlItem33";
            layoutControlItem42.Location = new System.Drawing.Point(0, 171);
            layoutControlItem42.Name = "layoutControlItem42";
            layoutControlItem42.Size = new System.Drawing.Size(405, 19);
            layoutControlItem42.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem42.Text = "Secure Management Port:";
            layoutControlItem42.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem43
            // 
            layoutControlItem43.Control = lblSumSecureSvrPort;
            layoutControlItem43.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem43.CustomizationFormText = "layoutControlItem33";
            layoutControlItem43.Location = new System.Drawing.Point(0, 190);
            layoutControlItem43.Name = "layoutControlItem43";
            layoutControlItem43.Size = new System.Drawing.Size(405, 19);
            layoutControlItem43.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem43.Text = "Secure Server Port:";
            layoutControlItem43.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem44
            // 
            layoutControlItem44.Control = lblSumNetworkBinding;
            layoutControlItem44.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem44.CustomizationFormText = "layoutControlItem33";
            layoutControlItem44.Location = new System.Drawing.Point(0, 209);
            layoutControlItem44.Name = "layoutControlItem44";
            layoutControlItem44.Size = new System.Drawing.Size(405, 19);
            layoutControlItem44.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem44.Text = "Network Binding:";
            layoutControlItem44.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem45
            // 
            layoutControlItem45.Control = lblSumEnableClientRestService;
            layoutControlItem45.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem45.CustomizationFormText = "layoutControlItem33";
            layoutControlItem45.Location = new System.Drawing.Point(0, 228);
            layoutControlItem45.Name = "layoutControlItem45";
            layoutControlItem45.Size = new System.Drawing.Size(405, 19);
            layoutControlItem45.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem45.Text = "Client REST Service Enabled:";
            layoutControlItem45.TextSize = new System.Drawing.Size(173, 13);
            // 
            // layoutControlItem46
            // 
            layoutControlItem46.Control = lblSumEnableManagementRestService;
            layoutControlItem46.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem46.CustomizationFormText = "layoutControlItem33";
            layoutControlItem46.Location = new System.Drawing.Point(0, 247);
            layoutControlItem46.Name = "layoutControlItem46";
            layoutControlItem46.Size = new System.Drawing.Size(405, 19);
            layoutControlItem46.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem46.Text = "Management REST Service Enabled:";
            layoutControlItem46.TextSize = new System.Drawing.Size(173, 13);
            // 
            // emptySpaceItem12
            // 
            emptySpaceItem12.AllowHotTrack = false;
            emptySpaceItem12.Location = new System.Drawing.Point(0, 266);
            emptySpaceItem12.Name = "emptySpaceItem12";
            emptySpaceItem12.Size = new System.Drawing.Size(405, 10);
            emptySpaceItem12.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem36
            // 
            layoutControlItem36.Control = lblSydavanVersion;
            layoutControlItem36.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem36.CustomizationFormText = "layoutControlItem33";
            layoutControlItem36.Location = new System.Drawing.Point(0, 95);
            layoutControlItem36.Name = "layoutControlItem36";
            layoutControlItem36.Size = new System.Drawing.Size(405, 19);
            layoutControlItem36.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
            layoutControlItem36.Text = "AldaTor version:";
            layoutControlItem36.TextSize = new System.Drawing.Size(173, 13);
            // 
            // spinNewInstanceCount
            // 
            spinNewInstanceCount.EditValue = new decimal(new int[] {
            3,
            0,
            0,
            0});
            spinNewInstanceCount.Location = new System.Drawing.Point(606, 16);
            spinNewInstanceCount.Name = "spinNewInstanceCount";
            spinNewInstanceCount.Properties.IsFloatValue = false;
            spinNewInstanceCount.Properties.Mask.UseMaskAsDisplayFormat = true;
            spinNewInstanceCount.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            spinNewInstanceCount.Properties.MaskSettings.Set("allowBlankInput", true);
            spinNewInstanceCount.Properties.MaskSettings.Set("mask", "\\d+(\\.\\d+)?");
            spinNewInstanceCount.Properties.MaskSettings.Set("showPlaceholders", false);
            spinNewInstanceCount.Properties.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            spinNewInstanceCount.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            spinNewInstanceCount.Size = new System.Drawing.Size(50, 28);
            spinNewInstanceCount.StyleController = layoutControl4;
            spinNewInstanceCount.TabIndex = 6;
            // 
            // txtStoreName
            // 
            txtStoreName.Location = new System.Drawing.Point(331, 16);
            txtStoreName.Name = "txtStoreName";
            txtStoreName.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            txtStoreName.Properties.MaskSettings.Set("allowBlankInput", true);
            txtStoreName.Properties.MaskSettings.Set("mask", "[^ ,]*");
            txtStoreName.Properties.MaxLength = 79;
            txtStoreName.Size = new System.Drawing.Size(175, 28);
            txtStoreName.StyleController = layoutControl4;
            txtStoreName.TabIndex = 5;
            // 
            // wizardNav1111
            // 
            defaultToolTipController.SetAllowHtmlText(wizardNav1111, DevExpress.Utils.DefaultBoolean.Default);
            wizardNav1111.Location = new System.Drawing.Point(16, 16);
            wizardNav1111.Name = "wizardNav1111";
            wizardNav1111.Size = new System.Drawing.Size(189, 339);
            wizardNav1111.TabIndex = 4;
            // 
            // layoutControlGroup3
            // 
            layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup3.GroupBordersVisible = false;
            layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem28,
            layoutControlItem29,
            layoutControlItem30,
            simpleSeparator4,
            emptySpaceItem11,
            emptySpaceItem13,
            layoutControlGroup4});
            layoutControlGroup3.Name = "Root";
            layoutControlGroup3.Size = new System.Drawing.Size(693, 371);
            layoutControlGroup3.TextVisible = false;
            // 
            // layoutControlItem28
            // 
            layoutControlItem28.Control = wizardNav1111;
            layoutControlItem28.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem28.CustomizationFormText = "layoutControlItem1";
            layoutControlItem28.Location = new System.Drawing.Point(0, 0);
            layoutControlItem28.Name = "layoutControlItem28";
            layoutControlItem28.Size = new System.Drawing.Size(195, 345);
            layoutControlItem28.Text = "layoutControlItem1";
            layoutControlItem28.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem28.TextVisible = false;
            // 
            // layoutControlItem29
            // 
            layoutControlItem29.Control = txtStoreName;
            layoutControlItem29.Location = new System.Drawing.Point(221, 0);
            layoutControlItem29.MaxSize = new System.Drawing.Size(275, 34);
            layoutControlItem29.MinSize = new System.Drawing.Size(275, 34);
            layoutControlItem29.Name = "layoutControlItem29";
            layoutControlItem29.Size = new System.Drawing.Size(275, 34);
            layoutControlItem29.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem29.Text = "Store Name:";
            layoutControlItem29.TextSize = new System.Drawing.Size(78, 13);
            // 
            // layoutControlItem30
            // 
            layoutControlItem30.Control = spinNewInstanceCount;
            layoutControlItem30.Location = new System.Drawing.Point(496, 0);
            layoutControlItem30.MaxSize = new System.Drawing.Size(150, 34);
            layoutControlItem30.MinSize = new System.Drawing.Size(150, 34);
            layoutControlItem30.Name = "layoutControlItem30";
            layoutControlItem30.Size = new System.Drawing.Size(150, 34);
            layoutControlItem30.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem30.Text = "Instance Count:";
            layoutControlItem30.TextSize = new System.Drawing.Size(78, 13);
            // 
            // simpleSeparator4
            // 
            simpleSeparator4.AllowHotTrack = false;
            simpleSeparator4.Location = new System.Drawing.Point(195, 0);
            simpleSeparator4.Name = "simpleSeparator4";
            simpleSeparator4.Size = new System.Drawing.Size(26, 345);
            simpleSeparator4.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 25, 0, 0);
            // 
            // emptySpaceItem11
            // 
            emptySpaceItem11.AllowHotTrack = false;
            emptySpaceItem11.Location = new System.Drawing.Point(646, 0);
            emptySpaceItem11.Name = "emptySpaceItem11";
            emptySpaceItem11.Size = new System.Drawing.Size(21, 34);
            emptySpaceItem11.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem13
            // 
            emptySpaceItem13.AllowHotTrack = false;
            emptySpaceItem13.Location = new System.Drawing.Point(221, 34);
            emptySpaceItem13.Name = "emptySpaceItem13";
            emptySpaceItem13.Size = new System.Drawing.Size(446, 34);
            emptySpaceItem13.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroup4
            // 
            layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem40});
            layoutControlGroup4.Location = new System.Drawing.Point(221, 68);
            layoutControlGroup4.Name = "layoutControlGroup4";
            layoutControlGroup4.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 0, 0, 0);
            layoutControlGroup4.Size = new System.Drawing.Size(446, 277);
            layoutControlGroup4.Text = "Launch Configuration";
            // 
            // layoutControlItem40
            // 
            layoutControlItem40.Control = xtraScrollableControl1;
            layoutControlItem40.Location = new System.Drawing.Point(0, 0);
            layoutControlItem40.MinSize = new System.Drawing.Size(1, 1);
            layoutControlItem40.Name = "layoutControlItem40";
            layoutControlItem40.Size = new System.Drawing.Size(428, 242);
            layoutControlItem40.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem40.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem40.TextVisible = false;
            // 
            // layoutControl3
            // 
            layoutControl3.AllowCustomization = false;
            layoutControl3.Controls.Add(btnRemoveAdditionalIp);
            layoutControl3.Controls.Add(lbAdditionalIps);
            layoutControl3.Controls.Add(btnAddAdditionalIp);
            layoutControl3.Controls.Add(spinCidrPrefix);
            layoutControl3.Controls.Add(labelControl2);
            layoutControl3.Controls.Add(labelControl1);
            layoutControl3.Controls.Add(ipMyIp);
            layoutControl3.Controls.Add(chkMyIp);
            layoutControl3.Controls.Add(wizardNav111);
            layoutControl3.Controls.Add(ipAddAdditional);
            layoutControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl3.Location = new System.Drawing.Point(0, 0);
            layoutControl3.Name = "layoutControl3";
            layoutControl3.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1058, 548, 650, 852);
            layoutControl3.Root = layoutControlGroup2;
            layoutControl3.Size = new System.Drawing.Size(693, 371);
            layoutControl3.TabIndex = 0;
            layoutControl3.Text = "layoutControl3";
            // 
            // btnRemoveAdditionalIp
            // 
            btnRemoveAdditionalIp.Location = new System.Drawing.Point(498, 175);
            btnRemoveAdditionalIp.Name = "btnRemoveAdditionalIp";
            btnRemoveAdditionalIp.Size = new System.Drawing.Size(99, 28);
            btnRemoveAdditionalIp.StyleController = layoutControl3;
            btnRemoveAdditionalIp.TabIndex = 25;
            btnRemoveAdditionalIp.Text = "&Remove";
            btnRemoveAdditionalIp.Click += new System.EventHandler(btnRemoveAdditionalIp_Click);
            // 
            // lbAdditionalIps
            // 
            lbAdditionalIps.Location = new System.Drawing.Point(298, 175);
            lbAdditionalIps.Name = "lbAdditionalIps";
            lbAdditionalIps.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            lbAdditionalIps.Size = new System.Drawing.Size(194, 121);
            lbAdditionalIps.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            lbAdditionalIps.StyleController = layoutControl3;
            lbAdditionalIps.TabIndex = 24;
            // 
            // btnAddAdditionalIp
            // 
            btnAddAdditionalIp.CausesValidation = false;
            btnAddAdditionalIp.Location = new System.Drawing.Point(498, 141);
            btnAddAdditionalIp.Name = "btnAddAdditionalIp";
            btnAddAdditionalIp.Size = new System.Drawing.Size(99, 28);
            btnAddAdditionalIp.StyleController = layoutControl3;
            btnAddAdditionalIp.TabIndex = 23;
            btnAddAdditionalIp.Text = "&Add";
            btnAddAdditionalIp.Click += new System.EventHandler(btnAddAdditionalIp_Click);
            // 
            // spinCidrPrefix
            // 
            spinCidrPrefix.EditValue = new decimal(new int[] {
            32,
            0,
            0,
            0});
            spinCidrPrefix.Location = new System.Drawing.Point(442, 141);
            spinCidrPrefix.Name = "spinCidrPrefix";
            spinCidrPrefix.Properties.AutoHeight = false;
            spinCidrPrefix.Properties.IsFloatValue = false;
            spinCidrPrefix.Properties.Mask.UseMaskAsDisplayFormat = true;
            spinCidrPrefix.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            spinCidrPrefix.Properties.MaskSettings.Set("allowBlankInput", true);
            spinCidrPrefix.Properties.MaskSettings.Set("mask", "\\d+(\\.\\d+)?");
            spinCidrPrefix.Properties.MaskSettings.Set("showPlaceholders", false);
            spinCidrPrefix.Properties.MaxValue = new decimal(new int[] {
            32,
            0,
            0,
            0});
            spinCidrPrefix.Size = new System.Drawing.Size(50, 28);
            spinCidrPrefix.StyleController = layoutControl3;
            toolTipItem12.Text = "CIDR Prefix";
            superToolTip7.Items.Add(toolTipItem12);
            spinCidrPrefix.SuperTip = superToolTip7;
            spinCidrPrefix.TabIndex = 22;
            // 
            // labelControl2
            // 
            labelControl2.Location = new System.Drawing.Point(432, 148);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(4, 13);
            labelControl2.StyleController = layoutControl3;
            labelControl2.TabIndex = 21;
            labelControl2.Text = "/";
            // 
            // labelControl1
            // 
            labelControl1.Appearance.Options.UseTextOptions = true;
            labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelControl1.AppearanceDisabled.Options.UseTextOptions = true;
            labelControl1.AppearanceDisabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            labelControl1.Location = new System.Drawing.Point(224, 78);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(268, 57);
            labelControl1.StyleController = layoutControl3;
            labelControl1.TabIndex = 20;
            labelControl1.Text = "Allow the following additional IP address ranges to access the AldaTor hosts' Security Group:";
            // 
            // ipMyIp
            // 
            ipMyIp.CausesValidation = false;
            ipMyIp.Location = new System.Drawing.Point(298, 44);
            ipMyIp.Name = "ipMyIp";
            ipMyIp.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            ipMyIp.Properties.MaskSettings.Set("MaskManagerSignature", "isOptimistic=False");
            ipMyIp.Properties.MaskSettings.Set("mask", "(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))");
            ipMyIp.Size = new System.Drawing.Size(128, 28);
            ipMyIp.StyleController = layoutControl3;
            ipMyIp.TabIndex = 19;
            // 
            // chkMyIp
            // 
            chkMyIp.EditValue = true;
            chkMyIp.Location = new System.Drawing.Point(224, 16);
            chkMyIp.Name = "chkMyIp";
            chkMyIp.Properties.Caption = "Allow my current IP to access the AldaTor hosts' Security Group";
            chkMyIp.Size = new System.Drawing.Size(453, 22);
            chkMyIp.StyleController = layoutControl3;
            chkMyIp.TabIndex = 5;
            chkMyIp.CheckedChanged += new System.EventHandler(chkMyIp_CheckedChanged);
            // 
            // wizardNav111
            // 
            defaultToolTipController.SetAllowHtmlText(wizardNav111, DevExpress.Utils.DefaultBoolean.Default);
            wizardNav111.Location = new System.Drawing.Point(16, 16);
            wizardNav111.Name = "wizardNav111";
            wizardNav111.Size = new System.Drawing.Size(176, 339);
            wizardNav111.TabIndex = 4;
            // 
            // ipAddAdditional
            // 
            ipAddAdditional.CausesValidation = false;
            ipAddAdditional.Location = new System.Drawing.Point(298, 141);
            ipAddAdditional.Name = "ipAddAdditional";
            ipAddAdditional.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.RegExpMaskManager));
            ipAddAdditional.Properties.MaskSettings.Set("MaskManagerSignature", "isOptimistic=False");
            ipAddAdditional.Properties.MaskSettings.Set("mask", "(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))\\.(([01]?[0-9]?[0-9])|(2[0-4][0-9])|(25[0-5]))");
            ipAddAdditional.Size = new System.Drawing.Size(128, 28);
            ipAddAdditional.StyleController = layoutControl3;
            ipAddAdditional.TabIndex = 19;
            // 
            // layoutControlGroup2
            // 
            layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup2.GroupBordersVisible = false;
            layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem18,
            layoutControlItem19,
            simpleSeparator3,
            layoutControlItem20,
            emptySpaceItem5,
            emptySpaceItem6,
            layoutControlItem21,
            emptySpaceItem7,
            layoutControlItem22,
            layoutControlItem23,
            layoutControlItem24,
            emptySpaceItem8,
            layoutControlItem25,
            layoutControlItem26,
            emptySpaceItem9,
            layoutControlItem27,
            emptySpaceItem10});
            layoutControlGroup2.Name = "Root";
            layoutControlGroup2.Size = new System.Drawing.Size(693, 371);
            layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem18
            // 
            layoutControlItem18.Control = wizardNav111;
            layoutControlItem18.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem18.CustomizationFormText = "layoutControlItem1";
            layoutControlItem18.Location = new System.Drawing.Point(0, 0);
            layoutControlItem18.Name = "layoutControlItem18";
            layoutControlItem18.Size = new System.Drawing.Size(182, 345);
            layoutControlItem18.Text = "layoutControlItem1";
            layoutControlItem18.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem18.TextVisible = false;
            // 
            // layoutControlItem19
            // 
            layoutControlItem19.Control = chkMyIp;
            layoutControlItem19.Location = new System.Drawing.Point(208, 0);
            layoutControlItem19.Name = "layoutControlItem19";
            layoutControlItem19.Size = new System.Drawing.Size(459, 28);
            layoutControlItem19.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem19.TextVisible = false;
            // 
            // simpleSeparator3
            // 
            simpleSeparator3.AllowHotTrack = false;
            simpleSeparator3.Location = new System.Drawing.Point(182, 0);
            simpleSeparator3.Name = "simpleSeparator3";
            simpleSeparator3.Size = new System.Drawing.Size(26, 345);
            simpleSeparator3.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 25, 0, 0);
            // 
            // layoutControlItem20
            // 
            layoutControlItem20.Control = ipMyIp;
            layoutControlItem20.Location = new System.Drawing.Point(208, 28);
            layoutControlItem20.MaxSize = new System.Drawing.Size(208, 34);
            layoutControlItem20.MinSize = new System.Drawing.Size(208, 34);
            layoutControlItem20.Name = "layoutControlItem20";
            layoutControlItem20.Size = new System.Drawing.Size(208, 34);
            layoutControlItem20.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem20.Text = "My WAN IP:";
            layoutControlItem20.TextSize = new System.Drawing.Size(58, 13);
            // 
            // emptySpaceItem5
            // 
            emptySpaceItem5.AllowHotTrack = false;
            emptySpaceItem5.Location = new System.Drawing.Point(208, 286);
            emptySpaceItem5.Name = "emptySpaceItem5";
            emptySpaceItem5.Size = new System.Drawing.Size(459, 59);
            emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem6
            // 
            emptySpaceItem6.AllowHotTrack = false;
            emptySpaceItem6.Location = new System.Drawing.Point(416, 28);
            emptySpaceItem6.Name = "emptySpaceItem6";
            emptySpaceItem6.Size = new System.Drawing.Size(251, 34);
            emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem21
            // 
            layoutControlItem21.Control = labelControl1;
            layoutControlItem21.Location = new System.Drawing.Point(208, 62);
            layoutControlItem21.MaxSize = new System.Drawing.Size(274, 0);
            layoutControlItem21.MinSize = new System.Drawing.Size(274, 19);
            layoutControlItem21.Name = "layoutControlItem21";
            layoutControlItem21.OptionsPrint.AppearanceItem.Options.UseTextOptions = true;
            layoutControlItem21.OptionsPrint.AppearanceItem.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            layoutControlItem21.OptionsPrint.AppearanceItemControl.Options.UseTextOptions = true;
            layoutControlItem21.OptionsPrint.AppearanceItemControl.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            layoutControlItem21.OptionsPrint.AppearanceItemText.Options.UseTextOptions = true;
            layoutControlItem21.OptionsPrint.AppearanceItemText.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            layoutControlItem21.Size = new System.Drawing.Size(274, 63);
            layoutControlItem21.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem21.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem21.TextVisible = false;
            // 
            // emptySpaceItem7
            // 
            emptySpaceItem7.AllowHotTrack = false;
            emptySpaceItem7.Location = new System.Drawing.Point(482, 62);
            emptySpaceItem7.Name = "emptySpaceItem7";
            emptySpaceItem7.Size = new System.Drawing.Size(185, 63);
            emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem22
            // 
            layoutControlItem22.Control = ipAddAdditional;
            layoutControlItem22.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            layoutControlItem22.CustomizationFormText = "My WAN IP:";
            layoutControlItem22.Location = new System.Drawing.Point(208, 125);
            layoutControlItem22.MaxSize = new System.Drawing.Size(208, 34);
            layoutControlItem22.MinSize = new System.Drawing.Size(208, 34);
            layoutControlItem22.Name = "layoutControlItem22";
            layoutControlItem22.Size = new System.Drawing.Size(208, 34);
            layoutControlItem22.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem22.Text = " ";
            layoutControlItem22.TextSize = new System.Drawing.Size(58, 13);
            // 
            // layoutControlItem23
            // 
            layoutControlItem23.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            layoutControlItem23.Control = labelControl2;
            layoutControlItem23.Location = new System.Drawing.Point(416, 125);
            layoutControlItem23.Name = "layoutControlItem23";
            layoutControlItem23.Size = new System.Drawing.Size(10, 34);
            layoutControlItem23.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem23.TextVisible = false;
            // 
            // layoutControlItem24
            // 
            layoutControlItem24.Control = spinCidrPrefix;
            layoutControlItem24.Location = new System.Drawing.Point(426, 125);
            layoutControlItem24.Name = "layoutControlItem24";
            layoutControlItem24.Size = new System.Drawing.Size(56, 34);
            layoutControlItem24.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem24.TextVisible = false;
            // 
            // emptySpaceItem8
            // 
            emptySpaceItem8.AllowHotTrack = false;
            emptySpaceItem8.Location = new System.Drawing.Point(587, 125);
            emptySpaceItem8.Name = "emptySpaceItem8";
            emptySpaceItem8.Size = new System.Drawing.Size(80, 34);
            emptySpaceItem8.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem25
            // 
            layoutControlItem25.Control = btnAddAdditionalIp;
            layoutControlItem25.Location = new System.Drawing.Point(482, 125);
            layoutControlItem25.MaxSize = new System.Drawing.Size(105, 34);
            layoutControlItem25.MinSize = new System.Drawing.Size(105, 34);
            layoutControlItem25.Name = "layoutControlItem25";
            layoutControlItem25.Size = new System.Drawing.Size(105, 34);
            layoutControlItem25.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem25.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem25.TextVisible = false;
            // 
            // layoutControlItem26
            // 
            layoutControlItem26.Control = lbAdditionalIps;
            layoutControlItem26.Location = new System.Drawing.Point(208, 159);
            layoutControlItem26.MaxSize = new System.Drawing.Size(274, 0);
            layoutControlItem26.MinSize = new System.Drawing.Size(274, 6);
            layoutControlItem26.Name = "layoutControlItem26";
            layoutControlItem26.Size = new System.Drawing.Size(274, 127);
            layoutControlItem26.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem26.Text = " ";
            layoutControlItem26.TextSize = new System.Drawing.Size(58, 13);
            // 
            // emptySpaceItem9
            // 
            emptySpaceItem9.AllowHotTrack = false;
            emptySpaceItem9.Location = new System.Drawing.Point(482, 193);
            emptySpaceItem9.Name = "emptySpaceItem9";
            emptySpaceItem9.Size = new System.Drawing.Size(185, 93);
            emptySpaceItem9.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem27
            // 
            layoutControlItem27.Control = btnRemoveAdditionalIp;
            layoutControlItem27.Location = new System.Drawing.Point(482, 159);
            layoutControlItem27.MaxSize = new System.Drawing.Size(105, 34);
            layoutControlItem27.MinSize = new System.Drawing.Size(105, 34);
            layoutControlItem27.Name = "layoutControlItem27";
            layoutControlItem27.Size = new System.Drawing.Size(105, 34);
            layoutControlItem27.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem27.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem27.TextVisible = false;
            // 
            // emptySpaceItem10
            // 
            emptySpaceItem10.AllowHotTrack = false;
            emptySpaceItem10.Location = new System.Drawing.Point(587, 159);
            emptySpaceItem10.Name = "emptySpaceItem10";
            emptySpaceItem10.Size = new System.Drawing.Size(80, 34);
            emptySpaceItem10.TextSize = new System.Drawing.Size(0, 0);
            // 
            // defaultToolTipController
            // 
            defaultToolTipController.DefaultController.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(defaultToolTipController1_DefaultController_HyperlinkClick);
            // 
            // frmLaunchNewGoogleGroupWizard
            // 
            defaultToolTipController.SetAllowHtmlText(this, DevExpress.Utils.DefaultBoolean.Default);
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(725, 514);
            Controls.Add(wizardControl);
            IconOptions.Image = global::Aldator.Console.Properties.Resources.aldator_icon;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmLaunchNewGoogleGroupWizard";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Launch New Instance Group in Google Cloud";
            ((System.ComponentModel.ISupportInitialize)(wizardControl)).EndInit();
            wizardControl.ResumeLayout(false);
            pageComputeEngine.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(tbSecretVersion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tbSecretName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbVpc.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbZone.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbInstanceType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutVPC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutSubnet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutSecGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator1)).EndInit();
            pageSydavanSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControl2)).EndInit();
            layoutControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(chkEnableClientRestService.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkEnableManagementRestService.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbNetworkBinding.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinMgtPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinSvrPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinIntPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinSecureMgtPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinSecureSvrPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbSydavanVersion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem14)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem17)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem15)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).EndInit();
            pageSummary.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControl4)).EndInit();
            layoutControl4.ResumeLayout(false);
            xtraScrollableControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControl5)).EndInit();
            layoutControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem32)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem35)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem33)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem34)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem37)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem38)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem39)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem41)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem42)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem43)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem44)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem45)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem46)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem36)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinNewInstanceCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtStoreName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem28)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem29)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem30)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem40)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControl3)).EndInit();
            layoutControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(lbAdditionalIps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinCidrPrefix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ipMyIp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkMyIp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ipAddAdditional.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem18)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem19)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(simpleSeparator3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem21)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem22)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem23)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem24)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem25)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem26)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem27)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(emptySpaceItem10)).EndInit();
            ResumeLayout(false);
        }

    }
}

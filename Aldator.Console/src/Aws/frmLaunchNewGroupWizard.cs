/*
 * Collects the settings of a new AWS store across wizard pages and launches it. The image list
 * comes from the AwsEnvironment passed in, and the launch goes through the AwsController; only the
 * network and store pages carry inputs. Pressing Next on the store page is intercepted: the inputs
 * are checked, a StoreConfiguration is built and CreateGroupAsync is awaited. Only on success does
 * the wizard jump to the done page with a result message.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Aldator.Aws;

namespace Aldator.Console.Aws
{
    /// <summary>
    /// Launches a new store on AWS: the store's name, image (a store AMI of the region), instance type and
    /// count, key pair and the address allowed to reach it; then creates it through the AWS controller.
    /// Pages: welcome, prerequisites, network, ports, store (the confirmation page the AWS tab opens on), done.
    /// </summary>
    public class frmLaunchNewGroupWizard : XtraForm
    {
        /// <summary>
        /// May be null; then the image box stays empty and the store page cannot pass its check.
        /// </summary>
        private readonly AwsEnvironment _environment;
        private readonly AwsController _controller;
        internal readonly WizardControl wizardControl = new WizardControl { Dock = DockStyle.Fill, Name = "wizardControl" };
        internal readonly TextEdit txtStoreName = new TextEdit { Name = "txtStoreName", Location = new Point(160, 12), Width = 260 };
        internal readonly ComboBoxEdit cbAMI = new ComboBoxEdit { Name = "cbAMI", Location = new Point(160, 44), Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        internal readonly ComboBoxEdit cbInstanceType = new ComboBoxEdit { Name = "cbInstanceType", Location = new Point(160, 76), Width = 260 };
        /// <summary>
        /// Allows 1 to 64 instances, starting at 2; the decimal value is cast to int for the
        /// configuration.
        /// </summary>
        internal readonly NumericUpDown spinInstanceCount = new NumericUpDown { Name = "spinInstanceCount", Location = new Point(160, 108), Minimum = 1, Maximum = 64, Value = 2 };
        internal readonly TextEdit txtKeyPair = new TextEdit { Name = "txtKeyPair", Location = new Point(160, 140), Width = 260 };
        internal readonly TextEdit txtAllowedIp = new TextEdit { Name = "txtAllowedIp", Location = new Point(160, 12), Width = 260, Text = "0.0.0.0/0" };
        private readonly Label lblResult = new Label { Name = "lblResult", Dock = DockStyle.Fill };
        private readonly WizardPage pageStore = new WizardPage { Name = "pageStore", Text = "Store" };

        public frmLaunchNewGroupWizard(AwsEnvironment environment, AwsController controller)
        {
            _environment = environment;
            _controller = controller;
            Text = "Launch New AWS Store";
            ClientSize = new Size(460, 260);
            StartPosition = FormStartPosition.CenterParent;

            var network = new WizardPage { Name = "pageNetwork", Text = "Network" };
            network.Controls.Add(new Label { Text = "Allowed client IP (CIDR):", Location = new Point(8, 14), AutoSize = true });
            network.Controls.Add(txtAllowedIp);
            pageStore.Controls.Add(new Label { Text = "Store name:", Location = new Point(8, 14), AutoSize = true });
            pageStore.Controls.Add(new Label { Text = "Version:", Location = new Point(8, 46), AutoSize = true });
            pageStore.Controls.Add(new Label { Text = "Instance type:", Location = new Point(8, 78), AutoSize = true });
            pageStore.Controls.Add(new Label { Text = "Instances:", Location = new Point(8, 110), AutoSize = true });
            pageStore.Controls.Add(new Label { Text = "Key pair:", Location = new Point(8, 142), AutoSize = true });
            pageStore.Controls.AddRange(new Control[] { txtStoreName, cbAMI, cbInstanceType, spinInstanceCount, txtKeyPair });
            var done = new CompletionWizardPage { Name = "pageDone", Text = "Done" };
            done.Controls.Add(lblResult);

            // Next walks the pages in this order, and the handler finds the done page as the last
            // one, so it has to stay last.
            wizardControl.Pages.AddRange(new BaseWizardPage[]
            {
                new WelcomeWizardPage { Name = "pageWelcome", Text = "Welcome", IntroductionText = "This wizard launches a new store on AWS." },
                new WizardPage { Name = "pagePrerequisites", Text = "Prerequisites", DescriptionText = "An EC2 key pair in the region." },
                network,
                new WizardPage { Name = "pagePorts", Text = "Ports", DescriptionText = "The store's default ports." },
                pageStore,
                done,
            });
            wizardControl.NextClick += wizardControl_NextClick;
            Controls.Add(wizardControl);

            foreach (var ami in _environment?.AvailableAMIs ?? Enumerable.Empty<SydavanAMI>()) cbAMI.Items.Add(ami);
            // Preselects the last image, the end of the order that
            // AwsConnection.RetrieveEnvironmentInfo sorted the list into.
            if (cbAMI.Items.Count > 0) cbAMI.SelectedIndex = cbAMI.Items.Count - 1;
            // The instance-type box is editable, so a type not in this list can be typed; the
            // check reads its Text.
            cbInstanceType.Items.AddRange(new object[] { "t3.medium", "m5.large", "m5.xlarge", "r5.large" });
            cbInstanceType.SelectedIndex = 0;
        }

        /// <summary>Leaving the store page launches the store; the wizard moves on only when the launch was accepted.</summary>
        private async void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // Other pages fall through to the wizard's normal Next handling.
            if (e.Page != pageStore) return;
            // Set before any await so the wizard never advances on its own from the store page;
            // moving on is done below by selecting the page.
            e.Handled = true;
            var ami = cbAMI.SelectedItem as SydavanAMI;
            if (txtStoreName.Text.Trim().Length == 0 || ami == null || cbInstanceType.Text.Length == 0)
            {
                XtraMessageBox.Show(this, "Enter a store name and pick a version and an instance type.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Template URL, template version, product version, SKU and whether network parameters
            // are needed all come from the chosen image; the store name and key pair are trimmed.
            var config = new StoreConfiguration(txtStoreName.Text.Trim(), ami.TemplateUrl, (int)spinInstanceCount.Value, cbInstanceType.Text, txtKeyPair.Text.Trim())
            {
                TemplateVersion = ami.TemplateVersion,
                SydavanVersion = ami.SydavanVersion,
                TemplateRequiresNetworkParams = ami.RequiresNetworkParams,
                SKU = ami.SydavanSKU,
                AllowedSydavanIp = txtAllowedIp.Text.Trim(),
                AllowedSshIp = txtAllowedIp.Text.Trim(),
            };
            try
            {
                // The wait-cursor scope is disposed when the await ends, whether the launch
                // succeeds or throws.
                using (new WaitCursorManager(this))
                    await _controller.CreateGroupAsync(config);
                lblResult.Text = "The store " + config.StoreName + " is being created.";
                // Reached only when CreateGroupAsync finished without throwing; selecting the last
                // page replaces the wizard's own navigation.
                wizardControl.SelectedPage = wizardControl.Pages[wizardControl.Pages.Count - 1];
            }
            catch (Exception ex)
            {
                // On failure the wizard stays on the store page with the inputs kept, so they can
                // be corrected and Next pressed again.
                XtraMessageBox.Show(this, "Unable to launch the store.\r\n\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}

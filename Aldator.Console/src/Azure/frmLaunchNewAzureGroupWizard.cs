/*
 * Turns the store page's input and fixed network defaults into SYDAVANDeploymentParameters and
 * launches them through the shared AzureController. The Next click on the store page is taken
 * over. It validates the fields, subscribes to the controller's OperationCompleted event, starts
 * the launch and then waits for the completion event tagged with this launch's own state object.
 * If that event carries no error, the wizard jumps to the done page. Otherwise an error box
 * appears and the store page stays open for another try.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Aldator.Azure;

namespace Aldator.Console.Azure
{
    /// <summary>
    /// Launches a new store on Azure: its name, resource group, location, VM size, instance count and admin
    /// password; the network takes the defaults (the store's virtual network, subnets and security group).
    /// Leaving the store page launches the store through the Azure controller; the wizard moves on to its last page when
    /// the launch has completed, or shows its error.
    /// </summary>
    public class frmLaunchNewAzureGroupWizard : XtraForm
    {
        private readonly AzureDirectory _directory;
        private readonly AzureController _controller;
        /// <summary>
        /// Controls are built here with fixed positions; the constructor places them on their
        /// pages.
        /// </summary>
        internal readonly WizardControl wizardControl = new WizardControl { Dock = DockStyle.Fill, Name = "wizardControl" };
        internal readonly TextEdit txtStoreName = new TextEdit { Name = "txtStoreName", Location = new Point(160, 12), Width = 260 };
        internal readonly TextEdit txtResourceGroup = new TextEdit { Name = "txtResourceGroup", Location = new Point(160, 44), Width = 260 };
        internal readonly ComboBoxEdit cbLocation = new ComboBoxEdit { Name = "cbLocation", Location = new Point(160, 76), Width = 260 };
        internal readonly ComboBoxEdit cbVmSize = new ComboBoxEdit { Name = "cbVmSize", Location = new Point(160, 108), Width = 260 };
        /// <summary>
        /// Instance count is limited to 1–64 and starts at 2.
        /// </summary>
        internal readonly NumericUpDown spinInstanceCount = new NumericUpDown { Name = "spinInstanceCount", Location = new Point(160, 140), Minimum = 1, Maximum = 64, Value = 2 };
        internal readonly TextEdit txtAdminPassword = new TextEdit { Name = "txtAdminPassword", Location = new Point(160, 172), Width = 260, UseSystemPasswordChar = true };
        private readonly WizardPage pageStore = new WizardPage { Name = "pageStore", Text = "Store" };
        internal readonly Label lblResult = new Label { Name = "lblResult", Location = new Point(8, 14), AutoSize = true };

        public frmLaunchNewAzureGroupWizard(AzureDirectory directory, AzureController controller)
        {
            _directory = directory;
            _controller = controller;
            Text = "Launch New Azure Store";
            ClientSize = new Size(460, 290);
            StartPosition = FormStartPosition.CenterParent;
            string[] labels = { "Store name:", "Resource group:", "Location:", "VM size:", "Instances:", "Admin password:" };
            // Labels are stacked 32 pixels apart from y = 14 to line up with the edits. The fifth
            // label, "Instances:", lands at 14 + 32 × 4 = 142, beside the spin box at 140.
            for (int i = 0; i < labels.Length; i++)
                pageStore.Controls.Add(new Label { Text = labels[i], Location = new Point(8, 14 + 32 * i), AutoSize = true });
            pageStore.Controls.AddRange(new Control[] { txtStoreName, txtResourceGroup, cbLocation, cbVmSize, spinInstanceCount, txtAdminPassword });
            var done = new CompletionWizardPage { Name = "pageDone", Text = "Done" };
            done.Controls.Add(lblResult);
            // Page order matters: the handler below treats the last page as the done page.
            wizardControl.Pages.AddRange(new BaseWizardPage[]
            {
                new WelcomeWizardPage { Name = "pageWelcome", Text = "Welcome", IntroductionText = "This wizard launches a new store on Azure." },
                pageStore,
                done,
            });
            wizardControl.NextClick += wizardControl_NextClick;
            Controls.Add(wizardControl);
            cbLocation.Items.AddRange(new object[] { "eastus", "eastus2", "westus2", "westeurope" });
            // Index 1 preselects "eastus2".
            cbLocation.SelectedIndex = 1;
            // Only the default VM size is offered, and it is preselected.
            cbVmSize.Items.Add(Constants.DefaultVirtualMachineSize);
            cbVmSize.SelectedIndex = 0;
        }

        private async void wizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
            // On any other page, Next keeps the wizard's normal advance.
            if (e.Page != pageStore) return;
            // Handled stops the automatic move; the page changes only after a successful launch
            // below.
            e.Handled = true;
            string store = txtStoreName.Text.Trim(), group = txtResourceGroup.Text.Trim();
            // Name and group are checked after trimming, but the password is checked as typed, so
            // a password of spaces passes.
            if (store.Length == 0 || group.Length == 0 || txtAdminPassword.Text.Length == 0)
            {
                XtraMessageBox.Show(this, "Enter a store name, a resource group and an admin password.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            var deploymentParams = new SYDAVANDeploymentParameters { ClientIPs = new List<string>() };
            deploymentParams.ResourceGroup.Value = group;
            deploymentParams.Location.Value = cbLocation.Text;
            deploymentParams.DeploymentName.Value = store;
            // Gives each launch a distinct id. A store named "shop" gets "shop-" followed by the
            // 14-digit UTC timestamp, so relaunching the same name a second later yields a
            // different id.
            deploymentParams.DeploymentUniqueId.Value = store + "-" + DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            deploymentParams.NetworkSecurityGroupName.Value = Constants.DefaultNetworkSecurityGroup.networkSecurityGroupName;
            deploymentParams.VirtualNetworkName.Value = Constants.DefaultVirtualNetwork.virtualNetworkName;
            deploymentParams.VirtualNetworkAddress.Value = Constants.DefaultVirtualNetworkAddressSpace;
            deploymentParams.ClientAppSubnet.Name = Constants.ClientAppSubnetName;
            // Both subnets use fixed address ranges. The deployment subnet is named after the
            // store, e.g. "DeploymentSubnet-shop".
            deploymentParams.ClientAppSubnet.Value = "10.10.1.0/24";
            deploymentParams.DeploymentSubnet.Name = deploymentParams.DeploymentSubnetName.Value = "DeploymentSubnet-" + store;
            deploymentParams.DeploymentSubnet.Value = "10.10.2.0/24";
            deploymentParams.VMSize.Value = cbVmSize.Text;
            deploymentParams.NumberOfSYDAVANInstances.Value = (int)spinInstanceCount.Value;
            deploymentParams.AdminUserName.Value = Constants.DefaultAdminUserName;
            deploymentParams.AdminPassword.Value = txtAdminPassword.Text;
            deploymentParams.ArtifactsPublicUrl.Value = Constants.ArtifactsPublicUrl;
            deploymentParams.SydavanPorts.ManagementPort = Constants.DefaultManagementPort;
            deploymentParams.SydavanPorts.ServerPort = Constants.DefaultServerPort;
            deploymentParams.SydavanPorts.InterconnectPort = Constants.DefaultInterconnectPort;
            deploymentParams.SydavanPorts.SecureManagementPort = Constants.DefaultSecureManagementPort;
            deploymentParams.SydavanPorts.SecureServerPort = Constants.DefaultSecureServerPort;
            // The local WAN address, when known, is the only client IP passed; otherwise the list
            // stays empty.
            if (_directory?.MyWanIp != null) deploymentParams.ClientIPs.Add(_directory.MyWanIp.ToString());
            // A fresh object serves as the UserState token, so the handler reacts only to the
            // completion of this launch, even if the shared controller reports other operations.
            var state = new object();
            var launched = new TaskCompletionSource<AzureCompletedEventArgs>();
            EventHandler<AzureCompletedEventArgs> completed = (s, a) => { if (a.UserState == state) launched.TrySetResult(a); };
            // Subscribing before the launch starts means a completion raised during
            // LaunchNewGroupAsync is not missed.
            _controller.OperationCompleted += completed;
            try
            {
                // The wait cursor covers both awaits and is restored before any message box
                // appears.
                using (new WaitCursorManager(this))
                {
                    await _controller.LaunchNewGroupAsync(deploymentParams, state);
                    // Finishing the call alone is not taken as success. The outcome comes from the
                    // matching OperationCompleted event, and its Error is rethrown so it reaches
                    // the catch below.
                    var result = await launched.Task;
                    if (result.Error != null) throw result.Error;
                }
                lblResult.Text = "The store " + store + " was launched.";
                // Pages[Count - 1] is the done page, which now shows lblResult.
                wizardControl.SelectedPage = wizardControl.Pages[wizardControl.Pages.Count - 1];
            }
            catch (Exception ex)
            {
                // Every launch failure ends here, including the rethrown completion error, so no
                // exception escapes this async void handler; the wizard stays on the store page.
                XtraMessageBox.Show(this, "Unable to launch the store.\r\n\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Unsubscribes on every path so the controller keeps no handler from a finished
                // attempt.
                _controller.OperationCompleted -= completed;
            }
        }
    }
}

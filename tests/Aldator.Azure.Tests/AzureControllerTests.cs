using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Aldator.Azure;
using Xunit;

namespace Aldator.Azure.Tests
{
    public class AzureControllerTests : IClassFixture<ArmFixture>
    {
        private readonly ArmFixture arm;

        public AzureControllerTests(ArmFixture arm) => this.arm = arm;

        private AzureController Controller()
        {
            var controller = new AzureController();
            // The out error is the assertion message, so a refused Initialize shows its reason.
            Assert.True(controller.Initialize(new AzureConnection { TenantId = "tenant", SubscriptionId = ArmFixture.Subscription }, out var error), error);
            controller.ArmClientHandler = arm.Handler();
            return controller;
        }

        private SYDAVANDeploymentParameters Parameters(string store, string resourceGroup, int instances)
        {
            var p = new SYDAVANDeploymentParameters { ClientIPs = new List<string>() };
            p.ResourceGroup.Value = resourceGroup;
            p.Location.Value = "eastus2";
            p.DeploymentName.Value = store;
            p.DeploymentUniqueId.Value = store + "-u1";
            p.NetworkSecurityGroupName.Value = Constants.DefaultNetworkSecurityGroup.networkSecurityGroupName;
            p.VirtualNetworkName.Value = Constants.DefaultVirtualNetwork.virtualNetworkName;
            p.VirtualNetworkAddress.Value = Constants.DefaultVirtualNetworkAddressSpace;
            p.ClientAppSubnet.Name = Constants.ClientAppSubnetName;
            p.ClientAppSubnet.Value = "10.10.1.0/24";
            // The chained assignment gives the subnet and the DeploymentSubnetName parameter the
            // same per-store name. Later asserts check it on each instance and expect it gone
            // after delete.
            p.DeploymentSubnet.Name = p.DeploymentSubnetName.Value = "DeploymentSubnet-" + store;
            p.DeploymentSubnet.Value = "10.10.2.0/24";
            p.VMSize.Value = Constants.DefaultVirtualMachineSize;
            p.NumberOfSYDAVANInstances.Value = instances;
            p.AdminUserName.Value = Constants.DefaultAdminUserName;
            p.AdminPassword.Value = "Secret-123";
            p.ArtifactsPublicUrl.Value = arm.Endpoint + "artifacts/";
            // The five ports are consecutive, which is why each instance is expected to report
            // "720-724", running from management to secure server port.
            p.SydavanPorts.ManagementPort = 720;
            p.SydavanPorts.ServerPort = 721;
            p.SydavanPorts.InterconnectPort = 722;
            p.SydavanPorts.SecureManagementPort = 723;
            p.SydavanPorts.SecureServerPort = 724;
            return p;
        }

        private static async Task<AzureCompletedEventArgs> Launch(AzureController controller, SYDAVANDeploymentParameters parameters)
        {
            var done = new TaskCompletionSource<AzureCompletedEventArgs>();
            // The handler is attached before the launch starts, so a completion raised during the
            // await is still caught. TrySetResult ignores any later raise.
            controller.OperationCompleted += (s, e) => done.TrySetResult(e);
            await controller.LaunchNewGroupAsync(parameters, new object());
            return await done.Task;
        }

        private static AldaTorStoreInfo Store(AzureController controller, string name)
        {
            var message = string.Empty;
            // Returns null when no store has the name; the delete check relies on that.
            Assert.True(controller.RetrieveSYDAVANStoresDetails(ref message), message);
            return controller.RunningSYDAVANStores.FirstOrDefault(s => s.StoreName == name);
        }

        [Fact]
        public async Task LaunchListResizeRebootUpgradeAndDeleteAStore()
        {
            var controller = Controller();
            var launched = await Launch(controller, Parameters("store1", Constants.DefaultResourceGroup.resourceGroupName, 2));
            Assert.True(launched.Error == null, launched.Error?.ToString());

            var store = Store(controller, "store1");
            Assert.Equal(Constants.DefaultResourceGroup.resourceGroupName, store.ResourceGroup);
            Assert.Equal("SYDAVAN-VNet", store.VirtualNetwork);
            Assert.Equal(new[] { "10.10.2.4", "10.10.2.5" }, store.ScaleSetInstances.Select(i => i.PrivateIP.ToString()));
            Assert.All(store.ScaleSetInstances, i => Assert.Equal("720-724", i.SYDAVANPorts));
            Assert.All(store.ScaleSetInstances, i => Assert.Equal("DeploymentSubnet-store1", i.SubnetName));
            // 101 from a start of 100 shows that launching left a rule at priority 100.
            var rules = controller.ArmClientHandler.GetNextAvailableRulePriority(store.ResourceGroup, "SYDAVAN-NSG", 100, out var error);
            Assert.Equal(101, rules);

            await controller.ResizeOrUpdateScaleSetAsync(store.ResourceGroup, "store1-AldaTorSet", 3, "Standard_D8as_v5");
            store = Store(controller, "store1");
            Assert.Equal(3, store.ScaleSetInstances.Count);
            Assert.All(store.ScaleSetInstances, i => Assert.Equal("Standard_D8as_v5", i.VMSize));

            // The hard-coded group must equal Constants.DefaultResourceGroup.resourceGroupName, as
            // asserted above, for these reads to find the scale set.
            var vmPath = $"/subscriptions/{ArmFixture.Subscription}/resourceGroups/SYDAVAN-RG-TEST/providers/Microsoft.Compute/virtualMachineScaleSets/store1-AldaTorSet";
            // An empty string means success. Rebooting only instance 1 must raise its restartCount
            // and leave instance 0 untouched.
            Assert.Equal(string.Empty, await controller.RebootScaleSetInstanceAsync(store.ResourceGroup, "store1-AldaTorSet",
                new[] { AzureVMInstance.UniqueInstanceIdToShortInstanceId(store.ScaleSetInstances[1].UniqueInstanceID) }));
            Assert.Contains("\"restartCount\":1", arm.Get(vmPath + "/virtualMachines/1"));
            Assert.DoesNotContain("restartCount", arm.Get(vmPath + "/virtualMachines/0"));

            Assert.Equal(string.Empty, await controller.UpgradeAldaTorVersionAsync("store1"));
            Assert.Contains("ConfigureScaleSetInstance.ps1", arm.Get(vmPath + "/extensions/ConfigureScaleSetInstance"));
            // The upgrade both installs the script extension and records a rolling upgrade. Cancel
            // then changes that record's code from Completed to Cancelled.
            Assert.Contains("\"code\":\"Completed\"", arm.Get(vmPath + "/rollingUpgrades/latest"));
            Assert.Equal(string.Empty, await controller.CancelRollingUpgradeAsync("store1"));
            Assert.Contains("\"code\":\"Cancelled\"", arm.Get(vmPath + "/rollingUpgrades/latest"));

            var result = await controller.DeleteDeploymentAsync("store1", AsyncOperationManager.CreateOperation(null));
            Assert.Equal(string.Empty, result);
            Assert.Null(Store(controller, "store1"));
            var vnet = controller.GetVirtualNetworkDetails(store.ResourceGroup, "SYDAVAN-VNet", out error);
            // Deleting the store removes its deployment subnet but keeps the shared
            // ClientAppSubnet.
            Assert.Equal(new[] { "ClientAppSubnet" }, vnet.Subnets.Select(s => s.Name));
            // The rule at 100 stays after delete, while nothing sits at 200, so a search from 200
            // returns 200.
            Assert.Equal(101, controller.GetNextAvailableRulePriority(store.ResourceGroup, "SYDAVAN-NSG", 100, out error));
            Assert.Equal(200, controller.GetNextAvailableRulePriority(store.ResourceGroup, "SYDAVAN-NSG", 200, out error));
        }

        [Fact]
        public async Task ALaunchIntoAMissingResourceGroupCompletesWithItsError()
        {
            // A launch into a missing group does not throw; the failure arrives through the
            // completion event and names the group.
            var launched = await Launch(Controller(), Parameters("store2", "NO-SUCH-RG", 1));
            Assert.NotNull(launched.Error);
            Assert.Contains("NO-SUCH-RG", launched.Error.Message);
        }

        [Fact]
        public void StoresAreNotReadBeforeInitialize()
        {
            var message = string.Empty;
            // Without Initialize the store list is refused and the message explains why.
            Assert.False(new AzureController().RetrieveSYDAVANStoresDetails(ref message));
            Assert.Contains("not properly initialized", message);
        }

        [Fact]
        public void NextTwoSubnetsSkipTheRangesInUse()
        {
            var handler = arm.Handler();
            Assert.True(handler.CreateResourceGroupIfNotExists("NET-RG", "eastus2", out var error), error);
            Assert.True(handler.CreateNetworkSecurityGroupIfNotExists("NET-RG", "nsg", out error), error);
            Assert.True(handler.CreateOrUpdateVirtualNetwork("NET-RG", "nsg", "vnet", "10.30.0.0/16",
                new List<(string Name, string Prefix)> { ("a", "10.30.0.0/24"), ("b", "10.30.2.0/23") }, out error), error);
            Assert.Equal(("10.30.1.0/24", "10.30.4.0/24"), handler.GetNextTwoSubnets("NET-RG", "vnet", out error));
        }
    }
}

/*
 * Tests the AWS controller end to end against moto_server, whose address the class fixture places
 * in AWS_ENDPOINT_URL before any controller is made. One test takes a store through create,
 * describe, resize, upgrade and terminate, checking the instances tagged with the store after each
 * step. The other test checks how waiting behaves for a stack that does not exist.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Aldator.Aws;
using Amazon;
using Amazon.CloudFormation;
using Xunit;

namespace AwsEc2.Tests
{
    public class AwsControllerTests : IClassFixture<MotoFixture>
    {
        private readonly MotoFixture moto;

        public AwsControllerTests(MotoFixture moto) => this.moto = moto;

        /// <summary>
        /// The credentials and region are fixed; the endpoint itself comes from the environment
        /// variable that MotoFixture sets.
        /// </summary>
        private AwsController Controller() => new AwsController("AKIDTEST", "secret", RegionEndpoint.USEast1);

        private StoreConfiguration NewStore(string name, int count) =>
            new StoreConfiguration(name, moto.TemplateUrl, count, "t3.medium", "key1")
            {
                TemplateVersion = 1,
                SKU = "Standard",
                SydavanVersion = new Version(5, 1, 0, 0),
                AllowedSshIp = "127.0.0.1/32",
                AllowedSydavanIp = "127.0.0.1/32",
            };

        /// <summary>
        /// Counts instances whose StoreNameTag tag equals the store name, so the count stays per
        /// store even if other stores exist.
        /// </summary>
        private async Task<int> RunningHosts(AwsController controller, string store) =>
            (await controller.GetInstancesAsync()).Count(i => i.Tags.Any(t => t.Key == AwsController.StoreNameTag && t.Value == store));

        [Fact]
        public async Task CreateListResizeUpgradeTerminate()
        {
            using var controller = Controller();
            AwsStoreCreatedEventArgs created = null;
            EventHandler<AwsStoreCreatedEventArgs> onCreated = (s, e) => created = e;
            // The event is static, so the handler is removed in finally; otherwise it would stay
            // attached and catch stores created later.
            AwsController.AwsStoreCreated += onCreated;
            try
            {
                Assert.True(await controller.CreateGroupAsync(NewStore("store-a", 2), waitForCompletion: true));
            }
            finally
            {
                AwsController.AwsStoreCreated -= onCreated;
            }
            // created stays null if the event never fired, and this line then throws.
            Assert.Equal("store-a", created.StoreConfiguration.StoreName);
            Assert.Equal(2, await RunningHosts(controller, "store-a"));

            var config = await controller.GetStoreConfigurationWithResourcesAsync("store-a");
            Assert.Equal(2, config.InstanceCount);
            Assert.Equal("Standard", config.SKU);
            Assert.Equal(new Version(5, 1, 0, 0), config.SydavanVersion);
            Assert.StartsWith("vpc-", config.VpcId);
            Assert.StartsWith("subnet-", config.SubnetId);
            Assert.StartsWith("sg-", config.SecurityGroupId);
            Assert.StartsWith("arn:", config.StackId);

            var gateways = await controller.GetGatewaysAsync("store-a");
            Assert.Equal(2, gateways.Count);
            Assert.All(gateways, g => Assert.StartsWith("10.20.1.", g.PrivateIp));

            // Growing from two to three hosts must show up both in the tagged instances and in the
            // stored configuration.
            await controller.UpdateInstanceCountAsync("store-a", 3, waitForCompletion: true);
            Assert.Equal(3, await RunningHosts(controller, "store-a"));
            Assert.Equal(3, (await controller.GetStoreConfigurationAsync("store-a")).InstanceCount);

            // The upgrade moves to template version 2 and Sydavan 5.2, and it must keep the
            // resized count of three.
            await controller.UpdateSydavanVersionAsync("store-a", moto.TemplateUrl, 2, new Version(5, 2, 0, 0), waitForCompletion: true);
            config = await controller.GetStoreConfigurationAsync("store-a");
            Assert.Equal(new Version(5, 2, 0, 0), config.SydavanVersion);
            Assert.Equal(2, config.TemplateVersion);
            Assert.Equal(3, config.InstanceCount);

            await controller.TerminateStoreAsync("store-a", waitForCompletion: true);
            Assert.Equal(0, await RunningHosts(controller, "store-a"));
        }

        [Fact]
        public async Task WaitingOnAMissingStoreFailsUnlessItWasBeingDeleted()
        {
            using var controller = Controller();
            // Waiting for CREATE_COMPLETE on a missing stack surfaces CloudFormation's
            // ValidationError. Waiting for DELETE_COMPLETE returns normally, so a missing stack
            // counts as deleted.
            var ex = await Assert.ThrowsAsync<AmazonCloudFormationException>(() => controller.WaitForStoreStatus("no-such-store", StackStatus.CREATE_COMPLETE));
            Assert.Equal("ValidationError", ex.ErrorCode);
            await controller.WaitForStoreStatus("no-such-store", StackStatus.DELETE_COMPLETE);
        }
    }
}

/*
 * Tests of GoogleEnvironment against the service that GoogleApisFixture starts. They cover a
 * store's lifetime from the bucket check through creation, listing, resizing, reboot and
 * termination, plus the licence secret check, validation of deployment values, and the zone, VPC
 * and machine type lists. Each test uses its own project name in its credentials, and all of them
 * build configurations with the same helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Aldator.GoogleCloud;
using Newtonsoft.Json;
using Xunit;

namespace Aldator.GoogleCloud.Tests
{
    public class GoogleEnvironmentTests : IClassFixture<GoogleApisFixture>
    {
        /// <summary>
        /// The fixture parameter makes xUnit start the service once for the class before any test
        /// runs.
        /// </summary>
        public GoogleEnvironmentTests(GoogleApisFixture fixture) { }

        /// <summary>
        /// Fetches version 1.0 of the group configuration, resets every property to its default,
        /// then sets the store name, instance count and licence secret name; Set throws if no
        /// property has the given name.
        /// </summary>
        private static GoogleDeploymentConfiguration Configuration(string store, string count)
        {
            var configuration = GoogleDeploymentConfiguration.GetConfigurationFromS3("1.0", ConfigurationType.AldatorGroup);
            void Set(string name, string value) => configuration.Properties.First(p => p.Name == name).StringValue = value;
            foreach (var property in configuration.Properties) property.StringValue = property.DefaultValue;
            Set("store_name", store);
            Set("instance_count", count);
            Set("sydavan_license_key_secret_name", "sydavan-license");
            return configuration;
        }

        [Fact]
        public async Task CreateListResizeRebootAndTerminateAStore()
        {
            var environment = new GoogleEnvironment(GoogleApisFixture.Credentials("proj-life"), "us-central1-a", "us-central1");
            var configuration = Configuration("store1", "2");
            Assert.Empty(configuration.ValidateConfigValues());

            // While the Terraform bucket is missing, creating a store fails with
            // GooglePermissionException. CreateTerraformBucket returns null on success; otherwise
            // its message fails the assertion.
            if (!environment.CheckTerraformBucket())
            {
                await Assert.ThrowsAsync<GooglePermissionException>(() => environment.CreateStoreAsync(configuration));
                var bucketError = environment.CreateTerraformBucket();
                Assert.True(bucketError == null, bucketError);
            }
            Assert.True(environment.CheckTerraformBucket());

            GoogleStoreCreatedEventArgs created = null;
            EventHandler<GoogleStoreCreatedEventArgs> onCreated = (s, e) => created = e;
            // GoogleStoreCreated is static, so the handler is removed in finally to keep it from
            // receiving later tests' events.
            GoogleEnvironment.GoogleStoreCreated += onCreated;
            try
            {
                Assert.True(await environment.CreateStoreAsync(configuration));
            }
            finally
            {
                GoogleEnvironment.GoogleStoreCreated -= onCreated;
            }
            Assert.Equal("store1", created.StoreName);
            // The event carries the credentials as Base64 of ASCII JSON, whose project_id must
            // match the environment's project.
            var adapterCredentials = JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.ASCII.GetString(Convert.FromBase64String(created.EncodedCredsString)));
            Assert.Equal("proj-life", adapterCredentials["project_id"]);

            Assert.Equal(new[] { "store1" }, environment.GetStoreNames());
            var hosts = environment.GetInstanceDTOs("store1");
            Assert.Equal(2, hosts.Count);
            // Each of the two hosts must match zone, machine type, version, VPC and status all at
            // once.
            Assert.All(hosts, h => Assert.Equal(("us-central1-a", "e2-medium", "5.1.0", "default", "RUNNING"), (h.Zone, h.MachineType, h.SydavanVersion, h.VpcName, h.Status)));

            await environment.ResizeClusterAsync("store1", 3);
            Assert.Equal(3, environment.GetInstanceDTOs("store1").Count);

            Assert.Equal(1, await environment.RebootInstanceAsync(hosts[0].Name));
            Assert.Equal("RUNNING", environment.GetInstanceDTOs("store1").First(h => h.Name == hosts[0].Name).Status);

            Assert.True(await environment.TerminateStoreAsync("store1"));
            Assert.Empty(environment.GetInstanceDTOs("store1"));
            // Terminating the same store a second time returns false.
            Assert.False(await environment.TerminateStoreAsync("store1"));
        }

        [Fact]
        public void TheLicenceKeySecretIsRefused()
        {
            var environment = new GoogleEnvironment(GoogleApisFixture.Credentials("proj-lic"), "us-central1-a", "us-central1");
            var message = environment.ValidateSecretRetrieval(Configuration("store2", "1"));
            Assert.Contains("denied", message);
        }

        [Fact]
        public void InvalidDeploymentValuesAreReported()
        {
            var configuration = Configuration("Bad_Name", "11");
            configuration.Properties.First(p => p.Name == "machine_type").StringValue = "m1-megamem";
            var errors = configuration.ValidateConfigValues();
            // Exactly three errors are expected, one for each altered value: the store name, the
            // count of 11 and the machine type.
            Assert.Equal(3, errors.Count);
            Assert.Contains(errors, e => e.StartsWith("ERROR: store_name"));
            Assert.Contains(errors, e => e.StartsWith("ERROR: instance_count"));
            Assert.Contains(errors, e => e.StartsWith("ERROR: machine_type"));
        }

        [Fact]
        public void ZonesVpcsAndMachineTypesAreListed()
        {
            var environment = new GoogleEnvironment(GoogleApisFixture.Credentials("proj-lists"), "us-central1-a", "us-central1");
            Assert.Contains("us-central1-a", environment.GetAvailableZones());
            Assert.Contains("default", environment.GetVpcs());
            Assert.Contains("n2-standard-4", environment.GetAvailableMachineTypes());
        }
    }
}

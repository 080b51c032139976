/*
 * Runs the built sydavan_azure_adapter.exe under mono against the endpoint of an ArmFixture. The
 * shared AzureFixture first makes a temporary home directory. With HOME pointed there, it runs
 * openssl, certmgr and cert-sync to create and install the adapter's sign-in certificate and trust
 * the endpoint's certificate. It then creates resource group rg1, its network and deployment
 * store1 with two instances through the endpoint's handler. Each adapter call gets the same HOME
 * and endpoint variables and finds its certificate by the thumbprint kept here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Aldator.Azure;
using Aldator.Azure.Tests;
using Xunit;

namespace SydavanAzureAdapter.Tests
{
    // Starts the ARM stand-in (which also stands in for sign-in), deploys store "store1" with two hosts, and gives
    // the adapter a home of its own: the stand-in's certificate trusted there, and the adapter's sign-in certificate
    // in its certificate store.
    public sealed class AzureFixture : IDisposable
    {
        private readonly ArmFixture arm = new ArmFixture();
        /// <summary>
        /// The GUID gives each fixture its own home, so certificate stores from separate runs never
        /// mix.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "azure-adapter-" + Guid.NewGuid().ToString("N"));
        public readonly string Endpoint;
        public readonly string Thumbprint;

        public AzureFixture()
        {
            Directory.CreateDirectory(Home);
            Endpoint = arm.Endpoint;
            // A constructor that throws leaves no fixture for anyone to dispose, so the fixture
            // disposes itself here to stop the ARM fixture and delete the home.
            try
            {
                Thumbprint = Prepare(arm.PemPath);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private string Prepare(string pem)
        {
            // The adapter's sign-in certificate, in the certificate store and trust of the adapter's home. Its key is
            // fixed: Mono's store hands out a certificate without its key when one of the key's numbers, at its padded
            // length, begins with a zero byte (about one new key in twenty-five), and the adapter then fails to sign in.
            var key = Path.Combine(Path.GetDirectoryName(typeof(AzureFixture).Assembly.Location), "client.key");
            // Order matters: the PEM certificate must exist before it is converted to DER and
            // bundled with its key into client.pfx (password x). certmgr adds the certificate to
            // the My store before importing its key. cert-sync then trusts both the client
            // certificate and the endpoint's PEM.
            foreach (var (tool, arguments) in new[]
            {
                ("openssl", $"req -x509 -key \"{key}\" -out \"{Home}/client.pem\" -days 30 -subj /CN=sydavan-adapter"),
                ("openssl", $"x509 -in \"{Home}/client.pem\" -outform der -out \"{Home}/client.cer\""),
                ("openssl", $"pkcs12 -export -out \"{Home}/client.pfx\" -inkey \"{key}\" -in \"{Home}/client.pem\" -passout pass:x -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1"),
                ("certmgr", $"-add -c My \"{Home}/client.cer\""),
                ("certmgr", $"-importKey -c -p x My \"{Home}/client.pfx\""),
                ("cert-sync", $"--quiet --user \"{Home}/client.pem\""),
                ("cert-sync", $"--quiet --user \"{pem}\""),
            })
            {
                var start = new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                // With HOME redirected, every tool reads and writes the certificate stores under
                // the temporary home, not the user's own.
                start.EnvironmentVariables["HOME"] = Home;
                using (var run = Process.Start(start))
                {
                    // Standard error is read asynchronously while standard output is read
                    // synchronously, so neither pipe can fill and stall the tool.
                    var errors = run.StandardError.ReadToEndAsync();
                    var output = run.StandardOutput.ReadToEnd();
                    run.WaitForExit();
                    // On failure the message carries the command line, exit code and both outputs.
                    Assert.True(run.ExitCode == 0, $"{tool} {arguments}: exit code {run.ExitCode}\n{output}{errors.Result}");
                }
            }
            // The thumbprint of this certificate is what the tests pass to the adapter for signing
            // in.
            var certificate = new X509Certificate2(Path.Combine(Home, "client.pem"));

            // The store, deployed as the console would.
            var handler = arm.Handler();
            // Each step returns false with an error text, which becomes the assertion message.
            Assert.True(handler.CreateResourceGroup("rg1", "eastus2", out var error), error);
            Assert.True(handler.CreateNetworkSecurityGroupIfNotExists("rg1", "nsg1", out error), error);
            Assert.True(handler.CreateOrUpdateVirtualNetwork("rg1", "nsg1", "vnet1", "10.20.0.0/16", new List<(string, string)> { ("DeploymentSubnet-store1", "10.20.2.0/24") }, out error), error);
            var p = new SYDAVANDeploymentParameters { ClientIPs = new List<string>() };
            p.ResourceGroup.Value = "rg1";
            p.Location.Value = "eastus2";
            p.DeploymentName.Value = "store1";
            p.DeploymentUniqueId.Value = "u1";
            p.NetworkSecurityGroupName.Value = "nsg1";
            p.VirtualNetworkName.Value = "vnet1";
            p.DeploymentSubnetName.Value = "DeploymentSubnet-store1";
            p.VMSize.Value = "Standard_D4as_v5";
            // Two instances give read_gateways two output lines, one per host.
            p.NumberOfSYDAVANInstances.Value = 2;
            p.AdminUserName.Value = "sossadmin";
            p.AdminPassword.Value = "Secret-123";
            p.ArtifactsPublicUrl.Value = Endpoint + "artifacts/";
            p.SydavanPorts.ManagementPort = 720;
            p.SydavanPorts.ServerPort = 721;
            p.SydavanPorts.InterconnectPort = 722;
            p.SydavanPorts.SecureManagementPort = 723;
            p.SydavanPorts.SecureServerPort = 724;
            // An empty string from the deployment means it succeeded.
            Assert.Equal(string.Empty, handler.AddNewDeploymentAsync(p).GetAwaiter().GetResult());
            return certificate.Thumbprint;
        }

        public (int Code, string Output) Adapter(params string[] args)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(AzureFixture).Assembly.Location), "sydavan_azure_adapter.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["HOME"] = Home;
            // Mono checks the stand-in's certificate by host name, so the adapter calls it as localhost.
            var endpoint = Endpoint.Replace("127.0.0.1", "localhost");
            // The ARM endpoint and the sign-in authority both point at the same localhost address.
            start.EnvironmentVariables[ArmClientHandler.ArmEndpointSetting] = endpoint;
            start.EnvironmentVariables["AZURE_AUTHORITY_HOST"] = endpoint;
            using (var adapter = Process.Start(start))
            {
                var output = adapter.StandardOutput.ReadToEnd();
                adapter.WaitForExit();
                return (adapter.ExitCode, output.Trim());
            }
        }

        public void Dispose()
        {
            arm.Dispose();
            // Deletes the home recursively, taking the generated certificates and stores with it.
            Directory.Delete(Home, true);
        }
    }

    public class AzureAdapterTests : IClassFixture<AzureFixture>
    {
        private readonly AzureFixture azure;

        public AzureAdapterTests(AzureFixture azure) => this.azure = azure;

        [Fact]
        public void GatewaysAreReadTheirPortsUpdatedAndAHostRemoved()
        {
            // The arguments are tenant, application, certificate thumbprint and store name.
            var read = azure.Adapter("read_gateways", "tenant1", "app1", azure.Thumbprint, "store1");
            Assert.True(read.Code == 0, read.Output);
            // One line per host in order, each as secure management port, public IP, secure server
            // port, management port, private IP, server port.
            Assert.Equal(new[] { "723,198.51.100.10,724,720,10.20.2.4,721", "723,198.51.100.11,724,720,10.20.2.5,721" },
                         read.Output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

            // update_hostinfo moves store1 to ports 733, 734, 730, 731 and 732.
            Assert.Equal(0, azure.Adapter("update_hostinfo", "tenant1", "app1", azure.Thumbprint, "store1", "733", "734", "730", "731", "732").Code);
            Assert.Equal(0, azure.Adapter("remove_host", "tenant1", "app1", azure.Thumbprint, "store1", "0").Code);
            Assert.Equal((0, "733,198.51.100.11,734,730,10.20.2.5,731"), azure.Adapter("read_gateways", "tenant1", "app1", azure.Thumbprint, "store1"));
            // A host index that does not exist, and an unknown store store9, both fail with code
            // 5.
            Assert.Equal(5, azure.Adapter("remove_host", "tenant1", "app1", azure.Thumbprint, "store1", "7").Code);
            Assert.Equal(5, azure.Adapter("update_hostinfo", "tenant1", "app1", azure.Thumbprint, "store9", "733", "734", "730", "731", "732").Code);
        }

        [Fact]
        public void ACertificateThatIsNotInstalledIsAnAuthorizationError()
        {
            // Thumbprint "0000" matches no installed certificate, so sign-in fails with code 3.
            Assert.Equal(3, azure.Adapter("read_gateways", "tenant1", "app1", "0000", "store1").Code);
        }

        [Fact]
        public void ABadCommandLineIsAnArgumentError()
        {
            Assert.Equal((2, "Bad command issued to the adapter: list_everything."), azure.Adapter("list_everything"));
            Assert.Equal((2, "Invalid number of arguments supplied."), azure.Adapter());
            Assert.Equal((2, "Invalid number of arguments supplied."), azure.Adapter("read_gateways", "tenant1", "app1"));
            // Unlike the other checks here, only the exit code is compared for this port set, not
            // the message.
            Assert.Equal(2, azure.Adapter("update_hostinfo", "tenant1", "app1", azure.Thumbprint, "store1", "723", "724", "720", "721", "799").Code);
        }
    }
}

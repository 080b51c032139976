/*
 * Runs the built sydavan_gcp_adapter.exe under mono, with GOOGLE_CLOUD_STANDIN_STATE pointing at a
 * temporary JSON file that describes project proj1. xUnit creates a new class instance per test,
 * so each test writes its own state file and generates its own RSA key. The credentials argument
 * is a base64-encoded service-account JSON that carries that key. Dispose deletes the state file
 * after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Xunit;

namespace SydavanGcpAdapter.Tests
{
    public class GcpAdapterTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the file, which the constructor then overwrites with the project
        /// JSON.
        /// </summary>
        private readonly string state = Path.GetTempFileName();
        private readonly string credentials;

        public GcpAdapterTests()
        {
            // One project with one instance in us-central1-a, in the Compute stand-in's state file.
            File.WriteAllText(state, JsonConvert.SerializeObject(new
            {
                proj1 = new
                {
                    Instances = new[]
                    {
                        new
                        {
                            Name = "host-1", Id = 1001, Status = "RUNNING",
                            Zone = "https://www.googleapis.com/compute/v1/projects/proj1/zones/us-central1-a",
                            Metadata = new { Items = new object[0], Fingerprint = "f1" },
                            NetworkInterfaces = new[] { new { NetworkIP = "10.128.0.5", AccessConfigs = new[] { new { NatIP = "203.0.113.5" } } } },
                        },
                    },
                },
            }));
            // openssl runs with a null state file, so no state variable is set, and its trimmed
            // output is the PEM private key.
            var key = Run("openssl", "genpkey -quiet -algorithm RSA -pkeyopt rsa_keygen_bits:2048", null).Output;
            credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                type = "service_account", project_id = "proj1", private_key = key, client_email = "adapter@proj1.iam.gserviceaccount.com",
            })));
        }

        public void Dispose() => File.Delete(state);

        private static (int Code, string Output) Run(string file, string arguments, string stateFile)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            if (stateFile != null)
            {
                // The state variable is only added for adapter runs, not for helper tools.
                start.EnvironmentVariables["GOOGLE_CLOUD_STANDIN_STATE"] = stateFile;
            }
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output.Trim());
            }
        }

        private (int Code, string Output) Adapter(params string[] args)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(GcpAdapterTests).Assembly.Location), "sydavan_gcp_adapter.exe");
            // Every adapter call shares the same state file, so changes from update_hostinfo are
            // visible to later reads.
            return Run("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")), state);
        }

        [Fact]
        public void AHostAdvertisesItselfIsReadAsAGatewayAndIsRemoved()
        {
            // Arguments are credentials, zone, store name, instance name and then the five ports.
            Assert.Equal((0, ""), Adapter("update_hostinfo", credentials, "us-central1-a", "storeA", "host-1", "723", "724", "720", "721", "722"));
            Assert.Equal((0, "723,203.0.113.5,724,720,10.128.0.5,721"), Adapter("read_gateways", credentials, "us-central1-a", "storeA"));

            // A wrong store name and an unknown instance both fail with code 5, and host-1 stays
            // in storeA.
            Assert.Equal(5, Adapter("remove_host", credentials, "us-central1-a", "storeB", "host-1").Code);
            Assert.Equal(5, Adapter("remove_host", credentials, "us-central1-a", "storeA", "host-9").Code);
            Assert.Equal((0, ""), Adapter("remove_host", credentials, "us-central1-a", "storeA", "host-1"));
            // Unlike the other adapters, reading a store with no hosts left succeeds with code 0
            // and empty output.
            Assert.Equal((0, ""), Adapter("read_gateways", credentials, "us-central1-a", "storeA"));
        }

        [Fact]
        public void ABadCommandLineIsAnArgumentError()
        {
            Assert.Equal((2, "Unknown command: list_everything"), Adapter("list_everything"));
            Assert.Equal((2, "An incorrect number of parameters was provided."), Adapter());
            Assert.Equal(2, Adapter("read_gateways", credentials, "us-central1-a").Code);
            // Port 0 is refused as an argument error, with code 2.
            Assert.Equal((2, "Invalid port value: 0."), Adapter("update_hostinfo", credentials, "us-central1-a", "s", "host-1", "0", "724", "720", "721", "722"));
            // Credentials that are not valid base64 fail with code 1, not the argument-error code
            // 2.
            Assert.Equal(1, Adapter("read_gateways", "not-base64!", "us-central1-a", "storeA").Code);
        }
    }
}

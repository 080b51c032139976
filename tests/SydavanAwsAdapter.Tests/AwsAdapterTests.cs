/*
 * Runs the built sydavan_aws_adapter.exe under mono and checks its exit codes and output for
 * update_hostinfo, read_gateways and remove_host. MotoFixture is shared by the test class through
 * IClassFixture. Its EC2 client launches instances, optionally tagged, that the adapter then
 * advertises, reads or removes. Every adapter call is a separate process, with the access key,
 * secret, URL and store name given first and command-specific values after them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using AwsEc2.Tests;
using Xunit;

namespace SydavanAwsAdapter.Tests
{
    // Starts moto_server (linked from AwsEc2.Tests); the adapter is given its URL as the region.
    public sealed class MotoFixture : IDisposable
    {
        private readonly MotoServer moto = new MotoServer();

        public MotoFixture()
        {
            Url = moto.Endpoint;
            // InitializeCollections makes request collections non-null in the SDK, so
            // TagSpecifications.Add and the InstanceIds initializer below have a list to add to.
            AWSConfigs.InitializeCollections = true;
            Ec2 = new AmazonEC2Client("AKIDTEST", "secret", new AmazonEC2Config { ServiceURL = Url });
        }

        public string Url { get; }

        public AmazonEC2Client Ec2 { get; }

        public string RunInstance(params (string Key, string Value)[] tags)
        {
            var request = new RunInstancesRequest { ImageId = "ami-12c6146b", MinCount = 1, MaxCount = 1, InstanceType = InstanceType.T3Medium };
            if (tags.Length > 0)
            {
                request.TagSpecifications.Add(new TagSpecification { ResourceType = ResourceType.Instance, Tags = tags.Select(t => new Tag(t.Key, t.Value)).ToList() });
            }
            // Exactly one instance is requested, so its id is the first one in the reservation.
            return Ec2.RunInstances(request).Reservation.Instances[0].InstanceId;
        }

        public void Dispose() => moto.Dispose();
    }

    public class AwsAdapterTests : IClassFixture<MotoFixture>
    {
        private readonly MotoFixture moto;

        public AwsAdapterTests(MotoFixture moto) => this.moto = moto;

        private static (int Code, string Output) Adapter(params string[] args)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(AwsAdapterTests).Assembly.Location), "sydavan_aws_adapter.exe");
            // Each argument is wrapped in double quotes so it reaches the adapter as one word.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit so a full pipe cannot
                // stall the adapter.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output.Trim());
            }
        }

        [Fact]
        public void AHostAdvertisesItselfIsReadAsAGatewayAndIsRemoved()
        {
            var id = moto.RunInstance();
            var instance = moto.Ec2.DescribeInstances(new DescribeInstancesRequest { InstanceIds = { id } }).Reservations[0].Instances[0];

            // Ports are given as 723, 724, 720, 721, 722. The read below returns "723,public
            // IP,724,720,private IP,721", so the fifth port never appears in the gateway line.
            Assert.Equal((0, ""), Adapter("update_hostinfo", "AKIDTEST", "secret", moto.Url, "storeA", id, "723", "724", "720", "721", "722"));
            var read = Adapter("read_gateways", "AKIDTEST", "secret", moto.Url, "storeA");
            Assert.Equal(0, read.Code);
            // An instance without a public IP is expected to be reported as 0.0.0.0.
            Assert.Equal($"723,{instance.PublicIpAddress ?? "0.0.0.0"},724,720,{instance.PrivateIpAddress},721", read.Output);

            // Removing the host under the wrong store name fails with code 5 and leaves it in
            // storeA.
            Assert.Equal(5, Adapter("remove_host", "AKIDTEST", "secret", moto.Url, "storeB", id).Code);
            Assert.Equal((0, ""), Adapter("remove_host", "AKIDTEST", "secret", moto.Url, "storeA", id));
            read = Adapter("read_gateways", "AKIDTEST", "secret", moto.Url, "storeA");
            // Once its only host is removed, reading storeA fails with code 5, and the output
            // names the store in parentheses.
            Assert.Equal(5, read.Code);
            Assert.Contains("(storeA)", read.Output);
        }

        [Fact]
        public void AGatewayWithNewerMetadataIsReportedAsAServiceError()
        {
            // The instance is pre-tagged with metadata whose first field is 2. read_gateways must
            // then fail with code 1 and name the instance.
            var id = moto.RunInstance(("__sydavan_store_name", "storeC"), ("__sydavan_metadata", "2,723,724,720,721,722"));
            var read = Adapter("read_gateways", "AKIDTEST", "secret", moto.Url, "storeC");
            Assert.Equal(1, read.Code);
            Assert.Contains(id, read.Output);
        }

        [Fact]
        public void ABadCommandLineIsAnArgumentError()
        {
            // Argument errors return code 2: an unknown command, no arguments, read_gateways
            // without a store name, and port 70000, which lies above the 65535 maximum.
            Assert.Equal((2, "Bad command issued to the adapter: list_everything."), Adapter("list_everything"));
            Assert.Equal((2, "Invalid number of arguments supplied."), Adapter());
            Assert.Equal((2, "Invalid number of arguments supplied."), Adapter("read_gateways", "AKIDTEST", "secret", moto.Url));
            Assert.Equal((2, "Invalid port value: 70000."), Adapter("update_hostinfo", "AKIDTEST", "secret", moto.Url, "s", "i-1", "70000", "724", "720", "721", "722"));
        }
    }
}

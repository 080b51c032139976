/*
 * Tests a vex's VM listing, region and zone listing, and metric queries against one project built
 * by ProjectFixture. The fixture writes a JSON state with one instance, "vm-1", in project "p45"
 * and points an environment variable at that file. It then writes one 60-second point per metric
 * through a MetricServiceClient. Each test instance adds host "gcp" with that file as its key
 * file, posts queries by name and polls for the result; Dispose stops the vex's work.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Api;
using Google.Api.Gax.ResourceNames;
using Google.Cloud.Monitoring.V3;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using PrivaVex;
using PrivaVex.Dto;
using Xunit;

namespace PrivaVex.Tests
{
    // One project in the Compute stand-in (its state file) with VM "vm-1", and its metrics in the Monitoring stand-in.
    public sealed class ProjectFixture : IDisposable
    {
        /// <summary>
        /// A temporary file path; Dispose deletes the file.
        /// </summary>
        public readonly string State = Path.GetTempFileName();

        public ProjectFixture()
        {
            // The top-level key is the project id, "p45", which matches the ProjectId given to
            // AddHost.
            File.WriteAllText(State, JsonConvert.SerializeObject(new
            {
                p45 = new
                {
                    Instances = new[]
                    {
                        new
                        {
                            // Zone and MachineType are full URLs, but the tests expect only their
                            // last segments, "us-central1-a" and "e2-medium".
                            Name = "vm-1", Id = 4501, Status = "RUNNING", CpuPlatform = "Intel Cascade Lake",
                            Zone = "https://www.googleapis.com/compute/v1/projects/p45/zones/us-central1-a",
                            MachineType = "https://www.googleapis.com/compute/v1/projects/p45/zones/us-central1-a/machineTypes/e2-medium",
                            NetworkInterfaces = new[] { new { NetworkIP = "10.128.0.7", AccessConfigs = new[] { new { NatIP = "203.0.113.7" } } } },
                            Disks = new[] { new { DeviceName = "boot", DiskSizeGb = 50, Type = "PERSISTENT", Boot = true } },
                        },
                    },
                },
            }));
            // Set before the metric client below is built. The same path is also given to AddHost
            // as KeyFilePath.
            Environment.SetEnvironmentVariable("GOOGLE_CLOUD_STANDIN_STATE", State);
            // Each point ends 30 seconds ago and spans the 60 seconds before that.
            var end = DateTimeOffset.UtcNow.AddSeconds(-30);
            var client = new MetricServiceClientBuilder().Build();
            void Write(string type, bool delta, double? doubleValue, long int64Value, string device = null)
            {
                // Every metric is labelled with instance "vm-1"; disk metrics also get a
                // device_name label.
                var metric = new Metric { Type = "compute.googleapis.com/instance/" + type, Labels = { ["instance_name"] = "vm-1" } };
                if (device != null) metric.Labels["device_name"] = device;
                client.CreateTimeSeries(new ProjectName("p45"), new[]
                {
                    new TimeSeries
                    {
                        Metric = metric,
                        MetricKind = delta ? MetricDescriptor.Types.MetricKind.Delta : MetricDescriptor.Types.MetricKind.Gauge,
                        Points =
                        {
                            new Point
                            {
                                Interval = new TimeInterval { StartTime = Timestamp.FromDateTimeOffset(end.AddSeconds(-60)), EndTime = Timestamp.FromDateTimeOffset(end) },
                                Value = new TypedValue { DoubleValue = doubleValue ?? 0, Int64Value = int64Value },
                            },
                        },
                    },
                });
            }
            Write("cpu/utilization", false, 0.25, 0);
            // The remaining metrics are deltas over the 60-second interval, and the query values
            // expected in EachQueryReadsItsMetric follow from these counts.
            Write("disk/read_bytes_count", true, null, 4096, "boot");
            Write("disk/write_bytes_count", true, null, 8192, "boot");
            Write("disk/read_ops_count", true, null, 120, "boot");
            Write("disk/write_ops_count", true, null, 60, "boot");
            Write("network/received_bytes_count", true, null, 61440);
            Write("network/sent_bytes_count", true, null, 122880);
            Write("network/received_packets_count", true, null, 600);
            Write("network/sent_packets_count", true, null, 300);
        }

        public void Dispose() => File.Delete(State);
    }

    public class PrivaVexTests : IClassFixture<ProjectFixture>, IDisposable
    {
        /// <summary>
        /// global:: is needed because PrivaVex is also the name of the enclosing namespace.
        /// </summary>
        private readonly global::PrivaVex.PrivaVex vex = new global::PrivaVex.PrivaVex();

        public PrivaVexTests(ProjectFixture project)
        {
            // "gcp" is the host name every query below uses, and its KeyFilePath is the fixture's
            // state file.
            vex.AddHost(new ConnectionProperties { Name = "gcp", ProjectId = "p45", KeyFilePath = project.State, Zone = "us-central1-a" });
        }

        public void Dispose() => vex.StopWork();

        private Result Query(string host, string query)
        {
            // Polls up to 100 times, 50 ms apart (about 5 seconds), then reads the result whether
            // or not the query has completed.
            var id = vex.PostQuery(host, "vm-1", query, 10);
            for (var i = 0; i < 100 && !vex.IsQueryCompleted(id); i++) Thread.Sleep(50);
            return (Result)vex.GetResult(id);
        }

        [Fact]
        public void VmsAreListedWithTheirMachineTypes()
        {
            var vm = Assert.IsType<VMEntry>(Assert.Single(vex.EnumVMs("gcp", 10).Cast<object>()));
            Assert.Equal(("vm-1", 4501UL, "us-central1-a", "e2-medium", "RUNNING"), (vm.Name, vm.Id, vm.Zone, vm.InstanceType, vm.State));
            // e2-medium is expected to give 2 shared CPUs and a memory value of 4096.
            Assert.Equal((2, true, 4096), (vm.CpuCount, vm.IsCpuShared, vm.Memory));
            Assert.Equal(("10.128.0.7", "203.0.113.7"), (vm.PrivateIp, vm.PublicIp));
            Assert.Equal("boot", Assert.IsType<BlockDevice>(Assert.Single(vm.BlockDevices.Cast<object>())).Name);
        }

        [Fact]
        public void RegionsAndZonesAreListed()
        {
            Assert.Contains("us-central1", vex.EnumRegions("gcp", 10).Cast<RegionInfo>().Select(r => r.Name));
            // europe-west1-b is absent from the state file, so the zone list is not built only
            // from the project's instances.
            var zone = vex.EnumZones("gcp", 10).Cast<ZoneInfo>().First(z => z.Name == "europe-west1-b");
            Assert.Equal("europe-west1", zone.Region);
        }

        [Fact]
        public void EachQueryReadsItsMetric()
        {
            Assert.Equal(new object[] { "RUNNING" }, Query("gcp", "STATUS").Data.Cast<object>());
            // The CPU gauge of 0.25 reads as 25.0. Received network bytes, 61440 over 60 seconds,
            // give 61440 / 60 / 1024 = 1.0, and the 122880 sent bytes give 2.0.
            Assert.Equal(25.0, (double)Query("gcp", "cpu").Data.GetValue(0), 6);
            Assert.Equal(1.0, (double)Query("gcp", "netrcvdbytes").Data.GetValue(0), 6);
            Assert.Equal(2.0, (double)Query("gcp", "netsendbytes").Data.GetValue(0), 6);
            var read = Assert.IsType<DeviceResult>(Assert.Single(Query("gcp", "diskreadbytes").Data.Cast<object>()));
            // Disk byte counts divide by 1024 only: 4096 gives 4.0 and 8192 gives 8.0. Operation
            // counts divide by the 60 seconds: 120 gives 2.0 and 60 gives 1.0.
            Assert.Equal(("boot", 4.0), (read.Name, read.ParamValue));
            Assert.Equal(8.0, ((DeviceResult)Query("gcp", "diskwritebytes").Data.GetValue(0)).ParamValue, 6);
            Assert.Equal(2.0, ((DeviceResult)Query("gcp", "diskreadops").Data.GetValue(0)).ParamValue, 6);
            Assert.Equal(1.0, ((DeviceResult)Query("gcp", "diskwriteops").Data.GetValue(0)).ParamValue, 6);
            // Packet counts are checked only for success.
            Assert.True(Query("gcp", "netrcvdpackets").Success);
            Assert.True(Query("gcp", "netsendpackets").Success);
        }

        [Fact]
        public void FailedQueriesSayWhy()
        {
            // "memory" is not a known query name, and host "aws" was never added.
            Assert.Equal("Unknown query", Query("gcp", "memory").ErrorMessage);
            Assert.Equal("No such host", Query("aws", "cpu").ErrorMessage);
            var id = vex.PostQuery("gcp", "vm-9", "cpu", 10);
            for (var i = 0; i < 100 && !vex.IsQueryCompleted(id); i++) Thread.Sleep(50);
            // "vm-9" has neither an instance nor metrics, so its query completes with "No Data".
            Assert.Equal("No Data", ((Result)vex.GetResult(id)).ErrorMessage);
            // For an unknown host, EnumVMs throws instead of returning an error result.
            Assert.Throws<InvalidOperationException>(() => vex.EnumVMs("aws", 10));
        }
    }
}

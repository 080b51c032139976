// Calls PrivaVex as its COM hosts do: late-bound (IDispatch) calls on the registered component, or on the
// assembly where COM registration is not available (Mono). Against the stand-ins it first writes a few
// minutes of metrics for each VM into the Monitoring stand-in, as the VMs' monitoring agent would.
// Usage: PrivaVexExample <projectId> <keyFile> <zone>   (GOOGLE_CLOUD_STANDIN_STATE names the Compute stand-in's file)
using System;
using System.Threading;
using Google.Api;
using Google.Api.Gax.ResourceNames;
using Google.Cloud.Monitoring.V3;
using Google.Protobuf.WellKnownTypes;

public static class Program
{
    public static int Main(string[] args)
    {
        // Any count other than three prints the usage and exits with 2.
        if (args.Length != 3)
        {
            Console.WriteLine("Usage: PrivaVexExample <projectId> <keyFile> <zone>");
            return 2;
        }

        System.Type type = null;
        try
        {
            type = System.Type.GetTypeFromProgID("PrivaVex.PrivaVex");
        }
        catch (NotImplementedException)
        {
        }
        // type stays null both when the ProgID is not registered and when the lookup throws, and
        // in either case the class is made from the assembly.
        dynamic vex = type != null ? Activator.CreateInstance(type) : Activator.CreateInstance("PrivaVex", "PrivaVex.PrivaVex").Unwrap();
        // The connection object always comes from the assembly, even when the main object is the
        // COM one.
        dynamic connection = Activator.CreateInstance("PrivaVex", "PrivaVex.ConnectionProperties").Unwrap();
        // "gcp" names this connection; later calls pass it as their first argument to reach the
        // same host.
        connection.Name = "gcp";
        connection.ProjectId = args[0];
        connection.KeyFilePath = args[1];
        connection.Zone = args[2];
        vex.AddHost(connection);

        foreach (dynamic region in vex.EnumRegions("gcp", 30)) Console.WriteLine($"region {region.Name}");
        foreach (dynamic zone in vex.EnumZones("gcp", 30)) Console.WriteLine($"zone {zone.Name} ({zone.Region})");
        foreach (dynamic vm in vex.EnumVMs("gcp", 30))
        {
            Console.WriteLine($"vm {vm.Name} {vm.State} {vm.InstanceType} {vm.CpuCount} CPUs {vm.Memory} MB {vm.PrivateIp}");
            if (Environment.GetEnvironmentVariable("GOOGLE_CLOUD_STANDIN_STATE") != null) WriteAgentMetrics(args[0], (string)vm.Name);
            foreach (var query in new[] { "status", "cpu", "diskreadbytes", "diskwritebytes", "diskreadops", "diskwriteops", "netrcvdbytes", "netsendbytes", "netrcvdpackets", "netsendpackets" })
            {
                // Each query runs in the background: its id is polled every 100 ms until it is
                // completed, and then its result is read.
                string id = vex.PostQuery("gcp", vm.Name, query, 30);
                while (!vex.IsQueryCompleted(id)) Thread.Sleep(100);
                dynamic result = vex.GetResult(id);
                Console.Write($"  {query}:");
                if (!result.Success) Console.Write($" {result.ErrorMessage}");
                else foreach (dynamic value in result.Data) Console.Write(value is string || value is double ? $" {value}" : $" {value.Name}={value.ParamValue}");
                Console.WriteLine();
            }
        }
        vex.StopWork();
        return 0;
    }

    private static void WriteAgentMetrics(string project, string vm)
    {
        var client = new MetricServiceClientBuilder().Build();
        var random = new Random();
        // Every series gets one point covering the minute that ends 10 seconds before now.
        var end = DateTimeOffset.UtcNow.AddSeconds(-10);
        foreach (var type in new[] { "cpu/utilization", "disk/read_bytes_count", "disk/write_bytes_count", "disk/read_ops_count", "disk/write_ops_count",
                                     "network/received_bytes_count", "network/sent_bytes_count", "network/received_packets_count", "network/sent_packets_count" })
        {
            var metric = new Metric { Type = "compute.googleapis.com/instance/" + type, Labels = { ["instance_name"] = vm } };
            // Disk metrics carry a device label as well as the instance name.
            if (type.StartsWith("disk/")) metric.Labels["device_name"] = "persistent-disk-0";
            client.CreateTimeSeries(new ProjectName(project), new[]
            {
                new TimeSeries
                {
                    // cpu/utilization is written as a gauge, and the counts as deltas over the
                    // point's interval.
                    Metric = metric,
                    MetricKind = type == "cpu/utilization" ? MetricDescriptor.Types.MetricKind.Gauge : MetricDescriptor.Types.MetricKind.Delta,
                    Points =
                    {
                        new Point
                        {
                            Interval = new TimeInterval { StartTime = Timestamp.FromDateTimeOffset(end.AddSeconds(-60)), EndTime = Timestamp.FromDateTimeOffset(end) },
                            Value = new TypedValue { DoubleValue = random.NextDouble(), Int64Value = random.Next(1000, 1000000) },
                        },
                    },
                },
            });
        }
    }
}

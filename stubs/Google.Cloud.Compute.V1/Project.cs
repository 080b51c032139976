// Stand-in for Google Compute Engine: the instances, instance groups and networks of each project, kept in
// memory, and in the JSON file named by the GOOGLE_CLOUD_STANDIN_STATE setting when it is set (so that a
// command-line program sees what another run created). A small catalogue of regions, zones and machine types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grpc.Core;
using Newtonsoft.Json;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Google.Cloud.Config.V1")]

namespace Google.Cloud.Compute.V1
{
    internal class ProjectState
    {
        public List<Instance> Instances { get; set; } = new List<Instance>();
        public List<InstanceGroupManager> Groups { get; set; } = new List<InstanceGroupManager>();
        public List<Network> Networks { get; set; } = new List<Network> { new Network { Name = "default" } };
        /// <summary>Infra Manager deployments (kept here by the Config stand-in): name to applied input values.</summary>
        public Dictionary<string, Dictionary<string, string>> Deployments { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        public ulong NextId { get; set; } = 1000;
    }

    internal static class StandInCloud
    {
        public const string StateSetting = "GOOGLE_CLOUD_STANDIN_STATE";
        private static Dictionary<string, ProjectState> projects = new Dictionary<string, ProjectState>();

        internal static readonly Region[] Regions =
        {
            new Region { Name = "us-central1", Description = "us-central1", Status = "UP", Zones = Zones("us-central1", "a", "b", "c") },
            new Region { Name = "europe-west1", Description = "europe-west1", Status = "UP", Zones = Zones("europe-west1", "b", "c", "d") },
        };

        internal static readonly MachineType[] MachineTypes =
        {
            new MachineType { Name = "e2-small", GuestCpus = 2, IsSharedCpu = true, MemoryMb = 2048 },
            new MachineType { Name = "e2-medium", GuestCpus = 2, IsSharedCpu = true, MemoryMb = 4096 },
            new MachineType { Name = "n2-standard-2", GuestCpus = 2, IsSharedCpu = false, MemoryMb = 8192 },
            new MachineType { Name = "n2-standard-4", GuestCpus = 4, IsSharedCpu = false, MemoryMb = 16384 },
        };

        private static List<string> Zones(string region, params string[] letters) =>
            letters.Select(l => $"https://www.googleapis.com/compute/v1/projects/-/zones/{region}-{l}").ToList();

        /// <summary>Runs an action on a project's state under the lock, then saves the state.</summary>
        internal static T Use<T>(string project, Func<ProjectState, T> action)
        {
            lock (typeof(StandInCloud))
            {
                var file = Environment.GetEnvironmentVariable(StateSetting);
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                {
                    projects = JsonConvert.DeserializeObject<Dictionary<string, ProjectState>>(File.ReadAllText(file),
                        new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                }
                if (!projects.TryGetValue(project ?? "", out var state))
                {
                    projects[project ?? ""] = state = new ProjectState();
                }
                var result = action(state);
                if (!string.IsNullOrEmpty(file))
                {
                    File.WriteAllText(file, JsonConvert.SerializeObject(projects, Formatting.Indented));
                }
                return result;
            }
        }

        internal static string ZoneUrl(string project, string zone) => $"https://www.googleapis.com/compute/v1/projects/{project}/zones/{zone}";

        internal static string LastPart(string url) => url?.Substring(url.LastIndexOf('/') + 1);

        internal static RpcException NotFound(string what) => new RpcException(new Status(StatusCode.NotFound, $"The resource '{what}' was not found"));

        internal static Instance Find(ProjectState state, string project, string zone, string name) =>
            state.Instances.FirstOrDefault(i => i.Name == name && LastPart(i.Zone) == zone)
            ?? throw NotFound($"projects/{project}/zones/{zone}/instances/{name}");

        /// <summary>Creates an instance in the zone, with a private and a public address.</summary>
        internal static Instance AddInstance(ProjectState state, string project, string zone, string name, string machineType, string network, IEnumerable<Items> metadata)
        {
            // Ids count up from 1000 within each project, and the private and public addresses
            // below are derived from them, whereas Compute Engine assigns its own numeric ids and
            // addresses.
            var id = state.NextId++;
            // The instance is RUNNING as soon as it is added, while Compute Engine first reports
            // PROVISIONING and STAGING; the boot disk and CPU platform are fixed values here.
            var instance = new Instance
            {
                Name = name,
                Id = id,
                Zone = ZoneUrl(project, zone),
                MachineType = ZoneUrl(project, zone) + "/machineTypes/" + machineType,
                Status = "RUNNING",
                CpuPlatform = "Intel Cascade Lake",
                Metadata = new Metadata { Items = metadata.ToList(), Fingerprint = Guid.NewGuid().ToString("N") },
                NetworkInterfaces =
                {
                    new NetworkInterface
                    {
                        Name = "nic0",
                        Network = $"https://www.googleapis.com/compute/v1/projects/{project}/global/networks/{network ?? "default"}",
                        NetworkIP = $"10.128.{id / 250 % 250}.{id % 250 + 2}",
                        AccessConfigs = { new AccessConfig { Name = "External NAT", NatIP = $"203.0.113.{id % 250 + 2}" } },
                    },
                },
                Disks = { new AttachedDisk { DeviceName = "persistent-disk-0", DiskSizeGb = 50, Type = "PERSISTENT", Kind = "compute#attachedDisk", Mode = "READ_WRITE", Interface = "SCSI", Boot = true } },
            };
            state.Instances.Add(instance);
            if (network != null && !state.Networks.Any(n => n.Name == network))
            {
                state.Networks.Add(new Network { Name = network });
            }
            return instance;
        }
    }
}

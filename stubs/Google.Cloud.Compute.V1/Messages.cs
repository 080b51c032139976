// Stand-in for Google.Cloud.Compute.V1 (not served): the messages SydavanGcpAdapter, Aldator.GoogleCloud and PrivaVex read and write.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Cloud.Compute.V1
{
    public class Instance
    {
        public string Name { get; set; }
        public ulong Id { get; set; }
        public string Zone { get; set; }
        public string MachineType { get; set; }
        public string Status { get; set; }
        public string CpuPlatform { get; set; }
        /// <summary>
        /// Starts as an empty Metadata in this stub. In the generated protobuf class a
        /// message-typed field is null until it is set.
        /// </summary>
        public Metadata Metadata { get; set; } = new Metadata();
        public List<NetworkInterface> NetworkInterfaces { get; set; } = new List<NetworkInterface>();
        public List<AttachedDisk> Disks { get; set; } = new List<AttachedDisk>();
    }

    public class Metadata
    {
        public List<Items> Items { get; set; } = new List<Items>();
        public string Fingerprint { get; set; }
    }

    public class Items
    {
        public string Key { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Here presence only means Value is not null. In the generated protobuf class the Value
        /// setter throws on null, and HasValue tracks whether the field was set.
        /// </summary>
        [JsonIgnore]
        public bool HasValue => Value != null;
    }

    public class NetworkInterface
    {
        public string Name { get; set; }
        public string Network { get; set; }
        public string NetworkIP { get; set; }
        public List<AccessConfig> AccessConfigs { get; set; } = new List<AccessConfig>();
    }

    public class AccessConfig
    {
        public string Name { get; set; }
        public string NatIP { get; set; }
    }

    public class AttachedDisk
    {
        public string DeviceName { get; set; }
        public long DiskSizeGb { get; set; }
        public string Type { get; set; }
        public string Kind { get; set; }
        public string Mode { get; set; }
        public string Interface { get; set; }
        public bool Boot { get; set; }
    }

    public class InstanceGroupManager
    {
        public string Name { get; set; }
        public string Zone { get; set; }
        public int TargetSize { get; set; }
        public List<string> Instances { get; set; } = new List<string>();
    }

    public class ManagedInstance
    {
        public string Instance { get; set; }
        public string InstanceStatus { get; set; }
        public string CurrentAction { get; set; }
    }

    public class Network
    {
        public string Name { get; set; }
    }

    public class Region
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public List<string> Zones { get; set; } = new List<string>();
    }

    public class Zone
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string Region { get; set; }
    }

    public class MachineType
    {
        public string Name { get; set; }
        public int GuestCpus { get; set; }
        public bool IsSharedCpu { get; set; }
        public int MemoryMb { get; set; }
    }

    public class Operation
    {
        public string Name { get; set; }
        public string OperationType { get; set; }
        public string TargetLink { get; set; }
        public string Status { get; set; }
    }

    public class InstancesScopedList
    {
        public List<Instance> Instances { get; set; } = new List<Instance>();
    }

    public class InstanceList { public List<Instance> Items { get; set; } = new List<Instance>(); }
    public class InstanceAggregatedList { public Dictionary<string, InstancesScopedList> Items { get; set; } = new Dictionary<string, InstancesScopedList>(); }
    public class InstanceGroupManagersListManagedInstancesResponse { public List<ManagedInstance> ManagedInstances { get; set; } = new List<ManagedInstance>(); }
    public class NetworkList { public List<Network> Items { get; set; } = new List<Network>(); }
    public class RegionList { public List<Region> Items { get; set; } = new List<Region>(); }
    public class ZoneList { public List<Zone> Items { get; set; } = new List<Zone>(); }
    public class MachineTypeList { public List<MachineType> Items { get; set; } = new List<MachineType>(); }

    public class ListInstancesRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public bool ReturnPartialSuccess { get; set; }
    }

    public class AggregatedListInstancesRequest { public string Project { get; set; } }

    public class GetInstanceRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public string Instance { get; set; }
    }

    public class StopInstanceRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public string Instance { get; set; }
    }

    public class StartInstanceRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public string Instance { get; set; }
    }

    public class SetMetadataInstanceRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public string Instance { get; set; }
        public Metadata MetadataResource { get; set; }
    }

    public class GetInstanceGroupManagerRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public string InstanceGroupManager { get; set; }
    }

    public class ListManagedInstancesInstanceGroupManagersRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public string InstanceGroupManager { get; set; }
    }

    public class ListNetworksRequest { public string Project { get; set; } }
    public class ListRegionsRequest { public string Project { get; set; } }
    public class ListZonesRequest { public string Project { get; set; } }

    public class ListMachineTypesRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
    }

    public class GetMachineTypeRequest
    {
        public string Project { get; set; }
        public string Zone { get; set; }
        public string MachineType { get; set; }
    }
}

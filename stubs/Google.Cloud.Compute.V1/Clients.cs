// Stand-in for Google.Cloud.Compute.V1 (not served): the clients and builders SydavanGcpAdapter, Aldator.GoogleCloud and PrivaVex call,
// answering from the in-memory projects of Project.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Api.Gax;
using Google.Apis.Auth.OAuth2;

namespace Google.Cloud.Compute.V1
{
    public abstract class ComputeClientBuilder<TClient> where TClient : new()
    {
        public ICredential Credential { get; set; }
        public string CredentialsPath { get; set; }
        public string JsonCredentials { get; set; }
        public string Endpoint { get; set; }

        /// <summary>
        /// Credentials, credential path, JSON credentials and endpoint are all ignored, and a bare
        /// client is returned. The library uses them to authenticate and to pick the service
        /// address.
        /// </summary>
        public TClient Build() => new TClient();

        public Task<TClient> BuildAsync(CancellationToken cancellationToken = default) => Task.FromResult(Build());
    }

    public sealed class InstancesClientBuilder : ComputeClientBuilder<InstancesClient> { }
    public sealed class InstanceGroupManagersClientBuilder : ComputeClientBuilder<InstanceGroupManagersClient> { }
    public sealed class NetworksClientBuilder : ComputeClientBuilder<NetworksClient> { }
    public sealed class RegionsClientBuilder : ComputeClientBuilder<RegionsClient> { }
    public sealed class ZonesClientBuilder : ComputeClientBuilder<ZonesClient> { }
    public sealed class MachineTypesClientBuilder : ComputeClientBuilder<MachineTypesClient> { }

    public class InstancesClient
    {
        public static IReadOnlyList<string> DefaultScopes { get; } = new[] { "https://www.googleapis.com/auth/compute", "https://www.googleapis.com/auth/cloud-platform" };

        public virtual PagedEnumerable<InstanceList, Instance> List(ListInstancesRequest request) =>
            new Pages<InstanceList, Instance>(StandInCloud.Use(request.Project, s => s.Instances.Where(i => StandInCloud.LastPart(i.Zone) == request.Zone).ToList()));

        public virtual PagedAsyncEnumerable<InstanceList, Instance> ListAsync(string project, string zone) =>
            new Pages<InstanceList, Instance>(List(new ListInstancesRequest { Project = project, Zone = zone }).ToList());

        public virtual PagedAsyncEnumerable<InstanceAggregatedList, KeyValuePair<string, InstancesScopedList>> AggregatedListAsync(AggregatedListInstancesRequest request) =>
            new Pages<InstanceAggregatedList, KeyValuePair<string, InstancesScopedList>>(StandInCloud.Use(request.Project, s =>
                s.Instances.GroupBy(i => "zones/" + StandInCloud.LastPart(i.Zone))
                 .Select(g => new KeyValuePair<string, InstancesScopedList>(g.Key, new InstancesScopedList { Instances = g.ToList() })).ToList()));

        public virtual Instance Get(GetInstanceRequest request) => StandInCloud.Use(request.Project, s => StandInCloud.Find(s, request.Project, request.Zone, request.Instance));

        public virtual Task<Instance> GetAsync(GetInstanceRequest request, CancellationToken cancellationToken = default) => Task.FromResult(Get(request));

        /// <summary>
        /// The status changes at once and the operation comes back already DONE. On Compute Engine
        /// the instance first passes through an intermediate status, and the operation is pending
        /// until the change ends.
        /// </summary>
        public virtual Task<Operation> StopAsync(StopInstanceRequest request) =>
            Task.FromResult(SetStatus(request.Project, request.Zone, request.Instance, "TERMINATED", "stop"));

        public virtual Task<Operation> StartAsync(StartInstanceRequest request) =>
            Task.FromResult(SetStatus(request.Project, request.Zone, request.Instance, "RUNNING", "start"));

        /// <summary>Replaces the instance's metadata; the fingerprint must be the current one.</summary>
        public virtual Operation SetMetadata(SetMetadataInstanceRequest request) =>
            StandInCloud.Use(request.Project, s =>
            {
                var instance = StandInCloud.Find(s, request.Project, request.Zone, request.Instance);
                if (request.MetadataResource.Fingerprint != instance.Metadata.Fingerprint)
                {
                    throw new Grpc.Core.RpcException(new Grpc.Core.Status(Grpc.Core.StatusCode.FailedPrecondition,
                        $"Supplied fingerprint does not match current metadata fingerprint of '{request.Instance}'."));
                }
                instance.Metadata = new Metadata { Items = request.MetadataResource.Items.ToList(), Fingerprint = Guid.NewGuid().ToString("N") };
                return new Operation { Name = "operation-" + Guid.NewGuid().ToString("N"), OperationType = "setMetadata", TargetLink = request.Instance, Status = "DONE" };
            });

        private static Operation SetStatus(string project, string zone, string name, string status, string operation) =>
            StandInCloud.Use(project, s =>
            {
                StandInCloud.Find(s, project, zone, name).Status = status;
                return new Operation { Name = "operation-" + Guid.NewGuid().ToString("N"), OperationType = operation, TargetLink = name, Status = "DONE" };
            });
    }

    public class InstanceGroupManagersClient
    {
        public virtual Task<InstanceGroupManager> GetAsync(GetInstanceGroupManagerRequest request) =>
            Task.FromResult(StandInCloud.Use(request.Project, s => Group(s, request.Project, request.Zone, request.InstanceGroupManager)));

        public virtual PagedEnumerable<InstanceGroupManagersListManagedInstancesResponse, ManagedInstance> ListManagedInstances(ListManagedInstancesInstanceGroupManagersRequest request) =>
            new Pages<InstanceGroupManagersListManagedInstancesResponse, ManagedInstance>(StandInCloud.Use(request.Project, s =>
                Group(s, request.Project, request.Zone, request.InstanceGroupManager).Instances
                    .Select(name => s.Instances.First(i => i.Name == name))
                    .Select(i => new ManagedInstance { Instance = i.Zone + "/instances/" + i.Name, InstanceStatus = i.Status, CurrentAction = i.Status == "RUNNING" ? "NONE" : "RESTARTING" })
                    .ToList()));

        private static InstanceGroupManager Group(ProjectState state, string project, string zone, string name) =>
            state.Groups.FirstOrDefault(g => g.Name == name && g.Zone == zone) ?? throw StandInCloud.NotFound($"projects/{project}/zones/{zone}/instanceGroupManagers/{name}");
    }

    public class NetworksClient
    {
        public virtual PagedEnumerable<NetworkList, Network> List(ListNetworksRequest request) =>
            new Pages<NetworkList, Network>(StandInCloud.Use(request.Project, s => s.Networks.ToList()));
    }

    public class RegionsClient
    {
        public virtual PagedEnumerable<RegionList, Region> List(ListRegionsRequest request) =>
            new Pages<RegionList, Region>(StandInCloud.Regions.Select(r => new Region
            {
                Name = r.Name, Description = r.Description, Status = r.Status,
                Zones = r.Zones.Select(z => z.Replace("/projects/-/", $"/projects/{request.Project}/")).ToList(),
            }).ToList());

        public virtual PagedAsyncEnumerable<RegionList, Region> ListAsync(ListRegionsRequest request) => new Pages<RegionList, Region>(List(request).ToList());
    }

    public class ZonesClient
    {
        public virtual PagedAsyncEnumerable<ZoneList, Zone> ListAsync(ListZonesRequest request) =>
            new Pages<ZoneList, Zone>(StandInCloud.Regions.SelectMany(r => r.Zones.Select(z => new Zone
            {
                Name = StandInCloud.LastPart(z), Description = StandInCloud.LastPart(z), Status = r.Status,
                Region = $"https://www.googleapis.com/compute/v1/projects/{request.Project}/regions/{r.Name}",
            })).ToList());
    }

    public class MachineTypesClient
    {
        public virtual PagedEnumerable<MachineTypeList, MachineType> List(ListMachineTypesRequest request) =>
            new Pages<MachineTypeList, MachineType>(StandInCloud.MachineTypes.ToList());

        public virtual Task<MachineType> GetAsync(GetMachineTypeRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult(StandInCloud.MachineTypes.FirstOrDefault(m => m.Name == request.MachineType)
                            ?? throw StandInCloud.NotFound($"projects/{request.Project}/zones/{request.Zone}/machineTypes/{request.MachineType}"));
    }

    /// <summary>One page holding every item, for both the synchronous and the asynchronous list calls.</summary>
    internal sealed class Pages<TResponse, T> : PagedEnumerable<TResponse, T>
    {
        private readonly List<T> items;

        private readonly AsyncPages asyncPages;

        internal Pages(List<T> items)
        {
            this.items = items;
            asyncPages = new AsyncPages(items);
        }

        public override IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// Every list is one page here. ReadPage returns the first pageSize items with no next-page
        /// token, so items beyond pageSize can never be reached this way. The library fetches
        /// further pages from the service.
        /// </summary>
        public override Page<T> ReadPage(int pageSize) => new Page<T>(items.Take(pageSize), null);

        public static implicit operator PagedAsyncEnumerable<TResponse, T>(Pages<TResponse, T> pages) => pages.asyncPages;

        private sealed class AsyncPages : PagedAsyncEnumerable<TResponse, T>
        {
            private readonly List<T> items;

            internal AsyncPages(List<T> items) => this.items = items;

            /// <summary>
            /// The cancellation token is ignored and the enumeration never awaits. The library's
            /// enumerator requests pages from the service as it goes.
            /// </summary>
            public override IAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default) => new Enumerator(items.GetEnumerator());

            public override Task<Page<T>> ReadPageAsync(int pageSize, CancellationToken cancellationToken = default) =>
                Task.FromResult(new Page<T>(items.Take(pageSize), null));
        }

        private sealed class Enumerator : IAsyncEnumerator<T>
        {
            private List<T>.Enumerator inner;

            internal Enumerator(List<T>.Enumerator inner) => this.inner = inner;

            public T Current => inner.Current;

            public ValueTask<bool> MoveNextAsync() => new ValueTask<bool>(inner.MoveNext());

            public ValueTask DisposeAsync() => default;
        }
    }
}

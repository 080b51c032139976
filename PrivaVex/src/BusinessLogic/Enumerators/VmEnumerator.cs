/*
 * Lists the project's virtual machines as VMEntry objects with zone, state, IPs and disks. It then
 * fills in CPU count, shared-CPU flag and memory from each VM's machine type. One cancellation
 * token covers both the instance listing and the parallel machine-type lookups. Those lookups
 * share a cache keyed by zone and machine type.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth;
using PrivaVex.BusinessLogic.Services;
using PrivaVex.Contracts;

namespace PrivaVex.BusinessLogic.Enumerators
{
    internal class VmEnumerator: EnumeratorBase, IResourceEnumerator
    {
        private readonly InstanceService _instanceService;
        
        private readonly MachineTypeService _typeService;

        /// <summary>
        /// Entries persist across Enumerate calls; two concurrent misses on one key each fetch, and
        /// the later write replaces the earlier.
        /// </summary>
        private readonly IDictionary<(string zone, string machineType), Google.Cloud.Compute.V1.MachineType> _machineTypes 
            = new ConcurrentDictionary<(string zone, string machineType), Google.Cloud.Compute.V1.MachineType>();

        public VmEnumerator(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
            _instanceService = new InstanceService(connectionProperties);
            _typeService = new MachineTypeService(connectionProperties);
        }
        
        public async Task<System.Array> Enumerate(int timeout)
        {
            var jsonWebToken = new JsonWebToken();
            
            using var cts = new CancellationTokenSource();
            // timeout is in seconds and CancelAfter takes milliseconds, so 30 becomes 30000.
            cts.CancelAfter(timeout*1000);
            var instances = await _instanceService.GetInstances(cts.Token);

            // ToList materializes the entries so enrichment changes the very objects returned; a
            // lazy query would build fresh, unenriched entries when read again.
            var results = instances.Select(r => new VMEntry
            {
                Zone = GetLastPathPart(r.Zone), Id = r.Id, Name = r.Name, State = r.Status,
                CpuPlatform = r.CpuPlatform, InstanceType = GetLastPathPart(r.MachineType),
                PrivateIp = r.NetworkInterfaces.FirstOrDefault()?.NetworkIP,
                PublicIp = r.NetworkInterfaces.FirstOrDefault()?.AccessConfigs.FirstOrDefault()?.NatIP,
                BlockDevices = r.Disks.Select(d => new BlockDevice
                    {
                        Name = d.DeviceName, Size = d.DiskSizeGb, Type = d.Type, Kind = d.Kind,
                        Mode = d.Mode, Interface = d.Interface, Boot = d.Boot
                    })
                    .Cast<object>()
                    .ToArray()
            }).ToList();
            
            await EnrichResults(results, cts.Token);

            return results.Cast<object>().ToArray();
        }

        private async Task EnrichResults(List<VMEntry> results, CancellationToken token)
        {
            // Starts every lookup at once and waits for all of them; if one fails, the awaited
            // task throws and Enumerate fails.
            await Task.WhenAll(results.Select(i => EnrichResult(i, token)));
        }

        private async Task EnrichResult(VMEntry vm, CancellationToken token)
        {
            var machineType = await GetMachineType(vm.Zone, vm.InstanceType, token);
            vm.CpuCount = machineType.GuestCpus;
            vm.IsCpuShared = machineType.IsSharedCpu;
            vm.Memory = machineType.MemoryMb;
        }

        private async Task<Google.Cloud.Compute.V1.MachineType> GetMachineType(string zone, string instancetype, CancellationToken token)
        {
            if (_machineTypes.TryGetValue((zone, instancetype), out var type))
                return type;
            
            var machineType = await _typeService.GetMachineType(zone, instancetype, token);
            _machineTypes[(zone, instancetype)] = machineType;
            return machineType;
        }

        private string GetLastPathPart(string resourceUrl)
        {
            // Returns the segment after the last slash: "x/zones/abc" gives "abc", and a string
            // without slashes comes back unchanged.
            return resourceUrl.Split('/').Last();
        }
    }
}

/*
 * Stores, lists, updates and deletes named byte-array objects for a deployment, one namespace per
 * module plus a deployment-wide "__global" one, each held in a grid cache. Every operation goes
 * through Open, which resolves the user's deployment and grid and hands back a cache object kept
 * in a static dictionary, so all service instances share the same cache objects. Listing reads
 * every key of a namespace and skips reads that do not come back Retrieved, and DeleteAll builds
 * on that listing. InvalidateCache drops the stored cache objects so the next Open builds them
 * again.
 */
using System.Collections.Concurrent;
using System.Data;
using Aldator.Client;
using Aldator.Modules.WebService.DataLayer.EfCode;

namespace Aldator.Modules.WebService.ServiceLayer.SharedData
{
    public class SharedDataObjectMetadata
    {
        public string ObjectName { get; set; } = string.Empty;
        public int Size { get; set; }
    }

    /// <summary>The shared objects of one module or model, or of the whole deployment (namespace "__global").</summary>
    public class SharedDataMetadataForNamespace
    {
        public string ModuleName { get; set; } = string.Empty;
        public List<SharedDataObjectMetadata> Objects { get; set; } = new();
    }

    public class SharedDataObjectWithName
    {
        public string ObjectName { get; set; } = string.Empty;
        public byte[] Data { get; set; } = Array.Empty<byte>();
    }

    public interface ISharedDataService
    {
        Task<SharedDataMetadataForNamespace[]> GetAllSharedDataObjectMetadataAsync(string userId, string orgExtId, string deploymentExtId);
        Task<byte[]> GetSharedDataObjectAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName);
        Task<List<SharedDataObjectWithName>> GetSharedDataObjectsForNamespaceAsync(string userId, string orgExtId, string deploymentExtId, string moduleName);
        Task DeleteSharedDataObjectAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName);
        Task DeleteSharedDataObjectsForModelAsync(string userId, string orgExtId, string deploymentExtId, string moduleName);
        Task DeleteAllSharedDataObjectsAsync(string userId, string orgExtId, string deploymentExtId);
        Task CreateSharedDataObjectAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName, byte[] data);
        Task UpdateSharedDataObjectJSONAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName, byte[] data);
        void InvalidateCache(string orgExtId, string deploymentExtId, string moduleName);
    }

    /// <summary>
    /// The data that modules share, in the namespaces where their hosts keep it: __aldator_{model}_shared_data for a
    /// module or model, __aldator_shared_data for the whole deployment (module name "__global").
    /// </summary>
    public class SharedDataService : ISharedDataService
    {
        public const string GlobalNamespaceName = "__global";
        /// <summary>
        /// Static, so it outlives each service instance; keys look like "o/d/pump\n" followed by
        /// the deployment's connection string.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Cache<string, byte[]>> Caches = new();
        private readonly DataContext _context;

        public SharedDataService(DataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// For example, "pump" maps to "__aldator_pump_shared_data", and "__global" maps to
        /// "__aldator_shared_data".
        /// </summary>
        internal static string CacheName(string moduleName) =>
            moduleName == GlobalNamespaceName ? "__aldator_shared_data" : $"__aldator_{moduleName}_shared_data";

        /// <summary>
        /// Only creation passes mustExist; reads, updates and deletes open the namespace of any
        /// name given.
        /// </summary>
        private Cache<string, byte[]> Open(string userId, string org, string dep, string moduleName, bool mustExist = false)
        {
            var (deployment, grid) = _context.Open(userId, new ExternalDeploymentKey(org, dep));
            // The global namespace has no module row, so it is exempt from the existence check
            // that would otherwise throw KeyNotFoundException.
            if (mustExist && moduleName != GlobalNamespaceName && !_context.Modules.Any(m => m.DeploymentId == deployment.DeploymentId && m.Name == moduleName))
                throw new KeyNotFoundException($"There is no module named {moduleName}.");
            // The connection string in the key means a deployment on a new grid gets a new cache
            // object. The GetOrAdd factory can run more than once under a race, but only one
            // result is stored.
            return Caches.GetOrAdd($"{org}/{dep}/{moduleName}\n{deployment.AldatorConnectionString}", _ => GridAccess.Bytes(grid, CacheName(moduleName)));
        }

        public async Task<SharedDataMetadataForNamespace[]> GetAllSharedDataObjectMetadataAsync(string userId, string orgExtId, string deploymentExtId)
        {
            var deployment = _context.GetDeployment(userId, new ExternalDeploymentKey(orgExtId, deploymentExtId));
            // "__global" always comes first, then module names in order; the ToList runs the
            // module query once, before the loop.
            var names = new[] { GlobalNamespaceName }.Concat(_context.Modules.Where(m => m.DeploymentId == deployment.DeploymentId).OrderBy(m => m.Name).Select(m => m.Name).ToList());
            var result = new List<SharedDataMetadataForNamespace>();
            foreach (var name in names)
            {
                // Each namespace reopens the deployment through Open rather than reusing the
                // lookup above.
                var cache = Open(userId, orgExtId, deploymentExtId, name);
                var entry = new SharedDataMetadataForNamespace { ModuleName = name };
                // Ordinal ordering makes the listing stable; each key is read in full only to
                // learn its size.
                foreach (var key in cache.ReadLocalKeys().OrderBy(k => k, StringComparer.Ordinal))
                {
                    var read = await cache.ReadAsync(key);
                    // A key whose read is not Retrieved, such as one removed after listing, is
                    // left out rather than failing the call.
                    if (read.Result == ServerResult.Retrieved) entry.Objects.Add(new SharedDataObjectMetadata { ObjectName = key, Size = read.Value.Length });
                }
                result.Add(entry);
            }
            return result.ToArray();
        }

        public async Task<byte[]> GetSharedDataObjectAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName)
        {
            var read = await Open(userId, orgExtId, deploymentExtId, moduleName).ReadAsync(objectName);
            // An absent object is reported as ObjectNotFoundException rather than an empty array.
            return read.Result == ServerResult.Retrieved ? read.Value : throw new ObjectNotFoundException($"There is no shared object {objectName} for {moduleName}.");
        }

        public async Task<List<SharedDataObjectWithName>> GetSharedDataObjectsForNamespaceAsync(string userId, string orgExtId, string deploymentExtId, string moduleName)
        {
            var cache = Open(userId, orgExtId, deploymentExtId, moduleName);
            var result = new List<SharedDataObjectWithName>();
            foreach (var key in cache.ReadLocalKeys().OrderBy(k => k, StringComparer.Ordinal))
            {
                var read = await cache.ReadAsync(key);
                // Same skipping rule as the metadata listing, so the returned list can be shorter
                // than the key list.
                if (read.Result == ServerResult.Retrieved) result.Add(new SharedDataObjectWithName { ObjectName = key, Data = read.Value });
            }
            return result;
        }

        public async Task DeleteSharedDataObjectAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName)
        {
            // Only a Removed result counts as success; any other result is reported as not found.
            var removed = await Open(userId, orgExtId, deploymentExtId, moduleName).RemoveAsync(objectName);
            if (removed.Result != ServerResult.Removed) throw new ObjectNotFoundException($"There is no shared object {objectName} for {moduleName}.");
        }

        /// <summary>
        /// The cache is cleared without checking its result or whether the module exists.
        /// </summary>
        public async Task DeleteSharedDataObjectsForModelAsync(string userId, string orgExtId, string deploymentExtId, string moduleName) =>
            await Open(userId, orgExtId, deploymentExtId, moduleName).ClearAsync();

        public async Task DeleteAllSharedDataObjectsAsync(string userId, string orgExtId, string deploymentExtId)
        {
            // Walks the full metadata listing just for namespace names, so every stored object is
            // read before the namespaces are cleared one by one.
            foreach (var metadata in await GetAllSharedDataObjectMetadataAsync(userId, orgExtId, deploymentExtId))
                await DeleteSharedDataObjectsForModelAsync(userId, orgExtId, deploymentExtId, metadata.ModuleName);
        }

        public async Task CreateSharedDataObjectAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName, byte[] data)
        {
            // Only AlreadyExistsError becomes an exception, a DuplicateNameException.
            var added = await Open(userId, orgExtId, deploymentExtId, moduleName, mustExist: true).AddAsync(objectName, data);
            if (added.Result == ServerResult.AlreadyExistsError) throw new DuplicateNameException($"A shared object named {objectName} already exists for {moduleName}.");
        }

        public async Task UpdateSharedDataObjectJSONAsync(string userId, string orgExtId, string deploymentExtId, string moduleName, string objectName, byte[] data)
        {
            // Unlike creation, update does not check that the module exists; a NotFound result
            // becomes ObjectNotFoundException.
            var updated = await Open(userId, orgExtId, deploymentExtId, moduleName).UpdateAsync(objectName, data);
            if (updated.Result == ServerResult.NotFound) throw new ObjectNotFoundException($"There is no shared object {objectName} for {moduleName}.");
        }

        /// <summary>Forgets the namespace's cache object, so the next call opens it again on a fresh connection.</summary>
        public void InvalidateCache(string orgExtId, string deploymentExtId, string moduleName)
        {
            // The trailing "\n" in the prefix keeps "pump" from matching "pump2". Entries for
            // every connection string of that namespace are removed.
            foreach (var key in Caches.Keys.Where(k => k.StartsWith($"{orgExtId}/{deploymentExtId}/{moduleName}\n", StringComparison.Ordinal)))
                Caches.TryRemove(key, out _);
        }
    }
}

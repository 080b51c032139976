/*
 * Reads and removes the objects kept under one module's name in a deployment's grid. The factory
 * builds a new ModuleInstanceService for each module name, and every service shares the factory's
 * DataContext. Each call opens the deployment for the given user and reaches the module's byte
 * cache through Cache. Keys come back in ordinal order. Values are handed on as a JSON tree, or as
 * a Base64 string when they do not parse.
 */
using Aldator.Client;
using Aldator.Modules.WebService.DataLayer.EfCode;

namespace Aldator.Modules.WebService.ServiceLayer.ModuleInstance
{
    using ModuleInstance = Aldator.Modules.WebService.DataLayer.GridModels.ModuleInstance;

    public interface IModuleInstanceService
    {
        Task<IEnumerable<string>> GetKeysAsync(string userId, ExternalDeploymentKey deploymentKey);
        Task<ModuleInstance> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string id);
        Task<bool> RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string id);
    }

    public interface IModuleInstanceServiceFactory
    {
        IModuleInstanceService GetService(string moduleName);
    }

    public class ModuleInstanceServiceFactory : IModuleInstanceServiceFactory
    {
        private readonly DataContext _context;

        public ModuleInstanceServiceFactory(DataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// A fresh service on every call, with nothing cached; the module name fixes the grid
        /// namespace for all of that service's calls.
        /// </summary>
        public IModuleInstanceService GetService(string moduleName) => new ModuleInstanceService(_context, moduleName);
    }

    /// <summary>The objects (instances) of one module or twin model: the module's namespace in the deployment's grid.</summary>
    public class ModuleInstanceService : IModuleInstanceService
    {
        private readonly DataContext _context;
        private readonly string _moduleName;

        public ModuleInstanceService(DataContext context, string moduleName)
        {
            _context = context;
            _moduleName = moduleName;
        }

        private Cache<string, byte[]> Cache(string userId, ExternalDeploymentKey key) =>
            GridAccess.Bytes(_context.Open(userId, key).Grid, _moduleName);

        public Task<IEnumerable<string>> GetKeysAsync(string userId, ExternalDeploymentKey deploymentKey)
        {
            // The cache is resolved before Task.Run, so a failure while opening the deployment is
            // thrown to the caller directly and not through the returned task.
            var cache = Cache(userId, deploymentKey);
            // The cast makes Task.Run produce Task<IEnumerable<string>>. ToList makes the keys get
            // listed and sorted inside the task, not later by the caller.
            return Task.Run(() => (IEnumerable<string>)cache.ReadLocalKeys().OrderBy(k => k, StringComparer.Ordinal).ToList());
        }

        /// <summary>The instance, or null when there is none under the id.</summary>
        public async Task<ModuleInstance> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string id)
        {
            var read = await Cache(userId, deploymentKey).ReadAsync(id);
            // Any result other than Retrieved gives null.
            if (read.Result != ServerResult.Retrieved) return null!;
            // Bytes that are not valid JSON text make Parse throw a JsonException and are handed
            // on as a Base64 string, so Module holds either a JToken or a string.
            object module;
            // The controllers answer with Newtonsoft.Json, so the object is handed on as its JSON tree.
            try { module = Newtonsoft.Json.Linq.JToken.Parse(System.Text.Encoding.UTF8.GetString(read.Value)); }
            catch (Newtonsoft.Json.JsonException) { module = Convert.ToBase64String(read.Value); }
            return new ModuleInstance { Id = id, ModuleName = _moduleName, Module = module };
        }

        /// <summary>
        /// The result is false for any outcome other than Removed.
        /// </summary>
        public async Task<bool> RemoveAsync(string userId, ExternalDeploymentKey deploymentKey, string id) =>
            (await Cache(userId, deploymentKey).RemoveAsync(id)).Result == ServerResult.Removed;
    }
}

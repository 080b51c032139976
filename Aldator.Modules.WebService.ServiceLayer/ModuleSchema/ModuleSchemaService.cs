/*
 * Returns a module's property names and types as SydavanObjectPropertyInfo's grid cache holds
 * them, keyed by module name, after opening the deployment for the user.
 */
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfCode;

namespace Aldator.Modules.WebService.ServiceLayer.ModuleSchema
{
    public interface IModuleSchemaService
    {
        Task<IDictionary<string, string>> GetPropertiesAsync(string userId, ExternalDeploymentKey deploymentKey, string moduleName);
    }

    /// <summary>A module's property names and types, which its host writes to the grid when the module starts; empty before that.</summary>
    public class ModuleSchemaService : IModuleSchemaService
    {
        private readonly DataContext _context;

        public ModuleSchemaService(DataContext context)
        {
            _context = context;
        }

        public async Task<IDictionary<string, string>> GetPropertiesAsync(string userId, ExternalDeploymentKey deploymentKey, string moduleName)
        {
            var read = await SydavanObjectPropertyInfo.GetCache(_context.Open(userId, deploymentKey).Grid).ReadAsync(moduleName);
            // Any result other than Retrieved gives an empty dictionary, never null.
            return read.Result == ServerResult.Retrieved ? read.Value : new Dictionary<string, string>();
        }
    }
}

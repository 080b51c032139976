/*
 * Keeps named files for each deployment, with one row per pair of deployment and name. Each
 * operation resolves the deployment through GetDeployment first, so a user who cannot reach it
 * gets InvalidOperationException. Adding with a name that already exists updates that row in place
 * instead of inserting a second one.
 */
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;

namespace Aldator.Modules.WebService.ServiceLayer.DeploymentResource
{
    public interface IDeploymentResourceService
    {
        void AddOrUpdateResource(string userId, ExternalDeploymentKey key, DataLayer.EfClasses.DeploymentResource resource);
        IEnumerable<DataLayer.EfClasses.DeploymentResource> GetAllResourcesByType(string userId, ExternalDeploymentKey key, ResourceType type);
        DataLayer.EfClasses.DeploymentResource? GetResourceByName(string userId, ExternalDeploymentKey key, string name);
        void DeleteResourceByName(string userId, ExternalDeploymentKey key, string name);
    }

    /// <summary>Named files kept with a deployment (map icons, connection files). InvalidOperationException when the user cannot reach the deployment.</summary>
    public class DeploymentResourceService : IDeploymentResourceService
    {
        private readonly DataContext _context;
        public DeploymentResourceService(DataContext context) { _context = context; }

        /// <summary>Stores the resource, replacing the deployment's resource of the same name.</summary>
        public void AddOrUpdateResource(string userId, ExternalDeploymentKey key, DataLayer.EfClasses.DeploymentResource resource)
        {
            var deployment = _context.GetDeployment(userId, key);
            // The name is matched only within this deployment. SingleOrDefault throws if the table
            // already holds two rows with this name.
            var existing = _context.DeploymentResources.SingleOrDefault(r => r.DeploymentId == deployment.DeploymentId && r.Name == resource.Name);
            if (existing == null) {
                // The caller's DeploymentId is overwritten, so the resource is always attached to
                // the deployment the key resolved to.
                resource.DeploymentId = deployment.DeploymentId;
                _context.DeploymentResources.Add(resource);
            } else {
                // On update, the incoming object is not attached. Its Type, Metadata and
                // FileContent are copied onto the existing tracked row, and the matching Name is
                // left as it is.
                existing.Type = resource.Type;
                existing.Metadata = resource.Metadata;
                existing.FileContent = resource.FileContent;
            }
            _context.SaveChanges();
        }

        public IEnumerable<DataLayer.EfClasses.DeploymentResource> GetAllResourcesByType(string userId, ExternalDeploymentKey key, ResourceType type)
        {
            var deployment = _context.GetDeployment(userId, key);
            // The list is materialized and empty when the deployment has no resources of this
            // type.
            return _context.DeploymentResources.Where(r => r.DeploymentId == deployment.DeploymentId && r.Type == type).ToList();
        }

        public DataLayer.EfClasses.DeploymentResource? GetResourceByName(string userId, ExternalDeploymentKey key, string name)
        {
            var deployment = _context.GetDeployment(userId, key);
            return _context.DeploymentResources.SingleOrDefault(r => r.DeploymentId == deployment.DeploymentId && r.Name == name);
        }

        public void DeleteResourceByName(string userId, ExternalDeploymentKey key, string name)
        {
            var resource = GetResourceByName(userId, key, name);
            // Deleting a name that does not exist does nothing, though an unreachable deployment
            // still throws in GetResourceByName.
            if (resource == null) return;
            _context.DeploymentResources.Remove(resource);
            _context.SaveChanges();
        }
    }
}

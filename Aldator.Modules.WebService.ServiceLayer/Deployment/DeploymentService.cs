/*
 * Edits the name, description and grid connection string of deployments that a user reaches
 * through accepted organization membership. It also pushes a deployment's components to its grid
 * again. Lookups go through DeploymentsOf or GetDeployment, so a deployment outside the user's
 * organizations raises InvalidOperationException. The administration service first checks that a
 * connection string exists and that the grid answers. Only then does it deploy providers, modules,
 * twins and connections, in that order.
 */
using Aldator.Client;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Connection;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Aldator.Modules.WebService.ServiceLayer.Providers;
using Aldator.Modules.WebService.ServiceLayer.Twin;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.ServiceLayer.Deployment
{
    public class DeploymentDetails
    {
        public string Name { get; set; } = null!;
        public string? Description { get; set; }
        /// <summary>
        /// UpdateDeployment writes only Name and Description, so the ExternalId sent with an update
        /// is ignored.
        /// </summary>
        public string? ExternalId { get; set; }
    }

    /// <summary>The gateways of a deployment's data grid.</summary>
    public class DeploymentConnectionStringUpdate
    {
        public ICollection<string> IpAddresses { get; set; } = new List<string>();
        /// <summary>
        /// A single port applies to every address in IpAddresses.
        /// </summary>
        public int Port { get; set; }
    }

    /// <summary>Deployments of organizations. InvalidOperationException when the user cannot reach the deployment.</summary>
    public class DeploymentService
    {
        public const string OnPremDeploymentName = "On-Premises";
        public const string DefaultDeploymentName = "Default";

        private readonly DataContext _context;
        public DeploymentService(DataContext context) { _context = context; }

        /// <summary>Sets the grid connection string of the named deployment of the named organization.</summary>
        public void SetAldatorConnectionString(string userId, string orgName, string deploymentName, string? connectionString)
        {
            // The deployment is matched by organization name and deployment name, not by external
            // ids. SingleOrDefault also throws InvalidOperationException if two reachable
            // deployments share both names.
            var deployment = _context.DeploymentsOf(userId).SingleOrDefault(d => d.Name == deploymentName &&
                _context.Organizations.Any(o => o.OrganizationId == d.OrganizationId && o.OrgName == orgName))
                ?? throw new InvalidOperationException($"Deployment {orgName}/{deploymentName} is not available to user {userId}.");
            // A null value clears the connection string.
            deployment.AldatorConnectionString = connectionString;
            _context.SaveChanges();
        }

        public void UpdateDeployment(string userId, ExternalDeploymentKey key, DeploymentDetails details)
        {
            var deployment = _context.GetDeployment(userId, key);
            deployment.Name = details.Name;
            deployment.Description = details.Description;
            _context.SaveChanges();
        }

        /// <summary>Sets the connection string to "bootstrapGateways=ip:port,ip:port".</summary>
        public void UpdateDeploymentConnectionString(string userId, ExternalDeploymentKey key, DeploymentConnectionStringUpdate update)
        {
            var deployment = _context.GetDeployment(userId, key);
            // Each address is trimmed and paired with the shared port. For example, addresses "a "
            // and "b" with port 9 give "bootstrapGateways=a:9,b:9", and an empty list gives
            // "bootstrapGateways=".
            deployment.AldatorConnectionString = "bootstrapGateways=" + string.Join(",", update.IpAddresses.Select(ip => $"{ip.Trim()}:{update.Port}"));
            _context.SaveChanges();
        }

        public string? GetDeploymentConnectionString(string userId, ExternalDeploymentKey key) =>
            _context.GetDeployment(userId, key).AldatorConnectionString;

        public DeploymentDetails GetDeploymentDetails(string userId, ExternalDeploymentKey key) => Details(_context.GetDeployment(userId, key));

        public IEnumerable<DeploymentDetails> GetDeploymentDetails(string userId, ExternalOrganizationKey key) =>
            _context.DeploymentsOf(userId)
                .Where(d => _context.Organizations.Any(o => o.OrganizationId == d.OrganizationId && o.ExternalId == key.ExtOrgId))
                .OrderBy(d => d.DeploymentId).AsEnumerable().Select(Details).ToList();

        private static DeploymentDetails Details(DataLayer.EfClasses.Deployment d) => new() { Name = d.Name, Description = d.Description, ExternalId = d.ExternalId };
    }

    public interface IDeploymentAdministrationService
    {
        Task ValidateAndResyncDeploymentComponents(string userId, ExternalDeploymentKey key);
    }

    /// <summary>
    /// Checks a deployment against its data grid: the deployment must exist for the user and have a connection string,
    /// and the grid must answer (AldatorServiceUnavailableException otherwise). Then writes its providers to the grid again
    /// and deploys its modules, twin models and connections, whose workers read the providers when they start.
    /// </summary>
    public class DeploymentAdministrationService : IDeploymentAdministrationService
    {
        private readonly DataContext _context;
        private readonly IModuleService _modules;
        private readonly ITwinService _twins;
        private readonly IConnectionService _connections;
        private readonly IProviderService _providers;

        public DeploymentAdministrationService(DataContext context, IModuleService modules, ITwinService twins, IConnectionService connections, IProviderService providers)
        {
            _context = context;
            _modules = modules;
            _twins = twins;
            _connections = connections;
            _providers = providers;
        }

        public async Task ValidateAndResyncDeploymentComponents(string userId, ExternalDeploymentKey key)
        {
            var deployment = _context.GetDeployment(userId, key);
            // A whitespace-only connection string counts as missing. This case throws
            // ApplicationException rather than InvalidOperationException.
            if (string.IsNullOrWhiteSpace(deployment.AldatorConnectionString)) {
                throw new ApplicationException($"Deployment {deployment.Name} has no data grid connection string.");
            }
            // The connection is opened only to prove that the grid answers. Its result is not
            // kept.
            await GridConnection.ConnectAsync(deployment.AldatorConnectionString);
            // Each step is awaited in turn. If one fails, the later steps do not run, and the
            // earlier ones stay deployed.
            await _providers.DeployAllProviders(userId, key);
            await _modules.DeployAllModules(userId, key);
            await _twins.DeployAllTwins(userId, key);
            await _connections.DeployAllConnections(userId, key);
        }
    }
}

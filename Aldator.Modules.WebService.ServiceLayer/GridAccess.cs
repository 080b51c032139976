using Aldator.Client;
using Aldator.Modules.WebService.DataLayer.EfCode;

namespace Aldator.Modules.WebService.ServiceLayer
{
    /// <summary>The data grid of a deployment: its connection string is kept with the deployment in the database.</summary>
    internal static class GridAccess
    {
        internal static GridConnection Connect(DataLayer.EfClasses.Deployment deployment)
        {
            if (string.IsNullOrWhiteSpace(deployment.AldatorConnectionString))
                throw new InvalidOperationException($"Deployment {deployment.Name} has no AldaTor connection string.");
            return Grid.DeploymentGrid.Connect(deployment);
        }

        /// <summary>The deployment the user may reach and its grid.</summary>
        internal static (DataLayer.EfClasses.Deployment Deployment, GridConnection Grid) Open(this DataContext ctx, string userId, ExternalDeploymentKey key)
        {
            var deployment = ctx.GetDeployment(userId, key);
            return (deployment, Connect(deployment));
        }

        internal static Cache<string, byte[]> Bytes(GridConnection conn, string name) =>
            new CacheBuilder<string, byte[]>(name, conn).SetClientCache("none", 0).Build();
    }
}

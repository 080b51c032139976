using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.ServiceLayer
{
    /// <summary>Looks up what a user may reach: the deployments of the organizations the user has joined.</summary>
    internal static class DataContextExtensions
    {
        internal static IQueryable<DataLayer.EfClasses.Deployment> DeploymentsOf(this DataContext ctx, string userId) =>
            ctx.Deployments.Where(d => ctx.AccountOrganizations.Any(ao =>
                ao.OrganizationId == d.OrganizationId && ao.Account.AccountName == userId &&
                ao.InvitationStatus == InvitationStatus.Accepted));

        /// <summary>The deployment the key names, if the user belongs to its organization; else InvalidOperationException.</summary>
        internal static DataLayer.EfClasses.Deployment GetDeployment(this DataContext ctx, string userId, ExternalDeploymentKey key) =>
            ctx.DeploymentsOf(userId).SingleOrDefault(d => d.ExternalId == key.ExtDeploymentId &&
                ctx.Organizations.Any(o => o.OrganizationId == d.OrganizationId && o.ExternalId == key.ExtOrgId))
            ?? throw new InvalidOperationException($"Deployment {key} is not available to user {userId}.");

        internal static string NewExternalId() => Guid.NewGuid().ToString("N");
    }
}

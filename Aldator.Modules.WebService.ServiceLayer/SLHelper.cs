using Aldator.Client;
using Microsoft.Extensions.Configuration;

namespace Aldator.Modules.WebService.ServiceLayer
{
    /// <summary>Where the web service runs: the hosted service, a customer's own site, or a customer's cloud.</summary>
    public enum DeploymentType { SaaS, OnPrem, Cloud }

    /// <summary>
    /// Who signs users in. <see cref="Built"/> is the service's own identity provider (/auth);
    /// <see cref="Local"/> and <see cref="LocalIdentityProvider"/> are other names the controllers use for it.
    /// </summary>
    public enum IdentityServiceProviderType
    {
        B2C,
        Built,
        OIDC,
        Local = Built,
        LocalIdentityProvider = Built
    }

    /// <summary>Settings and checks shared by the service layer and the controllers.</summary>
    public static class SLHelper
    {
        /// <summary>The identity provider, read from Security:Authentication:IdentityServiceProvider.</summary>
        public static IdentityServiceProviderType IdentityServiceProvider { get; private set; } = IdentityServiceProviderType.Built;

        /// <summary>Whom users are told to contact when their account is not usable.</summary>
        public static string SupportDestination { get; set; } = "your administrator";

        /// <summary>Reads DeploymentType (SaaS, OnPrem or Cloud; OnPrem when missing).</summary>
        public static DeploymentType GetDeploymentType(IConfiguration configuration)
        {
            var value = configuration["DeploymentType"];
            return string.IsNullOrWhiteSpace(value) ? DeploymentType.OnPrem : Enum.Parse<DeploymentType>(value, ignoreCase: true);
        }

        /// <summary>Reads Security:Authentication:IdentityServiceProvider (B2C, Built or OIDC; Built when missing) into <see cref="IdentityServiceProvider"/>.</summary>
        public static IdentityServiceProviderType GetIdentityServiceProviderType(IConfiguration configuration)
        {
            var value = configuration["Security:Authentication:IdentityServiceProvider"];
            IdentityServiceProvider = string.IsNullOrWhiteSpace(value)
                ? IdentityServiceProviderType.Built
                : Enum.Parse<IdentityServiceProviderType>(value, ignoreCase: true);
            return IdentityServiceProvider;
        }

        /// <summary>True when the exception says that the data grid cannot be reached.</summary>
        public static bool AldaTorUnavailableCatchFilter(Exception ex)
        {
            for (var e = ex; e != null; e = e.InnerException) {
                if (e is AldatorServiceUnavailableException) return true;
            }
            return false;
        }
    }

    /// <summary>Identifies an organization by its external id.</summary>
    public class ExternalOrganizationKey
    {
        public ExternalOrganizationKey(string orgExtId) { ExtOrgId = orgExtId; }
        public string ExtOrgId { get; }
        public override string ToString() => ExtOrgId;
    }

    /// <summary>Identifies a deployment by its organization's and its own external ids.</summary>
    public class ExternalDeploymentKey
    {
        public ExternalDeploymentKey(string orgExtId, string deploymentExtId)
        {
            ExtOrgId = orgExtId;
            ExtDeploymentId = deploymentExtId;
        }
        public string ExtOrgId { get; }
        public string ExtDeploymentId { get; }
        public override string ToString() => $"{ExtOrgId}/{ExtDeploymentId}";
    }
}

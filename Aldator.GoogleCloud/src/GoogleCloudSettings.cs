using System;

namespace Aldator.GoogleCloud
{
    /// <summary>
    /// Settings that point the Google services at other endpoints (local stand-ins); Google's own when unset.
    /// </summary>
    internal static class GoogleCloudSettings
    {
        internal static string TokenServerUrl => Environment.GetEnvironmentVariable("ALDATOR_GCP_TOKEN_URL") ?? Google.Apis.Auth.OAuth2.GoogleAuthConsts.OidcTokenUrl;

        internal static string StorageUrl => Environment.GetEnvironmentVariable("GOOGLE_STORAGE_URL");

        internal static string SecretManagerUrl => Environment.GetEnvironmentVariable("ALDATOR_GCP_SECRETMANAGER_URL");

        internal static string DeploymentsUrl(string published) => Environment.GetEnvironmentVariable("ALDATOR_GCP_DEPLOYMENTS_URL") ?? published;
    }
}

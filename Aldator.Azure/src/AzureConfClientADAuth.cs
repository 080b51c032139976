/*
 * Obtains app-only access tokens with a certificate through MSAL's client-credentials flow. The
 * constructor picks the authority, which is the public cloud by default or a host read from
 * AZURE_AUTHORITY_HOST, and builds a confidential client on MSAL's shared in-memory cache.
 * AcquireTokenViaConfidentialClientApp then requests a token for the configured scopes and copies
 * the result into an AuthResult through BuildAuthResult. The certificate and logging helpers work
 * like their counterparts in AzureADAuth, but they write to a separate log file.
 */
using Microsoft.Identity.Client;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Aldator.Azure
{
    public class AzureConfClientADAuth
    {
        private IConfidentialClientApplication _msalConfidentialClientApp = null;
        /// <summary>
        /// The constructor replaces this unconditionally, so a null scopes argument leaves it null.
        /// </summary>
        private string[] _scopes = new string[] { "https://management.azure.com//.default" };

        public AzureConfClientADAuth(string clientID, string tenantID, X509Certificate2 cert, string[] scopes)
        {
            // Setting AZURE_AUTHORITY_HOST (as Azure.Identity reads it) points sign-in at another authority host.
            var authorityHost = Environment.GetEnvironmentVariable("AZURE_AUTHORITY_HOST");
            var builder = ConfidentialClientApplicationBuilder.Create(clientID)
                    .WithCertificate(cert);
            // Without the variable, the tenant is resolved in the public cloud with authority
            // validation. With it, a trailing slash is trimmed so a host ending in '/' still gets
            // exactly one slash before the tenant ID. Validation and instance discovery are turned
            // off because MSAL cannot check a custom host against its known clouds.
            builder = string.IsNullOrEmpty(authorityHost)
                    ? builder.WithAuthority(AzureCloudInstance.AzurePublic, tenantID, true)
                    : builder.WithAuthority(authorityHost.TrimEnd('/') + "/" + tenantID, false).WithInstanceDiscovery(false);
            // With the shared option, every client built this way in the process reads and writes
            // one static token cache.
            _msalConfidentialClientApp = builder
                    .WithCacheOptions(CacheOptions.EnableSharedCacheOptions)
                    .Build();

            _scopes = scopes;
        }

        public async Task<AuthResult> AcquireTokenViaConfidentialClientApp()
        {
            try
            {
                // MSAL serves a still-valid cached app token and otherwise calls the token
                // endpoint.
                var authResult = await _msalConfidentialClientApp
                    .AcquireTokenForClient(_scopes)
                    .ExecuteAsync();

                return BuildAuthResult(authResult);
            }
            catch (MsalServiceException ex)
            {
                // Only service errors are printed; every exception is rethrown to the caller.
                Console.WriteLine("Error acquiring token: " + ex.Message);
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// IsAuthenticated is true for any non-null result. UserId is empty when MSAL returns no
        /// account, and the expiry is stored with a zero offset.
        /// </summary>
        private AuthResult BuildAuthResult(Microsoft.Identity.Client.AuthenticationResult result)
        {
            if (result == null)
            {
                return new AuthResult()
                {
                    IsAuthenticated = false
                };
            }

            return new AuthResult
            {
                IsAuthenticated = true,
                UserId = result.Account == null ? "" : result.Account.Username,
                TenantId = result.TenantId,
                AccessToken = result.AccessToken,
                IdToken = result.IdToken,
                TokenType = result.TokenType,
                AccessTokenExpiresOn = result.ExpiresOn.UtcDateTime
            };
        }

        /// <summary>
        /// A file is loaded only if both the path and the password are non-empty. A valid
        /// thumbprint match in CurrentUser replaces it, and LocalMachine is searched only when
        /// nothing is held yet. Errors are swallowed and return whatever was found so far.
        /// </summary>
        private X509Certificate2 LoadCertificate(string thumbprint, string pathToCert, string password)
        {
            X509Certificate2 cert = null;

            try
            {
                if (!String.IsNullOrEmpty(pathToCert) && !String.IsNullOrEmpty(password))
                {
                    cert = new X509Certificate2(pathToCert, password, X509KeyStorageFlags.EphemeralKeySet);
                }

                if (!String.IsNullOrEmpty(thumbprint))
                {
                    using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                    {
                        store.Open(OpenFlags.ReadOnly);
                        X509Certificate2Collection col = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);
                        if (col.Count > 0)
                        {
                            cert = col[0];
                        }
                    }
                    if (cert == null)
                    {
                        using (X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
                        {
                            store.Open(OpenFlags.ReadOnly);
                            X509Certificate2Collection col = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);
                            if (col.Count > 0)
                            {
                                cert = col[0];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return cert;
        }

        /// <summary>
        /// Log file kept apart from the AzureADAuth log, in the application base directory.
        /// </summary>
        private static string logFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf_client_authflow_log.txt");

        public static void LogMSAL(LogLevel level, string message, bool containsPII)
        {
            Log($"{nameof(LogMSAL)} Level: {level} Contains PII: {containsPII} Message: {message}");
        }

        private static void Log(string message)
        {
            // Appends one line stamped with local time, opening and closing the file on each call.
            using (StreamWriter sw = File.AppendText(logFileName))
            {
                sw.WriteLine(DateTime.Now.ToString() + "   " + message);
            }
        }
    }
}

/*
 * Obtains Azure AD access tokens through MSAL, either for a signed-in user through a public client
 * or for the application itself through a certificate-backed confidential client. The constructor
 * decides which path works: the first one builds only the public client and hooks its user token
 * cache to TokenCacheHelper callbacks, and the second builds only the confidential client. On the
 * user path, AcquireTokenAsync tries the cache silently and falls back to
 * AcquireTokenInteractiveWithAzureADAsync. That method turns the caller's flags into one MSAL
 * Prompt and resolves a parent window handle. Each successful MSAL result is copied into an
 * AuthResult by BuildAuthResult. In the two wrapper methods, a cancelled sign-in ends as an
 * unauthenticated or null result rather than an exception.
 */
using Microsoft.Identity.Client;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Aldator.Azure
{
    public class AzureADAuth
    {
        /// <summary>
        /// Built only by the first constructor, and every user-facing method calls through it, so
        /// those methods require an instance made with that constructor.
        /// </summary>
        public IPublicClientApplication _msalClientApp = null;
        private IConfidentialClientApplication _msalConfidentialClientApp = null;
        /// <summary>
        /// Optional WinForms control whose handle, when set, is used instead of the handle argument
        /// as the parent of the sign-in window.
        /// </summary>
        private Control _control = null;

        /// <summary>
        /// Default redirect URI, replaced only when the constructor gets a non-empty redirectURI.
        /// </summary>
        private string _redirectURI = "https://login.microsoftonline.com/common/oauth2/nativeclient";

        /// <summary>
        /// Default scope, kept when the first constructor gets null or an empty array; the
        /// certificate constructor always overwrites it.
        /// </summary>
        private string[] _scopes = new string[] { "https://management.azure.com//.default" };

        /// <summary>
        /// Captured from the thread that constructs the object; it is null if that thread has no
        /// synchronization context.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        /// <summary>
        /// Null or empty optional arguments keep the field defaults, so new AzureADAuth(id, tenant)
        /// uses the default scope and the default redirect URI with no parent control.
        /// </summary>
        public AzureADAuth(string clientID, string tenantID, Control control = null, string[] scopes = null, string redirectURI = null)
        {
            if (!String.IsNullOrEmpty(redirectURI))
            {
                _redirectURI = redirectURI;
            }

            if (scopes != null && scopes.Length > 0)
            {
                _scopes = scopes;
            }

            if (control != null)
            {
                _control = control;
            }

            if (String.IsNullOrEmpty(_redirectURI))
            {
                _msalClientApp = PublicClientApplicationBuilder.Create(clientID)
                    .WithAuthority(AzureCloudInstance.AzurePublic, tenantID, true)
                    .WithDefaultRedirectUri()
                    .Build();
            }
            else
            {
                // Passing true for validateAuthority makes MSAL check the tenant authority against
                // the public cloud's known hosts.
                _msalClientApp = PublicClientApplicationBuilder.Create(clientID)
                .WithAuthority(AzureCloudInstance.AzurePublic, tenantID, true)
                .WithRedirectUri(_redirectURI)
                .Build();
            }

            // MSAL calls the before-access handler ahead of each read or write of the user token
            // cache and the after-access handler once it is done; without these handlers the cache
            // lives only in this instance's memory.
            _msalClientApp.UserTokenCache.SetBeforeAccess(TokenCacheHelper.BeforeAccessNotification_FromStream);
            _msalClientApp.UserTokenCache.SetAfterAccess(TokenCacheHelper.AfterAccessNotification_ToStream);
        }

        /// <summary>
        /// Builds only the confidential client and registers no cache callbacks. The scopes
        /// argument is taken as given, even when null. EnableSharedCacheOptions makes the app token
        /// cache a static in-memory cache shared by every client in the process that is built with
        /// that option.
        /// </summary>
        public AzureADAuth(string clientID, string tenantID, X509Certificate2 cert, string[] scopes)
        {
            _msalConfidentialClientApp = ConfidentialClientApplicationBuilder.Create(clientID)
                    .WithCertificate(cert)
                    .WithAuthority(AzureCloudInstance.AzurePublic, tenantID, true)
                    .WithCacheOptions(CacheOptions.EnableSharedCacheOptions)
                    .Build();

            _scopes = scopes;
        }

        public async Task<AuthResult> AcquireTokenViaConfidentialClientApp()
        {
            try
            {
                // Client-credentials flow: MSAL returns a still-valid cached app token when it has
                // one, and otherwise requests a new one with the certificate.
                var authResult = await _msalConfidentialClientApp
                    .AcquireTokenForClient(_scopes)
                    .ExecuteAsync();

                // Writes the expiry time to the console on every success.
                Console.WriteLine($"Expires on: {authResult.ExpiresOn}");

                return BuildAuthResult(authResult);
            }
            catch (MsalServiceException ex)
            {
                
                // Service-side failures are written to the console before being rethrown; other
                // exceptions are rethrown without any output.
                Console.WriteLine("Error acquiring token: " + ex.Message);
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The two flags are combined into PromptOptions, and SelectPromptOptions reduces them to
        /// the single MSAL Prompt used for the dialog.
        /// </summary>
        public async Task<AuthResult> AcquireTokenInteractiveWithAzureADAsync(IntPtr handle, bool forceLogin = false, bool allowUserSelection = false)
        {
            PromptOptions promptOptions = PromptOptions.None;

            if (forceLogin)
            {
                promptOptions |= PromptOptions.ForceLogin;
            }
            if (allowUserSelection)
            {
                promptOptions |= PromptOptions.SelectAccount;
            }

            Prompt prompt = SelectPromptOptions(promptOptions);

            try
            {
                // The parent handle is awaited first so the sign-in window is owned by the
                // caller's window. Any exception, including a cancelled sign-in, reaches the
                // caller.
                Microsoft.Identity.Client.AuthenticationResult authResult = await _msalClientApp
                    .AcquireTokenInteractive(_scopes)
                    .WithPrompt(prompt)
                    .WithParentActivityOrWindow(await GetWindowHandleOnUIThread(handle))
                    .ExecuteAsync(CancellationToken.None);

                return BuildAuthResult(authResult);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the window handle. This method must be called on MainWindow.
        /// </summary>
        /// <returns>Handle to the main window.</returns>
        private async Task<IntPtr> GetWindowHandleOnUIThread(IntPtr handle)
        {
            // A configured control takes precedence over the handle argument. Its Handle is read
            // on the control's own thread because WinForms does not allow reading it from another
            // thread.
            if (_control != null)
            {
                if (_control.InvokeRequired)
                {
                    // Invoke runs the delegate synchronously on the control's thread and returns
                    // its result boxed, which is then unboxed to IntPtr.
                    return (IntPtr)_control.Invoke(new Func<IntPtr>(() =>
                    {
                        return _control.Handle;
                    }));
                }
                else
                {
                    return _control.Handle;
                }
            }

            return handle;
        }

        /// <summary>
        /// Acquire Token silently from cache
        /// </summary>
        /// <param name="userId">User name of the account</param>
        public async Task<AuthResult> AcquireTokenAsync(IntPtr handle, string userId, bool allowUserSelection, bool forceRefresh = false)
        {
            // Cached accounts are matched by user name without regard to case; if none matches,
            // account stays null and the silent call is made without one.
            var accounts = await _msalClientApp.GetAccountsAsync();

            Microsoft.Identity.Client.AuthenticationResult result = null;
            IAccount account = null;

            try
            {
                if (!String.IsNullOrEmpty(userId))
                {
                    account = accounts.Where(x => x.Username.Equals(userId, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                }
                else
                {
                   // With no user name, forceRefresh becomes true. The same variable is later
                   // passed as forceLogin, so an empty userId that ends up needing UI asks for
                   // ForceLogin.
                   forceRefresh = true;
                }

                // WithForceRefresh(true) bypasses cached access tokens and goes to the token
                // endpoint, still without showing UI.
                result = await _msalClientApp
                    .AcquireTokenSilent(_scopes, account)
                    .WithForceRefresh(forceRefresh)
                    .ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                // A MsalUiRequiredException happened on AcquireTokenSilent.
                // This indicates you need to call AcquireTokenInteractive to acquire a token

                try
                {
                    // Example: userId matches no cached account, so MSAL reports that UI is
                    // required, and an interactive sign-in runs with the caller's
                    // allowUserSelection.
                    return await AcquireTokenInteractiveWithAzureADAsync(handle, forceRefresh, allowUserSelection);
                }
                catch (MsalException ex) when (ex.ErrorCode == MsalError.AuthenticationCanceledError)
                { 

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // result is null only after a cancelled interactive sign-in; that case becomes an
            // unauthenticated AuthResult instead of an exception.
            if (result != null)
            {
                return BuildAuthResult(result);
            }
            else
            {
                return new AuthResult() { IsAuthenticated = false };
            }
        }

        /// <summary>
        /// Acquire Token
        /// </summary>
        /// <param name="userId">User name of the account</param>
        public async Task<AuthResult> AcquireTokenInteractiveAsync(IntPtr handle, string userId)
        {
            var accounts = await _msalClientApp.GetAccountsAsync();

            AuthResult result = null;

            try
            {
                bool forceRefresh = false;

                // Always prompts with forceLogin off and account selection on.
                result = await AcquireTokenInteractiveWithAzureADAsync(handle, forceRefresh, true);
            }
            catch (MsalClientException ex)
            {
                // Only a cancelled sign-in is absorbed. Then result stays null and the caller
                // receives null, not an AuthResult with IsAuthenticated false.
                if (ex.ErrorCode != MsalError.AuthenticationCanceledError)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            return result;
        }

        /// <summary>
        /// Removes an account from MSAL.NET cache
        /// </summary>
        /// <param name="userId">User name of the account to remove</param>
        public async Task RemoveAccountFromTokenCache(string userId)
        {
            // Get the account
            var accounts = await _msalClientApp.GetAccountsAsync();
            // Matches the user name with case-sensitive ordinal ==, unlike the case-insensitive
            // lookup in AcquireTokenAsync. If no account matches, nothing is removed.
            var account = accounts.FirstOrDefault(a => a.Username == userId);
            if (account != null)
            {
                await _msalClientApp.RemoveAsync(account);
            }
        }

        /// <summary>
        /// Builds the authentication result from the Microsoft.Identity.Client.AuthenticationResult we get back from MSAL.NET
        /// </summary>
        private AuthResult BuildAuthResult(Microsoft.Identity.Client.AuthenticationResult result)
        {
            // A null MSAL result maps to an unauthenticated AuthResult with every other field left
            // at its default.
            if (result == null)
            {
                return new AuthResult()
                {
                    IsAuthenticated = false
                };
            }

            // UserId is empty when MSAL returns no account. UtcDateTime turns back into a
            // DateTimeOffset with zero offset, so an expiry of 10:00 +02:00 is stored as 08:00
            // +00:00, the same instant.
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
        /// Starts from SelectAccount and tests the flags in the order ForceLogin, Consent,
        /// NoPrompt, Never, Create; each match overwrites the previous choice, so the last matching
        /// test decides.
        /// </summary>
        private Prompt SelectPromptOptions(PromptOptions promptOptions)
        {
            Prompt prompt = Prompt.SelectAccount;

            if ((promptOptions & PromptOptions.ForceLogin) == PromptOptions.ForceLogin)
            {
                prompt = Prompt.ForceLogin;
            }
            if ((promptOptions & PromptOptions.Consent) == PromptOptions.Consent)
            {
                prompt = Prompt.Consent;
            }
            if ((promptOptions & PromptOptions.NoPrompt) == PromptOptions.NoPrompt)
            {
                prompt = Prompt.NoPrompt;
            }
            if ((promptOptions & PromptOptions.Never) == PromptOptions.Never)
            {
                prompt = Prompt.Never;
            }
            if ((promptOptions & PromptOptions.Create) == PromptOptions.Create)
            {
                prompt = Prompt.Create;
            }

            return prompt;
        }

        /// <summary>
        /// A file is loaded only when both the path and the password are non-empty. A thumbprint
        /// match then replaces it, searching CurrentUser before LocalMachine.
        /// </summary>
        private X509Certificate2 LoadCertificate(string thumbprint, string pathToCert, string password)
        {
            X509Certificate2 cert = null;

            try
            {
                if (!String.IsNullOrEmpty(pathToCert) && !String.IsNullOrEmpty(password))
                {
                    // EphemeralKeySet keeps the private key in memory instead of persisting it to
                    // a key store.
                    cert = new X509Certificate2(pathToCert, password, X509KeyStorageFlags.EphemeralKeySet);
                }

                if (!String.IsNullOrEmpty(thumbprint))
                {
                    using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                    {
                        store.Open(OpenFlags.ReadOnly);
                        // With validOnly set to true, only certificates that pass chain validation
                        // are returned, so an expired or untrusted match counts as not found.
                        X509Certificate2Collection col = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);
                        if (col.Count > 0)
                        {
                            cert = col[0];
                        }
                    }
                    // LocalMachine is searched only when nothing has been found yet; a certificate
                    // already loaded from file also skips this search.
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

            // Any failure is swallowed, and the caller gets null or whatever certificate was
            // assigned before the error.
            return cert;
        }

        /// <summary>
        /// Log file in the application base directory, shared by all instances.
        /// </summary>
        static string logFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");

        /// <summary>
        /// The signature matches MSAL's LogCallback delegate. The containsPII flag is written into
        /// the line and does not filter anything.
        /// </summary>
        public static void LogMSAL(LogLevel level, string message, bool containsPII)
        {
            Log($"{nameof(LogMSAL)} Level: {level} Contains PII: {containsPII} Message: {message}");
        }

        private static void Log(string message)
        {
            // Opens the file, appends one line and closes it on each call; each line is stamped
            // with local time in the current culture's format.
            using (StreamWriter sw = File.AppendText(logFileName))
            {
                sw.WriteLine(DateTime.Now.ToString() + "   " + message);
            }
        }

    }
}

/*
 * Implements the HTTP side of an OAuth 2.0 / OpenID Connect style sign-in server: direct password
 * login, the authorize and login pair that mints one-time authorization codes, a token endpoint,
 * refresh-token revocation, logout, password reset, and the discovery and JWKS documents. Requests
 * share state only through the injected stores. Authorize saves the original request under its
 * state value, Login reads it back by that state to build a code, and Token looks up the code and
 * removes it after a successful exchange. Each login creates a fresh session id that is written
 * into the cookie, the OP session store, codes and tokens, so Logout can revoke everything tied to
 * that id. Most endpoints first ask the store checker and return its result when it is non-null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Security;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Aldator.Modules.WebService.Api.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Swashbuckle.AspNetCore.Annotations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Aldator.Modules.WebService.ServiceLayer;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;
using Aldator.Modules.WebService.Api.Models;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Aldator.Modules.WebService.Api.Services;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Microsoft.Extensions.FileProviders;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Microsoft.AspNetCore.WebUtilities;

namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// Every action route is relative to "auth", so for example the token endpoint is POST
    /// auth/token.
    /// </summary>
    [Route("auth")]
    public class AuthController : Controller
    {
        /// <summary>
        /// Only the discovery endpoint reads this, to get the issuer string.
        /// </summary>
        private readonly IConfiguration _config;
        private readonly IJwtService _jwtService;
        private readonly IRefreshTokenStore _refreshTokenStore;
        /// <summary>
        /// Authorization codes are written by Authorize (cookie path) and Login, then read and
        /// removed by Token.
        /// </summary>
        private readonly IAuthorizationCodeStore _authorizationCodeStore;
        /// <summary>
        /// Holds each pending authorization request as a Base64 string keyed by its state value;
        /// Authorize writes it and Login reads it.
        /// </summary>
        private readonly IAuthRequestStore _authRequestStore;
        private readonly IStoreCheckerService _storeCheckerService;
        private readonly IRsaKeyService _rsaService;
        /// <summary>
        /// Server-side record of login sessions keyed by session id; Logout reads its front-channel
        /// logout URIs before removing it.
        /// </summary>
        private readonly IOpSessionStore _opSessionStore;
        private readonly ILogger<AuthController> _logger;
        private readonly SignInManager<AldatorUser> _signInManager;
        private readonly UserManager<AldatorUser> _userManager;
        private readonly IIdentityClients _identityClients;

        /// <summary>
        /// Assigns each injected dependency to its field and does no other work.
        /// </summary>
        public AuthController(
            IConfiguration config,
            SignInManager<AldatorUser> signInManager,
            UserManager<AldatorUser> userManager,
            IJwtService jwtService,
            IRefreshTokenStore refreshTokenStore,
            IAuthorizationCodeStore authorizationCodeStore,
            IAuthRequestStore authRequestStore,
            IStoreCheckerService storeCheckerService,
            IIdentityClients identityClients,
            IRsaKeyService rsaService,
            IOpSessionStore opSessionStore,
            ILogger<AuthController> logger)
        {
            _config = config;
            _signInManager = signInManager;
            _userManager = userManager;
            _jwtService = jwtService;
            _refreshTokenStore = refreshTokenStore;
            _authorizationCodeStore = authorizationCodeStore;
            _authRequestStore = authRequestStore;
            _storeCheckerService = storeCheckerService;
            _identityClients = identityClients;
            _rsaService = rsaService;
            _opSessionStore = opSessionStore;
            _logger = logger;
        }

        /// <summary>
        /// Checks a username and password and, on success, starts a cookie session and returns an
        /// access token and refresh token in the response body, with no authorization code or id
        /// token involved.
        /// </summary>
        [HttpPost("loginpwd")]
        [SwaggerOperation("loginpwd")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        [SwaggerResponse(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status401Unauthorized)]
        public async Task<IActionResult> LoginWithPassword([FromBody] LoginRequest request)
        {
            // Model validation errors return 400 with the ModelState details before the store or
            // any user is touched.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // A non-null result from the store checker is returned unchanged; null means the store
            // is usable and the login continues.
            IActionResult storeCheckResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (storeCheckResult != null)
            {
                return storeCheckResult;
            }

            var user = await _userManager.FindByNameAsync(request.Username);
            if (user == null)
            {
                return BadRequest("User " + request.Username + " was not found.");
            }

            // lockoutOnFailure: true makes each wrong password count toward lockout. Failure
            // results are checked in order: locked out and not allowed both give 403, and anything
            // else gives 401.
            var result = await _signInManager.CheckPasswordSignInAsync(user, request.Password, lockoutOnFailure: true);
            if (!result.Succeeded)
            {
                if (result.IsLockedOut)
                    return StatusCode(StatusCodes.Status403Forbidden, "Account is locked out.");
                if (result.IsNotAllowed)
                    return StatusCode(StatusCodes.Status403Forbidden, "Sign-in not allowed.");

                return Unauthorized("Invalid username or password.");
            }

            // The client is resolved from the current request context and may be null, so later
            // reads use ?. and the lifetime falls back to a default.
            var registeredClient = AuthSchemes.GetIdentityClient(HttpContext, _identityClients);
     
            // One timestamp is taken here and reused for the cookie expiry, the OP session and
            // both tokens, so they all report the same auth time.
            var authTimeUtc = DateTime.UtcNow;
            var roles = await _userManager.GetRolesAsync(user);
            // Format "N" gives 32 hex digits with no hyphens. This value becomes the session id
            // that later links the cookie, the OP session and the tokens.
            var sessionId = Guid.NewGuid().ToString("N");

            List<Claim> claims = _jwtService.CreateClaimsForOPSessionCookie(request.Username, request.Username, roles, sessionId, authTimeUtc);
            var stamp = await _userManager.GetSecurityStampAsync(user);
            var stampValue = stamp;
            var stampClaimType = _userManager.Options.ClaimsIdentity.SecurityStampClaimType;
            // Adds the user's security stamp under the claim type configured in Identity options,
            // storing an empty string when the user has no stamp.
            claims.Add(new Claim(stampClaimType, stampValue ?? string.Empty));

            var cookieSchemeIdentity = new ClaimsIdentity(claims, AuthSchemes.GetCookieScheme(HttpContext));
            ClaimsPrincipal cookiePrincipal = new ClaimsPrincipal(cookieSchemeIdentity);
            int? absoluteRefreshTokenLifetimeSec = registeredClient?.AbsoluteRefreshTokenLifetime;
            // A missing, zero or negative client lifetime falls back to 86400 seconds (24 hours).
            if (!absoluteRefreshTokenLifetimeSec.HasValue || absoluteRefreshTokenLifetimeSec <= 0)
            {
                absoluteRefreshTokenLifetimeSec = 86400; // fallback to 24 hours
            }
            // Example: with a lifetime of 3600 the cookie expires at auth time plus 3540 seconds,
            // while the OP session below is kept for the full 3600. With the 86400 fallback the
            // cookie lasts 86340 seconds.
            await HttpContext.SignInAsync(AuthSchemes.GetCookieScheme(HttpContext), cookiePrincipal,
            new AuthenticationProperties
            {
                IsPersistent = false,  // session cookie (cleared when browser closes)
                ExpiresUtc = authTimeUtc.AddSeconds(
                Convert.ToDouble(absoluteRefreshTokenLifetimeSec) - 60) // 1 min before refresh token expiration
            });

            // Track the federated session at OP, as server-wide store
            await _opSessionStore.AddOrUpdateSessionAsync(
            sessionId,
            request.Username,
            authTimeUtc,
            TimeSpan.FromSeconds(Convert.ToDouble(absoluteRefreshTokenLifetimeSec)),
            null); // no front-channel logout URI


            // The scope list is fixed, and only Administrator role members also get api.admin.
            // Unlike Login, this list has no openid, and this endpoint returns no id token.
            var scopes = new List<string> { "email", "profile", "offline_access", "api.read", "api.write" };
            if (await _userManager.IsInRoleAsync(user, "Administrator"))
            {
                scopes.Add("api.admin");
            }

            // The access token and refresh token both carry the same session id and auth time, so
            // a later logout by session id revokes this refresh token. The display name falls back
            // to the email when UserName is null.
            var (accessToken, expiresSec) = _jwtService.GenerateAccessToken(request.Username, user.UserName ?? user.Email!, roles, scopes.ToArray(), sessionId, authTimeUtc, registeredClient?.ClientId);
            var rt = await _refreshTokenStore.GenerateRefreshTokenAsync(request.Username, user.UserName ?? user.Email!, registeredClient?.ClientId, roles, scopes.ToArray(), sessionId, authTimeUtc);

            return Ok(new
            {
                access_token = accessToken,
                token_type = "Bearer",
                expires_in = expiresSec,
                refresh_token = rt.Token
            });
        }

        /// <summary>
        /// Starts an authorization request. If the browser already has a cookie session with a
        /// session id, it mints a code and redirects back at once. Otherwise it stores the request
        /// under its state and sends the user to a login form.
        /// </summary>
        [HttpGet("authorize")]
        [SwaggerResponse(StatusCodes.Status302Found)]
        [SwaggerResponse(StatusCodes.Status400BadRequest)]
        [SwaggerOperation("Authorize")]
        public async Task<IActionResult> Authorize([FromQuery(Name = "client_id")] string clientId, [FromQuery(Name = "redirect_uri")] string redirectUri, [FromQuery(Name = "response_type")] string responseType, [FromQuery] string scope, [FromQuery] string state, [FromQuery(Name = "code_challenge")] string codeChallenge, [FromQuery(Name = "code_challenge_method")] string codeChallengeMethod, [FromQuery] string nonce)
        {
            // When the store is not loaded, the browser is sent to the client's login page with
            // errorCode 503 for LoadFailed and 502 for any other status. Example:
            // "<redirect_uri>/" becomes "<redirect_uri>/login?errorCode=503", and the slash is
            // added when missing.
            var storeCheckRes = _storeCheckerService.GetStoreStatus();
            if (storeCheckRes != StoreStatusResult.Loaded)
            {
                int errorCode = storeCheckRes == StoreStatusResult.LoadFailed ? 503 : 502;
                var relativeUrl = redirectUri.EndsWith("/") ? "login?errorCode=" : "/login?errorCode=";
                var redirectionUrl = $"{redirectUri}{relativeUrl}{errorCode}";
                return Redirect(redirectionUrl);
            }

            // The client must be registered, and its stored ClientId must equal the requested one
            // exactly.
            var registeredClient = _identityClients.Get(clientId);
            if (registeredClient == null || clientId != registeredClient.ClientId)
            {
                return BadRequest("Invalid clientId");
            }

            // The redirect_uri must pass the helper's check against the client's registered
            // redirect URIs before anything is stored or any redirect goes to it.
            if (!Utilities.IsValidPostLogoutRedirect(registeredClient.RedirectUris, redirectUri))
            {
                return BadRequest(new { error = "invalid_request", error_description = "redirect_uri is not registered for this client." });
            }

            // response_type is space-separated. For example "code id_token" splits into two
            // entries and counts as the code flow, while a null value gives an empty array and
            // does not.
            var requestedResponseTypes = responseType?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
            var sendingCodeForExchange = requestedResponseTypes.Contains("code", StringComparer.Ordinal);
            // An absent method defaults to "plain", and the value is upper-cased so "s256" is
            // stored and compared as "S256".
            var normalizedCodeChallengeMethod = (codeChallengeMethod ?? "plain").ToUpperInvariant();
            // These checks apply only to clients flagged RequirePkce, in this order: code flow
            // required, then S256 when the client demands it, then a well-formed challenge.
            if (registeredClient.RequirePkce)
            {
                if (!sendingCodeForExchange)
                {
                    return BadRequest(new
                    {
                        error = "unsupported_response_type",
                        error_description = "This client requires authorization code flow with PKCE."
                    });
                }

                if (registeredClient.RequireS256 && normalizedCodeChallengeMethod != "S256")
                {
                    return BadRequest(new
                    {
                        error = "unsupported_code_challenge_method",
                        error_description = "Only S256 is allowed."
                    });
                }

                if (string.IsNullOrEmpty(codeChallenge) || !PkceHelper.IsValidCodeChallenge(codeChallenge))
                {
                    return BadRequest(new
                    {
                        error = "invalid_request",
                        error_description = "code_challenge is required and must be a valid Base64url string (43–128 chars)."
                    });
                }
            }

            // When the client has an external login form URI, every login path below redirects
            // there with the state. When it has none, the local Login view is rendered.
            var useRedirectToLoginForm = registeredClient.InternalLoginFormUri;
            var authRequest = new AuthorizationRequest
            {
                ClientId = clientId,
                RedirectUri = redirectUri,
                Scope = scope,
                State = state,
                CodeChallenge = codeChallenge,
                CodeChallengeMethod = normalizedCodeChallengeMethod,
                Nonce = nonce
            };

            // The request is stored as Base64 of its UTF-8 JSON, keyed by state. Login reverses
            // exactly this encoding, so the two must change together.
            var json = JsonSerializer.Serialize(authRequest);
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            await _authRequestStore.SaveAsBase64StringAsync(authRequest.State, encoded);
            var cookieScheme = AuthSchemes.GetCookieScheme(HttpContext);
            // Looks for an existing cookie session so that a user already signed in skips the
            // login form.
            AuthenticateResult auth = await HttpContext.AuthenticateAsync(cookieScheme);

            if (auth.Succeeded && auth.Principal?.Identity?.IsAuthenticated is true)
            {
                var principal = auth.Principal;
                var sid = principal.FindFirst("sid")?.Value;
                // Only sessions that carry a sid claim are reused; a cookie without one falls
                // through to the login form below.
                if (!string.IsNullOrEmpty(sid))
                {
                    string? resolvedEmail = null;

                    // Try to resolve from 'emails' claim (JSON-serialized array)
                    var emailsClaimRaw = principal.FindFirst("emails")?.Value;
                    // The emails claim is expected to be a JSON array, and the first non-blank
                    // entry is used. Example: ["", "a@b"] gives "a@b". A parse failure is logged
                    // and resolution falls through to the other claims.
                    if (!string.IsNullOrWhiteSpace(emailsClaimRaw))
                    {
                        try
                        {
                            var emails = JsonSerializer.Deserialize<string[]>(emailsClaimRaw);
                            resolvedEmail = emails?.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e));
                        }
                        catch (JsonException ex)
                        {
                            _logger.LogError(ex, "Failed to parse 'emails' claim (as JSON): {ClaimValue}", emailsClaimRaw);
                        }
                    }

                    // Fallback to other identity claims
                    if (resolvedEmail == null)
                    {
                        // The fallback order is sub, then NameIdentifier, then Name, and the first
                        // one present wins.
                        resolvedEmail = principal.FindFirstValue("sub")
                            ?? principal.FindFirstValue(ClaimTypes.NameIdentifier)
                            ?? principal.FindFirstValue(ClaimTypes.Name);
                    }

                    // Abort if still null
                    if (string.IsNullOrEmpty(resolvedEmail))
                    {
                        _logger.LogError("No suitable user id claim found for principal {Name}", principal.Identity?.Name);

                        // With no usable subject, the user is treated as not signed in and sent to
                        // the same login form as the code at the end of this method.
                        if (!string.IsNullOrEmpty(useRedirectToLoginForm))
                        {
                            return Redirect($"{useRedirectToLoginForm}?state={state}");
                        }

                        var viewModel = new LoginViewModel
                        {
                            Username = string.Empty,
                            Password = string.Empty,
                            RedirectUri = redirectUri,
                            State = state
                        };
                        return View("Login", viewModel);
                    }

                    // Mint authz code with resolved subject
                    var code = Guid.NewGuid().ToString("N");
                    // The code is 32 hex digits. It binds the resolved subject to the client,
                    // redirect URI, PKCE challenge, nonce and the existing cookie session id, and
                    // Token checks these values at exchange.
                    _authorizationCodeStore.Save(code, new AuthorizationCode
                    {
                        UserId = resolvedEmail!,
                        ClientId = clientId,
                        Scope = scope,
                        CodeChallenge = codeChallenge,
                        CodeChallengeMethod = normalizedCodeChallengeMethod,
                        RedirectUri = redirectUri,
                        Nonce = nonce,
                        SessionId = sid
                    });


                    // The code and state are returned in the URL fragment after "#", not in the
                    // query string, so the client must read them from the fragment.
                    var returnUrl = $"{authRequest.RedirectUri}#code={code}&state={authRequest.State}";
                    return Redirect(returnUrl);
                }
            }


            // Reached when there is no authenticated cookie session or the session has no sid
            // claim.
            if (!string.IsNullOrEmpty(useRedirectToLoginForm))
            {
                return Redirect($"{useRedirectToLoginForm}?state={state}");
            }

            // If no login URI, show the local login form
            var vm = new LoginViewModel
            {
                Username = string.Empty,
                Password = string.Empty,
                RedirectUri = redirectUri,
                State = state
            };
            return View("Login", vm); // Show login view
        }


        /// <summary>
        /// Handles the local login form post. It checks the password, starts a cookie and OP
        /// session, loads the authorization request saved by Authorize under the posted state, and
        /// redirects to the client with a new code.
        /// </summary>
        [HttpPost("login")]
        [SwaggerOperation("login")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        public async Task<IActionResult> Login(LoginViewModel model)
        {
            IActionResult storeCheckResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (storeCheckResult != null)
            {
                return storeCheckResult;
            }

            // Whether errors redirect or return 400 depends on the client resolved from the
            // request context, not on the client in the saved request.
            var registeredClient = AuthSchemes.GetIdentityClient(HttpContext, _identityClients);
            var internalLoginURI = registeredClient?.InternalLoginFormUri;
            var useRedirectToLoginForm = !string.IsNullOrEmpty(internalLoginURI);
            if (string.IsNullOrWhiteSpace(model.State))
            {
                // Example: with form URI "<form>" and state "s1", this redirects to
                // "<form>?state=s1&status=BadRequest&error=Missing or expired state.". Without a
                // form URI it returns 400 with the message.
                return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=BadRequest&error=Missing or expired state.", "Missing or expired state.");
            }

            var user = await _userManager.FindByNameAsync(model.Username);
            if (user == null)
            {
                return ReturnHandler(useRedirectToLoginForm, $"{internalLoginURI}?state={model.State}&status=Unauthorized&error=User {model.Username} was not found.", "User " + model.Username + " was not found");
            }

            // Failure handling mirrors LoginWithPassword: locked out and not allowed report
            // Forbid, and anything else reports Unauthorized.
            var result = await _signInManager.CheckPasswordSignInAsync(user, model.Password, lockoutOnFailure: true);
            if (!result.Succeeded)
            {
                if (result.IsLockedOut)
                    return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=Forbid&error=Account is locked out.", "Account is locked out.");
                if (result.IsNotAllowed)
                    return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=Forbid&error=Sign-in not allowed.", "Sign-in not allowed.");

                return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=Unauthorized&error=Invalid username or password.", "Invalid username or password.");
            }


            var authTimeUtc = DateTime.UtcNow;
            var roles = await _userManager.GetRolesAsync(user);

            var sessionId = Guid.NewGuid().ToString("N");

            // The cookie claims carry the new session id and auth time. Token and Logout later
            // find the session by this sid claim.
            List<Claim> claims = _jwtService.CreateClaimsForOPSessionCookie(model.Username, user.UserName!, roles, sessionId, authTimeUtc);
            var stamp = await _userManager.GetSecurityStampAsync(user);
            var stampValue = stamp;
            var stampClaimType = _userManager.Options.ClaimsIdentity.SecurityStampClaimType;
            claims.Add(new Claim(stampClaimType, stampValue ?? string.Empty));

            var cookieSchemeIdentity = new ClaimsIdentity(claims, AuthSchemes.GetCookieScheme(HttpContext));
            ClaimsPrincipal cookiePrincipal = new ClaimsPrincipal(cookieSchemeIdentity);
            int? absoluteRefreshTokenLifetimeSec = registeredClient?.AbsoluteRefreshTokenLifetime;
            if (!absoluteRefreshTokenLifetimeSec.HasValue || absoluteRefreshTokenLifetimeSec <= 0)
            {
                absoluteRefreshTokenLifetimeSec = 86400; // fallback to 24 hours
            }
            // The cookie and OP session are created before the saved request is loaded. If the
            // state lookup below then fails, the browser stays signed in, and the next Authorize
            // call takes the cookie path. The OP session is keyed to the user's email here, not
            // the username.
            await HttpContext.SignInAsync(AuthSchemes.GetCookieScheme(HttpContext), cookiePrincipal,
            new AuthenticationProperties
            {
                IsPersistent = false,  // session cookie (cleared when browser closes)
                ExpiresUtc = authTimeUtc.AddSeconds(
                Convert.ToDouble(absoluteRefreshTokenLifetimeSec) - 60) // 1 min before refresh token expiration
            });

            // Track the federated session at OP, as server-wide store
            await _opSessionStore.AddOrUpdateSessionAsync(
            sessionId,
            user.Email!,
            authTimeUtc,
            TimeSpan.FromSeconds(Convert.ToDouble(absoluteRefreshTokenLifetimeSec)),
            null); // no front-channel logout URI

            // Reads the request that Authorize stored under this state. An empty or whitespace
            // result is reported as missing or expired.
            var reqStateString = await _authRequestStore.GetAsBase64StringAsync(model.State);
            if (string.IsNullOrWhiteSpace(reqStateString))
            {
                return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=BadRequest&error=Missing or expired state.", "Missing or expired state.");
            }

            AuthorizationRequest authRequest;
            try
            {
                // Reverses Authorize's encoding: invalid Base64 throws FormatException, invalid
                // JSON throws JsonException, and the JSON literal null deserializes to null. Each
                // case gets its own error.
                var json = Convert.FromBase64String(reqStateString);
                var queryString = Encoding.UTF8.GetString(json);
                authRequest = JsonSerializer.Deserialize<AuthorizationRequest>(queryString);
                if (authRequest == null)
                {
                    return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=BadRequest&error=Authorization request expired.", "Authorization request expired");
                }
            }
            catch (FormatException)
            {
                return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=BadRequest&error=Invalid state format.", "Invalid state format.");
            }
            catch (System.Text.Json.JsonException)
            {
                return ReturnHandler(useRedirectToLoginForm, internalLoginURI + "?state=" + model.State + "&status=BadRequest&error=Invalid state payload.", "Invalid state payload.");
            }

            var scopes = new List<string> { "openid", "email", "profile", "offline_access", "api.read", "api.write" };
            if (await _userManager.IsInRoleAsync(user, "Administrator"))
            {
                scopes.Add("api.admin");
            }

            // Mint authz code with resolved subject
            var code = Guid.NewGuid().ToString("N");
            // The code takes client, scope, redirect URI, PKCE challenge and nonce from the saved
            // request, not from the form post. Its subject is the user's email, and it carries
            // this login's session id and auth time.
            _authorizationCodeStore.Save(code, new AuthorizationCode
            {
                UserId = user.Email!,
                ClientId = authRequest.ClientId,
                Scope = authRequest.Scope,
                CodeChallenge = authRequest.CodeChallenge,
                CodeChallengeMethod = authRequest.CodeChallengeMethod,
                RedirectUri = authRequest.RedirectUri,
                Nonce = authRequest.Nonce,
                SessionId = sessionId,
                AuthTimeUtc = authTimeUtc
            });

            // The state echoed back comes from the saved request, so the client can match it to
            // the request it started.
            var returnUrl = $"{authRequest.RedirectUri}#code={code}&state={authRequest.State}";
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Sends errors in one of two shapes: a redirect to the external login form with status and
        /// error in the query string, or a plain 400 with the message.
        /// </summary>
        private ActionResult ReturnHandler(bool useRedirect, string redirectUrlWithParams, string errorMessage)
        {
            if (useRedirect)
                return Redirect(redirectUrlWithParams);
            else
                return BadRequest(errorMessage);
        }

        /// <summary>
        /// Exchanges an authorization code or a refresh token for new tokens. The grant type
        /// selects the branch, and any other value is rejected as unsupported.
        /// </summary>
        [HttpPost("token")]
        [Consumes("application/x-www-form-urlencoded")]
        [SwaggerOperation("token")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        [SwaggerResponse(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status401Unauthorized)]
        public async Task<IActionResult> Token([FromForm] TokenRequest request)
        {
            IActionResult storeCheckResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (storeCheckResult != null)
            {
                return storeCheckResult;
            }

            List<string> roles = new();
            string? idToken;

            // The authorization code branch returns an access token, id token, new refresh token
            // and auto-login token, and the code is removed only after all of them are built.
            if (request.GrantType == "authorization_code")
            {
                var registeredClient = _identityClients.Get(request.ClientId);

                // A null lookup covers both unknown and expired codes, and both give
                // invalid_grant.
                var codeInfo = _authorizationCodeStore.Get(request.Code);
                if (codeInfo == null)
                {
                    return BadRequest(new { error = "invalid_grant", error_description = "Invalid or expired authorization code." });
                }

                // client_id and redirect_uri must match the values saved with the code exactly,
                // using ordinal comparison that is case-sensitive.
                if (!string.Equals(codeInfo.ClientId, request.ClientId, StringComparison.Ordinal))
                {
                    return BadRequest(new { error = "invalid_grant", error_description = "client_id mismatch." });
                }

                if (!string.Equals(codeInfo.RedirectUri, request.RedirectUri, StringComparison.Ordinal))
                {
                    return BadRequest(new { error = "invalid_request", error_description = "redirectUri mismatch." });
                }

                // Every exchange needs a stored challenge and a verifier the helper accepts for
                // the stored method, even for clients not flagged RequirePkce. A code saved
                // without a challenge can never be exchanged.
                if (string.IsNullOrEmpty(codeInfo.CodeChallenge) ||
                !PkceHelper.Validate(request.CodeVerifier, codeInfo.CodeChallenge, codeInfo.CodeChallengeMethod))
                {
                    return BadRequest(new { error = "invalid_grant", error_description = "PKCE validation failed." });
                }

                // The code's UserId may be a user name or an email, depending on how the code was
                // minted, so the lookup tries by name first and then by email.
                var user = await _userManager.FindByNameAsync(codeInfo.UserId) ?? await _userManager.FindByEmailAsync(codeInfo.UserId);
                if (user != null)
                {
                    roles = (List<string>)await _userManager.GetRolesAsync(user);
                }
                else
                {
                    return BadRequest(new { error = "invalid_user", error_description = "The user was not found." });
                }

                var sessionId = codeInfo.SessionId; 
                // Scopes come from the code's space-separated Scope string. For example "openid
                // api.read" becomes two entries, and these go into the access token and refresh
                // token.
                var scopes = codeInfo.Scope.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).ToList();
                _logger.LogInformation("/auth/token[refresh_token](6a.) userId: {user}, authTimeUtc={Time:o}, Kind={Kind}", codeInfo.UserId, codeInfo.AuthTimeUtc, codeInfo.AuthTimeUtc.Kind);
               // The code's UserId is used as both subject and name. The code's auth time and
               // nonce carry into the tokens, so the id token echoes the nonce sent to Authorize.
               var (accessToken, expiresSec) = _jwtService.GenerateAccessToken(codeInfo.UserId, codeInfo.UserId, roles, scopes.ToArray(), sessionId, codeInfo.AuthTimeUtc, codeInfo.ClientId);
                idToken = _jwtService.GenerateIdToken(codeInfo.UserId, codeInfo.ClientId, codeInfo.UserId, sessionId, codeInfo.AuthTimeUtc, codeInfo.Nonce);

                // Mint a NEW refresh token (family/lineage starts here)
                var rt = await _refreshTokenStore.GenerateRefreshTokenAsync(user.Email, user.UserName, request.ClientId, roles, scopes.ToArray(), sessionId, codeInfo.AuthTimeUtc);

                // Builds a small JSON object with sub and iss and returns it Base64-encoded as
                // autoLoginToken.
                var crToken = new
                {
                    sub = codeInfo.UserId,
                    iss = "issuer.example"
                };
                var serializedToken = JsonSerializer.Serialize(crToken);
                var autoLoginToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(serializedToken));
             

                // Lifetimes are measured from the refresh token's creation time and clamped at
                // zero. Example: created at 10:00 and expiring at 11:00 gives 3600.
                int expiresInSeconds = (int)Math.Max(0, (rt.ExpiresAtUtc - rt.CreatedAtUtc).TotalSeconds);
                int absoluteLifetimeSeconds = (int)Math.Max(0, (rt.AbsoluteExpiresAtUtc - rt.CreatedAtUtc).TotalSeconds);

                // Removal happens only on this success path, after every token has been built.
                _authorizationCodeStore.Remove(request.Code);

                return Ok(new
                {
                    access_token = accessToken,
                    id_token = idToken,
                    token_type = "Bearer",
                    expires_in = expiresSec,
                    refresh_token = rt.Token,
                    autoLoginToken,
                    rt_expires_in = expiresInSeconds,
                    rt_absolute_lifetime = absoluteLifetimeSeconds
                });
            }

            // The refresh token branch validates the presented token, rotates it and issues a new
            // access token, but no id token.
            if (request.GrantType == "refresh_token")
            {
                // Validate and rotate with reuse-detection + absolute lifetime + family cascade
                var stored = await _refreshTokenStore.ValidateAndGetIfNotRevokedAsync(request.RefreshToken);
                // A token that is unknown, invalid or already revoked gives invalid_grant.
                if (stored == null)
                    return BadRequest(new { error = "invalid_grant" });

                var sessionId = stored.SessionId;
                // Rotation replaces the presented token with newRt. When rotation refuses, the
                // store's error text is returned with 401.
                var (ok, newRt, err) = await _refreshTokenStore.RotateAsync(request.RefreshToken, stored.UserId, stored.ClientId);
                if (!ok)
                    return Unauthorized(new { error = err });


                _logger.LogInformation("/auth/token[refresh_token](3) userId: {user}, authTimeUtc={Time:o}, Kind={Kind}", stored.UserId, stored.AuthTimeUtc, stored.AuthTimeUtc.Kind);
                // Roles and scopes are copied from the stored token, not reloaded from the user
                // store, so role changes appear only after a new login.
                var (accessToken, expiresSec) = _jwtService.GenerateAccessToken(stored.UserId, stored.UserId, stored.Roles, stored.Scopes, sessionId, stored.AuthTimeUtc, stored.ClientId);

                int expiresInSeconds = (int)Math.Max(0, (newRt.ExpiresAtUtc - newRt.CreatedAtUtc).TotalSeconds);
                int absoluteLifetimeSeconds = (int)Math.Max(0, (newRt.AbsoluteExpiresAtUtc - newRt.CreatedAtUtc).TotalSeconds);

                return Ok(new
                {
                    access_token = accessToken,
                    token_type = "Bearer",
                    expires_in = expiresSec,
                    refresh_token = newRt.Token,
                    // Optional extra metadata (safe for clients that ignore unknown fields)
                    rt_expires_in = expiresInSeconds,
                    rt_absolute_lifetime = absoluteLifetimeSeconds
                });
            }

            // Reached for any grant_type other than authorization_code and refresh_token.
            return BadRequest(new { error = "unsupported_grant_type" });
        }

        /// <summary>
        /// Revokes a refresh token for the signed-in cookie user. After the store check and
        /// authentication it always answers 200, so the response does not reveal whether anything
        /// was revoked.
        /// </summary>
        [HttpPost("revoke")]
        [Consumes("application/x-www-form-urlencoded")]
        [SwaggerOperation("Revoke")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        public async Task<IActionResult> Revoke([FromForm] string token, [FromForm(Name = "token_type_hint")] string? hint)
        {
            IActionResult storeCheckResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (storeCheckResult != null)
            {
                return storeCheckResult;
            }
            var registeredClient = AuthSchemes.GetIdentityClient(HttpContext, _identityClients);
            // Only a caller with an authenticated cookie session can revoke; anyone else gets 401
            // invalid_client.
            var auth = await HttpContext.AuthenticateAsync(AuthSchemes.GetCookieScheme(HttpContext));
            if (!auth.Succeeded || auth.Principal?.Identity?.IsAuthenticated != true)
            {
                return Unauthorized(new
                {
                    error = "invalid_client",
                    error_description = "The user is not authenticated."
                });
            }

            var currentPrincipal = auth.Principal;
            string? retrievedUserId = currentPrincipal.FindFirst("sub")?.Value;
            var sid = currentPrincipal.FindFirst("sid")?.Value;

            // Only refresh tokens are handled. Any other hint, such as access_token, skips
            // revocation and returns 200.
            if (string.IsNullOrEmpty(hint) || hint == "refresh_token")
            {
                var rt = await _refreshTokenStore.ValidateAndGetIfNotRevokedAsync(token);
                if (rt != null)
                {
                    // A token issued to a different client than the one resolved for this request
                    // is left alone.
                    if (!string.IsNullOrEmpty(registeredClient?.ClientId) &&
                        !string.Equals(rt.ClientId, registeredClient.ClientId, StringComparison.Ordinal))
                    {
                        return Ok();
                    }

                    // The token is revoked only when the cookie's sub claim is present and equals
                    // the token's UserId exactly; otherwise it is left alone.
                    if (string.IsNullOrEmpty(retrievedUserId) ||
                        !string.IsNullOrEmpty(retrievedUserId) &&
                        !string.Equals(retrievedUserId, rt.UserId, StringComparison.Ordinal))
                    {
                        return Ok();
                    }
                    await _refreshTokenStore.RevokeAsync(token);
                }
            }
            return Ok();
        }

        /// <summary>
        /// Ends the session. It finds the user from the id_token_hint or the cookie, clears the
        /// cookie, revokes refresh tokens, and then shows front-channel logout frames, redirects,
        /// or returns a JSON message.
        /// </summary>
        [HttpGet("logout")]
        public async Task<IActionResult> Logout([FromQuery(Name = "post_logout_redirect_uri")] string postLogoutRedirectUri, [FromQuery(Name = "id_token_hint")] string idTokenHint)

        {
            IActionResult storeCheckResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (storeCheckResult != null)
            {
                return storeCheckResult;
            }
            var authScheme = AuthSchemes.GetCookieScheme(HttpContext);
            var registeredClient = AuthSchemes.GetIdentityClient(HttpContext, _identityClients);
            HashSet<string>? iframes = null;
            ClaimsPrincipal? principal = null;

            // An id_token_hint that fails validation for any reason, including expiry, is logged
            // and ignored, and the cookie is used instead.
            if (!string.IsNullOrEmpty(idTokenHint))
            {
                try
                {
                    principal = _jwtService.ValidateIdToken(idTokenHint);
                }
                catch (Microsoft.IdentityModel.Tokens.SecurityTokenExpiredException ex)
                {
                    _logger.LogWarning(ex, "Failed to validate id_token_hint during logout due to: " + ex.Message + ".");
                    principal = null;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to validate id_token_hint during logout.");
                    principal = null;
                }
            }

            // If no valid id_token_hint, fall back to cookie
            if (principal == null)
            {
                var auth = await HttpContext.AuthenticateAsync(authScheme);
                principal = auth.Succeeded ? auth.Principal : null;
            }

            // The cookie is cleared whether or not a principal was found, so the browser is always
            // signed out locally.
            await HttpContext.SignOutAsync(authScheme);

            if (principal != null)
            {
                var sessionId = principal.FindFirst("sid")?.Value;
                var userId = principal.FindFirst("sub")?.Value;
                _logger.LogInformation("/auth/logout userId: {user}", userId);

                // Revocation prefers the session id. The front-channel URIs must be read before
                // RemoveSessionAsync deletes the session record that holds them.
                if (!string.IsNullOrEmpty(sessionId))
                {
                    await _refreshTokenStore.RevokeAllForSidAsync(sessionId, "logout");
                    var opSession = await _opSessionStore.GetSessionAsync(sessionId);
                    iframes = opSession?.FrontLogoutUris;
                    await _opSessionStore.RemoveSessionAsync(sessionId);
                }
                else if (!string.IsNullOrEmpty(userId))
                {
                    // Fallback (shouldn't be hit if cookie or id_token_hint is present)
                    await _refreshTokenStore.RevokeAllForUserClientAsync(userId, registeredClient?.ClientId);
                }
            }

            // With front-channel URIs present, this returns an HTML page that loads each distinct
            // URI in a hidden iframe. Each URI is HTML-encoded. The post-logout redirect follows
            // after 800 ms through script, with the URI JavaScript-encoded.
            if (iframes != null && iframes.Count > 0)
            {
                // Build HTML page with hidden iframes
                var sb = new StringBuilder();
                sb.Append("<!DOCTYPE html><html><head><title>Logout</title></head><body>");

                foreach (var uri in iframes.Distinct())
                {
                    sb.Append($"<iframe src=\"{HtmlEncoder.Default.Encode(uri)}\" style=\"display:none;width:0;height:0\"></iframe>");
                }

                if (!string.IsNullOrWhiteSpace(postLogoutRedirectUri))
                {
                    sb.Append($"<script>setTimeout(function(){{window.location='{JavaScriptEncoder.Default.Encode(postLogoutRedirectUri)}'}},800);</script>");
                }

                sb.Append("</body></html>");
                return Content(sb.ToString(), "text/html");
            }

            // Without frames, the redirect happens only when a registered client is resolved and
            // the helper accepts the URI for its post-logout list; otherwise a JSON message is
            // returned.
            if (!string.IsNullOrEmpty(postLogoutRedirectUri) && registeredClient != null)
            {
                var isValidPostLogoutRedirectUri = Utilities.IsValidPostLogoutRedirect(registeredClient.PostLogoutRedirectUris, postLogoutRedirectUri);
                if (isValidPostLogoutRedirectUri == true)
                {
                    return Redirect(postLogoutRedirectUri);
                }
            }
            return Ok(new { message = "User logged out." });
        }

        /// <summary>
        /// Resets a password with a reset token. The UserId field is looked up as an email, and an
        /// unknown email gives 404.
        /// </summary>
        [HttpPost("resetpassword")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        [SwaggerResponse(StatusCodes.Status400BadRequest)]
        public async Task<IActionResult> PasswordReset([FromBody] ResetPasswordRequest resetPasswordData)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(new { error = "invalid_request", error_description = "the model state is invalid." });
            }
       
            var userId = resetPasswordData.UserId;
            var code = resetPasswordData.Code;
            var pwd = resetPasswordData.Password;

            var user = await _userManager.FindByEmailAsync(userId);
            if (user == null)
            {
                return NotFound();
            }

            // The reset token arrives Base64url-encoded. It is decoded back to the UTF-8 token
            // string that ResetPasswordAsync expects.
            code = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(code)); // Decode the reset token
            var result = await _userManager.ResetPasswordAsync(user, code, pwd);

            if (result.Succeeded)
            {
                return Ok(new { message = "The password has been successfully reset for user " + userId + "." });
            }

            var resultErrorMsg = string.Empty;
            // Error descriptions are joined with a trailing space after each one. Example: "Too
            // short." and "Needs digit." become "Too short. Needs digit. ".
            foreach (var error in result.Errors)
            {
                resultErrorMsg = resultErrorMsg + error.Description + " ";
            }
            return BadRequest(new { error = "invalid_request", error_description = "Password reset failed.", error_msg = resultErrorMsg });
        }

        /// <summary>
        /// Returns the discovery document. Every endpoint URL is the configured ValidIssuer with a
        /// path appended, for example "{issuer}/token", so the issuer value must have no trailing
        /// slash for these URLs to join cleanly.
        /// </summary>
        [HttpGet]
        [Route(".well-known/openid-configuration")]
        public IActionResult Get()
        {
            var issuer = _config["Security:Authentication:ValidIssuer"];
            var doc = new
            {
                issuer = issuer,
                jwks_uri = $"{issuer}/.well-known/jwks.json",
                token_endpoint = $"{issuer}/token",
                authorization_endpoint = $"{issuer}/authorize",
                grant_types_supported = new[] { "authorization_code", "refresh_token" },
                token_endpoint_auth_methods_supported = new[] { "none" },
                scopes_supported = new[] { "openid", "profile", "api.read", "api.write" },
                response_types_supported = new[] { "code" },
                subject_types_supported = new[] { "public" },
                id_token_signing_alg_values_supported = new[] { "RS256" },
                code_challenge_methods_supported = new[] { "S256" },
                end_session_endpoint = $"{issuer}/logout",
                frontchannel_logout_supported = true,
                frontchannel_logout_session_supported = true
            };

            return new JsonResult(doc);
        }

        [HttpGet(".well-known/jwks.json")]
        public IActionResult GetJwks()
        {
            // The key and certificate come from the RSA key service. Only the key's Rsa instance
            // is checked for null here.
            var key = _rsaService.Key;
            var cert = _rsaService.Certificate;

            if (key.Rsa == null)
            {
                return BadRequest("RSA key not found.");
            }

            // Passing false exports only the public modulus and exponent, so no private key
            // material reaches the response.
            var rsaParams = key.Rsa.ExportParameters(false);
            // JWK numbers use Base64url without padding. Example: the bytes 01 00 01 encode to
            // "AQAB", and any '+' and '/' would become '-' and '_'.
            string Base64UrlEncode(byte[] input) =>
            Convert.ToBase64String(input)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');

            // The kid comes from the key service and should match the key id used when tokens are
            // signed, so that clients can pick this key.
            var jwk = new
            {
                kty = "RSA",
                use = "sig",  // Optional but can help with key selection based on usage
                kid = key.KeyId,
                alg = "RS256",
                n = Base64UrlEncode(rsaParams.Modulus),
                e = Base64UrlEncode(rsaParams.Exponent),
                x5t = Base64UrlEncode(cert.GetCertHash()), // Certificate thumbprint
                x5c = new[] { Convert.ToBase64String(cert.RawData) } // Certificate chain (with leaf certificate at index 0)
            };

            // The set holds exactly one key, so a key rotation replaces the only entry clients can
            // see.
            var jwks = new
            {
                keys = new[] { jwk }
            };
            return new JsonResult(jwks);
        }

    }
}

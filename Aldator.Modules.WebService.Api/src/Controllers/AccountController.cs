/*
 * Serves the bearer-authenticated account endpoints of a web API. GetAccount reads identity
 * claims, answers 403 for a disabled status, and loads the account. When that lookup throws
 * AuthenticationException, it provisions a new account, which is active on-prem and on hold
 * elsewhere, and may email a registration notice. RespondToInvitation passes accept or decline to
 * the invitation service and maps its lookup and state errors to 400. ChangePassword changes the
 * password through the Identity user manager, then RefreshSignInAsync rotates the security stamp,
 * the cookie session id, the session-store entry and the refresh tokens.
 */
using Aldator.Modules.Common;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.Api.Services;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Aldator.Modules.WebService.ServiceLayer.Email;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.Invitation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;
using System.Security.Authentication;




namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// Provides REST API endpoints for account management.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    [ApiController]
    [ValidateModelState]
    [Route("api/v1/[controller]")]
    public class AccountController : ControllerBase
    {
        private readonly IAccountService _accountService;
        private readonly IEmailNotifier _emailNotifier;
        private readonly IInvitationService _invitationService;
        private readonly ILogger<AccountController> _logger;
        private readonly IConfiguration _configuration;
        private readonly IGridLogger _gridLogger;
        private readonly Microsoft.AspNetCore.Identity.SignInManager<AldatorUser> _signInManager;
        private readonly Microsoft.AspNetCore.Identity.UserManager<AldatorUser> _userManager;
        /// <summary>
        /// Used only in RefreshSignInAsync to resolve the JWT, session-store and refresh-token
        /// services inside a scope that lasts for one sign-in refresh.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Passed to AuthSchemes.GetAuthClientId to find the client whose refresh tokens are
        /// revoked after a password change.
        /// </summary>
        private readonly IIdentityClients _identityClients;

        public AccountController(
            IAccountService accountService,
            IEmailNotifier emailNotifier,
            IInvitationService invitationService,
            ILogger<AccountController> logger,
            IConfiguration configuration,
            IGridLogger gridLogger,
            Microsoft.AspNetCore.Identity.SignInManager<AldatorUser> signInManager,
            Microsoft.AspNetCore.Identity.UserManager<AldatorUser> userManager,
            IServiceScopeFactory serviceScopeFactory,
            IIdentityClients identityClients)
        {
            _accountService = accountService;
            _emailNotifier = emailNotifier;
            _invitationService = invitationService;
            _logger = logger;
            _configuration = configuration;
            _gridLogger = gridLogger;
            _signInManager = signInManager;
            _userManager = userManager;
            _serviceScopeFactory = serviceScopeFactory;
            _identityClients = identityClients;
        }


        /// <summary>
        /// Retrieve account details
        /// </summary>
        /// <response code="200">Account retrieved</response>
        /// <response code="404">No account for specified user</response>
        /// <response code="500">Unexpected server error</response>
        [HttpGet]
        [SwaggerOperation(nameof(GetAccount))]
        [SwaggerResponse(200, Type = typeof(AccountDetails))]
        public virtual async Task<IActionResult> GetAccount(
            [FromClaim("emails"), Required] string userId,
            [FromClaim("name")] string displayName,
            [FromClaim("newUser")] bool newUser,
            [FromClaim("status")] string status
        )
        {
            // This is set by the lookup, by the newly built account, or by the reload after a
            // duplicate. Every error branch returns before Ok, so only these paths reach the final
            // result.
            AccountDetails? account;

            try
            {
                // The status claim is checked before any store access, so a disabled user gets 403
                // without an account lookup or creation.
                if (Utilities.IsUserDisabled(status))
                {
                    return StatusCode(StatusCodes.Status403Forbidden,
                        $"Your account is not active; please contact {SLHelper.SupportDestination} for assistance."); // HTTP 403 (Forbidden)
                }

                account = _accountService.GetAccountDetails(userId);
            }
            catch (AuthenticationException ex)
            {
                // An AuthenticationException from GetAccountDetails is handled as "no account yet"
                // and leads to provisioning. orgName stays empty unless the on-prem branch fills
                // it.
                string orgName = string.Empty;
                var deploymentType = SLHelper.GetDeploymentType(_configuration);

                // If the token does not flag a new user, the failure is logged as an error. Under
                // the Local identity provider, or with an unsupported status claim, the request
                // ends with 404. Otherwise it falls through and creates the account anyway.
                if (!newUser)
                {
                    // this is an existing user but something unexpected happened

                    _logger.LogError(ex, "Could not retrieve or create account: " + userId);
                    if (SLHelper.IdentityServiceProvider == IdentityServiceProviderType.Local)
                    {
                        return NotFound();
                    }
                    if (!Utilities.IsSupportedStatus(status))
                    {
                        return NotFound();
                    }
                } 

                if (deploymentType == DeploymentType.OnPrem)
                {
                    // On-prem, new accounts are placed in the default organization found through
                    // the configured admin user name. A built-in name is used when the
                    // configuration key is absent.
                    string adminUserId = _configuration["Security:Authentication:OnPremAdminUserName"] ?? "admin@localhost.net";
                    var defaultOrg = _accountService.GetDefaultOrganization(adminUserId);
                    orgName = defaultOrg.OrgName;
                }

                // this is a new user that has registered; create an entry for them
                _logger.LogTrace("Adding new user: " + userId);

                account = new AccountDetails
                {
                    Name = userId,
                    ResourceTier = AccountTier.Evaluation,
                    Status = deploymentType == DeploymentType.OnPrem ? ActivationStatus.Active : ActivationStatus.Hold,
                    DisplayName = !string.IsNullOrEmpty(displayName) ? displayName : userId,
                    PendingOrgInvitations = new List<string>()
                };

                try
                {
                    // The new account gets the Administrator role in orgName, which is an empty
                    // string outside on-prem.
                    _accountService.AddNewAccount(account, orgName, MembershipRole.Administrator, deploymentType);

                    // Exceptions other than DuplicateNameException raised in this block, including
                    // ones from sending the email, are not caught by the sibling catch clauses
                    // below. Those clauses guard only the outer try, so such exceptions leave the
                    // method.
                    if (_emailNotifier.IsConfigured)
                    {
                        // Notify the Aldator Admin that there's a new user.
                        var notificationMessage = new StringBuilder("A new user has registered with the following details:");
                        notificationMessage.AppendLine("\n\r");
                        // Claims are read straight from the principal; a missing claim yields
                        // null, which prints as an empty value in the message.
                        var userName = User.Claims.Where(c => string.CompareOrdinal(c.Type, "name") == 0).FirstOrDefault()?.Value;
                        notificationMessage.AppendLine($"User Name:\t\t\t{userName}");

                        var emailAddress = User.Claims.Where(c => string.CompareOrdinal(c.Type, "emails") == 0).FirstOrDefault()?.Value;
                        notificationMessage.AppendLine($"User's email address:\t{emailAddress}");
                        var jobTitle = User.Claims.Where(c => string.CompareOrdinal(c.Type, "jobTitle") == 0).FirstOrDefault()?.Value;
                        notificationMessage.AppendLine($"User's job title:\t\t{jobTitle}");

                        // Cloud notices end with a management pointer. Every other deployment type
                        // prints the organization name, which is empty unless the deployment is
                        // on-prem.
                        if (deploymentType == DeploymentType.Cloud)
                        {
                            notificationMessage.AppendLine("____________________________________________________");
                            notificationMessage.AppendLine("Manage their user account here: https://admin-portal.example/Accounts");
                        }
                        else
                        {
                            notificationMessage.AppendLine($"Account's organization:\t\t{orgName}");
                        }

                        await _emailNotifier.SendEmailToAldatorAsync("Active Caching: New User Registration", notificationMessage.ToString());
                    }
                }
                catch (DuplicateNameException ex2)
                {
                    // DuplicateNameException means the account already exists, so it is reloaded
                    // instead of failing. No notification is sent, because AddNewAccount threw
                    // before that step.
                    _logger.LogWarning(ex2, "Could not add new user (likely already added and the token has not been refreshed): " + userId);
                    account = _accountService.GetAccountDetails(userId);
                }
            }
            catch (InvalidOperationException ex3)
            {
                // The message returned to the client names only the user and the support contact.
                // The exception message and stack trace go into the logs instead.
                string logErrorMessage = $"The user {userId} is not allowed to login; please contact {SLHelper.SupportDestination} for assistance";
                string fullError = $"An error occurred while logging in as user {userId}: {ex3.Message} | {ex3.StackTrace}";
                var exceptionText = string.Empty;

                // The grid logger receives the full error only when an inner exception exists;
                // otherwise only the standard logger records it.
                if (ex3.InnerException != null)
                {
                    exceptionText = ex3.InnerException.WriteTo();

                    _gridLogger.LogInformation(userId, "", "", fullError + ": " + exceptionText, "system");
                }

                _logger.LogError(ex3, logErrorMessage, userId, ex3.Message, exceptionText);

                return StatusCode(StatusCodes.Status500InternalServerError, logErrorMessage);
            }
            catch (ApplicationException ex4)
            {
                // ApplicationException from the lookup becomes a 500 response carrying the support
                // contact.
                _logger.LogError(ex4, "An error occurred while retrieving the account for user {0}: {1}", userId, ex4.Message);

                return StatusCode(StatusCodes.Status500InternalServerError,
                    $"Unable to find user {userId}; please contact {SLHelper.SupportDestination} for assistance");
            }

            return Ok(account);
        }

        /// <summary>
        /// Accept or decline an invitation to join an organization
        /// </summary>
        /// <response code="202">Organization invitation valid and accepted by member</response>
        /// <response code="400">Organization invitation invalid</response>
        /// <response code="500">Unexpected server error</response>
        [HttpPut("invitations")]
        [SwaggerOperation(nameof(RespondToInvitation))]
        [SwaggerResponse(202)]
        [SwaggerResponse(400)]
        public virtual IActionResult RespondToInvitation(
            [FromClaim("emails"), Required] string userId, [FromBody] InvitationResponseDetails responseDetails)
        {
            try
            {
                // Action is an enum bound from the JSON body, so a numeric value other than 0 or 1
                // reaches the default case and returns 400.
                switch (responseDetails.Action)
                {
                    case InvitationResponseDetails.ResponseActions.Decline:
                        _invitationService.DeclineInvitation(responseDetails.InvitationCode, userId);
                        break;

                    case InvitationResponseDetails.ResponseActions.Accept:
                        _invitationService.AcceptInvitation(responseDetails.InvitationCode, userId);
                        break;

                    default:
                        return BadRequest("Unrecognized action");
                }
            }
            catch (KeyNotFoundException ex)
            {
                // Both KeyNotFoundException and InvalidOperationException return their message as
                // the 400 body; any other exception type propagates.
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                return BadRequest(ex.Message);
            }

            // 202 is returned after either action completes without throwing.
            return Accepted();
        }


        /// <summary>
        /// When the user is using the Local provider, updates a user's password 
        /// </summary>
        /// <param name="userId">Holds the userName passed in as part of the token</param>
        /// <response code="200">User's password is updated</response>
        /// <response code="400">Attempt to update user's password failed</response>
        /// <response code="404">Invalid user</response>
        [HttpPut("changepassword")]
        [SwaggerOperation(nameof(ChangePassword))]
        [SwaggerResponse(200)]
        [SwaggerResponse(400)]
        [SwaggerResponse(404)]
        // e.g., '{"oldPassword": "Abcd$1234","newPassword":"9876.Wxyz%"}'
        public async Task<IActionResult> ChangePassword([FromClaim("emails"), Required] string userId, [FromBody] ChangePasswordRequest changePasswordData)
        {
            var oldPwd = changePasswordData.OldPassword;
            var newPwd = changePasswordData.NewPassword;

            // The emails claim is the lookup key, so the user is found by email address.
            var user = await _userManager.FindByEmailAsync(userId);
            if (user is null)
            {
                return NotFound($"Unable to load the account data for user '{userId}'.");
            }

            // The current cookie session's sid is captured before the password changes, so that
            // session can be removed after re-sign-in. It stays empty with no cookie principal and
            // becomes null when the principal has no sid claim.
            var currentPrincipal = (await HttpContext.AuthenticateAsync(AuthSchemes.GetCookieScheme(HttpContext)))
                       .Principal;
            string? oldSessionId = string.Empty;
            if (currentPrincipal != null)
            {
                oldSessionId = currentPrincipal.FindFirst("sid")?.Value;
            }

            // Identity checks the old password and the password rules here. On failure nothing
            // else changes: no re-sign-in happens and a 400 is returned.
            var changePasswordResult = await _userManager.ChangePasswordAsync(user, oldPwd, newPwd);

            if (!changePasswordResult.Succeeded)
            {
                // e.g.,{"error_description":"Password change failed.","error_description_args":[[{"Code":"PasswordTooShort","Description":"Passwords must be at least 8 characters."},{"Code":"PasswordRequiresNonAlphanumeric","Description":"Passwords must have at least one non alphanumeric character."},{"Code":"PasswordRequiresDigit","Description":"Passwords must have at least one digit ('0'-'9')."},{"Code":"PasswordRequiresUpper","Description":"Passwords must have at least one uppercase ('A'-'Z')."}]],"error":"invalid_request"}
                var errorMessages =
                    changePasswordResult.Errors.Select(e => new { e.Code, e.Description }).ToArray();
                // Each Identity error is returned as a Code/Description pair inside an OAuth-style
                // error object.
                return BadRequest(new
                {
                    error = "invalid_request",
                    error_description = "Password change failed.",
                    error_description_args = errorMessages
                });
            }

            // The session is refreshed only after a successful change, and with the same cookie
            // scheme that was read above.
            await RefreshSignInAsync(user, AuthSchemes.GetCookieScheme(HttpContext), oldSessionId);
            return Ok();
        }

        // new signin with new session id
        private async Task RefreshSignInAsync(AldatorUser user, string scheme, string? oldSessionId = null)
        {
            // Rotating the security stamp invalidates credentials tied to the previous stamp
            // wherever stamp validation is applied.
            await _userManager.UpdateSecurityStampAsync(user);

            // The services are resolved from a fresh scope and disposed when this block ends.
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var jwtService = scope.ServiceProvider.GetRequiredService<IJwtService>();
                var opSessionService = scope.ServiceProvider.GetRequiredService<IOpSessionStore>();
                var refreshTokenStore = scope.ServiceProvider.GetRequiredService<IRefreshTokenStore>();


                var authTimeUtc = DateTime.UtcNow;
                // The "N" format produces 32 hex digits with no hyphens.
                var newSid = Guid.NewGuid().ToString("N");
                var roles = await _userManager.GetRolesAsync(user);
                // UserName is passed for both identity arguments, with Email used when UserName is
                // null.
                var claims = jwtService.CreateClaimsForOPSessionCookie((user.UserName ?? user.Email)!, (user.UserName ?? user.Email)!, roles, newSid, authTimeUtc);
                var cookieIdentity = new ClaimsIdentity(claims, scheme);
                var newPrincipal = new ClaimsPrincipal(cookieIdentity);

                // Worked example: with a 3600 s lifetime the cookie expires 3540 s after
                // authTimeUtc. With a lifetime of 0 or less the fallback gives 86400, so the
                // cookie expires after 86340 s.
                var absoluteRefreshTokenLifetimeSec =
                    RefreshTokenStore.RTOptions.AbsoluteLifetimeSec.TotalSeconds;
                if (absoluteRefreshTokenLifetimeSec <= 0) absoluteRefreshTokenLifetimeSec = 86400; // default to 1 day if not set correctly
                var props = new AuthenticationProperties
                {
                    IsPersistent = false,
                    // make cookie expiration slightly shorter than refresh token expiration to avoid race conditions with refresh and cookie expiration times being the same
                    ExpiresUtc = new DateTimeOffset(authTimeUtc.AddSeconds(absoluteRefreshTokenLifetimeSec - 60))
                };

                // Signing out first clears the old cookie before the new principal is issued under
                // the same scheme.
                await HttpContext.SignOutAsync(scheme);
                await HttpContext.SignInAsync(scheme, newPrincipal, props);

                // remove old session id and its refresh tokens
                if (!string.IsNullOrEmpty(oldSessionId))
                {
                    await opSessionService.RemoveSessionAsync(oldSessionId);
                }

                // The new sid is registered with the same lifetime as the refresh token, keyed to
                // the user's email.
                await opSessionService.AddOrUpdateSessionAsync(newSid, user.Email!, authTimeUtc, TimeSpan.FromSeconds(absoluteRefreshTokenLifetimeSec));

                // revoke all refresh tokens belonging to the same user,user+client combination
                await refreshTokenStore.RevokeAllForUserClientAsync(user.UserName!, AuthSchemes.GetAuthClientId(HttpContext, _identityClients));
            }
        }

        /// <summary>
        /// Details of the response to a invitation to join an organization
        /// </summary>
        public class InvitationResponseDetails
        {
            /// <summary>
            /// Code that uniquely identifies the invitation itself
            /// </summary>
            [Required]
            public string InvitationCode { get; set; }

            /// <summary>
            /// Whether to accept or decline the invitation
            /// </summary>
            [Required]
            public ResponseActions Action { get; set; }

            /// <summary>
            /// Actions that can be applied to an invitation
            /// </summary>
            public enum ResponseActions
            {
                /// <summary>
                /// Decline the invitation to join the specified org
                /// </summary>
                Decline = 0,

                /// <summary>
                /// Accept the invitation to join the specified org;
                /// will fail if the account has already joined the org in question
                /// </summary>
                Accept = 1
            }
        }

        /// <summary>
        /// Bound from the JSON request body, for example oldPassword and newPassword fields.
        /// </summary>
        public record ChangePasswordRequest(string OldPassword, string NewPassword);
    }
}

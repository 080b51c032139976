/*
 * Serves the REST endpoints for organizations: external API keys, the caller's memberships,
 * deployments, organization details and renaming, and adding, updating and removing members. Most
 * actions wrap the route value in an ExternalOrganizationKey, call IOrganizationService, and turn
 * its exceptions into HTTP results. UnauthorizedAccessException becomes 401, KeyNotFoundException
 * mostly 400, InvalidOperationException 400 and DuplicateNameException 409. The key endpoints and
 * RemoveMembers first ask IStoreCheckerService for a store-connection result and return it when
 * one is produced. Member creation and removal also go through the ASP.NET Core Identity
 * UserManager, so that under the local identity provider the service-layer memberships and local
 * accounts are kept in step.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Aldator.Modules.WebService.ServiceLayer.Deployment;
using Aldator.Modules.WebService.ServiceLayer.Organization;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;

namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// [controller] resolves to Organization, so every route here starts with api/v1/Organization.
    /// Authorize requires an authenticated caller for every action, and ValidateModelState applies
    /// to all of them.
    /// </summary>
    [Route("api/v1/[controller]")]
    [ApiController]
    [ValidateModelState]
    [Authorize]
    public class OrganizationController : ControllerBase
    {
        /// <summary>
        /// Service-layer entry point; the exceptions it throws are what each action maps to a
        /// status code.
        /// </summary>
        private readonly IOrganizationService _organizationService;
        /// <summary>
        /// Used here only to build a DeploymentService inside GetOrganizationDeployments.
        /// </summary>
        private readonly DataContext _context;
        /// <summary>
        /// Identity store used to create accounts in AddNewMember, look up and delete them, and
        /// issue password reset tokens for GetMember.
        /// </summary>
        private readonly UserManager<AldatorUser> _userManager;
        private readonly ILogger<OrganizationController> _logger;
        /// <summary>
        /// Read through SLHelper.GetDeploymentType to get the DeploymentType that the service's
        /// RemoveMembers needs.
        /// </summary>
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
        /// <summary>
        /// Lets DeleteUserFromLocalIdentityService resolve AldatorIdentityDbContext and
        /// IOpSessionStore in a scope of its own.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Asked before external-key access and member removal; a non-null result from it becomes
        /// the response.
        /// </summary>
        private readonly IStoreCheckerService _storeCheckerService;
        private readonly IIdentityClients _identityClients;

        /// <summary>
        /// All dependencies arrive through dependency injection and are only stored; no work
        /// happens at construction.
        /// </summary>
        public OrganizationController(
            DataContext context,
            IOrganizationService organizationService,
            IStoreCheckerService storeCheckerService,
            UserManager<AldatorUser> userManager,
            ILogger<OrganizationController> logger,
            Microsoft.Extensions.Configuration.IConfiguration configuration,
            IServiceScopeFactory serviceScopeFactory,
            IIdentityClients identityClients
            )
        {
            _context = context;
            _organizationService = organizationService;
            _userManager = userManager;
            _logger = logger;
            _configuration = configuration;
            _serviceScopeFactory = serviceScopeFactory;
            _storeCheckerService = storeCheckerService;
            _identityClients = identityClients;
        }

        /// <summary>
        /// Modifies this organization's external API keys
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <param name="keysUpdate"></param>
        /// <returns></returns>
        [HttpPut("{orgExtId}/externalApiKeys")]
        [SwaggerOperation("UpdateExternalApiKeys")]
        [SwaggerResponse(204)]
        public virtual IActionResult UpdateExternalApiKeys([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromBody][Required] ExternalApiKeysUpdate keysUpdate)
        {

            // Accessing the caching infrastructure requires connection to the data grid.  It's an error if that's not happening
            IActionResult grid_result = _storeCheckerService.GetActionResultFromStoreConnection();

            // A non-null store result ends the request before the service is called, so no key
            // update is attempted without the store connection.
            if (grid_result != null)
                return grid_result;

            // The raw route string is wrapped as the key type the service calls take;
            // CreateOrganization is the one action that looks an organization up by plain name
            // instead.
            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                // Service exceptions decide the response: an unauthorized caller gives 401, an
                // unknown organization 400, and InvalidOperationException 400, which the log text
                // ties to personal organizations.
                _organizationService.UpdateExternalApiKeys(userId, orgKey, keysUpdate);
                // Success returns 204 with no body.
                return NoContent();
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from modifying the organization: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to modify a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to change an API key on a personal organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Retrieves the API key of the specified type
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <param name="keyType"></param>
        /// <returns></returns>
        [HttpGet("{orgExtId}/externalApiKeys/{keyType}")]
        [SwaggerOperation("GetExternalApiKey")]
        [SwaggerResponse(200, Type = typeof(string))]
        public virtual IActionResult GetExternalApiKey([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromRoute][Required] ExternalApiKeys keyType)
        {
            IActionResult grid_result = _storeCheckerService.GetActionResultFromStoreConnection();

            if (grid_result != null)
                return grid_result;

            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                // keyType is bound from the route as an ExternalApiKeys enum value, so route text
                // that does not bind leaves the model state invalid before this call.
                string value = _organizationService.GetExternalApiKeys(userId, orgKey, keyType);
                // A null or empty key gives 204 with no body rather than 200 with an empty string,
                // so clients have to treat 204 as an answer here.
                if (String.IsNullOrEmpty(value))
                    return NoContent();

                return Ok(value);
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving the organization info: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve info about a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve an API key on a personal organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Retrieves the organization's API keys
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <returns></returns>
        [HttpGet("{orgExtId}/externalApiKeys")]
        [SwaggerOperation("GetExternalApiKeys")]
        [SwaggerResponse(200, Type = typeof(ExternalApiKeysResponse))]
        public virtual IActionResult GetExternalApiKeys([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId)
        {
            IActionResult grid_result = _storeCheckerService.GetActionResultFromStoreConnection();

            if (grid_result != null)
                return grid_result;

            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                // Unlike the single-key endpoint, empty values are not turned into 204: on success
                // the reply is 200 with both fields, each null or empty exactly as the service
                // returned it.
                ExternalApiKeysResponse keys = new ExternalApiKeysResponse();
                // Two separate service calls are made. If the second throws, the first value is
                // discarded and the whole request maps to that error's result.
                keys.OpenAIKey = _organizationService.GetExternalApiKeys(userId, orgKey, ExternalApiKeys.OpenAIApiKey);
                keys.EsriKey = _organizationService.GetExternalApiKeys(userId, orgKey, ExternalApiKeys.EsriApiKey);
                return Ok(keys);
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving the organization info: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve info about a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve an API key on a personal organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Retrieves all organizations the user belongs to, along with their role
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        [HttpGet]
        [SwaggerOperation("GetUserOrganizations")]
        [SwaggerResponse(200, type: typeof(IEnumerable<MembershipDetail>))]
        public virtual IActionResult GetUserOrganizations([FromClaim("emails")][Required] string userId)
        {
            try
            {
                // No organization key is involved; the service returns every membership it finds
                // for the caller.
                IEnumerable<MembershipDetail> orgDetails = _organizationService.GetOrganizations(userId);

                // An empty sequence becomes 204 instead of an empty JSON array.
                if (!orgDetails.Any())
                    return NoContent();

                return Ok(orgDetails);
            }
            catch (AuthenticationException ex)
            {
                // AuthenticationException is treated as the caller having no user record; it is
                // logged as an error and answered with Forbid, which has no message body.
                _logger.LogError(ex, "User {0} does not exist", userId);
                return Forbid();
            }

        }

        /// <summary>
        /// Retrieves the deployments of a particular organization
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("{orgExtId}/Deployments")]
        [SwaggerOperation("GetOrganizationDeployments")]
        [SwaggerResponse(200, type: typeof(IEnumerable<DeploymentDetails>))]
        public virtual IActionResult GetOrganizationDeployments([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId)
        {
            // Created per request from the injected DataContext rather than resolved from DI. This
            // action has no exception mapping, so any error from it goes to the framework's
            // handling.
            DeploymentService deploymentService = new DeploymentService(_context);
            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            IEnumerable<DeploymentDetails> deployments = deploymentService.GetDeploymentDetails(userId, orgKey);

            // Null and empty both give 204. Count() walks the whole sequence when it is not a
            // collection.
            if (deployments == null || deployments.Count() == 0)
                return NoContent();

            return Ok(deployments);
        }

        /// <summary>
        /// Retrieves details of a particular organization
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <returns></returns>
        [HttpGet("{orgExtId}")]
        [SwaggerOperation("GetOrganization")]
        [SwaggerResponse(200, type: typeof(OrganizationDetails))]
        public virtual ActionResult GetOrganization([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId)
        {
            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                OrganizationDetails details = _organizationService.GetOrganizationDetails(userId, orgKey);
                return Ok(details);
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from getting details for the organization: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to get details for a nonexistent organization: {1}", userId, orgExtId);
                // Unlike most actions here, an unknown organization on this route gives 404 rather
                // than 400.
                return NotFound(ex.Message);
            }

        }

        /// <summary>
        /// Retrieves the members (with roles) of a particular organization
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("{orgExtId}/members")]
        [SwaggerOperation("GetMembers")]
        [SwaggerResponse(200, type: typeof(IEnumerable<OrganizationMember>))]
        public virtual ActionResult GetMembers([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId)
        {
            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                IEnumerable<OrganizationMember> members = _organizationService.GetMembers(userId, orgKey);

                // An organization with no listed members gives 204 rather than an empty array.
                if (members.Any())
                    return Ok(members);
                else
                    return NoContent();
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving members for the organization: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve members for a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }

        }

        /// <summary>
        /// Retrieves a particular organization member
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <param name="memberName"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("{orgExtId}/members/{memberName}")]
        [SwaggerOperation("GetMember")]
        [SwaggerResponse(200, type: typeof(OrganizationMemberRPC))]
        public virtual async Task<ActionResult> GetMember([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromRoute][Required] string memberName)
        {
            // KeyNotFoundException can come from two places: the service lookup (organization or
            // membership missing) or GenerateResetPasswordCode (identity account missing). This
            // flag records which one threw.
            bool foundInOrg = false;

            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                OrganizationMemberRPC details = _organizationService.GetMember(userId, orgKey, memberName);

                foundInOrg = true;

                // The reset token is generated only after the service has confirmed the
                // membership, so a caller the service rejects never gets a token.
                string resetPwdToken = await GenerateResetPasswordCode(memberName);
                // RPCode carries the Base64Url-encoded token exactly as GenerateResetPasswordCode
                // returned it.
                details.RPCode = resetPwdToken;

                return Ok(details);
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving membership details for {1} in organization: {2}", userId, memberName, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                // The flag is still false, so the service threw and the organization or membership
                // is missing; the result is 400 with the service's message.
                if (!foundInOrg)
                {
                    _logger.LogWarning(ex, "User {0} attempted to retrieve member role for {1} in nonexistent organization membership: {2}", userId, memberName, orgExtId);
                    return BadRequest(ex.Message);
                }

                // The flag is true, so the member is listed in the organization but
                // FindByNameAsync found no identity account. This is logged and returned as 404
                // with the discrepancy text.
                string msg = $"Detected discrepancy for user {memberName}. It is listed in the Organization but does not exist in the Identity database.";

                _logger.LogWarning(msg);
                return NotFound(msg);
            }

        }

        /// <summary>
        /// Create an organization with a new domain.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgDetails"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerOperation("CreateOrganization")]
        [SwaggerResponse(201, Type = typeof(OrganizationDetails))]
        public virtual ActionResult CreateOrganization([FromClaim("emails")][Required] string userId, [FromBody][Required] CreateOrganizationDetails orgDetails)
        {

            try
            {
                // The organization is created and then read back by name. That same name is used
                // as the orgExtId route value for the Location header, so here the name and the
                // external key are the same string.
                _organizationService.CreateOrganization(orgDetails.OrganizationName, userId);

                OrganizationDetails details = _organizationService.GetOrganizationDetails(userId, orgDetails.OrganizationName);

                // Returns 201 with a Location that points at GetOrganization, and the freshly read
                // details as the body.
                return CreatedAtAction(nameof(GetOrganization), new { orgExtId = orgDetails.OrganizationName }, details);
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException from creation is logged as the caller already
                // belonging to an organization and maps to 400.
                _logger.LogWarning(ex, "User {0} attempted to create organization {1}, but is already part of an organization.", userId, orgDetails.OrganizationName);
                return BadRequest(ex.Message);
            }
            catch (DuplicateNameException ex)
            {
                // A name that is already taken maps to 409 Conflict.
                _logger.LogWarning(ex, "User {0} attempted to create organization {1}, but an organization by that name already exists.", userId, orgDetails.OrganizationName);
                return Conflict(ex.Message);
            }
            catch (AuthenticationException ex)
            {
                _logger.LogError(ex, "User {0} does not exist", userId);
                return Forbid();
            }

        }

        /// <summary>
        /// Request body for CreateOrganization; its Required and Phone annotations take part in
        /// model validation before the action runs.
        /// </summary>
        public class CreateOrganizationDetails
        {

            [Required]
            public string OrganizationName { get; set; }

            [Phone]
            public string ContactPhone { get; set; }

        }

        /// <summary>
        /// Renames an organization to a new unique name
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("{orgExtId}")]
        [SwaggerOperation("UpdateOrganizationName")]
        [SwaggerResponse(204)]
        public virtual ActionResult UpdateOrganizationName([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromBody][Required] string newName)
        {
            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                // newName is the whole JSON body, so clients send a JSON string literal such as
                // "new-name", not an object.
                _organizationService.UpdateOrganizationName(userId, orgKey, newName);
                return NoContent();
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from renaming the organization: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to rename a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to rename a personal organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (DuplicateNameException ex)
            {
                // 409 when another organization already uses newName.
                _logger.LogWarning(ex, "User {0} attempted to rename organization {1} to {2}, but the latter already exists", userId, orgExtId, newName);
                return Conflict(ex.Message);
            }
            catch (ArgumentException ex)
            {
                // This catch comes last. ArgumentException subclasses thrown by the service, such
                // as ArgumentNullException or ArgumentOutOfRangeException, also end here as 400.
                _logger.LogWarning(ex, "User {0} attempted to rename organization {1} to {2}, but the new name is invalid", userId, orgExtId, newName);
                return BadRequest(ex.Message);
            }

        }

        /// <summary>
        /// Updates the display name and membership role of an organization member
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <param name="memberName"></param>
        /// <param name="newDetails"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("{orgExtId}/members/{memberName}")]
        [SwaggerOperation("UpdateMember")]
        [SwaggerResponse(204)]
        public virtual ActionResult UpdateMember([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromRoute][Required] string memberName, [FromBody]UpdateMemberDetails newDetails)
        {
            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                // DisplayName and the nullable MembershipRole are passed on unchanged; how a null
                // value is handled is left to the service.
                _organizationService.UpdateMember(userId, orgKey, memberName, newDetails.DisplayName, newDetails.MembershipRole);
                return NoContent();
            }
            catch (UnauthorizedAccessException ex)
            {
                // The warnings in this action are logged without the exception object, so no stack
                // trace is recorded for them.
                _logger.LogWarning("User {0} was forbidden from updating member {1} in organization: {2}", userId, memberName, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning("User {0} attempted to update member for {1} to {2} in nonexistent organization membership: {3}", userId, memberName, newDetails.MembershipRole, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning("User {0} attempted to update member role for {1} to {2} in personal organization: {3}", userId, memberName, newDetails.MembershipRole, orgExtId);
                return BadRequest(ex.Message);
            }

        }

        /// <summary>
        /// Request body for UpdateMember; MembershipRole is nullable, so a body may leave the role
        /// out.
        /// </summary>
        public class UpdateMemberDetails
        {
            public string DisplayName { get; set; }
            public MembershipRole? MembershipRole { get; set; }
        }

        /// <summary>
        /// Invites a new user to the user's organization as an Organization User with the given role.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("{orgExtId}/members")]
        [SwaggerOperation("AddNewMember")]
        [SwaggerResponse(204)]
        public virtual async Task<ActionResult> AddNewMember([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromBody][Required] NewMemberRequest request)
        {
            try
            {
                ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

                //Create DB entry using extended user_id
                _organizationService.AddNewMember(userId, orgKey, request);

                // The new account uses the invited address as both user name and email, is
                // enabled, and is marked as confirmed. Its normalized email comes from ToUpper(),
                // which follows the current culture.
                AldatorUser dbUser = new AldatorUser
                {
                    UserName = request.UserId,
                    IsEnabled = true,
                    Email = request.UserId,
                    NormalizedEmail = request.UserId.ToUpper(),
                    EmailConfirmed = true
                };

                // The membership record was written before this call. If account creation fails,
                // the membership is removed again, but only under the local identity provider, and
                // an exception carrying the Identity error text is then thrown.
                var result = await _userManager.CreateAsync(dbUser, request.Password);
                if (!result.Succeeded)
                {
                    string msg = "User creation failed. ";

                    if (result.Errors.Any())
                    {
                        // Errors are joined as "Code - Description" and separated by semicolons.
                        // For example, two errors give "User creation failed. PasswordTooShort -
                        // ...;DuplicateUserName - ...".
                        msg += string.Join(";", result.Errors.Select(e => $"{e.Code} - {e.Description}"));
                    }

                    //userid is available as it is the admins's email address 
                    if (SLHelper.IdentityServiceProvider == IdentityServiceProviderType.LocalIdentityProvider)
                    {
                        DeploymentType deploymentType = SLHelper.GetDeploymentType(_configuration);
                        _organizationService.RemoveMembers(userId, orgKey, deploymentType, request.UserId);
                    }
                    // This plain Exception reaches the final catch-all below unless the
                    // unavailability filter accepts it, so a failed account creation normally
                    // answers 500 with this text.
                    throw new Exception(msg);
                }


                return NoContent();
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // The filtered catch is tested first. Any exception that
                // SLHelper.AldaTorUnavailableCatchFilter accepts becomes 503 before the specific
                // handlers below are considered.
                _logger.LogError(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from adding a member to the organization: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to add a member to a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (Exception ex)
            {
                // Catch-all for everything else, including the account-creation failure thrown
                // above; the message is prefixed and returned as 500.
                string errMsg = $"The new member could not be added: {ex.Message}";
                _logger.LogError(errMsg);
                return StatusCode(500, errMsg ?? "");
            }
        }

        /// <summary>
        /// Finds the member by user name, which for accounts made by AddNewMember is the email. A
        /// missing account throws KeyNotFoundException, which GetMember reports as an identity
        /// discrepancy.
        /// </summary>
        private async Task<string> GenerateResetPasswordCode(string userId)
        {
            var user = await _userManager.FindByNameAsync(userId);
            if (user == null)
                throw new KeyNotFoundException();

            string resetPwdCode = await _userManager.GeneratePasswordResetTokenAsync(user);
            if (!string.IsNullOrEmpty(resetPwdCode))
            {
                // The Identity token is UTF-8 encoded and then Base64Url encoded, so it can travel
                // in URLs and JSON without escaping. A consumer has to reverse both steps before
                // passing it to ResetPasswordAsync.
                resetPwdCode = Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(resetPwdCode));
            }
            // Logged at trace level, with the user name only and not the token.
            _logger.LogTrace("Created a new reset password code for user {0}", userId);

            return resetPwdCode;
        }

        /// <summary>
        /// Sets the role for the given users
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <param name="userNames"></param>
        /// <returns></returns>
        [HttpPut("{orgExtId}/members")]
        [SwaggerOperation("AddMembers")]
        [SwaggerResponse(204)]
        public virtual ActionResult AddMembers([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromBody][Required][EmailAddressArrayAttribute] params string[] userNames)
        {
            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                // The body is a JSON array of addresses checked by EmailAddressArrayAttribute.
                // Unlike AddNewMember, no identity accounts are created here; only the
                // service-layer membership changes.
                _organizationService.AddMembers(userId, orgKey, userNames);
                return NoContent();
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from adding members to the organization: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to add members to a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted invalid operation on organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }

        }

        /// <summary>
        /// Removes the user from the directory
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId"></param>
        /// <param name="userNames"></param>
        /// <returns></returns>
        [HttpDelete("{orgExtId}/members")]
        [SwaggerOperation("RemoveMembers")]
        [SwaggerResponse(204)]
        public virtual async Task<IActionResult> RemoveMembers([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromBody][Required] params string[] userNames)
        {

            // Accessing the caching infrastructure requires connection to the data grid.  It's an error if that's not happening
            IActionResult grid_result = _storeCheckerService.GetActionResultFromStoreConnection();

            if (grid_result != null)
                return grid_result;


            // Resolved before the try, so a failure while reading the deployment type is not
            // handled by the catches below.
            DeploymentType deploymentType = SLHelper.GetDeploymentType(_configuration);

            ExternalOrganizationKey orgKey = new ExternalOrganizationKey(orgExtId);

            // Collects the names whose local account deletion reported failure, so one failed
            // deletion does not stop the loop for the rest.
            List<string> usersToDelete = new List<string>();

            try
            {
                // Memberships are removed first and local accounts deleted afterwards, so a
                // failure in the loop leaves the members removed from the organization while their
                // accounts remain.
                _organizationService.RemoveMembers(userId, orgKey, deploymentType, userNames);

                //userid is available as it is the admins's email address 
                if (SLHelper.IdentityServiceProvider == IdentityServiceProviderType.LocalIdentityProvider)
                {
                    // Accounts are deleted one at a time, each awaited in turn. Under any other
                    // identity provider this block is skipped and only memberships are removed.
                    foreach (string userName in userNames)
                    {
                        //delete the user from local identity provide
                        bool deleted = await DeleteUserFromLocalIdentityService(userName);
                        if (!deleted)
                        {
                            usersToDelete.Add(userName);
                        }
                    }

                }

                if (usersToDelete.Any())
                {
                    string errMsg = $"The following user accounts could not be deleted: {string.Join(", ", usersToDelete)}";
                    _logger.LogError(errMsg);
                    return StatusCode(StatusCodes.Status500InternalServerError, errMsg);
                }

                return NoContent();
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from removing members from the organization: {1}", userId, orgExtId);
                return Unauthorized(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to remove members from a nonexistent organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to remove members from a personal organization: {1}", userId, orgExtId);
                return BadRequest(ex.Message);
            }
            catch (Exception ex)
            {
                // Catch-all after the specific handlers. Other failures, such as from session
                // revocation or the identity database during deletion, become 500 with the raw
                // exception message.
                _logger.LogError(ex, "Failed to remove users.");
                return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Returns true when no user is found by that name, treating an absent account as already
        /// deleted. It returns false only when DeleteAsync fails and reports at least one error;
        /// exceptions from the session or database steps propagate to the caller.
        /// </summary>
        private async Task<bool> DeleteUserFromLocalIdentityService(string userId)
        {
            AldatorUser? user = await _userManager.FindByNameAsync(userId);

            // The new scope gives the identity DbContext and the session store their own
            // lifetimes, and both are disposed when the using block ends.
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var dbContext = scope.ServiceProvider.GetRequiredService<AldatorIdentityDbContext>();
                var opSessionStore = scope.ServiceProvider.GetRequiredService<IOpSessionStore>();

                if (user != null)
                {
                    // Steps run in order: revoke sessions through the session store, bulk-delete
                    // the Sessions rows keyed by user.Id with a single ExecuteDeleteAsync
                    // statement that bypasses change tracking, then delete the account.
                    await opSessionStore.RevokeSessionsAsync(user.Id);
                    await dbContext.Sessions.Where(x => x.Key.Equals(user.Id)).ExecuteDeleteAsync();
                    var result = await _userManager.DeleteAsync(user);
                    if (!result.Succeeded)
                    {
                        string msg = $"The user account {userId} could not be deleted.";
                        if (result.Errors.Any())
                        {
                            // When errors are present, the default message is replaced by the
                            // error descriptions joined one per line, and that text is logged as a
                            // warning.
                            msg = String.Join(System.Environment.NewLine, result.Errors.Select(e => e.Description));
                            _logger.LogWarning(msg);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}

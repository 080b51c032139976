/*
 * Serves the create, read, list, update and delete endpoints for API keys scoped to one
 * organisation and deployment pair, with the caller identified by the "emails" claim. Each action
 * first asks the store checker for an early result and returns it unchanged when it is non-null,
 * before any key service call. It then builds an ExternalDeploymentKey from the two route segments
 * and calls IApiKeyService. KeyNotFoundException becomes 404 and InvalidOperationException becomes
 * 401 carrying the exception message. Create, delete and update also write an audit line through
 * the grid logger after the service call succeeds.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.ApiKey;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// Every action inherits the base route, so a full path looks like
    /// api/v1/account/ApiKeys/{orgExtId}/{deploymentExtId}[/{apiKeyId}], and all of them need an
    /// authenticated caller.
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/v1/account/[controller]")]
    [ValidateModelState]
    public class ApiKeysController : ControllerBase
    {
        private readonly IApiKeyService _apiKeyService;
        private readonly IStoreCheckerService _storeCheckerService;
        private readonly DataContext _context;
        private readonly IAccountService _accountService;
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<ApiKeysController> _logger;

        public ApiKeysController(DataContext datacontext, IApiKeyService apiKeyService, IStoreCheckerService storeCheckerService, IGridLogger gridLogger, ILogger<ApiKeysController> logger)
        {
            _apiKeyService = apiKeyService;
            _storeCheckerService = storeCheckerService;
            _context = datacontext;
            _gridLogger = gridLogger;
            _logger = logger;
            // AccountService is constructed here over the injected DataContext rather than
            // resolved from the container, so it shares the same context instance as the rest of
            // this request.
            _accountService = new AccountService(_context);
        }

        /// <summary>
        /// Create an API key that is associated with the requesting user and deployment
        /// </summary>
        [Route("{orgExtId}/{deploymentExtId}")]
        [HttpPost]
        [SwaggerOperation("CreateApiKey")]
        [SwaggerResponse(201, type: typeof(string))]
        public virtual IActionResult CreateApiKey([FromClaim("emails")][Required] string userId, [FromBody][Required] ModifyApiKeyDetails apiKey, 
            [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {
            var extDeplKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // The store check runs before the service call, so a non-null result short-circuits
            // the request and no key is created.
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (null != actionResult) return actionResult;

            ApiKeyDetails? key;
            try
            {
                // The service signals that the user may not add a key to this deployment by
                // throwing InvalidOperationException, which is mapped to 401 below with its
                // message passed back to the client.
                key = _apiKeyService.AddNewApiKey(userId, extDeplKey, apiKey.Description);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from creating an API key", userId);
                return Unauthorized(e.Message);
            }            

            // The audit entry is written only after AddNewApiKey returned without throwing, so
            // rejected attempts appear in the warning log, not the grid log.
            _gridLogger.LogInformation(userId, extDeplKey, $"API key added: {key?.Description} ({key?.Id})");           
            // The action name and the route values orgExtId, deploymentExtId and apiKeyId must
            // match the GetApiKey route so the generated Location header resolves to the new key.
            return CreatedAtAction("GetApiKey", new { orgExtId, deploymentExtId, apiKeyId = key!.Id }, key);

        }

        /// <summary>
        /// Deletes an API key that is associated with the requesting user and deployment.
        /// </summary>
        [Route("{orgExtId}/{deploymentExtId}/{apiKeyId}")]
        [HttpDelete]
        [SwaggerOperation("DeleteApiKey")]
        public virtual IActionResult DeleteApiKeyAsync([FromClaim("emails")][Required] string userId, [FromRoute][Required] int apiKeyId, 
            [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {
            // This is initialised to null because it is read after the try block, where the
            // compiler needs it definitely assigned.
            ApiKeyDetails? key = null;
            var extDeplKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (null != actionResult) return actionResult;

            try
            {
                // The key is fetched before deletion so its description is still available for the
                // audit message. If it does not exist, KeyNotFoundException skips DeleteApiKey and
                // yields 404.
                key = _apiKeyService.GetApiKey(userId, extDeplKey, apiKeyId);
                _apiKeyService.DeleteApiKey(userId, extDeplKey, apiKeyId);    
            }                
            catch (KeyNotFoundException e) {
                _logger.LogWarning(e, "User {0} attempted to delete a nonexistent API key: {1}", userId, apiKeyId);
                return NotFound();
            }            
            catch(InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} attempted to delete an invalid API key: {1}", userId, apiKeyId);
                return Unauthorized(e.Message);
            }

            // The key is null here only when GetApiKey returned null without throwing. In that
            // case the audit line falls back to the id alone.
            if (null != key)
            {
                _gridLogger.LogInformation(userId, extDeplKey, $"API Key removed: {key.Description} ({apiKeyId})");
            }
            else
            {
                _gridLogger.LogInformation(userId, extDeplKey, $"API Key removed: ({apiKeyId})");
            }
            // A successful delete returns 204 with no body, whichever audit message was written.
            return NoContent();
        }

        /// <summary>
        /// Returns an API key that is associated with the requesting user.  
        /// </summary>
        [Route("{orgExtId}/{deploymentExtId}/{apiKeyId}")]
        [HttpGet]
        [SwaggerOperation("GetApiKey")]
        [SwaggerResponse(200, type: typeof(ApiKeyDetails))]
        public virtual IActionResult GetApiKey([FromClaim("emails")] [Required] string userId, [FromRoute] [Required] int apiKeyId, 
            [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {   
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (null != actionResult) return actionResult;

            try
            {
                // Unlike the create and delete actions, the deployment key is built inside the
                // try, so both catch blocks also cover its construction.
                var extDeplKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                var key = _apiKeyService.GetApiKey(userId, extDeplKey, apiKeyId);
                // The key details object itself becomes the 200 response body.
                return Ok(key);
            }
            catch (KeyNotFoundException e)
            {
                _logger.LogWarning(e, "User {0} attempted to retrieve a nonexistent API key: {1}", userId, apiKeyId);
                return NotFound();
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} attempted to retrieve an invalid API key: {1}", userId, apiKeyId);
                return Unauthorized(e.Message);
            }
        }

        /// <summary>
        /// Returns a list of API key IDs that are associated with the requesting user and deployment.
        /// </summary>
        [Route("{orgExtId}/{deploymentExtId}")]
        [HttpGet]
        [SwaggerOperation("GetApiKeys")]
        [SwaggerResponse(200, type: typeof(IEnumerable<ApiKeyDetails>))]
        public virtual IActionResult GetApiKeys([FromClaim("emails")] [Required] string userId, 
            [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (null != actionResult) return actionResult;

            try
            {
                // Listing has no KeyNotFoundException handler, so only InvalidOperationException,
                // such as a deployment the user cannot access, is translated here.
                var extDeplKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                var keys = _apiKeyService.GetAllApiKeys(userId, extDeplKey);
                // An empty list produces 204 No Content rather than 200 with an empty array, so
                // clients must handle both codes.
                return keys.Any() ? Ok(keys) : NoContent();
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} attempted to retrieve API keys for invalid deployment", userId);
                return Unauthorized(e.Message);
            }
            
        }

        /// <summary>
        /// Updates an API key that is associated with the requesting user and deployment.
        /// </summary>
        [Route("{orgExtId}/{deploymentExtId}/{apiKeyId}")]
        [HttpPut]
        [SwaggerOperation("UpdateApiKey")]
        public virtual IActionResult UpdateApiKeyAsync([FromClaim("emails")][Required]string userId, [FromRoute][Required] int apiKeyId, [FromBody][Required] ModifyApiKeyDetails apiKey,
            [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {   
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (null != actionResult) return actionResult;

            var extDeplKey =  new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                // Only the description from the request body is applied, and any other field in
                // ModifyApiKeyDetails is ignored by this call.
                _apiKeyService.UpdateDescription(userId, extDeplKey, apiKeyId, apiKey.Description);
            }
            catch (KeyNotFoundException e)
            {
                _logger.LogWarning(e, "User {0} attempted to update a nonexistent API key: {1}", userId, apiKeyId);
                return NotFound();
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} attempted to update an invalid API key: {1}", userId, apiKeyId);
                return Unauthorized(e.Message);
            }

            // The audit line records only the key id, not the new description. It is reached only
            // when UpdateDescription returned without throwing.
            _gridLogger.LogInformation(userId, extDeplKey, $"API key updated: {apiKeyId}");           
            return NoContent();
        }
    }
}

/*
 * Exposes HTTP endpoints for one deployment, addressed by organisation and deployment external
 * IDs: update its details, read or replace its connection settings, and resync its components.
 * Each action builds an ExternalDeploymentKey from the route and calls a deployment service with
 * the caller's "emails" claim as the user ID. Every action maps InvalidOperationException from the
 * service to 404 with a message naming both IDs. Replacing the connection settings also resets the
 * deployment's connection stats service. Resync first asks the store checker whether it may
 * proceed.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Deployment;
using Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;

namespace Aldator.Modules.WebService.Api.Controllers
{ 
    [ApiController]
    [Authorize]
    [ValidateModelState]
    [Route("api/v1/[controller]")]
    public class DeploymentsController : ControllerBase
    { 
        /// <summary>
        /// Injected as the concrete class, unlike the other services, which are interfaces.
        /// </summary>
        private readonly DeploymentService _deploymentService;
        private readonly IDeploymentAdministrationService _deploymentAdminService;
        private readonly IStoreCheckerService _storeCheckerService;
        /// <summary>
        /// Stored but not read by any action shown here.
        /// </summary>
        private readonly DataContext _context;
        private readonly ILogger<DeploymentsController> _logger;
        private readonly IModuleOrConnectionStatsService _moduleOrConnectionStatsService;

        public DeploymentsController(DataContext context, DeploymentService deploymentService, IDeploymentAdministrationService deploymentAdminService, IModuleOrConnectionStatsService moduleOrConnectionStatsService, IStoreCheckerService storeCheckerService, ILogger<DeploymentsController> logger)
        { 
            _context = context;
            _deploymentService = deploymentService;
            _deploymentAdminService = deploymentAdminService;
            _moduleOrConnectionStatsService = moduleOrConnectionStatsService;
            _storeCheckerService = storeCheckerService;
            _logger = logger;
        }
        
        /// <summary>
        /// Update a deployment
        /// </summary>
        /// <response code="202">Deployment updated</response>
        [HttpPut]
        [Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerOperation("UpdateDeployment")]
        [SwaggerResponse(statusCode: 202)]
        public virtual ActionResult UpdateDeployment([FromClaim("emails"), Required]string userId, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId, [FromBody, Required]DeploymentDetails updatedDeployment)
        {  
            // Only null or empty names are rejected; a name of spaces passes on to the service.
            if (updatedDeployment == null || string.IsNullOrEmpty(updatedDeployment.Name))
            {
                // Returns 400 before any service call.
                return StatusCode((int)HttpStatusCode.BadRequest, "The provided deployment name cannot be null or empty.");
            }

            try
            {
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                _deploymentService.UpdateDeployment(userId, deploymentKey, updatedDeployment);
                // 202 with no body once the service call returns without throwing.
                return StatusCode((int)HttpStatusCode.Accepted);
            }
            catch (InvalidOperationException)
            {
                // Every InvalidOperationException is reported as a missing org or deployment,
                // whatever its actual message.
                _logger.LogError($"Could not find Org/Deployment with external IDs {orgExtId} and {deploymentExtId}");
                return StatusCode((int)HttpStatusCode.NotFound, $"No Org/Deployment could be found with IDs {orgExtId}/{deploymentExtId}");
            }
        }

        /// <summary>
        /// Update deployment connection string
        /// </summary>
        /// <response code="202">Deployment updated</response>
        [HttpPut]
        [Route("{orgExtId}/{deploymentExtId}/ConnectionString")]
        [SwaggerOperation("UpdateDeploymentConnectionString")]
        [SwaggerResponse(statusCode: 202)]
        public virtual ActionResult UpdateDeploymentConnectionString([FromClaim("emails"), Required]string userId, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId, [FromBody, Required]Aldator.Modules.WebService.ServiceLayer.Deployment.DeploymentConnectionStringUpdate updatedDeployment)
        {  
            // At least one IP address is required. Example: an empty list gives 400 before the
            // port is checked.
            if (updatedDeployment.IpAddresses == null || updatedDeployment.IpAddresses.Count == 0)
            {
                return StatusCode((int)HttpStatusCode.BadRequest, "The provided list of IP addresses cannot be null or empty.");
            }

            // Inclusive range: 0 and 65535 are accepted, -1 and 65536 give 400.
            if (updatedDeployment.Port < 0 || updatedDeployment.Port > 65535)
            {
                return StatusCode((int)HttpStatusCode.BadRequest, "The port should be a number between 0 and 65535.");
            }

            try
            {
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                _deploymentService.UpdateDeploymentConnectionString(userId, deploymentKey, updatedDeployment);
                // Runs only after the settings update returned without throwing; if the update
                // fails, the connection is not reset.
                _moduleOrConnectionStatsService.ResetAldatorConnection(userId, deploymentKey);
                return StatusCode((int)HttpStatusCode.Accepted);
            }
            catch (InvalidOperationException)
            {
                // Also catches an InvalidOperationException thrown by the reset, which is then
                // reported as a missing deployment.
                _logger.LogError($"Could not find Org/Deployment with external IDs {orgExtId} and {deploymentExtId}");
                return StatusCode((int)HttpStatusCode.NotFound, $"No Org/Deployment could be found with IDs {orgExtId}/{deploymentExtId}");
            }
        }

        /// <summary>
        /// Get deployment connection string
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/ConnectionString")]
        [SwaggerOperation("GetDeploymentConnectionString")]
        [SwaggerResponse(statusCode: 202, type: typeof(string))]
        public virtual ActionResult GetDeploymentConnectionString([FromClaim("emails"), Required]string userId, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId)
        {
            try
            {
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                // The value is returned as the 200 body.
                string connectionString = _deploymentService.GetDeploymentConnectionString(userId, deploymentKey);
                return Ok(connectionString);
            }
            catch (InvalidOperationException)
            {
                // Same 404 mapping as the update actions.
                _logger.LogError($"Could not find Org/Deployment with external IDs {orgExtId} and {deploymentExtId}");
                return StatusCode((int)HttpStatusCode.NotFound, $"No Org/Deployment could be found with IDs {orgExtId}/{deploymentExtId}");
            }
        }

        /// <summary>
        /// Resync all components
        /// </summary>
        /// <response code="204">Resync started</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/resync")]
        [SwaggerOperation("ResyncDeploymentComponents")]
        [SwaggerResponse(statusCode: 204)]
        public virtual async Task<IActionResult> ResyncDeploymentComponents([FromClaim("emails"), Required]string userId, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId)
        {
            // A non-null result from the store checker is returned as is and the resync is not
            // attempted; null means the resync may proceed.
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (actionResult is not null)
            {
                return actionResult;
            }
            try
            {
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                // Logs the server's local clock time at which the resync began.
                _logger.LogInformation($"The resync operation is initiated on {DateTime.Now} (local time).");
                // Awaited, so the 204 below is sent only after validation and resync have
                // finished.
                await _deploymentAdminService.ValidateAndResyncDeploymentComponents(userId, deploymentKey);

                return NoContent();
            }
            catch (InvalidOperationException)
            {
                _logger.LogError($"Could not find Org/Deployment with external IDs {orgExtId} and {deploymentExtId}");
                return StatusCode((int)HttpStatusCode.NotFound, $"No Org/Deployment could be found with IDs {orgExtId}/{deploymentExtId}");
            }
            catch (ApplicationException e)
            {
                _logger.LogError(e, "User {0} initiated the resync of all deployment components, but an error occurred: {1}", userId, e.Message);
                // The null-coalescing operator keeps the 500 body a string even if the message is
                // null.
                return StatusCode((int)HttpStatusCode.InternalServerError, e.Message ?? "");
            }
            catch (Exception x) when (SLHelper.AldaTorUnavailableCatchFilter(x))
            {
                // Logged at error level here, where the data exporter controller uses critical;
                // the client still gets 503.
                _logger.LogError(x, "AldaTor data grid is unavailable");
                return StatusCode((int)HttpStatusCode.ServiceUnavailable, "AldaTor data grid is unavailable");
            }
        }
    }
}

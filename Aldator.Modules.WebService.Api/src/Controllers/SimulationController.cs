/*
 * Exposes two authorized endpoints for a deployment's simulation: one reads its parameters and one
 * runs a named command on it. Each endpoint builds an ExternalDeploymentKey from the organization
 * and deployment route ids. It passes that key and the caller's "emails" claim to
 * ISimulationService, then turns known exceptions into HTTP statuses. Command runs are also
 * written to the grid journal, on success and on InvalidOperationException.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.Simulation;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// The [controller] token resolves to "Simulation", so both actions sit under
    /// api/v1/Simulation.
    /// </summary>
    [Authorize]
    [ApiController]
    [ValidateModelState]
    [Route("api/v1/[controller]")]
    public class SimulationController : ControllerBase
    {
        private readonly ISimulationService _simulationService;
        private readonly ILogger<AccountController> _logger;
        /// <summary>
        /// Writes journal entries keyed by user id and deployment key, apart from the application
        /// log.
        /// </summary>
        private readonly IGridLogger _gridLogger;

        public SimulationController(ISimulationService simulationService, ILogger<AccountController> logger, IGridLogger gridLogger)
        {
            _simulationService = simulationService;
            _logger = logger;
            _gridLogger = gridLogger;
        }

        /// <summary>
        /// Get the simulation parameters of a deployment
        /// </summary>
        [HttpGet, Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(SimulationParameters))]
        [SwaggerOperation("GetSimulationParameters")]
        public virtual async Task<IActionResult> GetSimulationParameters(
            [FromClaim("emails")] [Required] string userId,
            [FromRoute, Required] string orgExtId,
            [FromRoute, Required] string deploymentExtId)
        {
            // Only InvalidOperationException and exceptions accepted by the availability filter
            // are mapped here; any other exception leaves the action unhandled.
            try
            {
                ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                return Ok(await _simulationService.GetSimulationParameters(userId, deploymentKey));
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} does not have permissions to retrieve simulation parameters", userId);
                // The service's message becomes the body of the 401 response.
                return Unauthorized(e.Message);
            }
            catch (Exception e) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(e))
            {
                // Reached only when SLHelper.AldaTorUnavailableCatchFilter returns true for the
                // exception, which is then reported as 503.
                _logger.LogCritical(e, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Process specified command about a simulation
        /// </summary>
        [HttpPost, Route("{orgExtId}/{deploymentExtId}/{commandName}")]
        [SwaggerOperation("ProcessSimulationCommand")]
        public virtual async Task<IActionResult> ProcessSimulationCommand(
            [FromClaim("emails")] [Required] string userId,
            [FromRoute, Required] string orgExtId,
            [FromRoute, Required] string deploymentExtId,
            [FromRoute, Required] DataLayer.EfClasses.SimulationCommand commandName,
            [FromBody, Required] SimulationShortParameters simulationParams)
        {
            // Starts empty so it is definitely assigned; every catch returns, so it is read only
            // after the service call succeeded.
            string JournalMessage = String.Empty;
            // Built before the try so the InvalidOperationException handler can pass it to the
            // grid journal.
            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                // The service returns the text that is journaled once the command has run.
                JournalMessage = await _simulationService.ProcessSimulationCommand(
                    userId: userId, deploymentKey: deploymentKey, commandName: commandName, simulationParams: simulationParams);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogError(e, "User {0} attempted to {1} simulation session, but an error occurred: {2}",
                    userId, commandName, e.Message);
                // Unlike the ApplicationException case below, this failure is also recorded in the
                // deployment's grid journal.
                _gridLogger.LogError(userId, deploymentKey, $"An error occurred when {commandName} the simulation session: {e.Message}");
                // A 400 whose body is the exception message.
                return BadRequest(e.Message);
            }
            catch (ApplicationException e)
            {
                _logger.LogError(e, "User {0} attempted to {1} simulation, but an error occurred: {2}",
                    userId, commandName, e.Message);
                // A 500 whose body names the command and repeats the exception message.
                return StatusCode(500, $"An error occurred when {commandName} the simulation session: {e.Message}");
            }
            catch (Exception e) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(e))
            {
                _logger.LogCritical(e, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
            }

            // Reached only on success; the journal gets the service's message, which the caller
            // does not see.
            _gridLogger.LogInformation(userId, deploymentKey, JournalMessage);

            // 204 with an empty body, whatever the journal message says.
            return NoContent();
        }
    }
}

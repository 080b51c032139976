/*
 * Exposes HTTP endpoints for creating, listing, reading, deleting, starting and stopping the data
 * exporters of one deployment, addressed by organisation and deployment external IDs in the route.
 * Each action pairs those IDs into an ExternalDeploymentKey and passes it, with the caller's
 * "emails" claim as the user ID, to IDataExporterService. The action then turns the exception type
 * the service throws into an HTTP status. Successful changes are recorded in the grid log for that
 * deployment, while failures go to the application logger and, for some error types, to the grid
 * log as well. Adding an exporter first checks that every parameter its type marks as required is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.DataExporter;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;

namespace Aldator.Modules.WebService.Api.Controllers
{ 
    [ApiController]
    [Authorize]
    [ValidateModelState]
    [Route("api/v1/[controller]")]
    public class DataExportersController : ControllerBase
    { 
        /// <summary>
        /// Does all exporter work; this controller only validates input, maps exceptions and logs.
        /// </summary>
        private readonly IDataExporterService _dataExporterService;
        /// <summary>
        /// Used here only to build the account service in the constructor.
        /// </summary>
        private readonly DataContext _context;
        /// <summary>
        /// Per-deployment activity log, keyed by user and deployment; separate from the application
        /// logger below.
        /// </summary>
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<DataExportersController> _logger;
        private readonly IAccountService _accountService;
        
        public DataExportersController(DataContext context, IDataExporterService dataExporterService, IGridLogger gridLogger, ILogger<DataExportersController> logger)
        { 
            _dataExporterService = dataExporterService;
            _context = context;
            _gridLogger = gridLogger;
            _logger = logger;

            // The account service is built directly from the injected context rather than supplied
            // by dependency injection, so it shares the request's DataContext.
            _accountService = new AccountService(_context);
        }

        /// <summary>
        /// Add a new data exporter.
        /// </summary>
        /// <param name="dataExporter">data exporter to create</param>
        /// <response code="201">Created</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerOperation("AddDataExporter")]
        [SwaggerResponse(statusCode: 201, type: typeof(DataExporterDetails))]
        public virtual async Task<IActionResult> AddDataExporter([FromClaim("emails"), Required]string userId, [FromBody, Required]DataExporterDetails dataExporter, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId)
        { 
            // Set empty dictionary if parameters are null
            if (dataExporter.Parameters == null)
            {
                // Replacing null with an empty map lets the ContainsKey check below run without a
                // null reference; the exporter is then passed to the service and echoed in the 201
                // body with this empty map.
                dataExporter.Parameters = new Dictionary<string, string>();
            }

            // Make sure all parameters are present
            IEnumerable<string> parametersChecker = _dataExporterService.GetDataExporterParameters(dataExporter.Type)
                .Where((p) => p.Required)
                .Select((p) => p.Name);

            // Every required name, trimmed, must be a key in Parameters; the keys themselves are
            // not trimmed. Example: a type requiring "host" and "port" with a body of only
            // {"host": "x"} fails here. A type with no required parameters always passes, since
            // All over an empty sequence is true.
            if (!parametersChecker.All((requiredParameter) => dataExporter.Parameters.ContainsKey(requiredParameter.Trim())))
            {
                // Nothing has been sent to the service or written to the grid log when this
                // returns.
                return BadRequest("One or more required parameters were not provided.");
            }

            // Built outside the try so the catch blocks can log to the grid against the same key.
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            { 
                await _dataExporterService.AddNewDataExporter(userId, deploymentKey, dataExporter);
            }
            catch (DuplicateNameException e)
            { 
                // A name clash is the one add failure also written to the grid log, so it shows in
                // the deployment's own history.
                _logger.LogWarning(e, "User {0} attempted to create data exporter {1}, but a data exporter by that name already exists.", userId, dataExporter.DataExporterName);
                _gridLogger.LogError(userId, deploymentKey, $"An error occurred when adding the {dataExporter.DataExporterName} data exporter: {e.Message}");
                return Conflict(e.Message);
            }
            catch (ApplicationException e)
            { 
                // Only the application logger records this case; the client gets the exception
                // message in a 500 body.
                _logger.LogError(e, "User {0} attempted to add running data exporter {1}, but an error occurred: {2}", userId, dataExporter.DataExporterName, e.Message);
                return StatusCode(500, $"An error occurred when adding the {dataExporter.DataExporterName} data exporter: {e.Message}");
            }
            catch (InvalidOperationException e)
            { 
                // The service signals a permission failure with InvalidOperationException, which
                // this action maps to 401.
                _logger.LogWarning(e, "User {0} was forbidden from adding data exporter {1}", userId, dataExporter.DataExporterName);
                return Unauthorized(e.Message);
            }
            catch (Exception x) when (SLHelper.AldaTorUnavailableCatchFilter(x))
            {
                // Reached only when the helper's filter accepts the exception; any other exception
                // type not caught above propagates out of the action.
                _logger.LogCritical(x, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            // Logged only after the service call returned without throwing, so the grid log never
            // records an add that failed.
            _gridLogger.LogInformation(userId, deploymentKey, $"Data exporter added: {dataExporter.DataExporterName}");
            // The route values match GetDataExporterByName's route, so the Location header points
            // at the new exporter; the body is the submitted details.
            return CreatedAtAction(nameof(GetDataExporterByName), new { orgExtId, deploymentExtId, dataExporterName = dataExporter.DataExporterName }, dataExporter);
        }

        /// <summary>
        /// Delete data exporter by name.
        /// </summary>
        /// <param name="dataExporterName">Name of the data exporter</param>
        /// <response code="204">Data exporter deleted</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{dataExporterName}")]
        [SwaggerOperation("DeleteDataExporter")]
        public virtual async Task<IActionResult> DeleteDataExporter([FromClaim("emails"), Required]string userId, [FromRoute(Name = "dataExporterName"), Required]string dataExporterName, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId)
        { 
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // Written before the service call, so the grid log shows the attempt even when the
            // delete then fails.
            _gridLogger.LogInformation(userId, deploymentKey, $"Deleting {dataExporterName} data exporter...");
            try
            { 
                await _dataExporterService.DeleteDataExporter(userId, deploymentKey, dataExporterName);
            }
            catch (KeyNotFoundException e)
            { 
                _logger.LogWarning(e, "User {0} attempted to delete a data exporter that does not exist: {1}", userId, dataExporterName);
                // A missing exporter gives a 404 with no body and no grid log entry.
                return NotFound();
            }
            catch (InvalidOperationException e)
            { 
                _logger.LogWarning(e, "User {0} was forbidden from deleting data exporter {1}", userId, dataExporterName);
                return Unauthorized(e.Message);
            }
            catch (Exception x) when (SLHelper.AldaTorUnavailableCatchFilter(x))
            {
                _logger.LogCritical(x, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            _gridLogger.LogInformation(userId, deploymentKey, $"{dataExporterName} deleted");
            // 204: the delete has no body to return.
            return NoContent();
        }

        /// <summary>
        /// Get data exporter by name.
        /// </summary>
        /// <param name="dataExporterName">Name of the data exporter</param>
        /// <response code="200">Data exporter found</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{dataExporterName}")]
        [SwaggerOperation("GetDataExporterByName")]
        [SwaggerResponse(statusCode: 200, type: typeof(DataExporterDetails))]
        public virtual IActionResult GetDataExporterByName([FromClaim("emails"), Required]string userId, [FromRoute(Name = "dataExporterName"), Required]string dataExporterName, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId)
        { 
            // Unlike the state-changing actions, this one has no filter for the grid being
            // unavailable; only the two exception types below are mapped.
            try
            { 
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                // Synchronous call; the result is returned as the 200 body unchanged.
                var dataExporter = _dataExporterService.GetDataExporter(userId, deploymentKey, dataExporterName);

                // Reaching this line means the lookup did not throw.
                return Ok(dataExporter);
            }
            catch (KeyNotFoundException e)
            { 
                _logger.LogWarning(e, "User {0} attempted to retrieve a nonexistent data exporter: {1}", userId, dataExporterName);
                // Missing exporters are logged only to the application logger.
                return NotFound();
            }
            catch (InvalidOperationException e)
            { 
                _logger.LogWarning(e, "User {0} was forbidden from retrieving data exporter {1}", userId, dataExporterName);
                // Permission failures map to 401 with the service's message.
                return Unauthorized(e.Message);
            }
        }

        /// <summary>
        /// Get a list of data exporter names.
        /// </summary>
        ///<response code="200">List of data exporter names</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerOperation("GetDataExporters")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual IActionResult GetDataExporters([FromClaim("emails"), Required]string userId, [FromRoute]string orgExtId, [FromRoute]string deploymentExtId)
        { 
            // Only InvalidOperationException is mapped here; other exceptions propagate.
            try
            { 
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                var dataExporterNames = _dataExporterService.GetDataExporterNames(userId, deploymentKey);
                // An empty list is answered with 204 and no body rather than 200 with an empty
                // array.
                if (!dataExporterNames.Any())
                {
                    return NoContent();
                }
                // 200 with the names as returned by the service.
                return Ok(dataExporterNames);
            }
            catch (InvalidOperationException e)
            { 
                _logger.LogWarning(e, "User {0} was forbidden from retrieving all data exporters", userId);
                return Unauthorized(e.Message);
            }
        }

        /// <summary>
        /// Start a data exporter by name.
        /// </summary>
        /// <param name="dataExporterName">Name of the data exporter</param>
        /// <response code="204">Data exporter started</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{dataExporterName}/start")]
        [SwaggerOperation("StartDataExporter")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> StartDataExporter([FromClaim("emails"), Required]string userId, [FromRoute(Name = "dataExporterName"), Required]string dataExporterName, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId)
        { 
            // Key is created before the try so the InvalidOperationException handler can log to
            // the grid.
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            { 
                // RequireActiveUser on this action runs before the body executes.
                await _dataExporterService.StartDataExporter(userId, deploymentKey, dataExporterName);
            }
            catch (KeyNotFoundException e)
            { 
                // 404 with no body when the named exporter does not exist.
                _logger.LogWarning(e, "User {0} attempted to start a data exporter that does not exist: {1}", userId, dataExporterName);
                return NotFound();
            }
            catch (InvalidOperationException e)
            { 
                // Here InvalidOperationException is treated as a failed start and answered with
                // 400, not with 401 as in the add, delete and read actions.
                _logger.LogError(e, "User {0} attempted to start data exporter {1}, but an error occurred: {2}", userId, dataExporterName, e.Message);
                _gridLogger.LogError(userId, deploymentKey, $"An error occurred when starting the {dataExporterName} data exporter: {e.Message}");
                return BadRequest(e.Message);
            }
            catch (ApplicationException e)
            { 
                // Logged only to the application logger; the message is returned in a 500 body.
                _logger.LogError(e, "User {0} attempted to start data exporter {1}, but an error occurred: {2}", userId, dataExporterName, e.Message);
                return StatusCode(500, $"An error occurred when starting the {dataExporterName} data exporter: {e.Message}");
            }
            catch (Exception x) when (SLHelper.AldaTorUnavailableCatchFilter(x))
            {
                // Same 503 mapping as the other state-changing actions.
                _logger.LogCritical(x, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            // Written only after a start that did not throw.
            _gridLogger.LogInformation(userId, deploymentKey, $"Data exporter started: {dataExporterName}");
            // 204 is returned once the service call has completed without error.
            return NoContent();
        }

        /// <summary>
        /// Stop a data exporter by name.
        /// </summary>
        /// <param name="dataExporterName">Name of the data exporter</param>
        /// <response code="204">Data exporter stopped</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{dataExporterName}/stop")]
        [SwaggerOperation("StopDataExporter")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> StopDataExporter([FromClaim("emails"), Required]string userId, [FromRoute(Name = "dataExporterName"), Required]string dataExporterName, [FromRoute, Required]string orgExtId, [FromRoute, Required]string deploymentExtId)
        { 
            // Mirrors StartDataExporter step for step, calling the stop operation instead.
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            { 
                // Awaited so that exceptions from the stop surface in the catch blocks below.
                await _dataExporterService.StopDataExporter(userId, deploymentKey, dataExporterName);
            }
            catch (KeyNotFoundException e)
            { 
                // 404 without a body; nothing is written to the grid log.
                _logger.LogWarning(e, "User {0} attempted to stop a data exporter that does not exist: {1}", userId, dataExporterName);
                return NotFound();
            }
            catch (InvalidOperationException e)
            { 
                // As in start, InvalidOperationException becomes 400 and is also written to the
                // grid log.
                _logger.LogError(e, "User {0} attempted to stop data exporter {1}, but an error occurred: {2}", userId, dataExporterName, e.Message);
                _gridLogger.LogError(userId, deploymentKey, $"An error occurred when stopping the {dataExporterName} data exporter: {e.Message}");
                return BadRequest(e.Message);
            }
            catch (ApplicationException e)
            { 
                // 500 with the exception message; not written to the grid log.
                _logger.LogError(e, "User {0} attempted to stop data exporter {1}, but an error occurred: {2}", userId, dataExporterName, e.Message);
                return StatusCode(500, $"An error occurred when stopping the {dataExporterName} data exporter: {e.Message}");
            }
            catch (Exception x) when (SLHelper.AldaTorUnavailableCatchFilter(x))
            {
                // Filtered catch for an unavailable data grid, giving 503.
                _logger.LogCritical(x, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            // Recorded only when the stop completed without throwing.
            _gridLogger.LogInformation(userId, deploymentKey, $"Data exporter stopped: {dataExporterName}");

            // 204 with no body.
            return NoContent();
        }
    }
}

/*
 * Exposes three deployment-scoped endpoints: clearing and reading a deployment's message history
 * through the grid logger, and reading its system statistics. Every action first asks the store
 * checker for an early result, then builds an ExternalDeploymentKey from the two route segments
 * and calls a service with the caller's emails claim as the user id. Exceptions accepted by the
 * SLHelper filter are logged and turned into 503 responses. When no statistics come back, the
 * statistics action registers a system-statistics widget for the deployment and answers 202
 * instead of 200.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Deployment;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Aldator.Modules.WebService.ServiceLayer.SystemStatistics;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// Authorize requires an authenticated caller for every action, and each action reads its user
    /// id from that caller's emails claim.
    /// </summary>
    [Authorize]
    [ApiController]
    [ValidateModelState]
    [RequireActiveUser]
    [Route("api/v1/[controller]")]
    public class SystemController : ControllerBase
    {
        private readonly IWidgetGridService _widgetGridService;
        private readonly IStoreCheckerService _storeCheckerService;
        /// <summary>
        /// The data context is used only to build a DeploymentService when statistics are missing.
        /// </summary>
        private readonly DataContext _context;
        private readonly ISystemStatisticsService _systemStatisticsService;
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<SystemController> _logger;

        public SystemController(ISystemStatisticsService systemStatisticsService, IWidgetGridService widgetGridService, IGridLogger gridLogger, IStoreCheckerService storeCheckerService, DataContext context, ILogger<SystemController> logger)
        {
            _widgetGridService = widgetGridService;
            _storeCheckerService = storeCheckerService;
            _context = context;
            _systemStatisticsService = systemStatisticsService;
            _gridLogger = gridLogger;
            _logger = logger;
        }

        /// <summary>
        /// Delete all messages (Broadcast, Alerts and Errors)
        /// </summary>
        [HttpDelete, Route("messages/{orgExtId}/{deploymentExtId}")]
        [SwaggerOperation("DeleteMessages")]
        public virtual async Task<IActionResult> DeleteMessages(
            [FromClaim("emails")] [Required] string userId,
            [FromRoute] string orgExtId,
            [FromRoute] string deploymentExtId)
        {
            // A non-null result from the store checker ends the request and is returned unchanged,
            // before any grid call; null lets the action continue.
            var operationResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (operationResult != null)
            {
                return operationResult;
            }
            // The key pairs the organisation and deployment external ids exactly as they appear in
            // the route; nothing here validates them.
            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _gridLogger.ClearLogHistoryAsync(userId: userId, deploymentKey: deploymentKey);
                // Success returns 204 with no body.
                return NoContent();
            }
            catch (Exception e) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(e))
            {
                // Only exceptions the SLHelper filter accepts are caught; any other exception
                // leaves the action unhandled.
                _logger.LogError(e, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Get all messages (Broadcast, Alerts and Errors) since some DateTime
        /// </summary>
        /// <param name="after">Unix timestamp of date after which to return messages</param>
        [HttpGet, Route("messages/{orgExtId}/{deploymentExtId}")]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(IEnumerable<AlertMessageDetails>))]
        [SwaggerOperation("GetMessages")]
        public virtual async Task<IActionResult> GetMessages(
            [FromClaim("emails")] [Required] string userId,
            [FromQuery] long? after,
            [FromRoute] string orgExtId,
            [FromRoute] string deploymentExtId)
        {
            var operationResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (operationResult != null)
            {
                return operationResult;
            }
            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                // The after value is read as milliseconds since the Unix epoch, so 1500 means 1.5
                // seconds after it. Without after, the overload with no time bound is called.
                if (after.HasValue)
                {
                    var messages = await _gridLogger.GetLogHistoryAsync(
                        userId, deploymentKey, DateTimeOffset.FromUnixTimeMilliseconds(after.Value));
                    // The history is sent in the reverse of the order the logger returned it.
                    return Ok(messages.Reverse());
                }
                else
                {
                    var messages = await _gridLogger.GetLogHistoryAsync(userId, deploymentKey);
                    return Ok(messages.Reverse());
                }
            }
            catch (InvalidOperationException e)
            {
                // InvalidOperationException is matched before the filtered clause, so it maps to
                // 503 whether or not the filter would accept it.
                _logger.LogError(e, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
            }
            catch (Exception e) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(e))
            {
                _logger.LogError(e, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Get the system statistics of a deployment
        /// </summary>
        [HttpGet, Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(SystemStatistics))]
        [SwaggerOperation("GetSystemStatistics")]
        public virtual async Task<IActionResult> GetSystemStatistics(
            [FromClaim("emails")] [Required] string userId,
            [FromRoute] string orgExtId,
            [FromRoute] string deploymentExtId)
        {
            var operationResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (operationResult != null)
            {
                return operationResult;
            }
            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                // Statistics are always requested for DeploymentService.DefaultDeploymentName,
                // whatever the deployment key.
                var systemStatistics = await _systemStatisticsService.GetAsync(
                    userId, deploymentKey, DeploymentService.DefaultDeploymentName);
                // A null result means there is nothing to return yet, so the action sets up the
                // widget instead of failing.
                if (systemStatistics == null)
                {
                    // DeploymentService is created for this request over the injected context; its
                    // details supply the deployment name used as the widget's model name.
                    DeploymentService deploymentService = new DeploymentService(_context);
                    var deploymentDetails = deploymentService.GetDeploymentDetails(userId, deploymentKey);
                    // The widget name "__aldator_system_statistics" is fixed. The request then
                    // ends with 202 and no body, whatever AddAsync did beyond not throwing.
                    await _widgetGridService.AddAsync(
                        userId: userId, deploymentKey: deploymentKey,
                        widgetDetails: new WidgetDetails() 
                        { 
                            WidgetName = "__aldator_system_statistics", ModelName = deploymentDetails.Name });

                    return Accepted();
                }
                else
                {
                    // Rounding changes the returned object in place and uses Math.Round's default
                    // to-even rule at midpoints. For example, an average size of 512.6 becomes 513
                    // and 2.5 becomes 2, while CPU 37.456 becomes 37.46.
                    systemStatistics.AverageMessageSize = Math.Round(systemStatistics.AverageMessageSize, digits: 0);
                    systemStatistics.CpuUtilization = Math.Round(systemStatistics.CpuUtilization, digits: 2);
                    systemStatistics.MemoryInUseMb = Math.Round(systemStatistics.MemoryInUseMb, digits: 2);
                    systemStatistics.MessagesPerSecond = Math.Round(systemStatistics.MessagesPerSecond, digits: 2);
                    return Ok(systemStatistics);
                }
            }
            catch (Exception e) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(e))
            {
                // Grid-unavailable failures in either branch, including the widget registration,
                // end up here as 503.
                _logger.LogError(e, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
            }
        }
    }
}

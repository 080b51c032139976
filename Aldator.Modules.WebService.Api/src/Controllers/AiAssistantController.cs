using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.AiAssistant;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.ModuleSchema;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Aldator.Modules.WebService.ServiceLayer.WidgetHistoricalData;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// Provides AI assistance services
    /// </summary>
    [ApiController]
    [Authorize]
    [ValidateModelState]
    [Route("api/v1/account/[controller]")]
    public class AiAssistantController : ControllerBase
    {
        private readonly IAiAssistantService _aiAssistantService;
        private readonly IStoreCheckerService _storeCheckerService;
        private readonly IQueryHistoricalDataService _queryHistoricalDataService;
        private readonly IWidgetHistoricalDataService _widgetHistoricalDataService;
        private readonly IModuleSchemaService _moduleSchemaService;
        private readonly DataContext _context;
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<AiAssistantController> _logger;

        /// <summary>
        /// AiAssistantController initialization
        /// </summary>
        /// <param name="datacontext"></param>
        /// <param name="aiAssistantService"></param>
        /// <param name="storeCheckerService"></param>
        /// <param name="queryHistoricalDataService"></param>
        /// <param name="widgetHistoricalDataService"></param>
        /// <param name="moduleSchemaService">Module schema service.</param>
        /// <param name="gridLogger">Grid Logger.</param>
        /// <param name="logger">Logger</param>
        public AiAssistantController(
            DataContext datacontext,
            IAiAssistantService aiAssistantService,
            IStoreCheckerService storeCheckerService,
            IQueryHistoricalDataService queryHistoricalDataService,
            IWidgetHistoricalDataService widgetHistoricalDataService,
            IModuleSchemaService moduleSchemaService,
            IGridLogger gridLogger,
            ILogger<AiAssistantController> logger)
        {
            _aiAssistantService = aiAssistantService;
            _storeCheckerService = storeCheckerService;
            _queryHistoricalDataService = queryHistoricalDataService;
            _widgetHistoricalDataService = widgetHistoricalDataService;
            _moduleSchemaService = moduleSchemaService;
            _context = datacontext;
            _gridLogger = gridLogger;
            _logger = logger;
        }

        /// <summary>
        /// Add or update AI Assistant settings for a Capsule/Deployment
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="settings"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <returns></returns>
        [HttpPut("{orgExtId}/{deploymentExtId}/settings")]
        [SwaggerOperation("AddOrUpdateSettings")]
        [SwaggerResponse(204)]
        public virtual IActionResult AddOrUpdateSettings(
            [FromClaim("emails")][Required]string userId,
            [FromBody][Required]AiAssistantSettings settings,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                _aiAssistantService.AddOrUpdateSettings(userId, deploymentKey, settings);
                _gridLogger.LogInformation(userId, deploymentKey, $"Ai Assistant configuration updated: " +
                    $"(Consent given - {settings.ConsentGiven}, Enabled - {settings.AiEnabled}, Detection Interval" +
                    $" - {settings.DetectionRefreshInterval} seconds - Data Interval {settings.SaveAnomalyDataIntervalSec} seconds)", "system");
                return NoContent();
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from modifying AI settings.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue modifying AI settings.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Get AI settings for a Capsule/deployment
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        [HttpGet("{orgExtId}/{deploymentExtId}/settings")]
        [SwaggerOperation("GetSettings")]
        [SwaggerResponse(200, Type=typeof(AiAssistantSettings))]
        public virtual IActionResult GetSettings(
            [FromClaim("emails")][Required]string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var result =_aiAssistantService.GetSettings(userId, deploymentKey);
                return Ok(result);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from retrieving AI settings", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI settings.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Get AI anomaly log within given data range
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        [HttpGet("{orgExtId}/{deploymentExtId}/messages")]
        [SwaggerOperation("GetAllMessages")]
        [SwaggerResponse(200, Type=typeof(IEnumerable<AiMessageDetails>))]
        public virtual IActionResult GetMessages(
            [FromClaim("emails")][Required]string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var result = _aiAssistantService.GetAiMessageHistory(userId, deploymentKey, null, null);
                if (result.Count() > 0)
                {
                    return Ok(result);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from retrieving AI notifications", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI message.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Get AI anomaly log by module name within given data range
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="moduleName">The full name of the module</param>
        [HttpGet("{orgExtId}/{deploymentExtId}/messages/{moduleName}")]
        [SwaggerOperation("GetModuleMessages")]
        [SwaggerResponse(200, Type=typeof(IEnumerable<AiMessageDetails>))]
        public virtual IActionResult GetModuleMessages(
            [FromClaim("emails")][Required]string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId,
            [FromRoute][Required]string moduleName)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var result = _aiAssistantService.GetAiMessageHistory(userId, deploymentKey, null, moduleName);
                if (result.Count() > 0)
                {
                    return Ok(result);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from retrieving AI notifications", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI message.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Query AI anomaly log to retrieve existing notifications
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="modelName"></param>
        /// <param name="instanceId"></param>
        /// <param name="property"></param>
        /// <param name="groupName"></param>
        /// <param name="widgetName"></param>
        /// <param name="queryName"></param>
        /// <param name="messageType"></param>
        /// <param name="anomalyStartTime"></param>
        [HttpGet("{orgExtId}/{deploymentExtId}/messages/query")]
        [SwaggerOperation("QueryMessages")]
        [SwaggerResponse(200, Type=typeof(IEnumerable<AiMessageDetails>))]
        public virtual IActionResult QueryMessages(
            [FromClaim("emails")][Required]string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId,
            [FromQuery]string modelName,
            [FromQuery]string instanceId,
            [FromQuery]string property,
            [FromQuery]string groupName,
            [FromQuery]string widgetName,
            [FromQuery]string queryName,
            [FromQuery]AiMessageType? messageType,
            [FromQuery]long? anomalyStartTime)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var result = _aiAssistantService.QueryAiMessageHistory(
                    userId, deploymentKey, modelName, queryName, widgetName, instanceId, 
                    property, groupName, anomalyStartTime, messageType);
                if (result != null && result.Any())
                {
                    return Ok(result);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from retrieving AI notifications", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI message.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Add AI notification to log
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="aiMessage">AI message details</param>
        [HttpPost("{orgExtId}/{deploymentExtId}/messages")]
        [SwaggerOperation("LogMessage")]
        [SwaggerResponse(200)]
        public virtual async Task<IActionResult> LogMessage(
            [FromClaim("emails")][Required]string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId,
            [FromBody]AiMessageDetails aiMessage)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _aiAssistantService.LogAsync(userId, deploymentKey, aiMessage);
                await _gridLogger.LogAsync(userId, deploymentKey, Abstractions.UIAlertSeverity.Info,
                    $"AI notification ({aiMessage.Type}): {aiMessage.Message}",
                    aiMessage.ModuleName);
                await _gridLogger.LogAsync(userId, deploymentKey, Abstractions.UIAlertSeverity.Info,
                    $"{aiMessage.ModuleName} - AI notification ({aiMessage.Type}): {aiMessage.Message}", "system");
                return NoContent();
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from adding an AI message", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue logging AI message.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Delete all AI message logs in deployment
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        [HttpDelete("{orgExtId}/{deploymentExtId}/messages")]
        [SwaggerOperation("DeleteAllMessages")]
        [SwaggerResponse(200)]
        public virtual async Task<IActionResult> DeleteAllMessages(
            [FromClaim("emails")][Required]string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _aiAssistantService.ClearAiMessageHistoryAsync(userId, deploymentKey, null);
                return NoContent();
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from deleting AI messages.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue deleting AI messages.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Delete deployment's AI messages based on module name
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="moduleName">The full name of the Module.</param>
        [HttpDelete("{orgExtId}/{deploymentExtId}/messages/{moduleName}")]
        [SwaggerOperation("DeleteModuleMessages")]
        [SwaggerResponse(200)]
        public virtual async Task<IActionResult> DeleteModuleMessages(
            [FromClaim("emails")][Required]string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId,
            [FromRoute][Required]string moduleName)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _aiAssistantService.ClearAiMessageHistoryAsync(userId, deploymentKey, moduleName);
                return NoContent();
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from deleting AI messages.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue deleting AI messages.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Gets all queries and charts that have automatic AI anomaly detection enabled.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <returns></returns>
        [HttpGet("{orgExtId}/{deploymentExtId}/detectionEnabledNames")]
        [SwaggerOperation("GetDetectionEnabledQueries")]
        [SwaggerResponse(200, Type = typeof(DetectionEnabledQueries))]
        public virtual IActionResult GetDetectionEnabledQueries(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                DetectionEnabledQueries result = _aiAssistantService.GetDetectionEnabledQueries(userId, deploymentKey);
                return Ok(result);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from retrieving AI info.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI queries and charts with AI anomaly detection.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Get AI chat response
        /// </summary>
        /// <param name="userId">The security context user identifier.</param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="moduleName">The module name of the injected context data.</param>
        /// <param name="prompt">The request data to the AI Large language model.</param>
        /// <returns>The action result containing the AI response or error.</returns>
        [HttpPost("{orgExtId}/{deploymentExtId}/chat/{moduleName}")]
        [SwaggerOperation("GenerateAiChatResponse")]
        [SwaggerResponse(200, Type = typeof(AiChatResponse))]
        public virtual IActionResult GenerateAiChatResponse(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required]string orgExtId,
            [FromRoute][Required]string deploymentExtId,
            [FromRoute][Required]string moduleName,
            [FromBody][Required]AiPrompt prompt)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                var aiResponse = _aiAssistantService.GenerateAiChatResponse(
                                          userId,
                                          deploymentKey,
                                          orgKey,
                                          moduleName,
                                          prompt);
                return Ok(aiResponse);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from performing this operation.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI chat response.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Get AI-generated query parameters and code
        /// </summary>
        /// <param name="userId">The security context user identifier.</param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="moduleName">The module name of the injected context data.</param>
        /// <param name="prompt">The request data to the AI Large language model.</param>
        /// <returns>The action result containing the AI response or error.</returns>
        [HttpPost("{orgExtId}/{deploymentExtId}/generateQuery/{moduleName}")]
        [SwaggerOperation("GenerateQuery")]
        [SwaggerResponse(200, Type = typeof(AiQueryGenerationResponse))]
        public virtual IActionResult GenerateQuery(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string moduleName,
            [FromBody][Required] AiPrompt prompt)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                var aiResponse = _aiAssistantService.GenerateQuery(
                                          userId,
                                          deploymentKey,
                                          orgKey,
                                          moduleName,
                                          prompt);
                return Ok(aiResponse);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from performing this operation.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI-generated query response.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Get AI-generated chart parameters and code
        /// </summary>
        /// <param name="userId">The security context user identifier.</param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="moduleName">The module name of the injected context data.</param>
        /// <param name="prompt">The request data to the AI Large language model.</param>
        /// <returns>The action result containing the AI response or error.</returns>
        [HttpPost("{orgExtId}/{deploymentExtId}/generateChart/{moduleName}")]
        [SwaggerOperation("GenerateChart")]
        [SwaggerResponse(200, Type = typeof(AiChartGenerationResponse))]
        public virtual IActionResult GenerateChart(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string moduleName,
            [FromBody][Required] AiPrompt prompt)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                var aiResponse = _aiAssistantService.GenerateChart(
                                          userId,
                                          deploymentKey,
                                          orgKey,
                                          moduleName,
                                          prompt);
                return Ok(aiResponse);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from performing this operation.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI-generated chart response.");
                return StatusCode(500, e.Message);
            }
        }

        /// <summary>
        /// Retrieve AI-generated anomaly detection result for provided query
        /// </summary>
        /// <param name="userId">The security context user identifier.</param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="queryName">Name of the query with the using historical data.</param>
        /// <returns>The action result containing the AI response or error.</returns>
        [HttpPost("{orgExtId}/{deploymentExtId}/detectAnomalies/query/{queryName}")]
        [SwaggerOperation("DetectQueryAnomalies")]
        [SwaggerResponse(200, Type = typeof(AiQueryAnomalyResponse))]
        public virtual async Task<IActionResult> DetectQueryAnomalies(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string queryName)
        {
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (actionResult != null)
            {
                return actionResult; // return early
            }

            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                QueryHistoricalDataResult historicalData =
                    await _queryHistoricalDataService.GetAsync(userId, deploymentKey, queryName);
                if (historicalData == null)
                {
                    return StatusCode(404, "No historical data was found for the specified query.");
                }
                AiQueryAnomalyResponse response = _aiAssistantService.DetectQueryAnomalies(
                    userId, deploymentKey, orgKey, historicalData);

                return Ok(response);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from performing this operation.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                if (e.Message == "No data to analyze")
                {
                    return StatusCode(204);
                }
                else
                {
                    _logger.LogError(e, "Issue retrieving AI-generated anomaly response.");
                    return StatusCode(500, e.Message);
                }
            }
        }

        /// <summary>
        /// Retrieve AI-generated anomaly detection result for provided widget
        /// </summary>
        /// <param name="userId">The security context user identifier.</param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="chartName">Name of the widget using the historical data.</param>
        /// <returns>The action result containing the AI response or error.</returns>
        [HttpPost("{orgExtId}/{deploymentExtId}/detectAnomalies/chart/{chartName}")]
        [SwaggerOperation("DetectChartAnomalies")]
        [SwaggerResponse(200, Type = typeof(AiWidgetAnomalyResponse))]
        public virtual async Task<IActionResult> DetectChartAnomalies(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string chartName)
        {
            var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (actionResult != null)
            {
                return actionResult; // return early
            }

            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var orgKey = new ExternalOrganizationKey(orgExtId);

            try
            {
                WidgetHistoricalData historicalData =
                    await _widgetHistoricalDataService.GetAsync(userId, deploymentKey, chartName);
                if (historicalData == null)
                {
                    return StatusCode(404, "No historical data was found for the specified chart.");
                }
                AiWidgetAnomalyResponse response = _aiAssistantService.DetectWidgetAnomalies(
                    userId, deploymentKey, orgKey, historicalData);

                return Ok(response);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from performing this operation.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                if (e.Message == "No data to analyze")
                {
                    return StatusCode(204);
                }
                else
                {
                    _logger.LogError(e, "Issue retrieving AI-generated anomaly response.");
                    return StatusCode(500, e.Message);
                }
            }
        }

        /// <summary>
        /// Retrieve AI-generated ideas
        /// </summary>
        /// <param name="userId">The security context user identifier.</param>
        /// <param name="orgExtId">The organization ExternalId whose deployment is being modified.</param>
        /// <param name="deploymentExtId">The deployment ExternalId or Digital Twin ID that identifies the domain.</param>
        /// <param name="modelName">Name of the model with fields.</param>
        /// <param name="ideaType">The type of idea</param>
        /// <param name="sampleInstances">Model instances to show only current and live instances.</param>
        /// <returns></returns>
        [HttpPost("{orgExtId}/{deploymentExtId}/generateIdeas/{modelName}/{ideaType}")]
        [SwaggerOperation("GenerateIdeas")]
        [SwaggerResponse(200, Type = typeof(AiIdeaGenerationResponse))]
        public virtual async Task<IActionResult> GenerateIdeas(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string modelName,
            [FromRoute][Required] string ideaType,
            [FromBody][Required] List<JObject> sampleInstances)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var orgKey = new ExternalOrganizationKey(orgExtId);

            // Get properties for model fields
            var properties = await _moduleSchemaService.GetPropertiesAsync(userId, deploymentKey, modelName);
            if (!properties.Any())
            {
                return StatusCode(500, "Ideas could not be generated because the fields could not be retrieved.");
            }
            try
            {
                var ideaResponse = _aiAssistantService.GenerateIdeas(
                                          userId,
                                          deploymentKey,
                                          orgKey,
                                          modelName,
                                          ideaType,
                                          properties,
                                          sampleInstances);
                return Ok(ideaResponse);
            }
            catch (InvalidOperationException e)
            {
                _logger.LogWarning(e, "User {0} was forbidden from performing this operation.", userId);
                return Unauthorized(e.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Issue retrieving AI-generated ideas.");
                return StatusCode(500, e.Message);
            }
        }
    }
}

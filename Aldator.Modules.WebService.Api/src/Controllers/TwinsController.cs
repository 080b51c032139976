using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.Api.Attributes;
using Newtonsoft.Json;
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.ModuleInstance;
using Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats;
using Aldator.Modules.WebService.ServiceLayer.ModuleSchema;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Aldator.Modules.WebService.ServiceLayer.Twin;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Api.Controllers
{
    [Authorize]
    [ApiController]
    [ValidateModelState]
    [Route("api/v1/[controller]")]
    public class TwinsController : ControllerBase
    {
        private readonly DataContext _context;
        private readonly IAccountService _accountService;
        private readonly ITwinService _twinService;
        private readonly IStoreCheckerService _storeCheckerService;
        private readonly IModuleInstanceServiceFactory _twinInstanceServiceFactory;
        private readonly IModuleOrConnectionStatsService _twinStatisticsService;
        private readonly IModuleSchemaService _moduleSchemaService;
        private readonly IQueryService _queryService;
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<TwinsController> _logger;

        public TwinsController(DataContext context, ITwinService twinService
            , IStoreCheckerService storeCheckerService
            , IModuleInstanceServiceFactory twinInstanceServiceFactory
            , IModuleOrConnectionStatsService twinStatisticsService
            , IModuleSchemaService twinSchemaService
            , IQueryService queryService
            , IGridLogger gridLogger
            , ILogger<TwinsController> logger)
        {
            _twinService = twinService;
            _context = context;
            _accountService = new AccountService(_context);
            _storeCheckerService = storeCheckerService;
            _twinInstanceServiceFactory = twinInstanceServiceFactory;
            _twinStatisticsService = twinStatisticsService;
            _moduleSchemaService = twinSchemaService;
            _queryService = queryService;
            _gridLogger = gridLogger;
            _logger = logger;
        }

        /// <summary>
        /// Creates a new Digital Twin
        /// </summary>
        /// <remarks>Returns the details of the new Digital Twin.</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <param name="twin">The details of the Digital Twin</param>
        /// <response code="201">Digital Twin was created, details included in response body</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}")]
        [Consumes("multipart/form-data")]
        [SwaggerOperation("AddTwin")]
        [SwaggerResponse(statusCode: 201, type: typeof(TwinDetails), description: "Digital Twin was created, details included in response body")]
        [RequestSizeLimit(204800000)]
        public virtual async Task<IActionResult> AddTwin(
            [FromClaim("emails"), Required] string userId, 
            [FromForm, Required] TwinDetailsWithMLAlgoInfo twin, 
            [Required] IFormFile modelFile,
            IFormFile instanceCsvFile,
            IFormFile machineLearningFile,
            [FromForm] string persistenceProviderName, 
            [FromForm] int backingStorePolicy, 
            [FromForm] int writeBehindIntervalSecs, 
            [FromForm] string alertProviderName, 
            [FromRoute, Required] string orgExtId, 
            [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            byte[] model;
            using (var binaryReader = new BinaryReader(modelFile.OpenReadStream()))
            {
                model = binaryReader.ReadBytes((int)modelFile.Length);
            }
            var modelFileToPass = new ResourceFile
            {
                Filename = modelFile.FileName,
                FileContents = model,
                ResourceFileType = ResourceFileType.Twin
            };
            ResourceFile instanceFileToPass = null;
            if (instanceCsvFile != null)
            {
                byte[] instances;
                using (var binaryReader = new BinaryReader(instanceCsvFile.OpenReadStream()))
                {
                    instances = binaryReader.ReadBytes((int)instanceCsvFile.Length);
                }
                instanceFileToPass = new ResourceFile
                {
                    Filename = instanceCsvFile.FileName,
                    FileContents = instances,
                    ResourceFileType = ResourceFileType.InstanceCsv
                };
            }
            ResourceFile machineLearningFileToPass = null;
            if (machineLearningFile != null)
            {
                var retrainingSettings = twin.MlAlgoRetrainingSettings;
                if (retrainingSettings == null)
                {
                    var missingSettingsMessage = "The Digital Twin model includes a machine learning algorithm but it is missing retraining settings.";
                    _logger.LogError(missingSettingsMessage);
                    return StatusCode(400, missingSettingsMessage);
                }
                var settingsToStore = new MachineLearningAlgorithmRetrainingSettings();
                byte[] algorithm;
                using (var algorithmStream = machineLearningFile.OpenReadStream())
                using (var binaryReader = new BinaryReader(algorithmStream))
                {
                    algorithm = binaryReader.ReadBytes((int)machineLearningFile.Length);
                    var algorithmReferenceName = string.Empty;
                    BinaryClassificationAlgorithm algorithmType;
                    try
                    {
                        algorithmStream.Seek(0, SeekOrigin.Begin);
                        (algorithmReferenceName, algorithmType) = AnomalyDetectionManager.GetAlgorithmReferenceNameFromResourceFile(algorithmStream);
                    }
                    catch (Exception algorithmException)
                    {
                        return StatusCode(400, algorithmException.Message);
                    }
                    settingsToStore.AlgorithmReferenceName = algorithmReferenceName;
                    settingsToStore.AlgorithmType = algorithmType;
                    settingsToStore.DigitalTwinModelName = twin.TwinDetails.ModelName;
                    settingsToStore.AutoRetrainingLevel = retrainingSettings.AutoRetrainingLevel;
                    settingsToStore.MinimumNumberOfDataPointsForRetraining = retrainingSettings.MinimumNumberOfDataPointsForRetraining;
                    settingsToStore.MaximumNumberOfDataPointsToHold = retrainingSettings.MaximumNumberOfDataPointsToHold;
                    settingsToStore.TimeOfLastUpdate = DateTimeOffset.UtcNow;
                    settingsToStore.MinimumTimeBetweenRetrainingsInMinutes = retrainingSettings.MinimumTimeBetweenRetrainingsInMinutes;
                    if (settingsToStore.AutoRetrainingLevel == RetrainingLevel.Immediate && !MachineLearningAlgorithmRetrainingSettings.SupportsAutomatedRetraining(settingsToStore.AlgorithmType))
                    {
                        var retrainingMessage = "The Machine Learning algorithm type cannot be automatically retrained.";
                        _logger.LogError(retrainingMessage);
                        return BadRequest(retrainingMessage);
                    }
                }
                machineLearningFileToPass = new ResourceFile
                {
                    Filename = machineLearningFile.FileName,
                    FileContents = algorithm,
                    ResourceFileType = ResourceFileType.MachineLearningAlgorithm,
                    Parameters = CamelCaseJsonSerialization.Serialize(settingsToStore)
                };
            }
            {
                try
                {
                    await _twinService.AddNewTwinModel(userId, deploymentKey, twin.TwinDetails, modelFileToPass, instanceFileToPass, machineLearningFileToPass, alertProviderName, persistenceProviderName, backingStorePolicy, writeBehindIntervalSecs);
                }
                catch (DuplicateNameException duplName)
                {
                    _logger.LogWarning(duplName, "User {0} attempted to create Digital Twin {1}, but a Digital Twin by that name already exists.", userId, twin.TwinDetails.ModelName);
                    _gridLogger.LogError(userId, deploymentKey, "An error occurred when adding the " + twin.TwinDetails.ModelName + " Digital Twin: " + duplName.Message);
                    return Conflict(duplName.Message);
                }
                catch (ApplicationException anexception)
                {
                    var errorMessage = "An error occurred when adding the " + twin.TwinDetails.ModelName + " Digital Twin model";
                    var requestInformation = string.Empty;
                    if (anexception.InnerException != null)
                    {
                        _gridLogger.LogInformation(userId, deploymentKey, errorMessage + ": " + anexception.InnerException?.Message);
                    }
                    else
                    {
                        _gridLogger.LogInformation(userId, deploymentKey, anexception.Message ?? "");
                    }
                    _logger.LogError(anexception, "User {0} attempted to add running Digital Twin model {1}, but an error occurred: {2} {3}", userId, twin.TwinDetails.ModelName, anexception.Message, requestInformation);
                    return StatusCode(500, errorMessage + ". " + anexception.Message);
                }
                catch (InvalidOperationException ioexception)
                {
                    _logger.LogWarning(ioexception, "User {0} was forbidden from adding Digital Twin model {1}", userId, twin.TwinDetails.ModelName);
                    return Unauthorized(ioexception.Message);
                }
                catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
                {
                    // No point in continuing!  The AldaTor grid is down or unreachable!
                    _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                    return StatusCode(503, "AldaTor data grid is unavailable");
                }
                if (twin.TwinDetails.Status == ModuleStatus.Stored)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, "Digital Twin added: " + twin.TwinDetails.ModelName);
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, "Digital Twin added and deployed: " + twin.TwinDetails.ModelName);
                }
                return CreatedAtAction(nameof(GetTwinByName), new { orgExtId, deploymentExtId, modelName = twin.TwinDetails.ModelName }, twin.TwinDetails);
            }
        }

        /// <summary>
        /// Deletes a Digital Twin
        /// </summary>
        /// <remarks>Deletes a Digital Twin</remarks>
        /// <param name="userId">The user ID</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <param name="modelName">The name of the Digital Twin.</param>
        /// <param name="removeInstances">If true, all twin instances related to this DT will be removed as well.</param>
        /// <response code="204">Digital Twin was successfully removed</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}")]
        [SwaggerOperation("DeleteTwin")]
        public virtual async Task<IActionResult> DeleteTwin([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromQuery] bool? removeInstances, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _twinService.DeleteTwin(userId, deploymentKey, modelName, removeInstances.HasValue ? removeInstances.Value : true);
            }
            catch (KeyNotFoundException keyex)
            {
                _logger.LogWarning(keyex, "User {0} attempted to delete a Digital Twin model that does not exist: {1}", userId, modelName);
                return NotFound();
            }
            catch (ApplicationException anexception)
            {
                var errorMessage = "An error occurred when deleting the " + modelName + " Digital Twin model";
                var requestInformation = string.Empty;
                if (anexception.InnerException != null)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, errorMessage + ": " + anexception.InnerException.Message);
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, anexception.Message ?? "");
                }
                _logger.LogError(anexception, "User {0} attempted to delete {1} Digital Twin model, but an error occurred: {2} {3}", userId, modelName, anexception.Message, requestInformation);
                return StatusCode(500, errorMessage + ". " + anexception.Message);
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogWarning(ioexception, "User {0} was forbidden from deleting Digital Twin model {1}", userId, modelName);
                return Unauthorized(ioexception.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            _gridLogger.LogInformation(userId, deploymentKey, modelName + " deleted");
            return NoContent();
        }

        /// <summary>
        /// Deletes all the Digital Twins
        /// </summary>
        /// <remarks>Returns a list of the Digital Twins that were removed.</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <param name="removeInstances">If true, all twin instances related to a deleted DT will be removed as well.</param>
        /// <response code="200">The list of Digital Twins that were removed is included in the response body</response>
        /// <response code="204">No Digital Twins were removed</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/all")]
        [SwaggerOperation("DeleteAllTwins")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>), description: "The list of Digital Twins that were removed is included in the response body")]
        public virtual async Task<IActionResult> DeleteAllTwins([FromClaim("emails"), Required] string userId, [FromQuery] bool? removeInstances, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var removed = await _twinService.DeleteAllTwins(userId, deploymentKey, removeInstances.HasValue ? removeInstances.Value : true);
                if (removed.Any())
                {
                    foreach (var each in removed)
                    {
                        _gridLogger.LogInformation(userId, deploymentKey, each + " deleted");
                    }
                    return Ok(removed);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (AggregateException ae)
            {
                var successes = ae.Data["successes"] as List<string>;
                var msg = "An error occurred when deleting all Digital Twin models";
                var otherInformation = string.Empty;
                var requestInformation = string.Empty;
                if (successes != null && successes.Count > 0)
                {
                    otherInformation = " The following models were successfully deleted: " + string.Join(", ", successes.ToArray());
                }
                if (ae.InnerException?.InnerException != null)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, msg + ": " + ae.InnerException?.InnerException.Message);
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, ae.InnerException.Message ?? "");
                }
                _logger.LogError(ae, $"{msg} {requestInformation} {otherInformation}");
                return StatusCode(500, $"{msg}. {ae.Message} {otherInformation}.");
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogWarning(ioexception, "User {0} was forbidden from deleting all Digital Twin models", userId);
                return Unauthorized(ioexception.Message);
            }
        }

        /// <summary>
        /// Deploys all the Digital Twins
        /// </summary>
        /// <remarks>Returns a list of the Digital Twins that were deployed.</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">The list of Digital Twins that were deployed is included in the response body</response>
        /// <response code="204">No Digital Twins were deployed</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/deploy")]
        [RequireActiveUser]
        [SwaggerOperation("DeployAllTwins")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>), description: "The list of Digital Twins that were deployed is included in the response body")]
        public virtual async Task<IActionResult> DeployAllTwins([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var deployed = await _twinService.DeployAllTwins(userId, deploymentKey);
                if (deployed.Any())
                {
                    foreach (var each in deployed)
                    {
                        _gridLogger.LogInformation(userId, deploymentKey, each + " deployed.");
                        _gridLogger.LogInformation(userId, deploymentKey, each + " deployed.", each);
                    }
                    return Ok(deployed);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (AggregateException ae)
            {
                var successes = ae.Data["successes"] as List<string>;
                var msg = "An error occurred when deploying all Digital Twin models";
                var otherInformation = string.Empty;
                var requestInformation = string.Empty;
                if (successes != null && successes.Count > 0)
                {
                    otherInformation = " The following models were successfully deployed: " + string.Join(", ", successes.ToArray());
                }
                if (ae.InnerException?.InnerException != null)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, msg + ": " + ae.InnerException?.InnerException.Message);
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, ae.InnerException.Message ?? "");
                }
                _logger.LogError(ae, $"{msg} {requestInformation} {otherInformation}");
                return StatusCode(500, $"{msg}. {ae.Message} {otherInformation}.");
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogWarning(ioexception, "User {0} was forbidden from deploying all Digital Twin models", userId);
                return Unauthorized(ioexception.Message);
            }
        }

        /// <summary>
        /// Deploys a specific Digital Twin
        /// </summary>
        /// <remarks>Deploys a specific Digital Twin</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <param name="modelName">The name of the Digital Twin</param>
        /// <response code="204">Digital Twin was successfully deployed</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/deploy")]
        [RequireActiveUser]
        [SwaggerOperation("DeployTwin")]
        public virtual async Task<IActionResult> DeployTwin([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _twinService.DeployTwin(userId, deploymentKey, modelName);
            }
            catch (KeyNotFoundException keyex)
            {
                _logger.LogWarning(keyex, "User {0} attempted to deploy a Digital Twin model that does not exist: {1}", userId, modelName);
                return NotFound();
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogError(ioexception, "User {0} attempted to deploy Digital Twin model {1}, but an error occurred: {2}", userId, modelName, ioexception.Message);
                _gridLogger.LogError(userId, deploymentKey, "An error occurred when deploying the " + modelName + " Digital Twin model: " + ioexception.Message);
                return BadRequest(ioexception.Message);
            }
            catch (ApplicationException anexception)
            {
                var errorMessage = "An error occurred when deploying the " + modelName + " Digital Twin model";
                var requestInformation = string.Empty;
                if (anexception.InnerException != null)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, errorMessage + ": " + anexception.InnerException.Message);
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, anexception.Message ?? "");
                }
                _logger.LogError(anexception, "User {0} attempted to deploy Digital Twin model {1}, but an error occurred: {2} {3}", userId, modelName, anexception.Message, requestInformation);
                return StatusCode(500, errorMessage + ". " + anexception.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            _gridLogger.LogInformation(userId, deploymentKey, "Digital Twin deployed: " + modelName);
            _gridLogger.LogInformation(userId, deploymentKey, "Digital Twin deployed: " + modelName, modelName);
            return NoContent();
        }

        /// <summary>
        /// Removes a Digital Twin instance
        /// </summary>
        /// <remarks>Returns nothing if the operation was successful, error otherwise</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">Digital Twin model Name</param>
        /// <param name="instanceId">the digital twin instance ID</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="204">The operation was successful.</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/instances/{instanceId}")]
        [SwaggerOperation("DeleteTwinInstanceById")]
        public virtual async Task<IActionResult> DeleteTwinInstanceById([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string instanceId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var twinInstanceService = _twinInstanceServiceFactory.GetService(modelName);
            try
            {
                //Check if it's in memory
                var removedFromMemory = await twinInstanceService.RemoveAsync(userId, deploymentKey, instanceId);
                if (!removedFromMemory)
                {
                    _logger.LogError($"Error when deleting Digital Twin instance: {instanceId}");
                    return NotFound();
                }
                _gridLogger.LogInformation(userId, deploymentKey, "Digital Twin instance removed: " + instanceId, modelName);
                return NoContent();
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Clears from the history of a Digital Twin
        /// </summary>
        /// <remarks>Returns nothing if the operation was successful, error otherwise.</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">Digital Twin model Name</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="204">The operation was successful.</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/messages")]
        [SwaggerOperation("DeleteTwinMessages")]
        public virtual async Task<IActionResult> DeleteTwinMessages([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _gridLogger.ClearLogHistoryAsync(userId, deploymentKey, modelName);
                return NoContent();
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Get Digital Twins statistics
        /// </summary>
        /// <remarks>Get Digital Twins statistics</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">Reads whether the models are active or not.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/statistics")]
        [RequireActiveUser]
        [SwaggerOperation("GetAllTwinStats")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<ModuleStatistics>), description: "Reads whether the models are active or not.")]
        public virtual async Task<IActionResult> GetAllTwinStats([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var allstats = await _twinStatisticsService.GetAllModuleStatisticsAsync(userId, deploymentKey, true);
                if (allstats.Any())
                {
                    foreach (var stat in allstats)
                    {
                        stat.AverageMessageSize = Math.Round(stat.AverageMessageSize, 0);
                        stat.AverageSize = Math.Round((stat.AverageSize / 1024M), 2); //Convert from bytes to KB
                        stat.MessagesPerSecond = Math.Round(stat.MessagesPerSecond, 2);
                    }
                    return Ok(allstats);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets messages for a Digital Twin
        /// </summary>
        /// <remarks>Gets messages for a Digital Twin instance</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">The name of the Digital Twin</param>
        /// <param name="after">If provided, messages delivered on or after the value will be returned. If not provided, all messages still held in history will be returned.</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">The messages are included in the response body</response>
        /// <response code="204">No messages to return</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/messages")]
        [RequireActiveUser]
        [SwaggerOperation("GetTwinMessages")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<AlertMessageDetails>), description: "The messages are included in the response body")]
        public virtual async Task<IActionResult> GetTwinMessages([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromQuery] long? after, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                if (after.HasValue)
                {
                    var messages = await _gridLogger.GetLogHistoryAsync(userId, deploymentKey, DateTimeOffset.FromUnixTimeMilliseconds(after.Value), modelName);
                    return Ok(Enumerable.Reverse(messages));
                }
                else
                {
                    var messages = await _gridLogger.GetLogHistoryAsync(userId, deploymentKey, null, modelName);
                    return Ok(Enumerable.Reverse(messages));
                }
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets a specific Digital Twin
        /// </summary>
        /// <remarks>Gets the details of a specific Digital Twin</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">The name of the Digital Twin</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">The model details are included in the response body</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}")]
        [SwaggerOperation("GetTwinByName")]
        [SwaggerResponse(statusCode: 200, type: typeof(TwinDetails), description: "The model details are included in the response body")]
        public virtual IActionResult GetTwinByName([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var theTwin = _twinService.GetTwin(userId, deploymentKey, modelName);
                return Ok(theTwin);
            }
            catch (KeyNotFoundException keyex)
            {
                _logger.LogWarning(keyex, "User {0} attempted to retrieve a nonexistent Digital Twin model: {1}", userId, modelName);
                return NotFound();
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogWarning(ioexception, "User {0} was forbidden from retrieving Digital Twin model {1}", userId, modelName);
                return Unauthorized(ioexception.Message);
            }
        }

        /// <summary>
        /// Gets the schema for a specific Digital Twin
        /// </summary>
        /// <remarks>Gets the schema for a specific Digital Twin</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">The name of the Digital Twin.</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">Returns the schema for the Digital Twin.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/fields")]
        [SwaggerOperation("GetTwinFields")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>), description: "Returns the schema for the Digital Twin.")]
        public virtual async Task<IActionResult> GetTwinFields([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var props = await _moduleSchemaService.GetPropertiesAsync(userId, deploymentKey, modelName);
                if (!props.Any()) return NotFound("Cannot complete operation. The model " + modelName + " has not been deployed");
                return Ok(props.Keys);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets the schema for a specific Digital Twin
        /// </summary>
        /// <remarks>Gets the schema for a specific Digital Twin, including data types</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">The name of the Digital Twin.</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">Returns the schema for the Digital Twin.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/fieldsWithType")]
        [SwaggerOperation("GetTwinFieldsWithTypes")]
        [SwaggerResponse(statusCode: 200, type: typeof(IDictionary<string, string>), description: "Returns the schema for the Digital Twin.")]
        public virtual async Task<IActionResult> GetTwinFieldsWithTypes([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var props = await _moduleSchemaService.GetPropertiesAsync(userId, deploymentKey, modelName);
                if (!props.Any()) return NotFound("Cannot complete operation. The model " + modelName + " has not been deployed");
                return Ok(props);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets a Digital Twin instance by its ID
        /// </summary>
        /// <remarks>Gets a specific Digital Twin instance</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">Digital Twin Model</param>
        /// <param name="instanceId">Digital Twin instance ID</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">The Digital Twin instance is included in the response body</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/instances/{instanceId}")]
        [SwaggerOperation("GetTwinInstanceById")]
        [SwaggerResponse(statusCode: 200, type: typeof(ModuleInstance), description: "The Digital Twin instance is included in the response body")]
        public virtual async Task<IActionResult> GetTwinInstanceById([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string instanceId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var twinInstanceService = _twinInstanceServiceFactory.GetService(modelName);
            try
            {
                //Try getting it from memory
                var instanceMemory = await twinInstanceService.GetAsync(userId, deploymentKey, instanceId);
                if (instanceMemory == null) return NotFound();
                return Ok(instanceMemory.Module);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets a sample of Digital Twin instances
        /// </summary>
        /// <remarks>Gets a sample of Digital Twin instances; returns at most 5 instances.</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">Digital Twin Model</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">The Digital Twin instances is included in the response body</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/sampleInstances")]
        [SwaggerOperation("GetTwinInstanceSample")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<ModuleInstance>), description: "The Digital Twin instances is included in the response body")]
        public virtual async Task<IActionResult> GetTwinInstanceSample([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var twinInstanceService = _twinInstanceServiceFactory.GetService(modelName);
            try
            {
                var keys = await twinInstanceService.GetKeysAsync(userId, deploymentKey);
                if (keys == null || keys.Count() == 0) return NotFound();
                if (keys.Count() > 5) keys = keys.Take(5);
                var instances = new List<ModuleInstance>();
                foreach (var each in keys)
                {
                    var instance = await twinInstanceService.GetAsync(userId, deploymentKey, each);
                    if (instance != null) instances.Add(instance);
                }
                return Ok(instances.Select(i => i.Module));
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets a list of Digital Twin instance IDs
        /// </summary>
        /// <remarks>Gets a list of Digital Twin instance IDs</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">Digital Twin Model</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">The Digital Twin instance IDs are included in the response body</response>
        /// <response code="204">There are no Digital Twin instances for this model</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/instances")]
        [RequireActiveUser]
        [SwaggerOperation("GetTwinInstances")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>), description: "The Digital Twin instance IDs are included in the response body")]
        public virtual async Task<IActionResult> GetTwinInstances([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var twinInstanceService = _twinInstanceServiceFactory.GetService(modelName);
            try
            {
                var sw = Stopwatch.StartNew();
                var keys = await twinInstanceService.GetKeysAsync(userId, deploymentKey);
                sw.Stop();
                _logger.LogInformation($"twinInstanceService.GetKeysAsync took: {sw.ElapsedMilliseconds}");
                if (keys.Any())
                {
                    var sortedIds = keys.OrderBy(o => o.Length).ThenBy(o => o);
                    return Ok(sortedIds);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Queries Digital Twin instances
        /// </summary>
        /// <remarks>Queries multiple Digital Twins for specific property values based on a where clause.</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">Digital Twin model to query</param>
        /// <param name="queryDetails">The query details, including which object properties to query as well as the conditions used to filter the results.</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">Returns a list of query results, one result for each Digital Twin instance</response>
        [HttpPut]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/query")]
        [RequireActiveUser]
        [SwaggerOperation("QueryTwinInstances")]
        [SwaggerResponse(statusCode: 200, type: typeof(QueryResult), description: "Returns a list of query results, one result for each Digital Twin instance")]
        [Obsolete("Please use the Query endpoint in the Query controller instead")]
        public virtual async Task<IActionResult> QueryTwinInstances([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromBody, Required] QuerySpecDetails queryDetails, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            if (queryDetails?.PropertyNames == null || !queryDetails.PropertyNames.Any())
            {
                return BadRequest("No return properties selected");
            }
            var queryTransfer = new QuerySpec
            {
                ModelName = modelName,
                RowLimit = queryDetails.RowLimit,
                PropertyNames = queryDetails.PropertyNames,
                Where = queryDetails.Where,
                IsRunning = queryDetails.Continuous,
                QueryName = string.IsNullOrEmpty(queryDetails.QueryName) ? string.Empty : queryDetails.QueryName,
                Continuous = queryDetails.Continuous,
                IconShape = string.IsNullOrEmpty(queryDetails.IconShape) ? string.Empty : queryDetails.IconShape,
                IconColor = string.IsNullOrEmpty(queryDetails.IconColor) ? string.Empty : queryDetails.IconColor,
                IconName = string.IsNullOrEmpty(queryDetails.IconName) ? string.Empty : queryDetails.IconName,
                IconUrl = string.IsNullOrEmpty(queryDetails.IconUrl) ? string.Empty : queryDetails.IconUrl,
                ResultsType = string.IsNullOrEmpty(queryDetails.ResultsType) ? string.Empty : queryDetails.ResultsType,
                AnomalyPropertyNames = queryDetails.AnomalyPropertyNames,
                SaveAnomalyDataIntervalSec = queryDetails.SaveAnomalyDataIntervalSec,
                MaxAnomalyDataPoints = queryDetails.MaxAnomalyDataPoints,
                LastAnomalyCaptureTime = queryDetails.LastAnomalyCaptureTime,
                AnomalyDetectionEnabled = queryDetails.AnomalyDetectionEnabled,
                AIGenerated = queryDetails.AIGenerated,
                //setting to true so that changelog can be automatically cleared up when
                //query info is stored into AldaTor and when it is removed from AldaTor
                RelatesToDigitalTwin = true
            };
            try
            {
                var queryResult = await _queryService.Query(userId, deploymentKey, queryTransfer);
                if (queryResult != null && queryResult.Items.Any())
                {
                    return Ok(queryResult);
                }
                return NoContent();
            }
            catch (ApplicationException anexception)
            {
                _gridLogger.LogInformation(userId, deploymentKey, anexception.Message, "system");
                _logger.LogError(anexception, anexception.Message);
                return StatusCode(500, anexception.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets the statistics for a specific model
        /// </summary>
        /// <remarks>Gets the inbound and outbound message statistics for a specific Digital Twin</remarks>
        /// <param name="userId"></param>
        /// <param name="modelName">Model name</param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">Returns the statistics for the model.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/statistics")]
        [RequireActiveUser]
        [SwaggerOperation("GetTwinStatsByName")]
        [SwaggerResponse(statusCode: 200, type: typeof(ModuleStatistics), description: "Returns the statistics for the model.")]
        public virtual async Task<IActionResult> GetTwinStatsByName([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var stats = await _twinStatisticsService.GetModuleStatisticsAsync(userId, deploymentKey, modelName);
                if (stats == null) return NotFound();
                stats.AverageMessageSize = Math.Round(stats.AverageMessageSize, 0);
                stats.AverageSize = Math.Round((stats.AverageSize / 1024M), 2); //Convert from bytes to KB
                stats.MessagesPerSecond = Math.Round(stats.MessagesPerSecond, 2);
                return Ok(stats);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Gets all Digital Twins
        /// </summary>
        /// <remarks>Gets the details for all Digital Twins</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">Returns one or more Digital Twins</response>
        /// <response code="204">There are no Digital Twins</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerOperation("GetTwins")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<TwinDetails>), description: "Returns one or more Digital Twins")]
        public virtual IActionResult GetTwins([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var twins = _twinService.GetTwinModelDetails(userId, deploymentKey);
                if (twins.Any())
                {
                    return Ok(twins);
                }
                return NoContent();
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogWarning(ioexception, "User {0} was forbidden from retrieving all Digital Twin models", userId);
                return Unauthorized(ioexception.Message);
            }
        }

        /// <summary>
        /// Restarts all the Digital Twins
        /// </summary>
        /// <remarks>Returns a list of the Digital Twins that were restarted.</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <response code="200">The list of Digital Twins that were restarted is included in the response body</response>
        /// <response code="204">No Digital Twins were restarted</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/restart")]
        [SwaggerOperation("RestartAllTwins")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>), description: "The list of Digital Twins that were restarted is included in the response body")]
        public virtual async Task<IActionResult> RestartAllTwins([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                var restarted = await _twinService.RestartAllTwins(userId, deploymentKey);
                if (restarted.Any())
                {
                    foreach (var each in restarted)
                    {
                        _gridLogger.LogInformation(userId, deploymentKey, each + " restarted");
                        _gridLogger.LogInformation(userId, deploymentKey, each + " restarted", each);
                    }
                    return Ok(restarted);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (AggregateException ae)
            {
                var successes = ae.Data["successes"] as List<string>;
                var msg = "An error occurred when restarting all Digital Twin models";
                var otherInformation = string.Empty;
                var requestInformation = string.Empty;
                if (successes != null && successes.Count > 0)
                {
                    otherInformation = " The following models were successfully restarted: " + string.Join(", ", successes.ToArray());
                }
                if (ae.InnerException?.InnerException != null)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, msg + ": " + ae.InnerException?.InnerException.Message);
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, ae.InnerException.Message ?? "");
                }
                _logger.LogError(ae, $"{msg} {requestInformation} {otherInformation}");
                return StatusCode(500, $"{msg}. {ae.Message} {otherInformation}.");
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogWarning(ioexception, "User {0} was forbidden from restarting all Digital Twin models", userId);
                return Unauthorized(ioexception.Message);
            }
        }

        /// <summary>
        /// Restarts a specific Digital Twin
        /// </summary>
        /// <remarks>Restarts a specific Digital Twin</remarks>
        /// <param name="userId"></param>
        /// <param name="orgExtId">The external ID of the organization</param>
        /// <param name="deploymentExtId">The external ID of the deployment</param>
        /// <param name="modelName">The name of the Digital Twin.</param>
        /// <response code="204">Digital Twin was successfully restarted</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{modelName}/restart")]
        [SwaggerOperation("RestartTwin")]
        public virtual async Task<IActionResult> RestartTwin([FromClaim("emails"), Required] string userId, [FromRoute, Required] string modelName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
        {
            {
                var errorAction = _storeCheckerService.GetActionResultFromStoreConnection();
                if (errorAction != null) return errorAction;
            }
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _twinService.RestartTwin(userId, deploymentKey, modelName);
            }
            catch (KeyNotFoundException keyex)
            {
                _logger.LogWarning(keyex, "User {0} attempted to restart a Digital Twin model that does not exist: {1}", userId, modelName);
                return NotFound();
            }
            catch (InvalidOperationException ioexception)
            {
                _logger.LogError(ioexception, "User {0} attempted to restart Digital Twin model {1}, but an error occurred: {2}", userId, modelName, ioexception.Message);
                _gridLogger.LogError(userId, deploymentKey, "An error occurred when restarting the " + modelName + " Digital Twin model: " + ioexception.Message);
                return BadRequest(ioexception.Message);
            }
            catch (ApplicationException anexception)
            {
                var errorMessage = "An error occurred when restarting the " + modelName + " Digital Twin model";
                var requestInformation = string.Empty;
                if (anexception.InnerException != null)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, errorMessage + ": " + anexception.InnerException.Message);
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, anexception.Message ?? "");
                }
                _logger.LogError(anexception, "User {0} attempted to restart Digital Twin model {1}, but an error occurred: {2} {3}", userId, modelName, anexception.Message, requestInformation);
                return StatusCode(500, errorMessage + ". " + anexception.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // No point in continuing!  The AldaTor grid is down or unreachable!
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            _gridLogger.LogInformation(userId, deploymentKey, modelName + " restarted");
            _gridLogger.LogInformation(userId, deploymentKey, modelName + " restarted", modelName);
            return NoContent();
        }
    }
}

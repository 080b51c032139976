/*
 * Exposes HTTP endpoints, scoped by organization and deployment external IDs, for reading and
 * changing per-algorithm retraining settings, for reading, counting and deleting collected
 * retraining data, and for downloading or replacing a stored algorithm package. Every action turns
 * the two route IDs into an ExternalDeploymentKey and passes it, with the user ID from the emails
 * claim, to the injected settings or data service. The controller itself validates input, shapes
 * responses and maps service exceptions to status codes: in most actions ArgumentNullException
 * becomes 400, KeyNotFoundException 404, InvalidOperationException 401 carrying the message, and
 * exceptions accepted by SLHelper.AldaTorUnavailableCatchFilter 503. Two paths, reading settings
 * whose level is Immediate and uploading an algorithm, also run a DbSynchronizationManager over
 * the shared DataContext to copy algorithm entries from the store into the database.
 */
#pragma warning disable 1591

namespace Aldator.Modules.WebService.Api.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using Aldator.Modules.WebService.Api.Attributes;
    using Aldator.Modules.WebService.Api.Shared.Attributes;
    using Aldator.Modules.WebService.DataLayer.EfCode;
    using Aldator.Modules.WebService.ServiceLayer.ContinuousMachineLearning;
    using Aldator.Modules.WebService.ServiceLayer.GridLogging;

    /// <summary>
    /// Gets, updates, and deletes data and information related to Machine Retrainings and Learning (ML)
    /// </summary>
    [Route("api/v1/account/[controller]")]
    [Authorize]
    [ApiController]
    [ValidateModelState]
    public class ContinuousMachineLearningController : ControllerBase
    { 
        /// <summary>
        /// Reads and writes the per-algorithm retraining settings; it is also handed to each
        /// DbSynchronizationManager this controller creates.
        /// </summary>
        private readonly IContinuousMachineLearningSettingsService _retrainingSettingsService;
        /// <summary>
        /// Serves the collected retraining data, its count, its deletion, and the stored algorithm
        /// packages.
        /// </summary>
        private readonly IContinuousMachineLearningDataService _retrainingDataService;
        /// <summary>
        /// The main database context, used only by passing it to DbSynchronizationManager together
        /// with the settings service and logger.
        /// </summary>
        private readonly DataContext _context;
        /// <summary>
        /// Writes log entries keyed by user and deployment; only the manual algorithm upload writes
        /// to it.
        /// </summary>
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<ContinuousMachineLearningController> _logger;

        /// <summary>
        /// All five dependencies come from dependency injection and are stored unchanged; the
        /// parameter machineLearningDataService is kept in _retrainingDataService.
        /// </summary>
        public ContinuousMachineLearningController(DataContext datacontext,
            IContinuousMachineLearningSettingsService retrainingSettingsService,
            IContinuousMachineLearningDataService machineLearningDataService,
            IGridLogger gridLogger,
            ILogger<ContinuousMachineLearningController> logger)
        {
            _retrainingSettingsService = retrainingSettingsService;
            _retrainingDataService = machineLearningDataService;
            _context = datacontext;
            _gridLogger = gridLogger;
            _logger = logger;
        }

        /// <summary>
        /// Gets the user's retraining settings
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/retrainingSettings/{modelName}/{algorithmReferenceName}")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("GetRetrainingSettings")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(Aldator.Modules.Common.MachineLearningAlgorithmRetrainingSettings))]
        public virtual async Task<IActionResult> GetRetrainingSettings([FromClaim("emails")][Required]string userId, 
            [FromRoute][Required]string modelName, [FromRoute][Required]string algorithmReferenceName, 
            [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        {
            // Every action builds the deployment key from the two route values in the same way,
            // and each service call receives it together with the user ID, which scopes all reads
            // and writes.
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);
            // UpdateRetrainingSettings builds the same store key from body names that must equal
            // these route names, so both endpoints address one settings entry. It runs before the
            // try block, so an exception thrown while building the key is not mapped by the
            // handlers below.
            var key = Aldator.Modules.Common.MachineLearningTrainedAlgorithmInfo.GetStoreKey(modelName, algorithmReferenceName);

            try
            {
                var result = await _retrainingSettingsService.GetAsync(userId, deploymentKey, key);
                // The inner try isolates the sync: any exception it raises, including types the
                // outer handlers would turn into 400, 404, 401 or 503, is logged as a warning, and
                // the settings already read are still returned with 200.
                try
                {
                    // As a fail-safe, synchronize the main database with the tenant store. This is extra work when
                    // continuous retraining is enabled. When tenant processes are restarted, the tenants that
                    // were busy retraining might have failed to persist an updated algorithm SDS ref to the db.
                    
                    if (result.AutoRetrainingLevel == Aldator.Modules.Common.RetrainingLevel.Immediate)
                    {
                        // A new manager is built for this call from the request's context,
                        // settings service and logger; none is kept between requests.
                        DbSynchronizationManager dbSynchronizationManager = new
                            DbSynchronizationManager(_context, _retrainingSettingsService, _logger);
                        
                        // The call receives only the user and the deployment, not the model or
                        // algorithm key, so its scope is the whole deployment rather than the
                        // single entry just read.
                        await dbSynchronizationManager.SyncMlAlgorithmEntriesFromStoreToDb(userId, deploymentKey);
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is written, not the exception object, so the
                    // stack trace of a failed sync does not appear in this log entry.
                    _logger.LogWarning($"Unable to synchronize the database with the store. This means the latest " +
                        $"version of the ML algorithm may not be saved in the database. You can download the latest " +
                        $"version from the UI. ({ex.Message})");
                }

                return Ok(result);
            }
            catch (ArgumentNullException ex)
            {
                // An ArgumentNullException from GetAsync is answered with 400 and an empty body;
                // the user and both route names are logged.
                _logger.LogWarning(ex, "User {0} attempted to retrieve an invalid model/algorithm: ({1}/{2})",
                    userId, modelName, algorithmReferenceName);
                return BadRequest();
            }
            catch (KeyNotFoundException ex)
            {
                // A missing settings entry is reported as 404, with the store key in the log
                // entry.
                _logger.LogWarning(ex, "User {0} attempted to retrieve a nonexistent setting: {1}", userId, key);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException is treated as a refusal of access and answered with
                // 401 whose body is the exception message.
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving setting {1}", userId, key);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // Only exceptions the SLHelper filter accepts reach this 503 handler; any other
                // exception leaves the action unhandled and goes to the framework's error
                // handling.
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable);
            }
        }

        /// <summary>
        /// Updates the user&#39;s retraining settings.
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <param name="retrainingSettings">MachineLearningRetrainingSettings object to update.</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Route("{orgExtId}/{deploymentExtId}/retrainingSettings/{modelName}/{algorithmReferenceName}")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("UpdateRetrainingSettings")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(void))]
        public virtual async Task<IActionResult> UpdateRetrainingSettings([FromClaim("emails")][Required]string userId, 
            [FromBody][Required]Aldator.Modules.Common.MachineLearningAlgorithmRetrainingSettings retrainingSettings, 
            [FromRoute][Required]string modelName, [FromRoute][Required]string algorithmReferenceName, 
            [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        {
            // Unlike the GET, the store key here is derived from the body only after validation,
            // because the body must carry the same names the route gives.
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);

            try
            {
                // don't update if input arguments are invalid
                if (retrainingSettings == null)
                {
                    // Each validation failure is logged at error level and returned as 400 with
                    // the message text, before any service is called.
                    var msg = "The MachineLearningAlgorithmRetrainingSettings cannot be null.";
                    _logger.LogError(msg);
                    return BadRequest(msg);
                }
                // string.IsNullOrEmpty rejects null and empty names; a name made only of
                // whitespace passes this check.
                if (string.IsNullOrEmpty(retrainingSettings.DigitalTwinModelName) || string.IsNullOrEmpty(retrainingSettings.AlgorithmReferenceName))
                {
                    var msg = "The provided digital twin model name and algorithm reference name both must be assigned.";
                    _logger.LogError(msg);
                    return BadRequest(msg);
                }
                // The comparison is ordinal and case-sensitive: route modelName Pump with body
                // DigitalTwinModelName pump is rejected, so the body cannot rename or redirect the
                // entry it targets.
                if (retrainingSettings.DigitalTwinModelName != modelName || retrainingSettings.AlgorithmReferenceName != algorithmReferenceName)
                {
                    var msg = "The provided digital twin model name and algorithm reference name cannot be changed.";
                    _logger.LogError(msg);
                    return BadRequest(msg);
                }

                // don't update if the requested retraining settings cannot be configured
                var algType = retrainingSettings.AlgorithmType;
                // Only the Immediate level is checked against the algorithm type; every other
                // level is accepted for any type, and the type tested is the new one from the
                // body, not the stored one.
                if (retrainingSettings.AutoRetrainingLevel == Aldator.Modules.Common.RetrainingLevel.Immediate &&
                    !Aldator.Modules.Common.MachineLearningAlgorithmRetrainingSettings.SupportsAutomatedRetraining(algType))
                {
                    var msg = "This type of algorithm does not support automated retraining.";
                    _logger.LogError(msg);
                    return BadRequest(msg);
                }

                // first get the current ML algorithm retraining settings
                var key = Aldator.Modules.Common.MachineLearningTrainedAlgorithmInfo.GetStoreKey(retrainingSettings.DigitalTwinModelName, retrainingSettings.AlgorithmReferenceName);
                // The update is a read-modify-write: the stored entry is loaded first so that
                // properties not copied below keep their stored values.
                var currentRetrainingSettings = await _retrainingSettingsService.GetAsync(userId, deploymentKey, key);
                
                // prepare to update the retraining settings = update the existing settings with the new information.
                if (currentRetrainingSettings == null)
                {
                    // A null result means there is nothing to merge into; this returns 400 rather
                    // than 404, while a KeyNotFoundException from the service still yields 404.
                    _logger.LogError($"No settings could be found for key: {key}. Instead of the Update endpoint, use the create endpoint.");
                    return BadRequest();
                }

                // Exactly five fields are copied from the body; the names are already known to
                // match, and every other property keeps its stored value.
                currentRetrainingSettings.MinimumTimeBetweenRetrainingsInMinutes =  retrainingSettings.MinimumTimeBetweenRetrainingsInMinutes;
                currentRetrainingSettings.AutoRetrainingLevel = retrainingSettings.AutoRetrainingLevel;
                currentRetrainingSettings.MinimumNumberOfDataPointsForRetraining = retrainingSettings.MinimumNumberOfDataPointsForRetraining;
                currentRetrainingSettings.MaximumNumberOfDataPointsToHold = retrainingSettings.MaximumNumberOfDataPointsToHold;
                currentRetrainingSettings.AlgorithmType = retrainingSettings.AlgorithmType;

                // UpdateAsync reports success as a bool: true is sent as a 200 whose body is true,
                // false as a 500 with no body.
                var result = await _retrainingSettingsService.UpdateAsync(userId, deploymentKey, currentRetrainingSettings);

                if (result)
                {
                    return Ok(result);
                }
                else
                {
                    return StatusCode(StatusCodes.Status500InternalServerError);
                }
            }
            catch (KeyNotFoundException ex)
            {
                // Raised by GetAsync or UpdateAsync; the log uses the route names, which equal the
                // body names by this point.
                _logger.LogWarning(ex, "User {0} attempted to update a nonexistent setting: {1}/{2}", userId, modelName, algorithmReferenceName);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                // retrainingSettings is non-null here because the null case returns before the key
                // is built or any service is called.
                _logger.LogWarning(ex, "User {0} was forbidden from adding retraining settings for ML algorithm {1}",
                    userId, Aldator.Modules.Common.MachineLearningTrainedAlgorithmInfo.GetStoreKey(
                        retrainingSettings.DigitalTwinModelName, retrainingSettings.AlgorithmReferenceName));
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable);
            }
        }

        /// <summary>
        /// Gets the retraining dataset.
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/retrainingData/{modelName}/{algorithmReferenceName}")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("GetRetrainingData")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(File))]
        public virtual async Task<IActionResult> GetRetrainingData([FromClaim("emails")][Required]string userId, 
            [FromRoute][Required]string modelName, [FromRoute][Required]string algorithmReferenceName, 
            [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);

            // key is not assigned again in this action, so the 404 and 401 log entries below carry
            // no store key.
            var key = string.Empty;
            try
            {
                // Get the algorithm retraining data as CSV
                string trainingDataCsvContent = await _retrainingDataService.GetNewTrainingDataAsCsvFileAsync(userId, deploymentKey, modelName, algorithmReferenceName);
                // A null or empty CSV string yields 204 with no body instead of an empty file.
                if (string.IsNullOrEmpty(trainingDataCsvContent))
                {
                    // no content found
                    return NoContent();
                }

                // Create the response stream
                MemoryStream stream = new MemoryStream();
                // Write the CSV content to stream so that response can be sent.
                StreamWriter writer = new StreamWriter(stream);
                // StreamWriter buffers its output, so Flush is needed to move the text into the
                // MemoryStream; the writer is not disposed, because that would also close the
                // stream File still has to read.
                writer.Write(trainingDataCsvContent);
                writer.Flush();
                // Writing left the position at the end of the stream; without rewinding, the
                // response body would be empty.
                stream.Position = 0;

                // File wraps the stream in a FileStreamResult, which sends it as text/csv and
                // disposes it after writing; no download file name is set.
                return File(stream, "text/csv");
            }
            catch (ArgumentNullException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve an invalid model/algorithm: ({1}/{2})",
                    userId, modelName, algorithmReferenceName);
                return BadRequest();
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve a nonexistent algorithm data: {1}", userId, key);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving algorithm data {1}", userId, key);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable);
            }
        }
        /// <summary>
        /// Gets the number of unconsumed retraining data points from a ML retraining dataset.
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/retrainingData/{modelName}/{algorithmReferenceName}/count")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("GetRetrainingDatapointsCount")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(int))]
        public virtual async Task<IActionResult> GetRetrainingDatapointsCount([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string modelName, [FromRoute][Required] string algorithmReferenceName,
            [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);

            var key = string.Empty;
            try
            {
                // The service's count is returned as the 200 body unchanged; zero is a normal
                // result here, not 204 or 404.
                var result = await _retrainingDataService.GetNewTrainingDatapointsCountAsync(userId, deploymentKey, modelName, algorithmReferenceName);
                return Ok(result);
            }
            catch (ArgumentNullException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve an invalid model/algorithm: ({1}/{2})",
                    userId, modelName, algorithmReferenceName);
                return BadRequest();
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve a nonexistent algorithm data: {1}", userId, key);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving algorithm data {1}", userId, key);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable);
            }
        }

        /// <summary>
        /// Deletes the retraining data.
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/retrainingData/{modelName}/{algorithmReferenceName}")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("DeleteRetrainingData")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(void))]
        public virtual async Task<IActionResult> DeleteRetrainingData([FromClaim("emails")][Required]string userId, 
            [FromRoute][Required]string modelName, [FromRoute][Required]string algorithmReferenceName, 
            [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);

            var key = string.Empty;
            try
            {
                // Completion of the delete call is the only success signal; 200 is returned with
                // no body.
                await _retrainingDataService.DeleteTrainingDataAsync(userId, deploymentKey, modelName, algorithmReferenceName);
                return Ok();
            }
            catch (ArgumentNullException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve an invalid model/algorithm: ({1}/{2})",
                    userId, modelName, algorithmReferenceName);
                return BadRequest();
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve a nonexistent algorithm data: {1}", userId, key);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving algorithm data {1}", userId, key);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable);
            }
        }

        /// <summary>
        /// Gets the retraining settings of all of the user&#39;s algorithms for a model.
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/algorithms/{modelName}")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("GetAllAlgorithms")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<Aldator.Modules.Common.MachineLearningAlgorithmRetrainingSettings>))]
        public virtual async Task<IActionResult> GetAllAlgorithms([FromClaim("emails")][Required]string userId, 
            [FromRoute][Required]string modelName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);

            try
            {
                // Results are collected one entry at a time from the user's full key list, because
                // the settings service is queried per key.
                List<Aldator.Modules.Common.MachineLearningAlgorithmRetrainingSettings> results = new List<Aldator.Modules.Common.MachineLearningAlgorithmRetrainingSettings>();
                // A null key list is treated like an empty one and ends in 204.
                var keys = await _retrainingSettingsService.GetKeysAsync(userId, deploymentKey);
                if (keys != null)
                {
                    foreach (var key in keys)
                    {
                        // The prefix test picks candidate keys for this model without loading
                        // them: with modelName Pump, only keys starting with Pump__ are fetched.
                        if (key.StartsWith(modelName + "__"))
                        {
                            // One GetAsync per matching key, awaited in sequence, so a model with
                            // n matching keys costs n store reads after the key listing.
                            var result = await _retrainingSettingsService.GetAsync(userId, deploymentKey, key);
                            // A null entry, or one whose DigitalTwinModelName differs from the
                            // route value, is skipped, so only settings naming exactly this model
                            // are returned.
                            if (result?.DigitalTwinModelName == modelName)
                            {
                                results.Add(result);
                            }
                        }
                    }
                }

                // Finding no matching settings gives 204, not 404; 404 comes only from a
                // KeyNotFoundException raised by the service.
                if (results.Count > 0)
                {
                    return Ok(results);
                }
                else
                {
                    return NoContent();
                }
            }
            catch (KeyNotFoundException)
            {
                // These two handlers return 404 and 401 without writing a log entry, unlike the
                // other actions.
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable);
            }
        }

        /// <summary>
        /// Gets the user&#39;s retrained algorithm.
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/algorithms/{modelName}/{algorithmReferenceName}")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("GetAlgorithmFromStore")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(File))]
        public virtual async Task<IActionResult> GetRetrainedAlgorithm([FromClaim("emails")][Required]string userId, 
            [FromRoute][Required]string modelName, [FromRoute][Required]string algorithmReferenceName, 
            [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        {
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                // The service returns the algorithm package as a stream, which may be null.
                var result = await _retrainingDataService.GetCurrentAlgorithmFromStoreAsync(userId, deploymentKey, modelName, algorithmReferenceName);

                // A null stream or one of zero length is answered with 404, the same status as a
                // missing algorithm.
                if (result != null && result.Length > 0)
                {
                    // Reset stream position to the beginning if needed
                    if (result.Position != 0)
                    {
                        // A stream left at its end would otherwise produce an empty download.
                        result.Seek(0, SeekOrigin.Begin);
                    }
                    // The stream is sent as application/zip with no download file name;
                    // FileStreamResult disposes it after writing.
                    return File(result, "application/zip");
                }
                else
                {
                    return NotFound();
                }

            }
            catch (ArgumentNullException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve an invalid model/algorithm: ({1}/{2})",
                    userId, modelName, algorithmReferenceName);
                return BadRequest();
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve a nonexistent algorithm : {1}", userId, algorithmReferenceName);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving algorithm data {1}", userId, algorithmReferenceName);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(StatusCodes.Status503ServiceUnavailable);
            }
        }

        /// <summary>
        /// Replaces the user&#39;s algorithm in the store with an uploaded one
        /// </summary>
        /// <param name="userId">User id extracted from the JWT token</param>
        /// <param name="orgExtId">Organization external ID</param>
        /// <param name="deploymentExtId">Deployment external ID</param>
        /// <response code="200">successful operation</response>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Consumes("multipart/form-data")]
        [Microsoft.AspNetCore.Mvc.RequestSizeLimit(102400000)]
        [Route("{orgExtId}/{deploymentExtId}/algorithms/{modelName}/{algorithmReferenceName}")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerOperation("UpdateAlgorithmToStore")]
        [Swashbuckle.AspNetCore.Annotations.SwaggerResponse(statusCode: 200, type: typeof(void))]
        public virtual async Task<IActionResult> UpdateAlgorithm([FromClaim("emails")][Required]string userId, 
            [FromRoute][Required]string modelName, [FromRoute][Required]string algorithmReferenceName, 
            [Required]IFormFile machineLearningFile,
            [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        {
            // The RequestSizeLimit attribute caps the request body at 102,400,000 bytes, and the
            // file arrives as multipart form data bound to machineLearningFile.
            var deploymentKey = new ServiceLayer.ExternalDeploymentKey(orgExtId, deploymentExtId);

            // The steps run in order: store update, then database sync, then the grid log entry;
            // an exception in one step skips the steps after it.
            try
            {
                // Validate and update the algorithm
                await _retrainingDataService.UpdateAlgorithmToStoreAsync(userId, deploymentKey, modelName, 
                    algorithmReferenceName, machineLearningFile.OpenReadStream());

                // Check if the model is saved in the main database, and update if required
                var dbSynchronizationManager = new DbSynchronizationManager(_context,
                    _retrainingSettingsService, _logger);
                // Unlike the GET path, a sync failure here is not swallowed: it falls to the
                // handlers below, so the client can receive an error status even though the store
                // already holds the new algorithm.
                await dbSynchronizationManager.SyncMlAlgorithmEntriesFromStoreToDb(userId, deploymentKey);

                // Log the change in the store.
                _gridLogger.LogInformation(userId, deploymentKey,
                    "Algorithm " + algorithmReferenceName + " has been updated manually.", modelName);

                // The grid log entry is written only after both the store write and the sync have
                // finished, and it records the algorithm name with the model name.
                return Ok();
            }
            catch (ArgumentNullException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to update an invalid model/algorithm: ({1}/{2})",
                    userId, modelName, algorithmReferenceName);
                return BadRequest();
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to update a nonexistent algorithm : {1}", userId, algorithmReferenceName);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from retrieving algorithm data {1}", userId, algorithmReferenceName);
                return Unauthorized(ex.Message);
            }
            catch (ApplicationException ex)
            {
                // An ApplicationException from the store update or the sync is answered with 500
                // and its message as the body.
                _logger.LogError(ex, "User {0} attempted to reload algorithm {1}", userId, algorithmReferenceName);
                return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }
            catch (Exception ex) when (ServiceLayer.SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                // Unlike the other actions, this 503 response also carries the exception message
                // in its body.
                return StatusCode(StatusCodes.Status503ServiceUnavailable, ex.Message);
            }
        }
    }
}

using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.Recording;
using Swashbuckle.AspNetCore.Annotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Collections.Generic;

namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// Controller for managing message recordings
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/v1/[controller]")]
    [ValidateModelState]
    public class MessageRecordingController : ControllerBase
    {
        private readonly IMessageRecordingService _messageRecordingService;
        private readonly IPersistedMessageRecordingService _persistedMessageRecordingService;
        private readonly ILogger<AccountController> _logger;
        private readonly IGridLogger _gridLogger;

        /// <summary>
        /// Controller class constructor.
        /// </summary>
        /// <param name="messageRecordingService">Message recording services.</param>
        /// <param name="persistedMessageRecordingService">Persisted recording manager service.</param>
        /// <param name="logger">The logger instance.</param>
        /// <param name="gridLogger">Grid logging service.</param>
        public MessageRecordingController(
            IMessageRecordingService messageRecordingService, 
            IPersistedMessageRecordingService persistedMessageRecordingService, 
            ILogger<AccountController> logger, 
            IGridLogger gridLogger)
        {
            _messageRecordingService = messageRecordingService;
            _persistedMessageRecordingService = persistedMessageRecordingService;
            _logger = logger;
            _gridLogger = gridLogger;
        }

        /// <summary>
        /// Adds a new recording.
        /// </summary>
        /// <param name="userId">The id of the user adding the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="messageRecording">The message recording details.</param>
        /// <response code="201">New recording added.</response>
        /// <response code="409">A message recording with the same recording Id already exists.</response>
        [HttpPost]
        [SwaggerOperation("AddMessageRecording")]
        [SwaggerResponse(statusCode: 201, type: typeof(NewMessageRecording))]
        [Route("{orgExtId}/{deploymentExtId}")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> AddMessageRecording([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromBody][Required] NewMessageRecording messageRecording)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            var startTime = DateTimeOffset.UtcNow;
            string recordingId = startTime.ToString("yyyy-MM-ddTHH-mm-ss");
            try
            {
                var request = new MessageRecordingMetadata 
                { 
                    Id = recordingId,
                    Name = messageRecording.Name,
                    StartTime = startTime,
                    Duration = messageRecording.Duration,
                    TimeUnit = messageRecording.TimeUnit,
                    Status = MessageRecordingStatus.Recording,
                    PersistenceProvider = String.Empty,
                    MaxRecordingSize = messageRecording.MaxRecordingSize,
                    ExportTime = DateTimeOffset.MinValue,
                    StopTime = DateTimeOffset.MinValue
                };
                await _messageRecordingService.AddNewMessageRecording(userId, deploymentKey, request);
            }
            catch (DuplicateNameException ex)
            {
                _logger.LogWarning(ex, 
                    "User {0} attempted to create message recording {1}, but a message recording with the same recording Id already exists.", 
                    userId, recordingId);
                _gridLogger.LogWarning(userId, deploymentKey, 
                    $"Could not add new {recordingId} message recording: a message recording with the same recording Id already exists.");
                return Conflict(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from adding message recording {1}", userId, recordingId);
                return Unauthorized(ex.Message);
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "User {0}: failed to add new message recording '{1}'", userId, recordingId);
                return StatusCode(500, $"Failed to add new message recording '{recordingId}': {ex.Message}");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"Message recording added: {recordingId}");
            return CreatedAtAction(nameof(GetMessageRecordingById), new { orgExtId, deploymentExtId, recordingId }, messageRecording);
        }

        /// <summary>
        /// Updates message recording with the specified Id.
        /// </summary>
        /// <param name="userId">The id of the user updating the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="recordingId">The message recording Id.</param>
        /// <param name="messageRecording">The message recording details.</param>
        /// <response code="204">Message recording updated.</response>
        /// <response code="404">Message recording was not found.</response>
        [HttpPut]
        [Route("{orgExtId}/{deploymentExtId}/{recordingId}")]
        [SwaggerOperation("UpdateMessageRecording")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> UpdateMessageRecording([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string recordingId,
            [FromBody][Required] MessageRecordingDetails messageRecording)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            if (messageRecording.Id != recordingId)
            {
                return BadRequest("Incoming message recording object does not match the specified message recording Id.");
            }

            try
            {
                var request = new MessageRecordingMetadata 
                { 
                    Id = messageRecording.Id,
                    Name = messageRecording.Name,
                    StartTime = messageRecording.StartTime,
                    StopTime = messageRecording.StopTime,
                    Status = messageRecording.Status,
                    PersistenceProvider = String.Empty
                };
                await _messageRecordingService.UpdateMessageRecording(userId, deploymentKey, request);
            }
            catch (KeyNotFoundException e)
            {
                _logger.LogWarning(e, "User {0} attempted to update a nonexistent message recording '{1}'", userId, recordingId);
                return NotFound();
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "User {0}: failed to update the message recording '{1}'", userId, recordingId);
                return StatusCode(500, $"Failed to update the message recording '{recordingId}': {e.Message}");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"Message recording '{recordingId}' updated.");
            return NoContent();
        }

        /// <summary>
        /// Deletes the message recording with the specified Id.
        /// </summary>
        /// <param name="userId">The id of the user deleting the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="recordingId">The message recording Id.</param>
        /// <response code="204">Message recording deleted.</response>
        /// <response code="404">Message recording was not found.</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{recordingId}")]
        [SwaggerOperation("DeleteMessageRecording")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> DeleteMessageRecording([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string recordingId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            _gridLogger.LogInformation(userId, deploymentKey, $"Deleting {recordingId} message recording...");
            try
            {
                await _messageRecordingService.DeleteMessageRecording(userId, deploymentKey, recordingId);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to delete the message recording {1} that does not exist", userId, recordingId);
                return NotFound();
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to delete the message recording {1}", userId, recordingId);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"{recordingId} deleted");
            return NoContent();
        }

        /// <summary>
        /// Deletes all message recordings.
        /// </summary>
        /// <param name="userId">The id of the user deleting recordings.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <response code="204">Message recordings deleted.</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/all")]
        [SwaggerOperation("DeleteAllMessageRecordings")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> DeleteAllMessageRecordings([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            _gridLogger.LogInformation(userId, deploymentKey, $"Deleting all staged message recordings...");
            try
            {
                await _messageRecordingService.DeleteAllMessageRecordings(userId, deploymentKey);
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to delete all staged message recordings", userId);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            _gridLogger.LogInformation(userId, deploymentKey, "All staged message recording deleted");
            return NoContent();
        }

        /// <summary>
        /// Gets the message recording details.
        /// </summary>
        /// <param name="userId">The id of the user requesting the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="recordingId">The message recording Id.</param>
        /// <response code="200">Message recording details retrieved.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{recordingId}")]
        [SwaggerOperation("GetMessageRecordingById")]
        [SwaggerResponse(statusCode: 200, type: typeof(MessageRecordingDetails))]
        [RequireActiveUser]
        public virtual async Task<IActionResult> GetMessageRecordingById([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string recordingId)
        {
            try
            {
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                return Ok(await _messageRecordingService.GetMessageRecording(userId, deploymentKey, recordingId));

            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to retrieve a specified message recording", userId);
                return Unauthorized(ex.Message);
            }
        }

        /// <summary>
        /// Gets the list of all message recordings.
        /// </summary>
        /// <param name="userId">The id of the user requesting the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <response code="200">List of message recordings retrieved.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerOperation("GetAllMessageRecordings")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<MessageRecordingDetails>))]
        public virtual async Task<IActionResult> GetAllMessageRecordings([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId)
        {
            try
            {
                var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
                return Ok(await _messageRecordingService.GetAllMessageRecordings(userId, deploymentKey));
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to retrieve the list of all message recordings", userId);
                return Unauthorized(ex.Message);
            }
        }

        /// <summary>
        /// Stops the recording with the specified ID.
        /// </summary>
        /// <param name="userId">The id of the user stopping the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="recordingId">The message recording Id.</param>
        /// <response code="204">Recording stopped.</response>
        [HttpPut]
        [Route("{orgExtId}/{deploymentExtId}/{recordingId}/stop")]
        [SwaggerOperation("StopMessageRecording")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> StopMessageRecording([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string recordingId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            _gridLogger.LogInformation(userId, deploymentKey, $"Stopping {recordingId} message recording...");
            try
            {
                await _messageRecordingService.StopMessageRecording(userId, deploymentKey, recordingId, String.Empty);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to stop the message recording {1} that does not exist", userId, recordingId);
                return NotFound();
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to stop the message recording {1}", userId, recordingId);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"{recordingId} stopped");
            return NoContent();
        }

        /// <summary>
        /// Gets lit of all message recordings from persisted storage.
        /// </summary>
        /// <param name="userId">The id of the user requesting the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="persistenceProviderName">Persistence provider name.</param>
        /// <response code="200">List of message recordings retrieved.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{persistenceProviderName}/all")]
        [SwaggerOperation("GetMessageRecordingsFromPersistenceStorage")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<MessageRecordingDetails>))]
        [RequireActiveUser]
        public virtual async Task<IActionResult> GetMessageRecordingsFromPersistenceStorage([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string persistenceProviderName)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                return Ok(await _persistedMessageRecordingService.GetAllMessageRecordingsFromPersistenceStorage(userId,
                    deploymentKey, _messageRecordingService, persistenceProviderName, true));
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to retrieve the list of all message recordings", userId);
                return Unauthorized(ex.Message);
            }
        }

        /// <summary>
        /// Gets the message recording from persisted storage.
        /// </summary>
        /// <param name="userId">The id of the user requesting the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="persistenceProviderName">Persistence provider name.</param>
        /// <param name="recordingId">The message recording Id.</param>
        /// <response code="200">Message recording details retrieved.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{persistenceProviderName}/{recordingId}")]
        [SwaggerOperation("GetMessageRecordingFromPersistenceStorage")]
        [SwaggerResponse(statusCode: 200, type: typeof(MessageRecordingDetails))]
        [RequireActiveUser]
        public virtual async Task<IActionResult> GetMessageRecordingFromPersistenceStorage([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string persistenceProviderName,
            [FromRoute][Required] string recordingId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                return Ok(await _persistedMessageRecordingService.GetMessageRecordingFromPersistenceStorage(userId, 
                    deploymentKey, _messageRecordingService, persistenceProviderName, recordingId));
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to retrieve a specified message recording", userId);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// Processes specified action for the recording.
        /// </summary>
        /// <param name="userId">The id of the user running the action.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="persistenceProviderName">Persistence provider name.</param>
        /// <param name="recordingId">Message recording Id.</param>
        /// <param name="actionName">Message recording action.</param>
        /// <response code="204">Message recording command has been processed.</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{persistenceProviderName}/{recordingId}/{actionName}")]
        [SwaggerOperation("ProcessMessageRecordingAction")]
        [SwaggerResponse(statusCode: 204, type: null)]
        [RequireActiveUser]
        public virtual async Task<IActionResult> ProcessMessageRecordingAction([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string persistenceProviderName,
            [FromRoute][Required] string recordingId,
            [FromRoute][Required] MessageRecordingAction actionName)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _messageRecordingService.ProcessMessageRecordingAction(userId, deploymentKey, 
                    persistenceProviderName, recordingId, actionName);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogError(ex, "The '{0}' action requested by user {1} for the message recording {2} failed: {3}", 
                    actionName, userId, recordingId, ex.Message);
                _gridLogger.LogInformation(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from running the message recording action {1}", userId, actionName);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"Message recording action '{actionName}' is processed for the recording {recordingId}");
            return NoContent();
        }

        /// <summary>
        /// Processes specified action for the recording.
        /// </summary>
        /// <param name="userId">The id of the user running the action.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="persistenceProviderName">Persistence provider name.</param>
        /// <param name="actionName">Message recording action.</param>
        /// <response code="204">Message recording command has been processed.</response>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{persistenceProviderName}/{actionName}/all")]
        [SwaggerOperation("ProcessMessageRecordingCommandForAll")]
        [SwaggerResponse(statusCode: 201, type: null)]
        [RequireActiveUser]
        public virtual async Task<IActionResult> ProcessMessageRecordingCommandForAll([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string persistenceProviderName,
            [FromRoute][Required] MessageRecordingAction actionName)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                switch (actionName)
                {
                    case MessageRecordingAction.PersistAll:
                        await _messageRecordingService.PersistAllMessageRecordings(userId, deploymentKey, persistenceProviderName);
                        break;
                    case MessageRecordingAction.StageAll:
                        await _messageRecordingService.StageAllMessageRecordings(userId, deploymentKey, 
                            persistenceProviderName, _persistedMessageRecordingService);
                        break;
                }
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} was forbidden from running the message recording action {1}", userId, actionName);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"Message recording action '{actionName}' is processed for all recordings.");
            return NoContent();
        }

        /// <summary>
        /// Determines current status of the message recording.
        /// </summary>
        /// <param name="userId">The id of the user requesting the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="recordingId">The message recording Id.</param>
        /// <response code="200">Message recording operation status retrieved.</response>
        /// <response code="404">Message recording with the specified Id is not found.</response>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{recordingId}/status")]
        [SwaggerOperation("GetMessageRecordingOperationStatus")]
        [SwaggerResponse(statusCode: 200, type: typeof(MessageRecordingOperationStatus))]
        public virtual async Task<IActionResult> GetMessageRecordingOperationStatus([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string recordingId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                return Ok(await _messageRecordingService.GetMessageRecordingOperationStatus(userId, deploymentKey, recordingId));
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to retrieve a status for the message recording {1} that does not exist.",
                    userId, recordingId);
                return NotFound();
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} does not have permissions to retrieve a status of the specified message recording", userId);
                return Unauthorized(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the message recording from persisted storage
        /// </summary>
        /// <param name="userId">The id of the user deleting the recording.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="persistenceProviderName">Persistence provider name.</param>
        /// <param name="recordingId">The message recording Id.</param>
        /// <response code="204">Message recording deleted.</response>
        /// <response code="404">Message recording was not found.</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{persistenceProviderName}/{recordingId}")]
        [SwaggerOperation("DeleteMessageRecordingFromPersistenceStorage")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> DeleteMessageRecordingFromPersistenceStorage([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string persistenceProviderName,
            [FromRoute][Required] string recordingId)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            try
            {
                await _persistedMessageRecordingService.DeleteMessageRecordingFromPersistenceStorage(userId, deploymentKey,
                    _messageRecordingService, persistenceProviderName, recordingId);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to delete a message recording that does not exist: {1}", userId, recordingId);
                return NotFound();
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "User {0} attempted to delete a message recording that does not exist: {1}", userId, recordingId);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"{recordingId} deleted");
            return NoContent();
        }

        /// <summary>
        /// Deletes all message recordings from specified persistence storage.
        /// </summary>
        /// <param name="userId">The id of the user deleting recordings.</param>
        /// <param name="orgExtId">This is the external ID of the organization to which the deployment belongs.</param>
        /// <param name="deploymentExtId">This is the external ID of the deployment to which the user sends the request.</param>
        /// <param name="persistenceProviderName">Persistence provider name.</param>
        /// <response code="204">Message recordings deleted.</response>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{persistenceProviderName}/all")]
        [SwaggerOperation("DeleteAllMessageRecordingFromPersistenceStorage")]
        [RequireActiveUser]
        public virtual async Task<IActionResult> DeleteAllMessageRecordingFromPersistenceStorage([FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string persistenceProviderName)
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            _gridLogger.LogInformation(userId, deploymentKey, $"Deleting all message recording from persistence storage {persistenceProviderName}...");
            try
            {
                await _persistedMessageRecordingService.DeleteAllMessageRecordingFromPersistenceStorage(userId, deploymentKey,
                    _messageRecordingService, persistenceProviderName);
            }
            catch (ApplicationException ex)
            {
                _gridLogger.LogError(userId, deploymentKey, $"{ex.Message}");
                return StatusCode(500, $"{ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, $"User {{0}} does not have permissions to delete all message recordings in {persistenceProviderName} storage", userId);
                return Unauthorized(ex.Message);
            }
            catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                _logger.LogCritical(ex, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            _gridLogger.LogInformation(userId, deploymentKey, $"All message recording were deleted from {persistenceProviderName} storage");
            return NoContent();
        }
    }
}

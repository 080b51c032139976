// ConnectionsController.cs

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.Common;
using Aldator.Modules.Common.AlertProviderDefinitions;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Models;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.Connection;
using Aldator.Modules.WebService.ServiceLayer.DeploymentResource;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats;
using Aldator.Modules.WebService.ServiceLayer.Providers;
using Aldator.Modules.WebService.ServiceLayer.Recording;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Api.Controllers;

/// <summary>
///     REST API service for connection metadata.
/// </summary>
[ApiController]
[Authorize]
[ValidateModelState]
[Route("api/v1/[controller]")]
public class ConnectionsController : ControllerBase
{
    /// <summary>
    /// Handles every kind of connection the controller adds, deletes, deploys, disables, enables,
    /// restarts or reads, except provider connections and message recording connections, which go
    /// through other services first.
    /// </summary>
    private readonly IConnectionService _connectionService;
    /// <summary>
    /// Stores the message recording entity; used only in AddMessageRecordingConnector, before the
    /// recording is started.
    /// </summary>
    private readonly IMessageRecordingService _messageRecordingService;
    /// <summary>
    /// Initialized with a deployment's connection string and then asked to start the recording, in
    /// that order, inside AddMessageRecordingConnector.
    /// </summary>
    private readonly IMessageRecordingConnectorService _messageRecordingConnectorService;
    /// <summary>
    /// Receives the bytes of an uploaded resource file when a ResourceFile or GridPropagation
    /// connection is added.
    /// </summary>
    private readonly IDeploymentResourceService _deploymentResourceService;
    /// <summary>
    /// The injected database context; the constructor uses it to build _accountService.
    /// </summary>
    private readonly DataContext _context;
    /// <summary>
    /// Decides whether a connection type is a persistence or alert provider, and adds, finds and
    /// deletes those providers in place of _connectionService.
    /// </summary>
    private readonly IProviderService _providerService;
    /// <summary>
    /// Source of the per-connection statistics that the two statistics endpoints round before
    /// returning.
    /// </summary>
    private readonly IModuleOrConnectionStatsService _moduleOrConnectionStatsService;
    /// <summary>
    /// Built in the constructor over _context rather than injected, so it works on the same context
    /// instance as the rest of the request.
    /// </summary>
    private readonly IAccountService _accountService;
    /// <summary>
    /// Its GetActionResultFromStoreConnection result is checked at the top of every endpoint that
    /// changes connections or reads statistics; a non-null result ends the request.
    /// </summary>
    private readonly IStoreCheckerService _storeCheckerService;
    /// <summary>
    /// Writes user-facing messages tied to a user and deployment, such as "Connection added: X", in
    /// addition to the ordinary _logger.
    /// </summary>
    private readonly IGridLogger _gridLogger;
    /// <summary>
    /// Server-side log; it records warnings and errors with the exception attached, while the grid
    /// logger gets the short user-facing text.
    /// </summary>
    private readonly ILogger<ConnectionsController> _logger;

    /// <summary>
    ///     Initializes a new instance of the ConnectionsController class.
    /// </summary>
    /// <param name="context">The database context</param>
    /// <param name="connectionService">The connection service</param>
    /// <param name="messageRecordingService">The message recording service</param>
    /// <param name="messageRecordingConnectorService">The message recording connector service</param>
    /// <param name="moduleOrConnectionStatsService">The stats service</param>
    /// <param name="deploymentResourceService">The deployment resource service</param>
    /// <param name="persistenceProviderService">The persistence provider service</param>
    /// <param name="storeCheckerService">The store checker service</param>
    /// <param name="gridLogger">The grid logger</param>
    /// <param name="logger">The logger.</param>
    public ConnectionsController(DataContext context, IConnectionService connectionService, IMessageRecordingService messageRecordingService, IMessageRecordingConnectorService messageRecordingConnectorService, IModuleOrConnectionStatsService moduleOrConnectionStatsService, IDeploymentResourceService deploymentResourceService, IProviderService persistenceProviderService, IStoreCheckerService storeCheckerService, IGridLogger gridLogger, ILogger<ConnectionsController> logger)
    {
        _context = context;
        // AccountService is created here from the same DataContext the container supplied, so it
        // lives and dies with this controller's context.
        _accountService = new AccountService(_context);
        _connectionService = connectionService;
        _messageRecordingService = messageRecordingService;
        _messageRecordingConnectorService = messageRecordingConnectorService;
        _moduleOrConnectionStatsService = moduleOrConnectionStatsService;
        // The parameter named persistenceProviderService is stored as _providerService, which the
        // endpoints use for alert providers as well as persistence providers.
        _providerService = persistenceProviderService;
        _storeCheckerService = storeCheckerService;
        _deploymentResourceService = deploymentResourceService;
        _gridLogger = gridLogger;
        _logger = logger;
    }

    /// <summary>
    ///     Gets a connection summary for the specified deployment.
    /// </summary>
    /// <param name="userId">The user requesting the summary, for authorization</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpGet]
    [Route("{orgExtId}/{deploymentExtId}/connectionSummary")]
    [SwaggerOperation("GetConnectionsSummary")]
    [SwaggerResponse(200, Type = typeof(ConnectionsSummary))]
    [SwaggerResponse(204)]
    public virtual IActionResult GetConnectionsSummary(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // Every endpoint turns the two route ids into an ExternalDeploymentKey before calling a
        // service; the key travels with the user id into each service call.
        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        var connectionSummary = _connectionService.GetConnectionsSummary(userId, deploymentKey);

        // A null summary from the service becomes 204 No Content rather than a 200 with an empty
        // body.
        if (connectionSummary == null) return NoContent();

        return Ok(connectionSummary);
    }

    /// <summary>
    ///     Gets a list all available connection categories.
    /// </summary>
    /// <returns></returns>
    [HttpGet]
    [Route("Categories")]
    [SwaggerOperation("GetConnectionCategories")]
    [SwaggerResponse(200, Type = typeof(IEnumerable<ConnectionCategory>))]
    public virtual IActionResult GetConnectionCategories()
    {
        // The list starts with the built-in connection categories; Persistence and Alert are
        // appended below only when their provider lists are non-empty.
        var connectionCategories = ConnectionTypeExtensions.GetConnectionCategories();
        // The Persistence category is assembled here from the registered persistence provider
        // names instead of coming from the built-in category list.
        var persistenceCategory = new ConnectionCategory
        {
            Name = "Persistence",
            Description = "A persistence provider enables modules to retrieve and save objects to a persistence store.",
            AvailableConnectionTypes = new List<ConnectionTypeDescription>()
        };
        // The provider names fill the Persistence category in the order GetAvailableProviders
        // yields them.
        var providerDefinitions = PersistenceProviderStatics.GetAvailableProviders();
        // When there are no persistence providers, the Persistence category is never added, so
        // clients never see a category with no types.
        if (providerDefinitions.Count() > 0)
        {
            // Each Value is the list's count read before the Add, so it is the provider's
            // zero-based position: providers A, B and C get the values 0, 1 and 2.
            foreach (var providerName in providerDefinitions)
                persistenceCategory.AvailableConnectionTypes.Add(new ConnectionTypeDescription
                {
                    Name = providerName,
                    Value = persistenceCategory.AvailableConnectionTypes.Count()
                });
            // The category is added only once it holds at least one type, which keeps empty
            // categories out of the response.
            if (persistenceCategory.AvailableConnectionTypes.Count() > 0) connectionCategories.Add(persistenceCategory);
        }

        // The Alert category follows the same pattern as Persistence and is appended after it, so
        // when both exist Persistence comes before Alert.
        var alertCategory = new ConnectionCategory
        {
            Name = "Alert",
            Description =
                "An alert provider allows modules to send alerts to external monitoring services such as Splunk On-Call, PagerDuty or Slack.",
            AvailableConnectionTypes = new List<ConnectionTypeDescription>()
        };
        // The alert provider names come from AlertProviderStatics, separately from the persistence
        // providers.
        var alertProviderDefinitions = AlertProviderStatics.GetAvailableProviders();
        if (alertProviderDefinitions.Count() > 0)
        {
            // As above, Value is the running index within the Alert category, starting again at 0
            // regardless of how many persistence types there are.
            foreach (var alertProviderName in alertProviderDefinitions)
                alertCategory.AvailableConnectionTypes.Add(new ConnectionTypeDescription
                {
                    Name = alertProviderName,
                    Value = alertCategory.AvailableConnectionTypes.Count()
                });
            // Appended only when at least one alert provider was listed.
            if (alertCategory.AvailableConnectionTypes.Count() > 0) connectionCategories.Add(alertCategory);
        }

        // A non-empty list returns 200; if there are no built-in categories and neither provider
        // list has entries, the endpoint returns 204.
        if (connectionCategories.Count > 0) return Ok(connectionCategories);

        return NoContent();
    }

    /// <summary>
    ///     Saves a connection definition to the connection store.
    /// </summary>
    /// <param name="userId">The user saving the connection definition.</param>
    /// <param name="connectionRequest">The connection details</param>
    /// <param name="parameters">The connection parameters</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}")]
    [Consumes("multipart/form-data")]
    [RequestSizeLimit(204800000)]
    [SwaggerOperation("AddConnection")]
    [SwaggerResponse(201, Type = typeof(ConnectionDetails))]
    public virtual async Task<IActionResult> AddConnection(
        [FromClaim("emails")] [Required]
        string userId,
        [FromForm] [Required] ConnectionUploadRequest connectionRequest,
        [FromForm] [Required] Dictionary<string, string> parameters,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // Only form fields whose keys are not ConnectionName, Status, Type or OptionalFile are
        // kept as connection parameters. These four keys are the fields read from
        // connectionRequest. The comparison is exact and case-sensitive, so a key such as
        // "connectionname" would be kept.
        Dictionary<string, string> connectionParameters = new Dictionary<string, string>();
        foreach (var entry in parameters)
            if (entry.Key != "ConnectionName" && entry.Key != "Status" && entry.Key != "Type" &&
                entry.Key != "OptionalFile")
                connectionParameters.Add(entry.Key, entry.Value);

        // Status comes through ConnectionUploadRequest.GetConnectionStatus, and the connection's
        // Status later decides which "added" message is logged.
        var connection = new ConnectionDetails
        {
            ConnectionName = connectionRequest.ConnectionName,
            Parameters = connectionParameters,
            Status = ConnectionUploadRequest.GetConnectionStatus(connectionRequest.Status),
            Type = connectionRequest.Type
        };

        // The upload is optional; it is null when no file part was sent, and it is only stored for
        // the two resource-carrying connection types below.
        IFormFile resourceFile = connectionRequest.OptionalFile;
        if (connection.Parameters == null) connection.Parameters = new Dictionary<string, string>();

        //Validation:
        //Check we have a connection name now it is no longer the name of the json dictionary. 
        if (string.IsNullOrEmpty(connection.ConnectionName)) return BadRequest("A name is required for a connection.");

        //Check we have all parameters required.
        var requiredParameters = Utilities.GetConnectionParameters(connection.Type, connectionRequest.IsDigitalTwin)
            .Where(p => p.Required).Select(p => p.Name);
        // Required names come from the parameter definitions for this Type and IsDigitalTwin flag.
        // Each name is trimmed before the lookup, but the supplied keys are not, and the lookup is
        // case-sensitive: a required "Host " matches a key "Host" but not "host".
        if (!requiredParameters.All(requiredParameter =>
                connection.Parameters.ContainsKey(requiredParameter.Trim())))
        {
            // With "Host" and "Port" missing, the result reads "One or more required parameters
            // were not provided:  Host,Port", with two spaces because of the trailing space here
            // and the " " added below.
            var baseErrorString = "One or more required parameters were not provided: ";
            var missingParams = new List<string>();
            // A second pass over the same names collects only the missing ones, so the message
            // lists exactly what the check above rejected.
            foreach (var requiredParameter in requiredParameters)
                if (!connection.Parameters.ContainsKey(requiredParameter.Trim()))
                    missingParams.Add(requiredParameter.Trim());
            return BadRequest(baseErrorString + " " + string.Join(",", missingParams));
        }

        // The store check comes after validation, so a malformed request is rejected with 400
        // before the store is consulted.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        // The key is built outside the try because the catch blocks need it for grid logging.
        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        try
        {
            // The branches are tried in order: provider types first, then the message recording
            // type, then everything else as an ordinary connection.
            if (_providerService.IsPersistenceProviderByType(connection.Type) ||
                _providerService.IsAlertProviderByType(connection.Type))
            {
                // Persistence and alert providers are stored by the provider service only; no
                // uploaded file is handled on this path.
                await _providerService.AddProviderAsync(userId, deploymentKey, connection);
            }
            else if (string.Compare(connection.Type, ConnectionType.MessageRecording.GetDisplayName(), true) == 0)
            {
                // The type comparison ignores case. The helper wraps any failure as an
                // ApplicationException, which the handler below turns into a 500.
                await AddMessageRecordingConnector(userId, connection, deploymentKey);
            }
            else
            {
                // Parse the ConnectionType that was serialized as a display string and convert to the actual type.
                var connectionType = ConnectionType.File;
                // The File value only serves as the receiver for FromUiFriendlyString; the display
                // string from the request decides the resulting type.
                connectionType = connectionType.FromUiFriendlyString(connection.Type);
                // A file is stored only for ResourceFile and GridPropagation connections when a
                // file was actually uploaded; for any other type an uploaded file is left unread.
                if ((connectionType == ConnectionType.ResourceFile ||
                     connectionType == ConnectionType.GridPropagation) && resourceFile != null)
                    // Store the bytes in the deployment resource table
                    try
                    {
                        DeploymentResource resource = null;
                        if (resourceFile != null)
                        {
                            // The uploaded file's name is written into the "Kafka Message Filter"
                            // parameter, replacing any value the client sent under that key. This
                            // happens before the file is read, so the parameter is set even if
                            // storing fails.
                            connection.Parameters["Kafka Message Filter"] = resourceFile.FileName;

                            byte[] data;

                            using (var reader = new BinaryReader(resourceFile.OpenReadStream()))
                            {
                                // The cast to int cannot overflow for an accepted request, because
                                // RequestSizeLimit caps the whole body at 204,800,000 bytes, far
                                // below int.MaxValue.
                                data = reader.ReadBytes((int)resourceFile.Length);
                            }

                            // The resource takes the connection's name, keeps the file name as
                            // metadata and is typed as a Connection resource, which ties it to
                            // this connection by name.
                            resource = new DeploymentResource();
                            resource.Name = connection.ConnectionName;
                            resource.Metadata = resourceFile.FileName;
                            resource.FileContent = data;
                            resource.Type = ResourceType.Connection;

                            // The resource is written before the connection itself is added at the
                            // end of this branch.
                            _deploymentResourceService.AddOrUpdateResource(userId, deploymentKey, resource);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while reading or storing the file turns into a 400 and
                        // ends the request before the connection is added. The fixed message does
                        // not include the exception's text.
                        if (resourceFile != null)
                            return BadRequest(
                                "A resource file was provided but no connection parameters are associated with it.");
                    }

                // Ordinary connections go through the connection service after the optional
                // resource has been stored.
                await _connectionService.AddNewConnection(userId, deploymentKey, connection);
            }
        }
        catch (DuplicateNameException ex)
        {
            // A name clash surfaces as DuplicateNameException from any branch. It is logged as a
            // warning on the server and as an error in the grid log, and answered with 409
            // Conflict.
            _logger.LogWarning(ex,
                "User {0} attempted to create connection {1}, but a connection by that name already exists.", userId,
                connection.ConnectionName);
            _gridLogger.LogError(userId, deploymentKey,
                "An error occurred when adding the " + connection.ConnectionName + " connection: " + ex.Message);
            return Conflict(ex.Message);
        }
        catch (ApplicationException ae)
        {
            // ApplicationException, including every failure that AddMessageRecordingConnector
            // rethrows, becomes a 500 carrying only the exception's message.
            _logger.LogError(ae, "User {0} attempted to add a new connection {1}, but an error occurred: {2}",
                userId, connection.ConnectionName, ae.Message);
            return StatusCode(500, ae.Message ?? "");
        }
        catch (InvalidOperationException ex)
        {
            // In this endpoint an InvalidOperationException is read as a permission failure and
            // answered with 401. The deploy, disable, enable and restart endpoints instead answer
            // it with 400.
            _logger.LogWarning(ex, "User {0} was forbidden from adding connection {1}", userId,
                connection.ConnectionName);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }

        // A connection saved as Disabled is logged as only added; every other status is logged as
        // added and deployed.
        if (connection.Status == ConnectionStatus.Disabled)
        {
            _gridLogger.LogInformation(userId, deploymentKey,
                "Connection added: " + connection.ConnectionName);
        }
        else
        {
            _gridLogger.LogInformation(userId, deploymentKey,
                "Connection added and deployed: " + connection.ConnectionName);
        }
        // The 201 Location points at GetConnectionByName. The body is the connection as saved
        // here, including the filtered parameters and any "Kafka Message Filter" or "Recording Id"
        // values added along the way.
        return CreatedAtAction("GetConnectionByName", new { orgExtId, deploymentExtId, connectionName = connection.ConnectionName },
            connection);
    }

    /// <summary>
    ///     Deletes the connection definition with a given name from the specified deployment.
    /// </summary>
    /// <param name="userId">The user deleting the connection</param>
    /// <param name="connectionName">The connection name of the connection to delete</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpDelete]
    [Route("{orgExtId}/{deploymentExtId}/{connectionName}")]
    [SwaggerOperation("DeleteConnection")]
    public virtual async Task<IActionResult> DeleteConnection(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string connectionName,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // Unlike in AddConnection, the key is built before the store check here.
        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        // This message is logged before the deletion is tried, so it appears in the grid log even
        // when the deletion later fails.
        _gridLogger.LogInformation(userId, deploymentKey, "Deleting " + connectionName + " connection...");
        try
        {
            // Providers are looked up first; only a name that matches no provider falls through to
            // the connection service.
            var provider = _providerService.GetProviderByName(userId, deploymentKey, connectionName);
            if (provider != null)
            {
                await _providerService.DeleteProviderAsync(userId, deploymentKey, provider);
            }
            else
            {
                var connection = _connectionService.GetConnection(userId, deploymentKey, connectionName);
                // A name with no connection still goes to DeleteConnection, where a
                // KeyNotFoundException becomes 404 below. A message recording connection is
                // skipped entirely, yet the request still logs the name as deleted and returns
                // 204.
                if (connection == null || string.Compare(connection.Type, ConnectionType.MessageRecording.GetDisplayName(), true) != 0)
                {
                    await _connectionService.DeleteConnection(userId, deploymentKey, connectionName);
                }
            }
        }
        catch (KeyNotFoundException ex)
        {
            // A missing connection gives 404 with no grid log entry.
            _logger.LogWarning(ex, "User {0} attempted to delete a connection that does not exist: {1}", userId,
                connectionName);
            return NotFound();
        }
        catch (ApplicationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to delete {1} connection, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            // The 500 body joins a fixed sentence with the exception's message, for example "An
            // error occurred when deleting the X connection. <message>".
            return StatusCode(500, "An error occurred when deleting the " + connectionName + " connection. " +
                                   ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            // As in AddConnection, InvalidOperationException means the user may not change this
            // deployment and yields 401.
            _logger.LogWarning(ex, "User {0} was forbidden from deleting connection {1}", userId, connectionName);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            // Same grid-unavailable handling as AddConnection: 503 with a fixed message, and only
            // for exceptions the filter accepts.
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }

        // Reached only when no handler returned, including the case where a message recording
        // connection was skipped.
        _gridLogger.LogInformation(userId, deploymentKey, connectionName + " deleted");
        return NoContent();
    }

    /// <summary>
    ///     Deploys all connections associated with the specified deployment.
    /// </summary>
    /// <param name="userId">The user performing the operation, for authorization</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns>The list of connection names successfully deployed</returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/deploy")]
    [RequireActiveUser]
    [SwaggerOperation("DeployAllConnections")]
    [SwaggerResponse(200, Type = typeof(IEnumerable<string>))]
    public virtual async Task<IActionResult> DeployAllConnections(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // This and the other bulk endpoints catch only AggregateException and
        // InvalidOperationException; they have no grid-unavailable handler, so such errors pass to
        // the framework.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        try
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // The service returns the names it deployed; this endpoint writes one grid log line
            // per name.
            var successes = await _connectionService.DeployAllConnections(userId, deploymentKey);
            // Without braces, the else belongs to the if, because the foreach is the if's whole
            // body: a non-empty list is logged and then returned with 200, and an empty list
            // returns 204 without logging.
            if (successes.Any())
                foreach (var connectionName in successes)
                    _gridLogger.LogInformation(userId, deploymentKey, connectionName + " deployed.");
            else
                return NoContent();

            return Ok(successes);
        }
        catch (AggregateException ae)
        {
            // A partial failure carries the names that did succeed in Data["successes"]. The cast
            // yields null when that entry is absent or of another type, and the list is then left
            // out of the message.
            var successes = ae.Data["successes"] as List<string>;
            // With successes A and B the text reads "An error occurred when deploying all
            // connections: <message>. The following connections were successfully deployed: A, B".
            var errorMessage = "An error occurred when deploying all connections: " + ae.Message + ".";
            if (successes != null && successes.Count > 0)
                errorMessage += " The following connections were successfully deployed: " +
                                string.Join(", ", successes.ToArray());
            // The combined message goes only to the server log and the response; the grid log gets
            // no entry for a partial failure.
            _logger.LogError(ae, errorMessage);
            return StatusCode(500, errorMessage);
        }
        catch (InvalidOperationException ex)
        {
            // The user is not allowed to deploy in this deployment, so the request returns 401.
            _logger.LogWarning(ex, "User {0} was forbidden from deploying all connections", userId);
            return Unauthorized(ex.Message);
        }
    }

    /// <summary>
    ///     Deploys the connection with the specified connection name.
    /// </summary>
    /// <param name="userId">The user deploying the connection, for authorization</param>
    /// <param name="connectionName">The connection name</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/{connectionName}/deploy")]
    [RequireActiveUser]
    [SwaggerOperation("DeployConnection")]
    public virtual async Task<IActionResult> DeployConnection(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string connectionName,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // RequireActiveUser on this action and the store check both run before anything is
        // deployed.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        try
        {
            // The handlers below are ordered from the most specific result to the most general,
            // and the ArgumentException handler runs first.
            await _connectionService.DeployConnection(userId, deploymentKey, connectionName);
        }
        catch (ArgumentException ex)
        {
            // ArgumentException, and any exception derived from it such as ArgumentNullException,
            // returns 400 with no logging.
            return BadRequest(ex.Message);
        }
        catch (KeyNotFoundException ex)
        {
            _logger.LogWarning(ex, "User {0} attempted to deploy a connection that does not exist: {1}", userId,
                connectionName);
            return NotFound();
        }
        catch (InvalidOperationException ex)
        {
            // Here an InvalidOperationException is treated as a failed deployment, not as a
            // permission failure: it goes to both logs and returns 400.
            _logger.LogError(ex, "User {0} attempted to deploy connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            _gridLogger.LogError(userId, deploymentKey,
                "An error occurred when deploying the " + connectionName + " connection: " + ex.Message);
            return BadRequest(ex.Message);
        }
        catch (ApplicationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to deploy connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            // Unexpected application errors become 500, with the connection name and message in
            // the body but no grid log entry.
            return StatusCode(500, "An error occurred when deploying the " + connectionName + " connection. " +
                                   ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }

        // The success message goes to the grid log only after the service call has finished
        // without throwing.
        _gridLogger.LogInformation(userId, deploymentKey, "Connection deployed: " + connectionName);
        return NoContent();
    }

    /// <summary>
    ///     Disables all connections associated with the specified deployment, 
    ///     i.e. sets the status to Disabled.
    /// </summary>
    /// <param name="userId">The user performing the operation, for authorization</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns>The list of connection names successfully disabled</returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/disable")]
    [SwaggerOperation("DisableAllConnections")]
    [SwaggerResponse(200, Type = typeof(IEnumerable<string>))]
    public virtual async Task<IActionResult> DisableAllConnections(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // DisableAllConnections follows the same structure as DeployAllConnections, including the
        // lack of a grid-unavailable handler.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        try
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // The names returned are the connections that were disabled, and they are logged one
            // per line before the 200 is returned.
            var successes = await _connectionService.DisableAllConnections(userId, deploymentKey);
            if (successes.Any())
                foreach (var connectionName in successes)
                    _gridLogger.LogInformation(userId, deploymentKey, connectionName + " disabled.");
            else
                return NoContent();

            return Ok(successes);
        }
        catch (AggregateException ae)
        {
            // Partial failures report the connections already disabled, taken from the exception's
            // Data the same way as in DeployAllConnections.
            var successes = ae.Data["successes"] as List<string>;
            var errorMessage = "An error occurred when disabling all connections: " + ae.Message + ".";
            if (successes != null && successes.Count > 0)
                errorMessage += " The following connections were successfully disabled: " +
                                string.Join(", ", successes.ToArray());
            _logger.LogError(ae, errorMessage);
            return StatusCode(500, errorMessage);
        }
        catch (InvalidOperationException ex)
        {
            // A user without rights to this deployment gets 401.
            _logger.LogWarning(ex, "User {0} was forbidden from disabling all connections", userId);
            return Unauthorized(ex.Message);
        }
    }

    /// <summary>
    ///     Disables the connection with the specified connection name.
    /// </summary>
    /// <param name="userId">The user disabling the connection, for authorization</param>
    /// <param name="connectionName">The connection name</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/{connectionName}/disable")]
    [SwaggerOperation("DisableConnection")]
    public virtual async Task<IActionResult> DisableConnection(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string connectionName,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // Unlike DeployConnection, this action has no RequireActiveUser attribute; the store check
        // is its only guard before the call.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        try
        {
            // The exception handling mirrors DeployConnection, with "disable" in the messages.
            await _connectionService.DisableConnection(userId, deploymentKey, connectionName);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.Message);
        }
        catch (KeyNotFoundException ex)
        {
            _logger.LogWarning(ex, "User {0} attempted to disable a connection that does not exist: {1}", userId,
                connectionName);
            return NotFound();
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to disable connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            // A failed disable is also written to the grid log so the user can see why it failed.
            _gridLogger.LogError(userId, deploymentKey,
                "An error occurred when disabling the " + connectionName + " connection: " + ex.Message);
            return BadRequest(ex.Message);
        }
        catch (ApplicationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to disable connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            return StatusCode(500, "An error occurred when disabling the " + connectionName + " connection. " +
                                   ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }

        // Logged only after the service call completed without throwing.
        _gridLogger.LogInformation(userId, deploymentKey, connectionName + " disabled.");
        return NoContent();
    }

    /// <summary>
    ///     Enables all connections associated with the specified deployment, 
    ///     i.e. sets the status to Enabled.
    /// </summary>
    /// <param name="userId">The user performing the operation, for authorization</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns>The list of connection names successfully enabled</returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/enable")]
    [SwaggerOperation("EnableAllConnections")]
    [SwaggerResponse(200, Type = typeof(IEnumerable<string>))]
    public virtual async Task<IActionResult> EnableAllConnections(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // EnableAllConnections uses the same pattern as the other bulk endpoints: log each
        // success, return 204 for none, and report partial success from AggregateException.Data.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        try
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // The names returned are the connections that were enabled.
            var successes = await _connectionService.EnableAllConnections(userId, deploymentKey);
            if (successes.Any())
                foreach (var connectionName in successes)
                    _gridLogger.LogInformation(userId, deploymentKey, connectionName + " enabled.");
            else
                return NoContent();

            return Ok(successes);
        }
        catch (AggregateException ae)
        {
            // The partial-success list is read from Data["successes"]; if it is missing or empty,
            // the message carries only the exception's text.
            var successes = ae.Data["successes"] as List<string>;
            var errorMessage = "An error occurred when enabling all connections: " + ae.Message + ".";
            if (successes != null && successes.Count > 0)
                errorMessage += " The following connections were successfully enabled: " +
                                string.Join(", ", successes.ToArray());
            _logger.LogError(ae, errorMessage);
            return StatusCode(500, errorMessage);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from enabling all connections", userId);
            return Unauthorized(ex.Message);
        }
    }

    /// <summary>
    ///     Enables a disabled connection with the specified connection name.
    /// </summary>
    /// <param name="userId">The user requesting enablement, for authorization</param>
    /// <param name="connectionName">The connection name</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/{connectionName}/enable")]
    [SwaggerOperation("EnableConnection")]
    public virtual async Task<IActionResult> EnableConnection(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string connectionName,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // There is no RequireActiveUser attribute here either; the store check comes first.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        try
        {
            // The service decides what counts as a bad request (ArgumentException), a missing
            // connection (KeyNotFoundException) or an invalid state (InvalidOperationException).
            await _connectionService.EnableConnection(userId, deploymentKey, connectionName);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.Message);
        }
        catch (KeyNotFoundException ex)
        {
            _logger.LogWarning(ex, "User {0} attempted to enable a connection that does not exist: {1}", userId,
                connectionName);
            return NotFound();
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to enable connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            _gridLogger.LogError(userId, deploymentKey,
                "An error occurred when enabling the " + connectionName + " connection: " + ex.Message);
            return BadRequest(ex.Message);
        }
        catch (ApplicationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to enable connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            // This 500 message uses a colon after "connection", where the other single-connection
            // endpoints use a period.
            return StatusCode(500, "An error occurred when enabling the " + connectionName + " connection: " +
                                   ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }

        // The grid log gets "<name> enabled." only on success.
        _gridLogger.LogInformation(userId, deploymentKey, connectionName + " enabled.");
        return NoContent();
    }

    /// <summary>
    ///     Gets the metrics for all connections from the specified deployment.
    /// </summary>
    /// <param name="userId">The user requesting the statistics, for authorization</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpGet]
    [Route("{orgExtId}/{deploymentExtId}/statistics")]
    [RequireActiveUser]
    [SwaggerOperation("GetAllConnectionStats")]
    [SwaggerResponse(200, Type = typeof(IEnumerable<ConnectionStatistics>))]
    public virtual async Task<IActionResult> GetAllConnectionStats(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // Statistics reads pass the store check as well as RequireActiveUser.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        try
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // An empty collection returns 204; otherwise each entry is rounded in place before it
            // is returned.
            var stats = await _moduleOrConnectionStatsService.GetAllConnectionStatisticsAsync(userId, deploymentKey);
            if (stats.Any())
                foreach (var entry in stats)
                {
                    // Math.Round defaults to banker's rounding: 1536.7 becomes 1537, while 2.5
                    // becomes 2 and 3.5 becomes 4. MessagesPerSecond keeps two decimals, so
                    // 3.14159 becomes 3.14.
                    entry.AverageMessageSize = Math.Round(entry.AverageMessageSize, 0);
                    entry.MessagesPerSecond = Math.Round(entry.MessagesPerSecond, 2);
                }
            else
                return NoContent();

            // The rounded entries are returned in the order the service produced them.
            return Ok(stats);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            // Only grid-unavailable errors are handled here; any other exception from the stats
            // service passes to the framework.
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    ///     Retrieves a connection by name.
    /// </summary>
    /// <param name="userId">The user requesting the connection details</param>
    /// <param name="connectionName">The connection name requested</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpGet]
    [Route("{orgExtId}/{deploymentExtId}/{connectionName}")]
    [SwaggerOperation("GetConnectionByName")]
    [SwaggerResponse(200, Type = typeof(ConnectionDetails))]
    public virtual IActionResult GetConnectionByName(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string connectionName,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        //This endpoint serves two purposes. It is the route used to build the CreatedAtAction result for 201 Created
        //and is the API endpoint for getting a stored Connection by connection name. 
        try
        {
            // This endpoint has neither a store check nor a grid-unavailable handler; it relies
            // only on the service's exceptions.
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // The service result goes straight into Ok; a missing connection is expected to
            // surface as KeyNotFoundException rather than as a null.
            var connection = _connectionService.GetConnection(userId, deploymentKey, connectionName);

            return Ok(connection);
        }
        catch (KeyNotFoundException ex)
        {
            _logger.LogWarning(ex, "User {0} attempted to retrieve a nonexistent connection: {1}", userId,
                connectionName);
            // A missing name returns a bare 404 with no body.
            return NotFound();
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from retrieving connection {1}", userId, connectionName);
            // InvalidOperationException is read as a permission failure here, giving 401.
            return Unauthorized(ex.Message);
        }
    }

    /// <summary>
    ///     Gets the connection metrics given a connection name.
    /// </summary>
    /// <param name="userId">The user requesting the statistics, for authorization</param>
    /// <param name="connectionName">The connection name to get stats for</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpGet]
    [Route("{orgExtId}/{deploymentExtId}/{connectionName}/statistics")]
    [RequireActiveUser]
    [SwaggerOperation("GetConnectionStatsByName")]
    [SwaggerResponse(200, Type = typeof(ConnectionStatistics))]
    public virtual async Task<IActionResult> GetConnectionStatsByName(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string connectionName,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // The store check runs before the single-connection statistics are read.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        try
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // A null result returns 404 without a message, while a KeyNotFoundException returns
            // 404 with one.
            var stats = await _moduleOrConnectionStatsService.GetConnectionStatisticsAsync(userId, deploymentKey,
                connectionName);
            if (stats == null) return NotFound();

            // Unlike the all-connections endpoint, the size here is divided by 1024 and kept to
            // two decimals: an average of 1536 is returned as 1.5, so the two endpoints report
            // this field on different scales.
            stats.AverageMessageSize = Math.Round(stats.AverageMessageSize / 1024, 2);

            return Ok(stats);
        }
        catch (KeyNotFoundException)
        {
            // Returns 404 with a message naming the connection the caller asked for.
            return NotFound("Could not find a connection named " + connectionName + ".");
        }
        catch (ArgumentException ex)
        {
            // A rejected argument, such as an invalid connection name, returns 400 with the
            // service's message.
            return BadRequest(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            // Grid unavailability returns 503 here as in the other handlers.
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    ///     Gets a list of all file connections for the specified deployment.
    /// </summary>
    /// <param name="userId">The user requesting the list, for authorization</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpGet]
    [Route("{orgExtId}/{deploymentExtId}")]
    [SwaggerOperation("GetConnections")]
    [SwaggerResponse(200, Type = typeof(IEnumerable<string>))]
    public virtual IActionResult GetConnections(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        try
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // Only the names are returned, not the connection details; an empty result returns
            // 204.
            var result = _connectionService.GetConnectionNames(userId, deploymentKey);
            if (!result.Any()) return NoContent();

            return Ok(result);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from retrieving all connections", userId);
            // InvalidOperationException is treated as a permission failure and gives 401.
            return Unauthorized(ex.Message);
        }
    }

    /// <summary>
    ///     Restarts all connections that are in the restartable state from the specified deployment.
    /// </summary>
    /// <param name="userId">The user performing the restart</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns>The list of connection names restarted</returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/restart")]
    [SwaggerOperation("RestartAllConnections")]
    public virtual async Task<IActionResult> RestartAllConnections(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // The store check runs first; unlike the other bulk endpoints, the key is built outside
        // the try.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        try
        {
            // The names returned are the restarted connections; each is logged, and an empty list
            // returns 204.
            var successes = await _connectionService.RestartAllConnections(userId, deploymentKey);
            if (successes.Any())
                foreach (var connectionName in successes)
                    _gridLogger.LogInformation(userId, deploymentKey, connectionName + " restarted.");
            else
                return NoContent();

            return Ok(successes);
        }
        catch (AggregateException ae)
        {
            // Partial restarts report the connections already restarted, taken from
            // Data["successes"], in the 500 message.
            var successes = ae.Data["successes"] as List<string>;
            var errorMessage = "An error occurred when restarting all connections: " + ae.Message + ".";
            if (successes != null && successes.Count > 0)
                errorMessage += " The following connections were successfully restarted: " +
                                string.Join(", ", successes.ToArray());
            _logger.LogError(ae, errorMessage);
            return StatusCode(500, errorMessage);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from restarting all connections", userId);
            // A user without permission gets 401.
            return Unauthorized(ex.Message);
        }
    }

    /// <summary>
    ///     Restarts the connection with the specified connection name.
    /// </summary>
    /// <param name="userId">The user requesting the restart</param>
    /// <param name="connectionName">The connection name to restart</param>
    /// <param name="orgExtId">The organization external id for calling the service </param>
    /// <param name="deploymentExtId">The deployment external id for calling the service</param>
    /// <returns></returns>
    [HttpPost]
    [Route("{orgExtId}/{deploymentExtId}/{connectionName}/restart")]
    [SwaggerOperation("RestartConnection")]
    public virtual async Task<IActionResult> RestartConnection(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string connectionName,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId)
    {
        // The single restart endpoint follows DeployConnection, without RequireActiveUser.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null) return actionResult;

        var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        try
        {
            // The service's exceptions are mapped as in DeployConnection: argument errors and
            // invalid state give 400, a missing connection gives 404, application errors give 500.
            await _connectionService.RestartConnection(userId, deploymentKey, connectionName);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.Message);
        }
        catch (KeyNotFoundException ex)
        {
            _logger.LogWarning(ex, "User {0} attempted to restart a connection that does not exist: {1}", userId,
                connectionName);
            return NotFound();
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to restart connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            // Failed restarts caused by an invalid state are also written to the grid log.
            _gridLogger.LogError(userId, deploymentKey,
                "An error occurred when restarting the " + connectionName + " connection: " + ex.Message);
            return BadRequest(ex.Message);
        }
        catch (ApplicationException ex)
        {
            _logger.LogError(ex, "User {0} attempted to restart connection {1}, but an error occurred: {2}", userId,
                connectionName, ex.Message);
            return StatusCode(500, "An error occurred when restarting the " + connectionName + " connection. " +
                                   ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }

        // The success entry is written only when no handler returned early.
        _gridLogger.LogInformation(userId, deploymentKey, "Connection restarted: " + connectionName);
        return NoContent();
    }

    /// <summary>
    ///     Gets a list of connections with the specified category name (Messaging, Alert or Persistence).
    /// </summary>
    /// <param name="userId">The user requesting the list, for authorization</param>
    /// <returns></returns>
    [HttpGet]
    [Route("{orgExtId}/{deploymentExtId}/{categoryName}/active")]
    [SwaggerOperation("GetActiveConnectionsByCategory")]
    [SwaggerResponse(200, Type = typeof(IEnumerable<string>))]
    [SwaggerResponse(204)]
    public virtual IActionResult GetActiveConnectionsByCategory(
        [FromClaim("emails")] [Required]
        string userId,
        [FromRoute] [Required] string orgExtId,
        [FromRoute] [Required] string deploymentExtId,
        [FromRoute] [Required] string categoryName,
        [FromQuery] string filterToken)
    {
        try
        {
            var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            // The category comparisons ignore case, so "persistence", "MESSAGING" and "Alert" are
            // all accepted.
            var isPersistence = string.Equals(categoryName, "Persistence", StringComparison.OrdinalIgnoreCase);
            var isMessaging = string.Equals(categoryName, "Messaging", StringComparison.OrdinalIgnoreCase);
            var isAlert = string.Equals(categoryName, "Alert", StringComparison.OrdinalIgnoreCase);
            // Any category name other than the three supported ones is rejected with 400 before
            // the summary is fetched.
            if (!isMessaging && !isPersistence && !isAlert)
                return BadRequest("Only Messaging, Alert and Persistence categories are supported.");

            IEnumerable<string> connectionNames;
            // The same summary GetConnectionsSummary returns is reused here, and a null summary
            // gives 204.
            var connSummary = _connectionService.GetConnectionsSummary(userId, deploymentKey);
            if (connSummary == null) return NoContent();
            if (isPersistence)
            {
                // The filter token is compared ignoring case and only changes the Persistence
                // result; for Messaging and Alert it has no effect.
                if (string.Equals(filterToken, "message_recording", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the connection types that are supported by the message recording feature.
                    var allowedTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "SQL Server", "SQLite" };
                    // Only connections whose Type is "SQL Server" or "SQLite", ignoring case, are
                    // kept; a null Type is skipped before the set lookup.
                    connectionNames = connSummary.PersistenceConnections
                        .Where(c => c.Type != null && allowedTypes.Contains(c.Type))
                        .Select(c => c.ConnectionName);
                }
                else
                {
                    // Without the filter token, every persistence connection is listed whatever
                    // its status.
                    connectionNames = connSummary.PersistenceConnections.Select(c => c.ConnectionName);
                }
            }
            else if (isMessaging)
            {
                // Messaging connections are listed only when their status is Deployed, while
                // persistence and alert connections are listed with no status check.
                connectionNames = connSummary.MessagingConnections
                    .Where(c => c.Status == ConnectionStatus.Deployed).Select(c => c.ConnectionName);
            }
            else
            {
                // Alert connections are all listed, with no status filter.
                connectionNames = connSummary.AlertConnections.Select(c => c.ConnectionName);
            }
            // The query is deferred: Any() runs it once, and serializing the 200 response runs it
            // again over the same summary.
            if (connectionNames.Any()) return Ok(connectionNames);

            return NoContent();
        }
        catch (InvalidOperationException ex)
        {
            // InvalidOperationException from the summary gives 401, as in the other read
            // endpoints.
            _logger.LogWarning(ex, "User {0} was forbidden from retrieving active connections", userId);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }
    /// <summary>
    /// Runs the message recording setup in a fixed order: save the recording entity, load the
    /// deployment, initialize the connector, start the recording, and only then save the
    /// connection. A failure at any step therefore leaves the connection unsaved, and every failure
    /// is rethrown as ApplicationException.
    /// </summary>
    private async Task AddMessageRecordingConnector(string userId, ConnectionDetails connection, ExternalDeploymentKey deploymentKey)
    {
        // All the incoming parameters being set for created message recording connector.
        DateTimeOffset currTime = DateTimeOffset.UtcNow;
        // The id is the UTC start time to the second, with a literal T and hyphens instead of
        // colons, so two recordings started in the same second get the same id.
        string recordingId = currTime.ToString("yyyy-MM-ddTHH-mm-ss", CultureInfo.InvariantCulture);
        // The recording is named after the connection unless a non-empty "Recording Name"
        // parameter replaces it below.
        string recordingName = connection.ConnectionName;
        // Needed to make sure the connection parameters are correctly saved in backed database
        try
        {
            // Add throws if the client already supplied a "Recording Id" key; the catch turns that
            // into an ApplicationException and AddConnection returns 500.
            connection.Parameters.Add("Recording Id", recordingId);

            // Can ignore empty recording name
            if (!string.IsNullOrEmpty(connection.Parameters["Recording Name"]))
            {
                // The indexer above throws KeyNotFoundException when "Recording Name" was not sent
                // at all; only an empty value falls back to the connection name.
                recordingName = connection.Parameters["Recording Name"];
            }

            // If empty string or invalid number, set to default (0)
            string recDurationSecond = connection.Parameters["Recording Duration (sec)"];
            // The duration stays 0 unless the text parses to a positive int: "90" gives 90, while
            // "-5", "0", "abc" and "" all leave 0. A missing key throws and is caught below.
            int recDurationSecs = 0;
            if (!string.IsNullOrEmpty(recDurationSecond) && Int32.TryParse(recDurationSecond, out int parsedValue))
            {
                if (parsedValue > 0) // Validate that duration is a positive number
                    recDurationSecs = parsedValue;
            }

            // If empty string or invalid number, set to default (1024MB = 1GB)
            string strMaxRecordSize = connection.Parameters["Max Recording Size (MB)"];
            // The size defaults to 1024 and follows the same rule: "500" gives 500, while "0" or
            // "big" keep 1024.
            int maxRecSizeMB = 1024;
            if (!string.IsNullOrEmpty(strMaxRecordSize) && Int32.TryParse(strMaxRecordSize, out parsedValue))
            {
                if (parsedValue > 0) // Validate that max size is a positive number
                    maxRecSizeMB = parsedValue;
            }

            // Metadata for initializing recording channel
            MessageRecordingMetadata metadata = new MessageRecordingMetadata
            {
                Id = recordingId,
                Name = recordingName,
                StartTime = currTime,
                Duration = recDurationSecs,
                TimeUnit = TimeIntervalUnit.Seconds,
                Status = MessageRecordingStatus.InProgress,
                PersistenceProvider = string.Empty,
                ExportTime = DateTimeOffset.MinValue,
                StopTime = DateTimeOffset.MinValue,
                MaxRecordingSize = maxRecSizeMB,
            };

            // Add message recording to database
            await _messageRecordingService.AddNewMessageRecordingEntityOnly(userId, deploymentKey, metadata);

            // From database getting all parameters for createing MessageRecordingConnector
            Deployment deployment = _connectionService.GetDeploymentWithConnectionEntities(userId, deploymentKey);
            // The connector must be initialized with the deployment's connection string and the
            // parsed duration before StartMessageRecording is called. A null deployment would
            // throw here, and that too is caught and rethrown below.
            await _messageRecordingConnectorService.Initialize(deployment.AldatorConnectionString, recDurationSecs);

            // At this stage, client should have recording id/time, etc recording information
            MessageRecordingStateControl msgCtrl = new MessageRecordingStateControl
            {
                Operation = MessagePlayerCommand.ActivateRecording,
                Id = recordingId,
                Name = connection.ConnectionName,
                Status = MessageRecordingStatus.InProgress,
                StartTime = currTime.ToUnixTimeSeconds(),
                RecordingDurationSeconds = recDurationSecs,
                MaxRecordingSize = maxRecSizeMB,
                UserName = userId,
                ExtOrgId = deploymentKey.ExtOrgId,
                ExtDeploymentId = deploymentKey.ExtDeploymentId
            };

            // The control message uses the connection name, while the stored metadata uses
            // recordingName, so the two can differ when "Recording Name" was supplied. StartTime
            // is sent in Unix seconds.
            await _messageRecordingConnectorService.StartMessageRecording(deployment, msgCtrl);

            // Add message recording to connection service
            // Going to add it to connection service if all the previous operation are succeed
            await _connectionService.AddNewConnection(deployment, connection);
        }
        catch (Exception ex)
        {
            // The full exception text is logged on the server before it is replaced.
            StringBuilder sb = new StringBuilder();
            ex.WriteTo(sb);
            _logger.LogError(sb.ToString());

            // Only the message is kept in the new ApplicationException, not the original
            // exception. AddConnection's ApplicationException handler therefore returns 500 even
            // for failures that its grid-unavailable handler would otherwise have answered with
            // 503.
            string exception = ex.Message ?? "";
            throw new ApplicationException(exception);
        }
    }
}

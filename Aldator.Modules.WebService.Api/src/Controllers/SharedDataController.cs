/*
 * Serves HTTP endpoints for reading, listing, creating, updating and deleting shared data objects,
 * addressed by organisation, deployment and module (or namespace) route segments. Every action
 * first asks IStoreCheckerService for a short-circuit result and returns it unchanged when one is
 * given; otherwise it passes the caller's "emails" claim and the route values to
 * ISharedDataService. The service's exceptions are then turned into status codes:
 * InvalidOperationException becomes 401, grid-unavailable errors (as judged by SLHelper's filter)
 * become 503 after a cache invalidation, and anything else becomes 500 carrying the exception
 * message. Catch order matters because C# picks the first matching clause.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Aldator.Client;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.SharedData;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Api.Controllers;

/// <summary>
/// Requests must be authenticated, and the [controller] token makes the base path
/// api/v1/SharedData.
/// </summary>
[Authorize]
[ApiController]
[ValidateModelState]
[Route("api/v1/[controller]")]
public class SharedDataController : ControllerBase
{
    /// <summary>
    /// Consulted at the start of every action; a non-null IActionResult from it ends the request
    /// before the shared data service is touched.
    /// </summary>
    private readonly IStoreCheckerService _storeCheckerService;
    private readonly DataContext          _context;
    private readonly IGridLogger          _gridLogger;
    private readonly ILogger<SharedDataController> _logger;
    /// <summary>
    /// Does all the shared data work for the actions here, and its InvalidateCache is the only
    /// recovery step taken when the data grid is reported unavailable.
    /// </summary>
    private readonly ISharedDataService _sharedDataService;

    public SharedDataController(
        DataContext context,
        IGridLogger gridLogger,
        IStoreCheckerService storeCheckerService, 
        ILogger<SharedDataController> logger, 
        ISharedDataService sharedDataService)
    {
        _context             = context;  
        _sharedDataService = sharedDataService;
        _storeCheckerService = storeCheckerService;
        _gridLogger          = gridLogger; 
        _logger              = logger;
    }
        
    /// <summary>
    /// Two-segment GET, distinct from the three- and four-segment GETs below only by segment count,
    /// so adding a route with the same shape would make matching ambiguous.
    /// </summary>
    [HttpGet, Route("{orgExtId}/{deploymentExtId}")]
    [SwaggerOperation("GetAllSharedDataObjectMetadata")]
    [SwaggerResponse(200, type: typeof(SharedDataMetadataForNamespace[]))]
    public virtual async Task<IActionResult> GetAllSharedDataObjectMetadata(
        [FromClaim("emails"), Required] string userId,
        [FromRoute, Required]            string orgExtId,
        [FromRoute, Required]            string deploymentExtId)
    {
        // Same guard as in every action: run before the try block, so anything this call throws is
        // not mapped by the catches below.
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        try
        {
            var sharedDataMetadataList = await _sharedDataService.GetAllSharedDataObjectMetadataAsync(userId, orgExtId, deploymentExtId);
            return Ok(sharedDataMetadataList);
        }
        catch (InvalidOperationException ex)
        {
            // Permission refusals are signalled by the service as InvalidOperationException and
            // answered with 401 rather than 403; any InvalidOperationException, whatever its
            // cause, lands here because this clause is checked before the filtered one.
            _logger.LogWarning(ex, "User {0} was forbidden from getting shared data metadata", userId);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            // The when filter is evaluated before this clause is chosen, so only exceptions
            // SLHelper classifies as grid-unavailable reach it; others fall through to the general
            // 500 handler.
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            // No module is in this route, so the cache entry for the global namespace is the one
            // dropped.
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, SharedDataService.GlobalNamespaceName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            // The message template uses positional placeholders, so the values are bound by order:
            // user id, then exception message.
            _logger.LogError(ex, "User {0} requested all shared data object metadata, but an error occurred: {1}",
                            userId, ex.Message);
            // The exception message is copied into the response body as well as the log.
            return StatusCode(StatusCodes.Status500InternalServerError, 
                             $"Unable to retrieve all shared data metadata. ({ex.Message})");
        }
    }
        
    /// <summary>
    /// Four-segment GET for a single object; the Swagger metadata documents the result as a byte
    /// array.
    /// </summary>
    [HttpGet, Route("{orgExtId}/{deploymentExtId}/{moduleName}/{objectName}")]
    [SwaggerOperation("GetSharedDataObject")]
    [SwaggerResponse(200, type: typeof(byte[]))]
    public virtual async Task<IActionResult> GetSharedDataObject(
        [FromClaim("emails"), Required]                   string userId,
        [FromRoute, Required]                              string orgExtId,
        [FromRoute, Required]                              string deploymentExtId,
        [FromRoute, Required]                              string moduleName,
        [FromRoute, Required]                              string objectName)
    {
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        try
        {
            // A missing object is reported by the service as ObjectNotFoundException rather than a
            // null result.
            var dataObject = await _sharedDataService.GetSharedDataObjectAsync(userId, orgExtId, deploymentExtId, moduleName, objectName);
            return Ok(dataObject);
        }
        catch (ObjectNotFoundException ex)
        {
            // Not-found is answered with the exception message and is not logged.
            return NotFound(ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from getting shared data object {1}", userId, objectName);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            // Only the cache for the module named in the route is dropped, not the global
            // namespace.
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, moduleName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "User {0} requested shared data object '{1}' for model '{2}', but an error occurred: {3}",
                            userId, objectName, moduleName, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError, 
                             $"Unable to retrieve shared data object '{objectName}' for model '{moduleName}'. ({ex.Message})");
        }
    }

    /// <summary>
    /// Three-segment GET whose last segment is passed to the service as a namespace name, and also
    /// used as the cache key on grid failure.
    /// </summary>
    [HttpGet, Route("{orgExtId}/{deploymentExtId}/{modelName}")]
    [SwaggerOperation("GetSharedDataObjectsForNamespace")]
    [SwaggerResponse(200, type: typeof(List<SharedDataObjectWithName>))]
    public virtual async Task<IActionResult> GetSharedDataObjectsForNamespace(
        [FromClaim("emails"), Required]                   string userId,
        [FromRoute, Required]                              string orgExtId,
        [FromRoute, Required]                              string deploymentExtId,
        [FromRoute, Required]                              string modelName)
    {
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        try
        {
            // The result is returned as the service produced it; the Swagger metadata documents it
            // as a list of named objects.
            var dataObjects = await _sharedDataService.GetSharedDataObjectsForNamespaceAsync(userId, orgExtId, deploymentExtId, modelName);
            return Ok(dataObjects);
        }
        catch (ObjectNotFoundException ex)
        {
            return NotFound(ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from getting shared data objects for namespace {1}", userId, modelName);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            // Here the namespace segment doubles as the module name for InvalidateCache.
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, modelName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "User {0} requested all shared data objects for model '{1}', but an error occurred: {2}",
                            userId, modelName, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError, 
                             $"Unable to retrieve all shared data objects for model '{modelName}'. ({ex.Message})");
        }
    }
 
    /// <summary>
    /// Shares its route template with GetSharedDataObject and is told apart only by the DELETE
    /// verb.
    /// </summary>
    [HttpDelete, Route("{orgExtId}/{deploymentExtId}/{moduleName}/{objectName}")]
    [SwaggerOperation("DeleteSharedDataObject")]
    [SwaggerResponse(200, type: typeof(void))]
    public virtual async Task<IActionResult> DeleteSharedDataObject(
        [FromClaim("emails"), Required]                         string userId,
        [FromRoute, Required]                              string orgExtId,
        [FromRoute, Required]                              string deploymentExtId,
        [FromRoute, Required]                              string moduleName,
        [FromRoute, Required]                              string objectName)
    {
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        try
        {
            await _sharedDataService.DeleteSharedDataObjectAsync(userId, orgExtId, deploymentExtId, moduleName, objectName);
            // Success is a bare 200 with no body rather than 204.
            return StatusCode(StatusCodes.Status200OK);
        }
        catch (ObjectNotFoundException ex)
        {
            return NotFound(ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from deleting shared data object {1}", userId, objectName);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            // Deleting is also followed by invalidation of the module's cache when the grid is
            // unavailable, matching the read paths.
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, moduleName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "User {0} attempted to delete shared data object '{1}' for module '{2}', but an error occurred: {3}",
                             userId, objectName, moduleName, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError,
                              $"Unable to delete shared data object '{objectName}' for module '{moduleName}'. ({ex.Message})");
        }
    }

    /// <summary>
    /// The Swagger operation id says "Model" while the method says "Module"; generated clients see
    /// the operation id.
    /// </summary>
    [HttpDelete, Route("{orgExtId}/{deploymentExtId}/{moduleName}")]
    [SwaggerOperation("DeleteSharedDataObjectsForModel")]
    [SwaggerResponse(200, type: typeof(void))]
    public virtual async Task<IActionResult> DeleteSharedDataObjectsForModule(
        [FromClaim("emails"), Required]                             string userId,
        [FromRoute, Required]                                  string orgExtId,
        [FromRoute, Required]                                  string deploymentExtId,
        [FromRoute, Required]                                  string moduleName)
    {
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        try
        {
            // There is no ObjectNotFoundException clause here, so if the service throws one it is
            // answered by the general handler below (500) rather than 404.
            await _sharedDataService.DeleteSharedDataObjectsForModelAsync(userId, orgExtId, deploymentExtId, moduleName);
            return StatusCode(StatusCodes.Status200OK);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from deleting shared data objects", userId);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, moduleName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "User {0} attempted to delete all shared data objects for module '{1}', but an error occurred: {2}",
                             userId, moduleName, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError,
                              $"Unable to delete all shared data objects for module '{moduleName}'. ({ex.Message})");
        }
    }
    
    /// <summary>
    /// Same route as GetAllSharedDataObjectMetadata, separated by the DELETE verb.
    /// </summary>
    [HttpDelete, Route("{orgExtId}/{deploymentExtId}")]
    [SwaggerOperation("DeleteAllSharedDataObjects")]
    [SwaggerResponse(200, type: typeof(void))]
    public virtual async Task<IActionResult> DeleteAllSharedDataObjects(
        [FromClaim("emails"), Required] string userId,
        [FromRoute, Required]                              string orgExtId,
        [FromRoute, Required]                              string deploymentExtId)
    {
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        try
        {
            // Like the module-wide delete, this has no not-found mapping; only permission,
            // grid-unavailable and general failures are distinguished.
            await _sharedDataService.DeleteAllSharedDataObjectsAsync(userId, orgExtId, deploymentExtId);
            return StatusCode(StatusCodes.Status200OK);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from deleting shared data objects", userId);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            // The whole deployment is affected, so the global namespace cache is the one
            // invalidated.
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, SharedDataService.GlobalNamespaceName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "User {0} attempted to delete all shared data objects, but an error occurred: {1}",
                             userId, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError,
                              $"Unable to delete all shared data objects. ({ex.Message})");
        }
    }
    
    /// <summary>
    /// Multipart upload: objectName comes from a form field and the content from the dataFile part,
    /// with the request body capped at 102,400,000 bytes by RequestSizeLimit.
    /// </summary>
    [HttpPost, Route("{orgExtId}/{deploymentExtId}/{moduleName}")]
    [Microsoft.AspNetCore.Mvc.Consumes("multipart/form-data")]
    [RequestSizeLimit(102_400_000)]
    [SwaggerOperation("CreateSharedDataObject")]
    [SwaggerResponse(201, "Object was successfully added to the store", type: typeof(void))]
    [SwaggerResponse(409, "An object with the same name already exists in the store", type: typeof(void))]
    public virtual async Task<IActionResult> CreateSharedDataObject(
        [FromClaim("emails"), Required]   string userId,
        [FromRoute, Required]             string orgExtId,
        [FromRoute, Required]             string deploymentExtId,
        [FromRoute, Required]             string moduleName,
        [FromForm, Required]string objectName,
        IFormFile dataFile)
    {
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        // The upload is buffered fully into memory before the try block, so a failure while
        // reading it is not mapped to the status codes below.
        var file = await ToByteArrayAsync(dataFile);
        try
        {
            await _sharedDataService.CreateSharedDataObjectAsync(userId, orgExtId, deploymentExtId, moduleName, objectName, file);
            // Created is returned with no body and no Location header.
            return StatusCode(StatusCodes.Status201Created);
        }
        catch (KeyNotFoundException)
        {
            // The service's KeyNotFoundException is taken to mean the module is absent; the
            // response text is built from moduleName instead of the exception message.
            return NotFound("Model " + moduleName + " does not exist");
        }
        catch (DuplicateNameException ex)
        {
            // DuplicateNameException from System.Data signals an existing object of the same name
            // and maps to 409, as documented in the Swagger attributes.
            return Conflict(ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            // The log wording is shared with the update action below.
            _logger.LogWarning(ex, "User {0} was forbidden from adding shared data object {1}", userId, objectName);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, moduleName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            // Log and response both include objectName and moduleName so the failed upload can be
            // identified.
            _logger.LogError(ex, "User {0} attempted to created a shared data object '{1}' for module '{2}', but an error occurred: {3}",
                            userId, objectName, moduleName, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError, 
                             $"Unable to create shared data object '{objectName}' for module '{moduleName}'. ({ex.Message})");

        }
    }
    
    /// <summary>
    /// PUT takes a JSON body instead of a file, despite sharing the four-segment route shape with
    /// the single-object GET and DELETE.
    /// </summary>
    [HttpPut, Route("{orgExtId}/{deploymentExtId}/{moduleName}/{objectName}")]
    [SwaggerOperation("UpdateSharedDataObject")]
    [SwaggerResponse(200, type: typeof(void))]
    [SwaggerResponse(404, "The object to update was not found in the store", type: typeof(void))]
    public virtual async Task<IActionResult> UpdateSharedDataObjectJSON(
        [FromClaim("emails"), Required]   string userId,
        [FromRoute, Required]             string orgExtId,
        [FromRoute, Required]             string deploymentExtId,
        [FromRoute, Required]             string moduleName,
        [FromRoute, Required]             string objectName,
        [FromBody, Required]              object newObjectData)
    {
        var actionResult = _storeCheckerService.GetActionResultFromStoreConnection();
        if (actionResult != null)
        {
            return actionResult;
        }
        // The stored bytes are the UTF-8 encoding of whatever ToString returns for the bound body
        // object, so their exact text depends on the type the input formatter produces for object;
        // with System.Text.Json a JsonElement yields its raw JSON text. This runs before the try,
        // so a failure here is not mapped below.
        byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(newObjectData.ToString());
        try
        {
            // Updating a missing object surfaces as ObjectNotFoundException and becomes 404,
            // matching the Swagger metadata.
            await _sharedDataService.UpdateSharedDataObjectJSONAsync(userId, orgExtId, deploymentExtId, moduleName, objectName, dataBytes);
            return Ok();
        }
        catch (ObjectNotFoundException ex)
        {
            return NotFound(ex.Message);
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogWarning(ex, "User {0} was forbidden from adding shared data object {1}", userId, objectName);
            return Unauthorized(ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            // Same cache invalidation rule as the other module-scoped actions.
            _sharedDataService.InvalidateCache(orgExtId, deploymentExtId, moduleName);
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
        }
        catch (Exception ex)
        {
            // The general handler keeps the 500 response format used by the other actions: fixed
            // text followed by the exception message in parentheses.
            _logger.LogError(ex, "User {0} attempted to update a shared data object '{1}' for module '{2}', but an error occurred: {3}",
                            userId, objectName, moduleName, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError, 
                             $"Unable to update shared data object '{objectName}' for module '{moduleName}'. ({ex.Message})");
            
        }
    }
    
    /// <summary>
    /// Reads an uploaded file fully into a byte array; a null or zero-length file yields an empty
    /// array instead of an error. The caller passes no token, so the copy cannot be cancelled from
    /// here.
    /// </summary>
    private async Task<byte[]> ToByteArrayAsync(IFormFile? file, CancellationToken token = default(CancellationToken))
    {
        using var ms = new MemoryStream();
        // Checking Length first avoids a copy for an empty part, and the null check covers a
        // request sent without a file.
        if ((file != null) && (file.Length > 0))
        {
            await file.CopyToAsync(ms, token);
        }
        // ToArray returns the written bytes before the using declaration disposes the stream at
        // method exit.
        return ms.ToArray();
    }
}

using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Aldator.Modules.WebService.ServiceLayer.ModuleInstance;
using Aldator.Modules.WebService.ServiceLayer.ModuleSchema;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Api.Controllers;

/// <summary>
/// API controller for managing queries.
/// </summary>
[Authorize]
[ValidateModelState]
[ApiController]
[Route("api/v1/[controller]")]
public class QueryController : ControllerBase
{
    private readonly DataContext _context;
    private readonly IQueryService _queryService;
    private readonly IModuleService _moduleService;
    private readonly IQueryHistoricalDataService _queryHistoricalDataService;
    private readonly IStoreCheckerService _storeCheckerService;
    private readonly IGridLogger _gridLogger;
    private readonly ILogger<QueryController> _logger;

    /// <summary>
    /// The constructor for the query controller.
    /// </summary>
    /// <param name="context">A singleton providing connection to the SQL server database using EF Core</param>
    /// <param name="moduleService">A request-scoped service for all CRUD operations related to the module table.</param>
    /// <param name="moduleInstanceServiceFactory">A singleton service factory for retrieving custom, deployment-aware opjects typed with info in the module instance</param>
    /// <param name="moduleSchemaService">A request-scoped service for CRUD operations related to the module schema</param>
    /// <param name="queryService">A request-scoped service for CRUD and cluster operations on queries.</param>
    /// <param name="queryHistoricalDataService">A request-scoped service for CRUD and cluster operations on historical data to be consumed by queries.</param>
    /// <param name="storeCheckerService">A service to check storage availability.</param>
    /// <param name="gridLogger">A service to log in and out of a user session on the grid.</param>
    /// <param name="logger">A logger.</param>
    public QueryController(
        DataContext context,
        IModuleService moduleService,
        IModuleInstanceServiceFactory moduleInstanceServiceFactory,
        IModuleSchemaService moduleSchemaService,
        IQueryService queryService,
        IQueryHistoricalDataService queryHistoricalDataService,
        IStoreCheckerService storeCheckerService,
        IGridLogger gridLogger,
        ILogger<QueryController> logger)
    {
        _context = context;
        _queryService = queryService;
        _queryHistoricalDataService = queryHistoricalDataService;
        _storeCheckerService = storeCheckerService;
        _moduleService = moduleService;
        _gridLogger = gridLogger;
        _logger = logger;
    }

    /// <summary>
    /// Runs a query inline using the provided request data in the form of a QuerySpecDetails object
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="moduleName">The name of the module to be queried</param>
    /// <param name="queryDetails">The request data specifying the query</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>Collection of all requested query result objects</returns>
    [SwaggerOperation("QueryModuleInstances")]
    [SwaggerResponse(200, null, typeof(QueryResult))]
    [HttpPut("{orgExtId}/{deploymentExtId}/{moduleName}/query")]
    [RequireActiveUser]
    public virtual async Task<IActionResult> QueryModuleInstances([FromClaim("emails"), Required] string userId, [FromRoute, Required] string moduleName, [FromBody, Required] QuerySpecDetails queryDetails, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        if (queryDetails?.PropertyNames.Any() == false)
        {
            return BadRequest($"No return properties selected");
        }

        if (string.IsNullOrEmpty(moduleName) || queryDetails?.ModelName != moduleName)
        {
            return BadRequest("Model Name must a valid name and the name provided in the JSON body must match the model name provided in the route.");
        }

        QuerySpec querySpec = new QuerySpec
        {
            ModelName = moduleName, RowLimit = queryDetails.RowLimit, PropertyNames = queryDetails.PropertyNames, Where = queryDetails.Where, IsRunning = queryDetails.Continuous
        };

        querySpec.QueryName = string.IsNullOrEmpty(queryDetails.QueryName) ? string.Empty : queryDetails.QueryName;
        querySpec.Continuous = queryDetails.Continuous;
        querySpec.IconShape = string.IsNullOrEmpty(queryDetails.IconShape) ? string.Empty : queryDetails.IconShape;
        querySpec.IconColor = string.IsNullOrEmpty(queryDetails.IconColor) ? string.Empty : queryDetails.IconColor;
        querySpec.IconName = string.IsNullOrEmpty(queryDetails.IconName) ? string.Empty : queryDetails.IconName;
        querySpec.IconUrl = string.IsNullOrEmpty(queryDetails.IconUrl) ? string.Empty : queryDetails.IconUrl;
        querySpec.ResultsType = string.IsNullOrEmpty(queryDetails.ResultsType) ? string.Empty : queryDetails.ResultsType;
        querySpec.AIGenerated = queryDetails.AIGenerated;
        querySpec.AnomalyPropertyNames = queryDetails.AnomalyPropertyNames;
        querySpec.SaveAnomalyDataIntervalSec = queryDetails.SaveAnomalyDataIntervalSec;
        querySpec.MaxAnomalyDataPoints = queryDetails.MaxAnomalyDataPoints;
        querySpec.LastAnomalyCaptureTime = queryDetails.LastAnomalyCaptureTime;
        querySpec.AnomalyDetectionEnabled = queryDetails.AnomalyDetectionEnabled;
        querySpec.AnomalyPrompt = queryDetails.AnomalyPrompt;

        querySpec.RelatesToDigitalTwin = _moduleService.IsDigitalTwin(userId, deploymentKey, moduleName);

        try
        {
            List<string> validationErrors = (await _queryService.IsModuleQueryable(userId, deploymentKey, moduleName)).ToList();
            if (validationErrors?.Any() == true)
            {
                return BadRequest(string.Join(".", validationErrors));
            }

            (QuerySpec? query, List<string>? errors) = await _queryService.EnsureQueryIsValid(userId, deploymentKey, querySpec);

            if (query == null)
            {
                string errorMessage = $"The Query Spec was invalid. ";
                if (errors != null && errors.Count > 0)
                {
                    errorMessage += string.Join(' ', errors);
                }

                return BadRequest(errorMessage);
            }

            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            QueryResult? result = await _queryService.Query(userId, deploymentKey, query);
            sw.Stop();
            _logger.LogInformation("The IQueryService.Query call took {duration} milliseconds.", sw.ElapsedMilliseconds);

            if (result != null && result.Items.Any())
            {
                return Ok(result);
            }
            return NoContent();
        }
        catch (ApplicationException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return StatusCode(500, error.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    /// Runs a query previously stored in a query spec.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="queryName">The name of the query</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>The collection of results returned from the query.</returns>
    [SwaggerOperation("RunExistinQuery")]
    [SwaggerResponse(200, null, typeof(QueryResult))]
    [HttpPost("{orgExtId}/{deploymentExtId}/query/{queryName}")]
    [RequireActiveUser]
    public virtual async Task<IActionResult> RerunQueryModuleInstances([FromClaim("emails"), Required] string userId, [FromRoute, Required] string queryName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        if (string.IsNullOrEmpty(queryName))
        {
            return BadRequest("The query name must not be empty.");
        }

        try
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            QueryResult? result = await _queryService.RunQuery(userId, deploymentKey, queryName);
            sw.Stop();
            _logger.LogInformation("The IQueryService.Query call took {duration} milliseconds.", sw.ElapsedMilliseconds);

            if (result != null && result.Items.Any())
            {
                return Ok(result);
            }
            return NoContent();
        }
        catch (KeyNotFoundException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return BadRequest(error.Message);
        }
        catch (ArgumentNullException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return BadRequest(error.Message);
        }
        catch (ApplicationException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return StatusCode(500, error.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }
    /// <summary>
    /// Gets historical data to be used for queries.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="queryName">The name of the saved query for which you want to get persisted historical data.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>The historical data</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}/historicalData/{queryName}")]
    [RequireActiveUser]
    [SwaggerOperation("GetHistoricalQueryResults")]
    [SwaggerResponse(200, null, typeof(QueryHistoricalDataResult))]
    public virtual async Task<IActionResult> GetQueryHistoricalData([FromClaim("emails"), Required] string userId, [FromRoute, Required] string queryName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        if (string.IsNullOrEmpty(queryName))
        {
            return BadRequest("The query name must not be empty.");
        }

        try
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            QueryHistoricalDataResult? result = await _queryHistoricalDataService.GetAsync(userId, deploymentKey, queryName);
            sw.Stop();
            _logger.LogInformation("The IQueryHistoricalDataService.Query call took {duration} milliseconds.", sw.ElapsedMilliseconds);

            if (result != null)
            {
                return Ok(result);
            }
            return NoContent();
        }
        catch (KeyNotFoundException ex)
        {
            _gridLogger.LogInformation(userId, deploymentKey, ex.Message, "system");
            _logger.LogError(ex, ex.Message);
            return NotFound(ex.Message);
        }
        catch (ArgumentNullException ex)
        {
            _gridLogger.LogInformation(userId, deploymentKey, ex.Message, "system");
            _logger.LogError(ex, ex.Message);
            return BadRequest(ex.Message);
        }
        catch (ApplicationException ex)
        {
            _gridLogger.LogInformation(userId, deploymentKey, ex.Message, "system");
            _logger.LogError(ex, ex.Message);
            return StatusCode(500, ex.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    /// Updates a given saved query.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="queryDetails">The query spec details.</param>
    /// <param name="queryName">The name of the query to update.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>True if the query spec was found and updated.</returns>
    [HttpPut("{orgExtId}/{deploymentExtId}/{queryName}")]
    [RequireActiveUser]
    [SwaggerOperation("UpdateQuery")]
    [SwaggerResponse(200, null, typeof(bool))]
    public virtual async Task<IActionResult> UpdateQuery(
        [FromClaim("emails"), Required] string userId,
        [FromBody, Required] QuerySpecDetails queryDetails,
        [FromRoute, Required] string queryName,
        [FromRoute, Required] string orgExtId,
        [FromRoute, Required] string deploymentExtId)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        if (queryDetails?.PropertyNames.Any() == false)
        {
            return BadRequest($"No return properties selected");
        }

        QuerySpec querySpec = new QuerySpec
        {
            ModelName = queryDetails.ModelName,
            RowLimit = queryDetails.RowLimit,
            PropertyNames = queryDetails.PropertyNames,
            Where = queryDetails.Where,
            QueryName = string.IsNullOrEmpty(queryDetails.QueryName) ? string.Empty : queryDetails.QueryName,
            Continuous = queryDetails.Continuous,
            IconShape = string.IsNullOrEmpty(queryDetails.IconShape) ? string.Empty : queryDetails.IconShape,
            IconColor = string.IsNullOrEmpty(queryDetails.IconColor) ? string.Empty : queryDetails.IconColor,
            IconName = string.IsNullOrEmpty(queryDetails.IconName) ? string.Empty : queryDetails.IconName,
            IconUrl = string.IsNullOrEmpty(queryDetails.IconUrl) ? string.Empty : queryDetails.IconUrl,
            ResultsType = string.IsNullOrEmpty(queryDetails.ResultsType) ? string.Empty : queryDetails.ResultsType,
            AIGenerated = queryDetails.AIGenerated,
            AnomalyPropertyNames = queryDetails.AnomalyPropertyNames,
            SaveAnomalyDataIntervalSec = queryDetails.SaveAnomalyDataIntervalSec,
            MaxAnomalyDataPoints = queryDetails.MaxAnomalyDataPoints,
            LastAnomalyCaptureTime = queryDetails.LastAnomalyCaptureTime,
            AnomalyDetectionEnabled = queryDetails.AnomalyDetectionEnabled,
            AnomalyPrompt = queryDetails.AnomalyPrompt,
            RelatesToDigitalTwin = _moduleService.IsDigitalTwin(userId, deploymentKey, queryDetails.ModelName)
        };

        (QuerySpec? query, List<string>? errors) = await _queryService.EnsureQueryIsValid(userId, deploymentKey, querySpec);

        if (query == null)
        {
            string errorMessage = $"The QuerySpec was invalid. ";
            if (errors != null && errors.Count > 0)
            {
                errorMessage += string.Join(' ', errors);
            }

            return BadRequest(errorMessage);
        }

        try
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            bool updated = await _queryService.UpdateQueryInDb(userId, deploymentKey, queryName, query);
            sw.Stop();
            _logger.LogInformation("The UpdateQueryInDb call took {duration} milliseconds.", sw.ElapsedMilliseconds);

            if (updated)
            {
                return Ok(updated);
            }
            else
            {
                return NoContent();
            }
        }
        catch (ArgumentNullException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return BadRequest(error.Message);
        }
        catch (ApplicationException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return StatusCode(500, error.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    /// Gets a query spec from storage by its name.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="queryName">The name of the query.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>A query specification details paired with whether it's running or not.</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}/{queryName}")]
    [RequireActiveUser]
    [SwaggerOperation("GetQuery")]
    [SwaggerResponse(200, null, typeof(QuerySpecDetailsAndStatus))]
    public virtual IActionResult GetQuery([FromClaim("emails"), Required] string userId, [FromRoute, Required] string queryName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        try
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            QuerySpec? querySpec = _queryService.LoadQueryFromDb(userId, deploymentKey, queryName);
            sw.Stop();
            _logger.LogInformation("The LoadQueryFromDb call took {duration} milliseconds.", sw.ElapsedMilliseconds);

            if (querySpec != null)
            {
                QuerySpecDetails querySpecDetails = new QuerySpecDetails
                {
                    Continuous = querySpec.Continuous,
                    IconShape = querySpec.IconShape,
                    IconColor = querySpec.IconColor,
                    IconName = querySpec.IconName,
                    IconUrl = querySpec.IconUrl,
                    ModelName = querySpec.ModelName,
                    QueryName = querySpec.QueryName,
                    ResultsType = querySpec.ResultsType,
                    RowLimit = querySpec.RowLimit,
                    Where = querySpec.Where,
                    PropertyNames = querySpec.PropertyNames,
                    AIGenerated = querySpec.AIGenerated,
                    AnomalyPropertyNames = querySpec.AnomalyPropertyNames,
                    SaveAnomalyDataIntervalSec = querySpec.SaveAnomalyDataIntervalSec,
                    MaxAnomalyDataPoints = querySpec.MaxAnomalyDataPoints,
                    LastAnomalyCaptureTime = querySpec.LastAnomalyCaptureTime,
                    AnomalyDetectionEnabled = querySpec.AnomalyDetectionEnabled,
                    AnomalyPrompt = querySpec.AnomalyPrompt
                };

                QuerySpecDetailsAndStatus response = new QuerySpecDetailsAndStatus
                {
                    QuerySpec = querySpecDetails,
                    IsRunning = querySpec.IsRunning
                };

                return Ok(response);
            }
            return NotFound();
        }
        catch (ArgumentNullException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return BadRequest(error.Message);
        }
        catch (ApplicationException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return StatusCode(500, error.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    /// Deletes a query spec given its spec name.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="queryName">The name of the query spec.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    [SwaggerOperation("DeleteQuery")]
    [SwaggerResponse(204)]
    [HttpDelete("{orgExtId}/{deploymentExtId}/{queryName}")]
    [RequireActiveUser]
    public virtual async Task<IActionResult> DeleteQuery([FromClaim("emails"), Required] string userId, [FromRoute, Required] string queryName, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        try
        {
            try
            {
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                await _queryService.DeleteQueryFromDb(userId, deploymentKey, queryName);
                sw.Stop();
                _logger.LogInformation("The DeleteQueryFromDb call took {duration} milliseconds.", sw.ElapsedMilliseconds);
            }
            catch (KeyNotFoundException ex)
            {
                _gridLogger.LogInformation(userId, deploymentKey, ex.Message, "system");
            }
            // Delete any data that was in snapshots
            await _queryHistoricalDataService.RemoveAsync(userId, deploymentKey, queryName);
            return NoContent();
        }
        catch (ApplicationException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return StatusCode(500, error.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    /// Deletes all query specs for a given module.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    [SwaggerOperation("DeleteAllQueries")]
    [SwaggerResponse(204)]
    [HttpDelete("{orgExtId}/{deploymentExtId}")]
    [RequireActiveUser]
    public virtual async Task<IActionResult> DeleteAllSavedQueries([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        try
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            await _queryService.DeleteAllQueriesFromDb(userId, deploymentKey);
            sw.Stop();
            _logger.LogInformation("The DeleteQueryFromDb call took {duration} milliseconds.", sw.ElapsedMilliseconds);
            return NoContent();
        }
        catch (ApplicationException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return StatusCode(500, error.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    /// Gets the names of all query specs for a deployment.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>A collection of query spec names.</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}")]
    [RequireActiveUser]
    [SwaggerOperation("GetQueryNames")]
    [SwaggerResponse(200, null, typeof(IEnumerable<QuerySpecSummary>))]
    public virtual IActionResult GetQueryNames([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        try
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            IEnumerable<QuerySpec>? query = _queryService.GetQueriesFromDb(userId, deploymentKey);
            sw.Stop();
            _logger.LogInformation("The LoadQueryNamesFromDb call took {duration} milliseconds.", sw.ElapsedMilliseconds);

            if (query != null && query.Count() > 0)
            {
                IEnumerable<QuerySpecSummary> querySummaries = query.Select(q => new QuerySpecSummary
                {
                    QueryName = q.QueryName,
                    IsContinuous = q.Continuous,
                    IsRunning = q.IsRunning,
                    IsAIGenerated = q.AIGenerated
                });

                return Ok(querySummaries);
            }
            return NoContent();
        }
        catch (ApplicationException error)
        {
            _gridLogger.LogInformation(userId, deploymentKey, error.Message, "system");
            _logger.LogError(error, error.Message);
            return StatusCode(500, error.Message);
        }
        catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
        {
            _logger.LogError(ex, "AldaTor data grid is unavailable");
            return StatusCode(503, "AldaTor data grid is unavailable");
        }
    }

    /// <summary>
    /// Gets all continuous query names and the running status based on whether the scheduling for each has been stopped or not.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>A collection of continuous query names.</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}/ContinuousQueryNames")]
    [RequireActiveUser]
    [SwaggerOperation("GetContinuousQueryNames")]
    [SwaggerResponse(200, null, typeof(IEnumerable<QuerySpecSummary>))]
    public virtual IActionResult GetContinuousQueryNames([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        IEnumerable<QuerySpec> queries = _queryService.GetContinuousQueries(userId, deploymentKey);

        if (queries.Count() > 0)
        {
            return Ok(queries.Select(q => new QuerySpecSummary
            {
                QueryName = q.QueryName,
                IsContinuous = q.Continuous,
                IsRunning = q.IsRunning,
                IsAIGenerated = q.AIGenerated
            }));
        }
        return NoContent();
    }

    /// <summary>
    /// Gets all continuous query specs along with their running status.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>Found.</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}/ContinuousQueries")]
    [RequireActiveUser]
    [SwaggerOperation("GetContinuousQueries")]
    [SwaggerResponse(200, null, typeof(IEnumerable<QuerySpecDetailsAndStatus>))]
    public virtual IActionResult GetContinuousQueries([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        IEnumerable<QuerySpec> queries = _queryService.GetContinuousQueries(userId, deploymentKey);

        if (queries.Count() > 0)
        {
            IEnumerable<QuerySpecDetailsAndStatus> querySpecs = queries.Select(q => new QuerySpecDetailsAndStatus
            {
                QuerySpec = new QuerySpecDetails
                {
                    Continuous = q.Continuous,
                    IconShape = q.IconShape,
                    IconColor = q.IconColor,
                    IconName = q.IconName,
                    IconUrl = q.IconUrl,
                    ModelName = q.ModelName,
                    PropertyNames = q.PropertyNames,
                    QueryName = q.QueryName,
                    ResultsType = q.ResultsType,
                    RowLimit = q.RowLimit,
                    Where = q.Where,
                    AIGenerated = q.AIGenerated,
                    AnomalyPropertyNames = q.AnomalyPropertyNames,
                    SaveAnomalyDataIntervalSec = q.SaveAnomalyDataIntervalSec,
                    MaxAnomalyDataPoints = q.MaxAnomalyDataPoints,
                    LastAnomalyCaptureTime = q.LastAnomalyCaptureTime,
                    AnomalyDetectionEnabled = q.AnomalyDetectionEnabled,
                    AnomalyPrompt = q.AnomalyPrompt
                },
                IsRunning = q.IsRunning
            });
            return Ok(querySpecs);
        }
        return NotFound();
    }

    /// <summary>
    /// Gets map query names that are compatible with ModelMap.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>The collection of map query names.</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}/MapQueryNames")]
    [RequireActiveUser]
    [SwaggerOperation("GetMapQueryNames")]
    [SwaggerResponse(200, null, typeof(IEnumerable<QuerySpecSummary>))]
    public virtual IActionResult GetMapQueryNames([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        IEnumerable<QuerySpec> queries = _queryService.GetMapQueries(userId, deploymentKey);

        if (queries.Count() > 0)
        {
            return Ok(queries.Select(q => new QuerySpecSummary
            {
                QueryName = q.QueryName,
                IsContinuous = q.Continuous,
                IsRunning = q.IsRunning,
                IsAIGenerated = q.AIGenerated
            }));
        }
        return NoContent();
    }

    /// <summary>
    /// Gets the results of a repeated query, including metadata such as time and the actual data.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <param name="queryName">The name of the query</param>
    /// <returns>Found.</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}/RepeatedQueryResults/{queryName}")]
    [RequireActiveUser]
    [SwaggerOperation("GetRepeatedQueryResults")]
    [SwaggerResponse(200, null, typeof(QueryResult))]
    public virtual async Task<IActionResult> GetRepeatedQueryResults([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId, [FromRoute, Required] string queryName)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        QueryResult? result = await _queryService.GetContinuousQueryResults(userId, deploymentKey, queryName);
        sw.Stop();
        _logger.LogInformation("The GetContinuousQueryResults call took {duration} milliseconds.", sw.ElapsedMilliseconds);

        if (result != null)
        {
            return Ok(result);
        }
        return NoContent();
    }

    /// <summary>
    /// Gets the results of all repeated queries in a single HTTP GET request, including metadata such as time and the actual data.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <returns>Found.</returns>
    [HttpGet("{orgExtId}/{deploymentExtId}/AllRepeatedQueryResults")]
    [RequireActiveUser]
    [SwaggerOperation("GetAllRepeatedQueryResults")]
    [SwaggerResponse(200, null, typeof(IEnumerable<QueryResult>))]
    public virtual async Task<IActionResult> GetAllRepeatedQueryResults([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        IEnumerable<QueryResult>? result = await _queryService.GetAllContinuousQueryResults(userId, deploymentKey);
        sw.Stop();
        _logger.LogInformation("The GetAllContinuousQueryResults call took {duration} milliseconds.", sw.ElapsedMilliseconds);

        if (result!.Count() > 0)
        {
            return Ok(result);
        }
        return NoContent();
    }

    /// <summary>
    /// Stops a continuous query by marking the schedule hot set for each not garbage not completed.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <param name="queryName">The name of the query.</param>
    [HttpPost("{orgExtId}/{deploymentExtId}/ContinuousQuery/stop/{queryName}")]
    [RequireActiveUser]
    [SwaggerOperation("StopContinuousQuery")]
    [SwaggerResponse(200, null, typeof(void))]
    public virtual async Task<IActionResult> StopExistingContinuousQuery([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId, [FromRoute, Required] string queryName)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        try
        {
            await _queryService.StopExistingContinuousQuery(userId, deploymentKey, queryName);
        }
        catch (ArgumentException ex)
        {
            _gridLogger.LogInformation(userId, deploymentKey, ex.Message, "system");
            _logger.LogError(ex, ex.Message);
            return BadRequest(ex.Message);
        }
        catch (KeyNotFoundException)
        {
            return BadRequest($"No query with the name {queryName} exists");
        }

        return NoContent();
    }

    /// <summary>
    /// Resume an existing continuous query that has had its schedule hot set for each marked as garbage. This will also unmark the schedule hot set for each as completed and recreate a scheduling task if needed.
    /// </summary>
    /// <param name="userId">The user's email address.</param>
    /// <param name="orgExtId">The external organization name of the path.</param>
    /// <param name="deploymentExtId">The external deployment name of the path.</param>
    /// <param name="queryName">The name of the query.</param>
    [HttpPost("{orgExtId}/{deploymentExtId}/ContinuousQuery/start/{queryName}")]
    [RequireActiveUser]
    [SwaggerOperation("StartContinuousQuery")]
    [SwaggerResponse(200, null, typeof(void))]
    public virtual async Task<IActionResult> StartContinuousQuery([FromClaim("emails"), Required] string userId, [FromRoute, Required] string orgExtId, [FromRoute, Required] string deploymentExtId, [FromRoute, Required] string queryName)
    {
        IActionResult? err = _storeCheckerService.GetActionResultFromStoreConnection();
        if (err != null)
        {
            return err;
        }

        ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

        try
        {
            await _queryService.ResumeExistingContinuousQuery(userId, deploymentKey, queryName);
        }
        catch (ArgumentException ex)
        {
            _gridLogger.LogInformation(userId, deploymentKey, ex.Message, "system");
            _logger.LogError(ex, ex.Message);
            return BadRequest(ex.Message);
        }
        catch (KeyNotFoundException)
        {
            return BadRequest($"No query with the name {queryName} exists");
        }

        return NoContent();
    }
}

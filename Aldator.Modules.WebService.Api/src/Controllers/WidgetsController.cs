/*
 * Exposes HTTP endpoints to create, read, list, update and delete charts inside a deployment named
 * by an organisation external id and a deployment external id, and to read a chart's current and
 * historical data. Most actions first ask the store checker for a short-circuit result. They then
 * build an ExternalDeploymentKey, call the widget services, and turn their exceptions into status
 * codes: KeyNotFoundException gives 404, InvalidOperationException gives 401, ApplicationException
 * gives 500 where it is caught, and exceptions accepted by SLHelper.AldaTorUnavailableCatchFilter
 * give 503. Successful writes are recorded through the grid logger only after the service call
 * returns. The data endpoint reshapes stored data into either time series or sectional results,
 * depending on the chart type.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Models;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using Aldator.Modules.WebService.ServiceLayer.WidgetData;
using Aldator.Modules.WebService.ServiceLayer.WidgetHistoricalData;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Swashbuckle.AspNetCore.Annotations;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.Api.Controllers;

/// <summary>
/// Manages charts.
/// </summary>

[ApiController]
[Authorize]
[Route("api/v1/[controller]")]
[ValidateModelState]
public class WidgetsController : ControllerBase
{
	/// <summary>
	/// Each dependency is set once in the constructor and shared by every action, since all fields
	/// are readonly.
	/// </summary>
	private readonly DataContext _context;
	private readonly IWidgetService _widgetService;
	private readonly IWidgetDataService _widgetDataService;
	private readonly IWidgetHistoricalDataService _widgetHistoricalDataService;
	private readonly IStoreCheckerService _storeCheckerService;
	private readonly IAccountService _accountService;
	/// <summary>
	/// The grid logger keeps per-user, per-deployment events apart from _logger; actions write to
	/// it after a successful change, and AddWidget also writes to it on a duplicate name.
	/// </summary>
	private readonly IGridLogger _gridLogger;
	private readonly ILogger<WidgetsController> _logger;

	/// <summary>
	/// Initializes a new instance of the <see cref="WidgetsController"/> class.
	/// </summary>
	public WidgetsController(DataContext context,
							 IWidgetService widgetService,
							 IWidgetDataService widgetDataService,
							 IWidgetHistoricalDataService widgetHistoricalDataService,
							 IStoreCheckerService storeCheckerService,
							 IGridLogger gridLogger,
							 ILogger<WidgetsController> logger)
	{
		_widgetService = widgetService;
		_widgetDataService = widgetDataService;
		_widgetHistoricalDataService = widgetHistoricalDataService;
		_storeCheckerService = storeCheckerService;

		_context = context;
		_gridLogger = gridLogger;
		_logger = logger;

		// The account service is built here from the injected DataContext rather than resolved
		// from the container, so it works on the same context instance as _context.
		_accountService = new AccountService(_context);
	}
	#region Chart Management

	/// <response code="401">User is not commissioned.</response>
	/// <response code="403">User is forbidden from accessing this resource.</response>
	/// <response code="503">AldaTor Server is currently unavailable.</response>
	[HttpPost]
	[Route("{orgExtId}/{deploymentExtId}")]
	[RequireActiveUser]
	[SwaggerOperation("AddWidget")]
	[SwaggerResponse(statusCode: 201, type: typeof(WidgetDetails), description: "")]
	public virtual IActionResult AddWidget([FromClaim("emails")][Required] string userId, [FromBody][Required] WidgetDetails widget, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
	{
		// A non-null store-check result is returned unchanged before any service call, so nothing
		// is read or written while it applies.
		var getStoreResult = _storeCheckerService.GetActionResultFromStoreConnection();
		if (getStoreResult != null) return (IActionResult)getStoreResult;

		// The two route values together identify the deployment, and every service call below
		// receives the same key.
		var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
		// Only in this action is DuplicateNameException caught, turning a name clash into 409 and
		// also writing an error entry to the grid logger; any exception that none of the catches
		// accept propagates out of the action.
		try
		{
			_widgetService.AddNewWidget(userId, deploymentKey, widget);
		}
		catch (DuplicateNameException ex)
		{
			_logger.LogWarning(ex, "User {0} attempted to create chart {1}, but a chart by that name already exists.", userId, widget.WidgetName);
			_gridLogger.LogError(userId, deploymentKey, $"An error occurred when adding the {widget.WidgetName} chart: {ex.Message}");
			return Conflict(ex.Message);
		}
		catch (ApplicationException ex)
		{
			_logger.LogError(ex, "User {0} attempted to add chart {1}, but an error occurred: {2}", userId, widget.WidgetName, ex.Message);
			return StatusCode(StatusCodes.Status500InternalServerError, $"An error occurred when adding the {widget.WidgetName} chart: {ex.Message}");
		}
		catch (InvalidOperationException ex)
		{
			_logger.LogWarning(ex, "User {0} was forbidden from adding chart {1}", userId, widget.WidgetName);
			return Unauthorized(ex.Message);
		}
		catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
		{
			_logger.LogError(ex, "AldaTor data grid is unavailable");
			return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
		}

		// This entry is written only after AddNewWidget returns without throwing, so a failed add
		// leaves only what its catch block logged.
		_gridLogger.LogInformation(userId, deploymentKey, $"Chart added: {widget.WidgetName}");

		// The anonymous object's member names must match GetWidgetByName's route parameters so the
		// Location header can be generated; the 201 body is the widget object passed in.
		return CreatedAtAction(nameof(GetWidgetByName), new { orgExtId, deploymentExtId, widgetName = widget.WidgetName }, widget);
	}

	/// <summary>
	/// Deletes a chart.
	/// </summary>
	/// <remarks>
	/// Deletes a chart.
	/// </remarks>
	/// <response code="404">Chart does not exist.</response>
	/// <response code="401">User is not commissioned.</response>
	/// <response code="403">User is forbidden from accessing this resource.</response>
	/// <response code="503">AldaTor Server is currently unavailable.</response>
	[HttpDelete]
	[Route("{orgExtId}/{deploymentExtId}/{widgetName}")]
	[SwaggerOperation("DeleteWidget")]
	public virtual async Task<IActionResult> DeleteWidgetAsync([FromClaim("emails")][Required] string userId, [FromRoute][Required] string widgetName, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
	{
		var getStoreResult = _storeCheckerService.GetActionResultFromStoreConnection();
		if (getStoreResult != null) return (IActionResult)getStoreResult;

		var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

		try
		{
			// The chart is deleted before its historical data. If RemoveAsync then throws, the
			// chart stays deleted, the catches below choose the response, and no "Chart removed"
			// entry is written.
			await _widgetService.DeleteWidget(userId, deploymentKey, widgetName);
			await _widgetHistoricalDataService.RemoveAsync(userId, deploymentKey, widgetName);
		}
		catch (KeyNotFoundException ex)
		{
			_logger.LogWarning(ex, "User {0} attempted to delete a chart that does not exist: {1}", userId, widgetName);
			return NotFound();
		}
		catch (ApplicationException ex)
		{
			_logger.LogError(ex, "User {0} attempted to delete {1} chart, but an error occurred: {2}", userId, widgetName, ex.Message);
			return StatusCode(StatusCodes.Status500InternalServerError, $"An error occurred when deleting the {widgetName} chart");
		}
		catch (InvalidOperationException ex)
		{
			_logger.LogWarning(ex, "User {0} was forbidden from deleting chart {1}", userId, widgetName);
			return Unauthorized(ex.Message);
		}
		catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
		{
			_logger.LogError(ex, "AldaTor data grid is unavailable");
			return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
		}

		// Reached only when both the chart and its history were removed without an exception.
		_gridLogger.LogInformation(userId, deploymentKey, $"Chart removed: {widgetName}");

		return NoContent();
	}

	/// <summary>
	/// Gets a chart.
	/// </summary>
	/// <remarks>
	/// Gets a chart.
	/// </remarks>
	/// <response code="404">Chart does not exist.</response>
	/// <response code="401">User is not commissioned.</response>
	/// <response code="403">User is forbidden from accessing this resource.</response>
	/// <response code="503">AldaTor Server is currently unavailable.</response>
	[HttpGet]
	[Route("{orgExtId}/{deploymentExtId}/{widgetName}")]
	[SwaggerOperation("GetWidgetByName")]
	[SwaggerResponse(statusCode: 200, type: typeof(WidgetDetails), description: "")]
	public virtual IActionResult GetWidgetByName([FromClaim("emails")][Required] string userId, [FromRoute][Required] string widgetName, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
	{
		// This action skips the store check used by the others and goes straight to the widget
		// service.
		var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
		try
		{
			var widget = _widgetService.GetWidget(userId, deploymentKey, widgetName);
			return Ok(widget);
		}
		catch (KeyNotFoundException ex)
		{
			_logger.LogWarning(ex, "User {0} attempted to retrieve a nonexistent chart: {1}", userId, widgetName);
			return NotFound();
		}
		catch (InvalidOperationException ex)
		{
			_logger.LogWarning(ex, "User {0} was forbidden from retrieving chart {1}", userId, widgetName);
			return Unauthorized(ex.Message);
		}
		catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
		{
			_logger.LogError(ex, "AldaTor data grid is unavailable");
			return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
		}
	}

	#endregion Chart Management

	#region Chart Data

	/// <summary>
	/// Maps a chart type to its data shape: "pie" is sectional, while "area", "line", "column" and
	/// "bar" are time series. Matching is exact and case-sensitive, so "Line", an empty string or
	/// null reaches the default case and throws ArgumentException.
	/// </summary>
	bool IsTimeSeries(string chartType)
	{
		switch (chartType)
		{
			case "pie":
				return false;
			case "area":
			case "line":
			case "column":
			case "bar":
				return true;
			default:
				throw new ArgumentException("unrecognized chart type: " + chartType);
		}
	}

	/// <response code="404">Chart does not exist.</response>
	/// <response code="204">AldaTor server is currently in StoreMode disabled state.</response>
	/// <response code="401">User is not commissioned.</response>
	/// <response code="403">User is forbidden from accessing this resource.</response>
	/// <response code="503">AldaTor Server is currently unavailable.</response>
	[HttpGet]
	[Route("{orgExtId}/{deploymentExtId}/{widgetName}/data")]
	[SwaggerOperation("GetWidgetData")]
	[SwaggerResponse(statusCode: 200, type: typeof(WidgetDataDTO), description: "")]
	public async virtual Task<IActionResult> GetWidgetData([FromClaim("emails")][Required] string userId, [FromRoute][Required] string widgetName, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
	{
		var getStoreResult = _storeCheckerService.GetActionResultFromStoreConnection();
		if (getStoreResult != null) return (IActionResult)getStoreResult;

		var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

		try
		{
			var widget = _widgetService.GetWidget(userId, deploymentKey, widgetName);
			// The chart is fetched before its data so that a missing chart gives 404, while a
			// chart that exists but has no stored data gives 204.
			if (widget is null) return NotFound();

			var widgetData = await _widgetDataService.GetAsync(userId, deploymentKey, widgetName);
			if (widgetData is null)
				return NoContent();

			// Sorting by Timestamp ascending puts the newest datum last, which both TakeLast(1)
			// calls rely on. It also means that when two points share a time-of-day key, the later
			// one overwrites the earlier.
			IEnumerable<WidgetDatum> data = widgetData.Data.OrderBy(d => d.Timestamp);

			// For bar/column charts, use the latest datum.
			if (widget.ChartType == "bar" || widget.ChartType == "column")
				data = data.TakeLast(1);

			// Bar and column charts arrive here with at most one datum, so each group's series
			// holds a single point; area and line charts keep every datum.
			if (IsTimeSeries(widget.ChartType))
			{
				var result = new TimeSeriesWidgetDataDTO
				{
					ChartType = widget.ChartType,
					Name = widgetData.Name,
					Data = new Api.Models.PanelData()
				};

				foreach (var datum in data)
				{
					// Groups are visited in sorted order, so new series are added in group order
					// within each datum; a group first seen in a later datum is added after the
					// groups already present.
					foreach (var datumValue in datum.Values.OrderBy(datumValue => datumValue.Group))
					{
						// The series for a group is created and added the first time that group
						// appears, and later datums reuse it.
						if (!result.Data.TryGetValue(datumValue.Group, out TimeSeries? timeSeries))
						{
							timeSeries = new TimeSeries()
							{
								Name = datumValue.Group,
								Data = new Dictionary<string, decimal>()
							};
							result.Data.Add(timeSeries);
						}

						// The key is the UTC time of day of a Unix-seconds timestamp: 3723 becomes
						// "01:02:03", and 3723 + 86400 produces the same key, so the later point,
						// processed last, replaces the earlier value.
						timeSeries.Data[DateTimeOffset.FromUnixTimeSeconds(datum.Timestamp).ToString("HH:mm:ss")] = datumValue.Value;
					}
				}

				return Ok(result);
			}
			else
			{
				// A pie chart uses only the newest datum; with no data at all, Data stays empty
				// and the result is still returned with 200.
				var sectionData = data.TakeLast(1); // Take the latest record.
				var result = new SectionalWidgetDataDTO
				{
					ChartType = widget.ChartType,
					Name = widgetData.Name,
					Data = new Api.Models.SectionalData()
				};

				foreach (var datum in sectionData)
				{
					foreach (var datumValue in datum.Values.OrderBy(datumValue => datumValue.Group))
					{
						// Each group of that single datum becomes one section holding its value.
						result.Data.Add(datumValue.Group, datumValue.Value);
					}
				}

				return Ok(result);
			}

		}
		catch (KeyNotFoundException)
		{
			// A missing chart reported by exception also maps to 404, and here it is not logged.
			return NotFound();
		}
		catch (InvalidOperationException ex)
		{
			_logger.LogWarning(ex, "User {0} was forbidden from retrieving chart data for chart {1}", userId, widgetName);
			return Unauthorized(ex.Message);
		}
		catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
		{
			_logger.LogError(ex, "AldaTor data grid is unavailable");
			return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
		}
	}

	/// <response code="404">Chart does not exist.</response>
	/// <response code="204">AldaTor server is currently in StoreMode disabled state.</response>
	/// <response code="401">User is not commissioned.</response>
	/// <response code="403">User is forbidden from accessing this resource.</response>
	/// <response code="503">AldaTor Server is currently unavailable.</response>
	[HttpGet]
	[Route("{orgExtId}/{deploymentExtId}/{widgetName}/historicalData")]
	[SwaggerOperation("GetHistoricalWidgetData")]
	[SwaggerResponse(statusCode: 200, type: typeof(DataLayer.GridModels.WidgetHistoricalData), description: "")]
	public async virtual Task<IActionResult> GetHistoricalWidgetData([FromClaim("emails")][Required] string userId, [FromRoute][Required] string widgetName, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
	{
		var getStoreResult = _storeCheckerService.GetActionResultFromStoreConnection();
		if (getStoreResult != null) return (IActionResult)getStoreResult;

		var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

		try
		{
			var widget = _widgetService.GetWidget(userId, deploymentKey, widgetName);
			// As in GetWidgetData, the chart is checked first so that 404 means no chart and 204
			// means no stored history.
			if (widget is null) return NotFound();

			var historicalWidgetData = await _widgetHistoricalDataService.GetAsync(userId, deploymentKey, widgetName);
			if (historicalWidgetData is null)
				return NoContent();

			// The historical record is returned as stored, without the reshaping that
			// GetWidgetData applies.
			return Ok(historicalWidgetData);
		}
		catch (KeyNotFoundException)
		{
			return NotFound();
		}
		catch (InvalidOperationException ex)
		{
			_logger.LogWarning(ex, "User {0} was forbidden from retrieving chart data for chart {1}", userId, widgetName);
			return Unauthorized(ex.Message);
		}
		catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
		{
			_logger.LogError(ex, "AldaTor data grid is unavailable");
			return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
		}
	}

	#endregion Chart Data

	/// <summary>
	/// Get all charts.
	/// </summary>
	/// <remarks>
	/// Gets all charts.
	/// </remarks>
	/// <response code="200">List of charts.</response>
	/// <response code="204">Empty result.</response>
	/// <response code="401">User is not commissioned.</response>
	/// <response code="403">User is forbidden from accessing this resource.</response>
	/// <response code="503">AldaTor Server is currently unavailable.</response>
	[HttpGet]
	[Route("{orgExtId}/{deploymentExtId}")]
	[SwaggerOperation("GetWidgets")]
	[SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<WidgetDetails>), description: "")]
	public async virtual Task<IActionResult> GetWidgets([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
	{
		var getStoreResult = _storeCheckerService.GetActionResultFromStoreConnection();
		if (getStoreResult != null) return (IActionResult)getStoreResult;

		var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

		try
		{
			var widgets = _widgetService.GetAllWidgets(userId, deploymentKey);
			// An empty list returns 204 before any synchronization, so SynchronizeDatagridAsync is
			// only called when there is at least one chart.
			if (!widgets.Any()) { return NoContent(); }

			// Synchronization runs on every listing request that has charts; its duration is
			// measured and logged at information level.
			var sw = Stopwatch.StartNew();
			await _widgetService.SynchronizeDatagridAsync(userId, deploymentKey, widgets);
			sw.Stop();

			_logger.LogInformation("The SynchronizeDatagridAsync call took {duration} milliseconds.", sw.ElapsedMilliseconds);

			// The response is the same widgets collection that was passed to
			// SynchronizeDatagridAsync.
			return Ok(widgets);

		}
		catch (InvalidOperationException ex)
		{
			_logger.LogWarning(ex, "User {0} was forbidden from retrieving all charts", userId);
			return Unauthorized(ex.Message);
		}
		catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
		{
			_logger.LogError(ex, "AldaTor data grid is unavailable");
			return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
		}
	}

	/// <summary>
	/// Updates a chart.
	/// </summary>
	/// <remarks>
	/// Updates a chart.
	/// </remarks>
	/// <response code="404">Chart does not exist.</response>
	/// <response code="401">User is not commissioned.</response>
	/// <response code="403">User is forbidden from accessing this resource.</response>
	/// <response code="503">AldaTor Server is currently unavailable.</response>
	[HttpPut]
	[Route("{orgExtId}/{deploymentExtId}/{widgetName}")]
	[SwaggerOperation("UpdateWidget")]
	public virtual async Task<IActionResult> UpdateWidgetAsync([FromClaim("emails")][Required] string userId, [FromRoute][Required] string widgetName, [FromBody][Required] WidgetDetails widget, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
	{
		var getStoreResult = _storeCheckerService.GetActionResultFromStoreConnection();
		if (getStoreResult != null) return (IActionResult)getStoreResult;

		var deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

		// The route name must equal the body's WidgetName exactly, using ordinal, case-sensitive
		// comparison. This endpoint therefore cannot rename a chart, and a mismatch returns 400
		// before any service call.
		if (widget.WidgetName != widgetName)
		{
			return BadRequest("Incoming chart object does not match the specified chart name.");
		}

		try
		{
			// Only the body is passed on; its name has already been checked against the route.
			await _widgetService.UpdateWidget(userId, deploymentKey, widget);
		}
		catch (KeyNotFoundException ex)
		{
			_logger.LogWarning(ex, "User {0} attempted to update a nonexistent chart: {1}", userId, widgetName);
			return NotFound();
		}
		catch (ApplicationException ex)
		{
			_logger.LogError(ex, "User {0} attempted to update {1} chart, but an error occurred: {2}", userId, widgetName, ex.Message);
			return StatusCode(StatusCodes.Status500InternalServerError, $"An error occurred when updating the {widgetName} chart");
		}
		catch (InvalidOperationException ex)
		{
			_logger.LogWarning(ex, "User {0} was forbidden from updating chart {1}", userId, widgetName);
			return Unauthorized(ex.Message);
		}
		catch (Exception ex) when (SLHelper.AldaTorUnavailableCatchFilter(ex))
		{
			_logger.LogError(ex, "AldaTor data grid is unavailable");
			return StatusCode(StatusCodes.Status503ServiceUnavailable, "AldaTor data grid is unavailable");
		}

		// Written only when UpdateWidget completed without throwing.
		_gridLogger.LogInformation(userId, deploymentKey, $"Chart updated: {widgetName}");

		return NoContent();
	}
}

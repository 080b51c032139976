/*
 * Checks the widget services against a test deployment. Widget definitions are added, updated and
 * deleted in both the database and the grid, and widget data is computed from pump states and kept
 * as history. The constructor seeds three pumps that both tests use, and each test gets a fresh
 * TestDeployment, which Dispose releases.
 */
using System.Data;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using Aldator.Modules.WebService.ServiceLayer.WidgetData;
using Aldator.Modules.WebService.ServiceLayer.WidgetHistoricalData;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class WidgetServiceTests : IDisposable
{
    /// <summary>
    /// Supplies the data context, the deployment key and the PutPumps seeding that every service
    /// and test here uses.
    /// </summary>
    private readonly TestDeployment _d = new();
    private readonly WidgetService _widgets;
    private readonly WidgetGridService _grid;
    private readonly WidgetDataService _data;
    private readonly WidgetHistoricalDataService _history;

    public WidgetServiceTests()
    {
        // The grid service is built first because the widget service takes it and carries each
        // widget change through to it.
        _grid = new WidgetGridService(_d.Context);
        _widgets = new WidgetService(_d.Context, _grid);
        _history = new WidgetHistoricalDataService(_d.Context);
        // The data service is given the history service, which the second test reads afterwards to
        // see what the data reads kept.
        _data = new WidgetDataService(_d.Context, _history);
        _d.PutPumps(("p1", new() { Site = "North", Temperature = 80, Running = true }),
                    ("p2", new() { Site = "North", Temperature = 40, Running = true }),
                    ("p3", new() { Site = "South", Temperature = 95, Running = false }));
    }

    public void Dispose() => _d.Dispose();

    [Fact]
    public async Task AddedListedUpdatedAndDeletedInDatabaseAndGrid()
    {
        var widget = new WidgetDetails { WidgetName = "temps", ModelName = "Pump", StateField = "Temperature", ChartType = "line" };
        _widgets.AddNewWidget(TestDeployment.User, _d.Key, widget);
        // A second add with the same name is refused, and the listing afterwards still holds
        // exactly one widget.
        Assert.Throws<DuplicateNameException>(() => _widgets.AddNewWidget(TestDeployment.User, _d.Key, widget));
        Assert.Equal("temps", Assert.Single(_widgets.GetAllWidgets(TestDeployment.User, _d.Key)).WidgetName);

        widget.ChartType = "pie";
        await _widgets.UpdateWidget(TestDeployment.User, _d.Key, widget);
        Assert.Equal("pie", _widgets.GetWidget(TestDeployment.User, _d.Key, "temps")!.ChartType);
        // The update is checked in both the database copy and the grid copy of the widget.
        Assert.Equal("pie", (await _grid.GetAsync(TestDeployment.User, _d.Key, "temps"))!.ChartType);

        await _widgets.DeleteWidget(TestDeployment.User, _d.Key, "temps");
        Assert.Null(_widgets.GetWidget(TestDeployment.User, _d.Key, "temps"));
        Assert.Null(await _grid.GetAsync(TestDeployment.User, _d.Key, "temps"));
        // Deleting a name that is already gone throws instead of doing nothing.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => _widgets.DeleteWidget(TestDeployment.User, _d.Key, "temps"));
    }

    [Fact]
    public async Task DataIsAggregatedPerGroupAndKeptAsHistory()
    {
        _widgets.AddNewWidget(TestDeployment.User, _d.Key, new WidgetDetails
        {
            WidgetName = "avg", ModelName = "Pump", StateField = "Temperature", GroupByField = "Site",
            AggregateFunctionType = AggregateFunctionType.Average, WhereClause = "Running = true OR Temperature > 90",
            AnomalyDetectionEnabled = true, MaxAnomalyDataPoints = 1
        });
        // All three pumps pass the where clause, p3 only through Temperature > 90. So North
        // averages (80 + 40) / 2 = 60 and South is 95.
        var data = await _data.GetAsync(TestDeployment.User, _d.Key, "avg");
        var datum = Assert.Single(data!.Data);
        Assert.Equal(new[] { ("North", 60m), ("South", 95m) }, datum.Values.Select(v => (v.Group, v.Value)));

        // p2 now fails both conditions (not running, and 40 is not over 90), so only p1 counts for
        // North. The next read adds a second datum whose first value, North, is 80.
        _d.PutPumps(("p2", new() { Site = "North", Temperature = 40, Running = false }));
        data = await _data.GetAsync(TestDeployment.User, _d.Key, "avg");
        Assert.Equal(2, data!.Data.Count);
        Assert.Equal(80m, data.Data[1].Values[0].Value);

        var history = await _history.GetAsync(TestDeployment.User, _d.Key, "avg");
        // With MaxAnomalyDataPoints set to 1, the history is expected to hold a single datum, the
        // latest North average.
        Assert.Equal(80m, Assert.Single(history!.Data).Values[0].Value);
        // An unknown widget name throws KeyNotFoundException rather than returning null.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => _data.GetAsync(TestDeployment.User, _d.Key, "none"));
    }
}

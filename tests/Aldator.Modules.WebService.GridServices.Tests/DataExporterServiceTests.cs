/*
 * Tests the data exporter service against a grid server running in this process and an in-memory
 * SQLite database. xUnit builds a new instance of the class for each test, so each test gets its
 * own TestDeployment and a DataExporterService over that deployment's DataContext, and Dispose
 * tears them down. The first test follows one exporter from add through read-back, start, one
 * widget row arriving through the export namespace's store events, stop and delete. The second
 * checks that an exporter with an unregistered type is stored but refuses to start and stays
 * stopped.
 */
using System.Text.Json;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common.Exporters;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.ServiceLayer.DataExporter;
using Aldator.Modules.WebService.ServiceLayer.Widget;
using Aldator.Modules.WebService.ServiceLayer.WidgetData;
using Aldator.Modules.WebService.ServiceLayer.WidgetHistoricalData;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class DataExporterServiceTests : IDisposable
{
    private readonly TestDeployment _d = new();
    private readonly DataExporterService _exporters;

    public DataExporterServiceTests() => _exporters = new DataExporterService(_d.Context);

    public void Dispose() => _d.Dispose();

    /// <summary>
    /// These are the required parameters the single available exporter type must declare. The test
    /// sorts both sides before comparing them, and fills each one with "x" when it adds the
    /// exporter.
    /// </summary>
    private static readonly string[] ParameterNames = { "Azure AD Tenant ID", "Azure AD Client ID", "Azure AD Client Secret", "Power BI Workspace ID" };

    [Fact]
    public async Task StartedExporterWorkerGetsWidgetRowsUntilStopped()
    {
        // Assert.Single fails unless exactly one exporter type is registered, so registering a
        // second type breaks this test.
        string type = Assert.Single(_exporters.GetAvailableExporterTypes());
        // Only parameters marked Required are compared, so any optional parameters the type
        // declares do not affect the result.
        Assert.Equal(ParameterNames.OrderBy(n => n), _exporters.GetDataExporterParameters(type).Where(p => p.Required).Select(p => p.Name).OrderBy(n => n));
        await _exporters.AddNewDataExporter(TestDeployment.User, _d.Key, new DataExporterDetails
        {
            DataExporterName = "Sales Board", Type = type, Parameters = ParameterNames.ToDictionary(n => n, n => "x")
        });
        Assert.Equal("Sales Board", Assert.Single(_exporters.GetDataExporterNames(TestDeployment.User, _d.Key)));
        Assert.Equal("x", _exporters.GetDataExporter(TestDeployment.User, _d.Key, "Sales Board").Parameters["Power BI Workspace ID"]);

        await _exporters.StartDataExporter(TestDeployment.User, _d.Key, "Sales Board");
        // Retrieval throws ObjectNotFoundException unless the start deployed the exporter's
        // invocation grid. The expected id is the exporter name with its space removed, behind an
        // export prefix. The object is kept so its ID can be checked again after stop.
        var ig = InvocationGridManager.RetrieveInvocationGridObject(_d.Grid, "__aldator_export_SalesBoard".ToInvocationGridId());
        Assert.Equal(DataExporterStatus.Running, _exporters.GetDataExporter(TestDeployment.User, _d.Key, "Sales Board").Status);

        // As the exporter's worker (Aldator.Modules.PowerBIExporter.IgHost) does, take each row from the export namespace's store events.
        var exportCache = new CacheBuilder<string, JsonElement>("__aldator_export_data_SalesBoard", _d.Grid)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<JsonElement>).Build();
        // A concurrent queue is used because the handler runs on whichever thread delivers the
        // store event, while the test polls the queue from its own thread.
        var rows = new System.Collections.Concurrent.ConcurrentQueue<(string, ExporterWorkItem)>();
        ServiceEvents.SetStoreObjectHandler<string, JsonElement>(exportCache, (widget, row) => rows.Enqueue((widget, new ExporterWorkItem(row))));

        // Exactly one pump exists when the widget is read, so the Max aggregate over Temperature
        // has a single input, 80.
        _d.PutPumps(("p1", new() { Site = "North", Temperature = 80 }));
        var widgets = new WidgetService(_d.Context, new WidgetGridService(_d.Context));
        widgets.AddNewWidget(TestDeployment.User, _d.Key, new WidgetDetails { WidgetName = "temps", ModelName = "Pump", StateField = "Temperature", AggregateFunctionType = AggregateFunctionType.Max });
        // Reading the widget's data while the exporter runs is the step that must produce the row
        // the handler queues.
        await new WidgetDataService(_d.Context, new WidgetHistoricalDataService(_d.Context)).GetAsync(TestDeployment.User, _d.Key, "temps");
        // Polls every 100 ms for at most 50 rounds (about 5 seconds) and stops as soon as a row is
        // queued. The Single assert that follows fails on a timeout and also on a second row.
        for (int i = 0; i < 50 && rows.IsEmpty; i++) await Task.Delay(100);
        var (widgetName, row) = Assert.Single(rows);
        // The row holds one value: the widget's state field paired with 80.0, the maximum over the
        // single pump p1.
        Assert.Equal(("temps", ("Temperature", 80.0)), (widgetName, Assert.Single(row.Values)));

        await _exporters.StopDataExporter(TestDeployment.User, _d.Key, "Sales Board");
        // After stop, the invocation grid captured at start must no longer exist on the grid.
        Assert.Throws<ObjectNotFoundException>(() => InvocationGridManager.RetrieveInvocationGridObject(_d.Grid, ig.ID));
        await _exporters.DeleteDataExporter(TestDeployment.User, _d.Key, "Sales Board");
        // Delete removes the stored definition, so reading it by name now throws
        // KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => _exporters.GetDataExporter(TestDeployment.User, _d.Key, "Sales Board"));
    }

    [Fact]
    public async Task UnknownTypeCannotStart()
    {
        // Adding does not reject an unknown Type: "Fax" is stored with no parameters at all.
        await _exporters.AddNewDataExporter(TestDeployment.User, _d.Key, new DataExporterDetails { DataExporterName = "e", Type = "Fax" });
        // The unknown type is refused only when the exporter is started.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _exporters.StartDataExporter(TestDeployment.User, _d.Key, "e"));
        // The failed start leaves the status at Stopped rather than Running.
        Assert.Equal(DataExporterStatus.Stopped, _exporters.GetDataExporter(TestDeployment.User, _d.Key, "e").Status);
    }
}

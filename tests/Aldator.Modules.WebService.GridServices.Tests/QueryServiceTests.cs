/*
 * Tests the query service against three pumps placed in the grid for each test: p1 (North, 80,
 * running), p2 (North, 40, running) and p3 (South, 95, stopped). The service is built from a
 * continuous query grid service, a result grid service and the historical data service; the
 * historical service is also kept so the tests can read history. The tests cover inline, saved and
 * rerun queries; validation errors for unknown properties, malformed clauses and unknown models;
 * and a continuous query across stop, resume and its result history.
 */
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.QueryHistoricalData;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class QueryServiceTests : IDisposable
{
    private readonly TestDeployment _d = new();
    private readonly QueryService _queries;
    private readonly QueryHistoricalDataService _history;

    public QueryServiceTests()
    {
        _history = new QueryHistoricalDataService(_d.Context);
        _queries = new QueryService(_d.Context, new ContinuousQueryGridService(_d.Context), new QueryResultGridService(_d.Context), _history);
        // All three pumps exist before any test body runs, so each test's counts start from these
        // values.
        _d.PutPumps(("p1", new() { Site = "North", Temperature = 80, Running = true }),
                    ("p2", new() { Site = "North", Temperature = 40, Running = true }),
                    ("p3", new() { Site = "South", Temperature = 95, Running = false }));
    }

    public void Dispose() => _d.Dispose();

    /// <summary>
    /// Every spec targets model Pump under the name hot and selects temperature and Site. The
    /// lowercase temperature passes validation in the first test.
    /// </summary>
    private static QuerySpec Spec(string where, bool continuous = false) => new()
    {
        ModelName = "Pump", QueryName = "hot", PropertyNames = new() { "temperature", "Site" }, Where = where, Continuous = continuous
    };

    [Fact]
    public async Task InlineSavedRerunListedAndDeleted()
    {
        // An empty error list means the Pump model is queryable.
        Assert.Empty(await _queries.IsModuleQueryable(TestDeployment.User, _d.Key, "Pump"));
        // Worked through the where clause: p1 has 80 > 50 and is in North, so it matches. p2 fails
        // 40 > 50. p3 has 95 > 50 and is in South, but Running = false, so it matches. Expected
        // result: p1 and p3.
        var (spec, errors) = await _queries.EnsureQueryIsValid(TestDeployment.User, _d.Key, Spec("Temperature > 50 AND (Site = 'North' OR Running = false)"));
        Assert.Null(errors);

        var inline = await _queries.Query(TestDeployment.User, _d.Key, spec!);
        Assert.Equal(new[] { "p1", "p3" }, inline!.Items.Select(i => (string)i["Id"]!));
        // The value comes back as the decimal 95m even though Pump.Temperature is stored as a
        // double.
        Assert.Equal(95m, inline.Items[1]["Temperature"]);

        // The first save of hot returns false; the second save, after RowLimit changes, returns
        // true.
        Assert.False(await _queries.UpdateQueryInDb(TestDeployment.User, _d.Key, "hot", spec!));
        spec!.RowLimit = 1;
        Assert.True(await _queries.UpdateQueryInDb(TestDeployment.User, _d.Key, "hot", spec));
        // With RowLimit 1, only the first match, p1, is returned.
        var rerun = await _queries.RunQuery(TestDeployment.User, _d.Key, "hot");
        Assert.Equal("p1", Assert.Single(rerun!.Items)["Id"]);
        Assert.Equal("hot", Assert.Single(_queries.GetQueriesFromDb(TestDeployment.User, _d.Key)).QueryName);

        await _queries.DeleteQueryFromDb(TestDeployment.User, _d.Key, "hot");
        Assert.Empty(_queries.GetQueriesFromDb(TestDeployment.User, _d.Key));
        // Once the query is deleted, running it by name throws KeyNotFoundException.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => _queries.RunQuery(TestDeployment.User, _d.Key, "hot"));
    }

    [Fact]
    public async Task UnknownPropertiesAndUnreadableClausesAreRefused()
    {
        // Pressure is not a Pump property, and Speed is added to the selected names. Validation
        // returns no spec and reports each unknown name in quotes.
        var spec = Spec("Pressure > 3");
        spec.PropertyNames.Add("Speed");
        var (valid, errors) = await _queries.EnsureQueryIsValid(TestDeployment.User, _d.Key, spec);
        Assert.Null(valid);
        Assert.Contains(errors!, e => e.Contains("'Speed'"));
        Assert.Contains(errors!, e => e.Contains("'Pressure'"));

        (valid, errors) = await _queries.EnsureQueryIsValid(TestDeployment.User, _d.Key, Spec("Temperature >"));
        Assert.Null(valid);
        Assert.Single(errors!);
        // Only Pump's properties are published, so Valve gets a non-empty error list.
        Assert.NotEmpty(await _queries.IsModuleQueryable(TestDeployment.User, _d.Key, "Valve"));
    }

    [Fact]
    public async Task ContinuousQueryResultsFollowStopAndStartAndBuildHistory()
    {
        // The query is continuous with anomaly detection on; saving it is enough to leave it
        // running.
        var spec = Spec("Temperature > 50", continuous: true);
        spec.AnomalyDetectionEnabled = true;
        await _queries.UpdateQueryInDb(TestDeployment.User, _d.Key, "hot", spec);
        Assert.True(Assert.Single(_queries.GetContinuousQueries(TestDeployment.User, _d.Key)).IsRunning);
        // Two pumps exceed 50: p1 (80) and p3 (95).
        Assert.Equal(2, (await _queries.GetContinuousQueryResults(TestDeployment.User, _d.Key, "hot"))!.Items.Count);

        await _queries.StopExistingContinuousQuery(TestDeployment.User, _d.Key, "hot");
        // p4 at 70 is added while the query is stopped, so the stored results still hold two
        // items.
        _d.PutPumps(("p4", new() { Site = "East", Temperature = 70 }));
        Assert.Equal(2, Assert.Single(await _queries.GetAllContinuousQueryResults(TestDeployment.User, _d.Key)).Items.Count);

        await _queries.ResumeExistingContinuousQuery(TestDeployment.User, _d.Key, "hot");
        // After resuming, p4 is included: 3 items.
        Assert.Equal(3, (await _queries.GetContinuousQueryResults(TestDeployment.User, _d.Key, "hot"))!.Items.Count);

        var history = await _history.GetAsync(TestDeployment.User, _d.Key, "hot");
        // The history holds one result per evaluation, with counts 2 and 3. In the first result,
        // index 1 is p3 with 95.
        Assert.Equal(new[] { 2, 3 }, history!.Results.Select(r => r.Items.Count));
        Assert.Equal(95m, history.Results[0].Items[1]["temperature"]);
        await _queries.UpdateQueryInDb(TestDeployment.User, _d.Key, "plain", Spec("Running = true"));
        // A query saved without Continuous cannot be stopped; the attempt throws
        // ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => _queries.StopExistingContinuousQuery(TestDeployment.User, _d.Key, "plain"));
    }
}

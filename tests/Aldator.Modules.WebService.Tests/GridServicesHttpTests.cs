/*
 * Tests the widget, data exporter, message recording, query, AI assistant and continuous
 * machine-learning routes of the web service on the admin's deployment. PutPumps writes a Pump
 * property schema and two Pump objects straight into the fixture's grid: p1 at site North with
 * temperature 80, and p2 at South with 40. This gives the widget, query and assistant tests data
 * to read. Besides the HTTP answers, some tests check side effects directly, either by looking up
 * objects in the grid or by reading the fixture's record of language model requests. The
 * retraining test seeds its algorithm, settings and data through the machine-learning managers
 * before calling the routes.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Common;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

/// <summary>The routes of widgets, data exporters and message recordings, on the admin's deployment and its grid.</summary>
[Collection("web service")]
public class GridServicesHttpTests
{
    private readonly WebServiceFixture _ws;
    public GridServicesHttpTests(WebServiceFixture ws) { _ws = ws; }

    /// <summary>
    /// Matches the schema that PutPumps registers: Site as a string and Temperature as a double.
    /// </summary>
    public class Pump
    {
        public string Site { get; set; } = "";
        public double Temperature { get; set; }
    }

    /// <summary>Publishes the Pump module's properties and objects in the deployment's grid, as a hosted module does.</summary>
    private GridConnection PutPumps()
    {
        // Opens a separate client connection to the fixture's grid by its port, in the same
        // connection-string form the deployment uses; returning it lets a test look up grid
        // objects later.
        var grid = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{_ws.Grid.Port}");
        // Registers the Pump model's property names with their type names; the schema holds only
        // Site and Temperature, so the query test's "Pressure" is not among them.
        SydavanObjectPropertyInfo.GetCache(grid).AddOrUpdate("Pump", new Dictionary<string, string> { ["Site"] = "String", ["Temperature"] = "Double" });
        // The cache is named after the model, which is the same name the widget and query requests
        // give as ModelName, and it uses the module default serializer and deserializer.
        var pumps = new CacheBuilder<string, Pump>("Pump", grid).SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<Pump>).Build();
        // p1 lies above the query threshold of 50 and p2 below it, while the two sites give the
        // widget two groups.
        pumps.AddOrUpdate("p1", new Pump { Site = "North", Temperature = 80 });
        pumps.AddOrUpdate("p2", new Pump { Site = "South", Temperature = 40 });
        return grid;
    }

    [Fact]
    public async Task Widgets_are_added_listed_read_updated_charted_and_deleted()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        PutPumps();
        var url = $"/api/v1/Widgets/{org}/{dep}";
        // The widget groups Pump objects by Site and charts the maximum Temperature of each group,
        // with anomaly detection enabled.
        var widget = new { WidgetName = "temps", ModelName = "Pump", StateField = "Temperature", GroupByField = "Site",
            AggregateFunctionType = "Max", ChartType = "line", AnomalyDetectionEnabled = true };
        Assert.Equal(HttpStatusCode.Created, (await admin.PostAsJsonAsync(url, widget)).StatusCode);
        Assert.Contains((await admin.GetFromJsonAsync<JsonElement>(url)).EnumerateArray(), w => w.GetProperty("widgetName").GetString() == "temps");

        var series = await admin.GetFromJsonAsync<JsonElement>($"{url}/temps/data");
        // One series per site comes back, in the order North then South; North's only point is 80,
        // the maximum over its single pump p1.
        Assert.Equal(new[] { "North", "South" }, series.GetProperty("data").EnumerateArray().Select(s => s.GetProperty("name").GetString()));
        Assert.Equal(80m, series.GetProperty("data")[0].GetProperty("data").EnumerateObject().Single().Value.GetDecimal());
        // The historical data route returns one entry.
        Assert.Single((await admin.GetFromJsonAsync<JsonElement>($"{url}/temps/historicalData")).GetProperty("data").EnumerateArray());

        // Changing only the chart type to pie answers 204; the data route then reports pie and two
        // sections, one per site.
        var put = await admin.PutAsJsonAsync($"{url}/temps", widget with { ChartType = "pie" });
        Assert.True(put.StatusCode == HttpStatusCode.NoContent, await put.Content.ReadAsStringAsync());
        var sections = await admin.GetFromJsonAsync<JsonElement>($"{url}/temps/data");
        Assert.Equal("pie", sections.GetProperty("chartType").GetString());
        Assert.Equal(2, sections.GetProperty("data").GetArrayLength());

        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"{url}/temps")).StatusCode);
        // Once the widget is deleted, its data route answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{url}/temps/data")).StatusCode);
    }

    [Fact]
    public async Task A_data_exporter_is_added_started_stopped_and_deleted_and_one_missing_settings_is_refused()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        var grid = PutPumps();
        var url = $"/api/v1/DataExporters/{org}/{dep}";
        const string type = "PowerBI Data Exporter";
        // An exporter without Parameters is refused with 400; once the four named settings are
        // filled in, the same request is accepted with 201.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync(url, new { DataExporterName = "board", Type = type })).StatusCode);
        var parameters = new[] { "Azure AD Tenant ID", "Azure AD Client ID", "Azure AD Client Secret", "Power BI Workspace ID" }.ToDictionary(n => n, _ => "x");
        Assert.Equal(HttpStatusCode.Created, (await admin.PostAsJsonAsync(url, new { DataExporterName = "board", Type = type, Parameters = parameters })).StatusCode);
        // The list route returns exporter names only, as a string array.
        Assert.Contains("board", (await admin.GetFromJsonAsync<string[]>(url))!);
        Assert.Equal(type, (await admin.GetFromJsonAsync<JsonElement>($"{url}/board")).GetProperty("type").GetString());

        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync($"{url}/board/start", null)).StatusCode);
        // Starting the exporter makes an invocation grid object exist under the id built from
        // "__aldator_export_board"; the lookup throws when the object is absent, so getting past
        // it proves the start.
        InvocationGridManager.RetrieveInvocationGridObject(grid, "__aldator_export_board".ToInvocationGridId());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync($"{url}/board/stop", null)).StatusCode);
        // After a stop, the same lookup throws ObjectNotFoundException.
        Assert.Throws<ObjectNotFoundException>(() => InvocationGridManager.RetrieveInvocationGridObject(grid, "__aldator_export_board".ToInvocationGridId()));
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"{url}/board")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{url}/board")).StatusCode);
    }

    [Fact]
    public async Task A_recording_of_zero_duration_is_refused()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        var url = $"/api/v1/MessageRecording/{org}/{dep}";
        // A duration of 0 is refused with 400 and a body naming Duration, and the recording list
        // stays empty afterwards.
        var refused = await admin.PostAsJsonAsync(url, new { Name = "none", Duration = 0, TimeUnit = "Seconds", MaxRecordingSize = 10 });
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("Duration", await refused.Content.ReadAsStringAsync());
        Assert.Empty((await admin.GetFromJsonAsync<JsonElement>(url)).EnumerateArray());
    }

    [Fact]
    public async Task Queries_run_inline_are_saved_rerun_listed_and_deleted_and_an_unknown_property_is_refused()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        PutPumps();
        var url = $"/api/v1/Query/{org}/{dep}";
        // The query selects Temperature where the value is above 50 and is continuous, so of the
        // two pumps only p1, at 80, can match.
        var query = new { ModelName = "Pump", QueryName = "hot", PropertyNames = new[] { "Temperature" }, Where = "Temperature > 50", Continuous = true };
        var inline = await admin.PutAsJsonAsync($"{url}/Pump/query", query);
        // An inline run returns items that keep the item's own key "Id" with a capital letter,
        // unlike the camel-cased top-level fields.
        Assert.Equal("p1", Assert.Single((await inline.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("items").EnumerateArray()).GetProperty("Id").GetString());

        // Asking for a property outside the registered schema is refused with 400, and the message
        // names both the property and the model.
        var refused = await admin.PutAsJsonAsync($"{url}/Pump/query", query with { PropertyNames = new[] { "Pressure" } });
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("'Pressure' is not a property of 'Pump'", await refused.Content.ReadAsStringAsync());

        // A PUT to the query's name saves it with 204, and because Continuous is true it reports
        // isRunning right afterwards.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync($"{url}/hot", query)).StatusCode);
        Assert.Equal("hot", Assert.Single((await admin.GetFromJsonAsync<JsonElement>(url)).EnumerateArray()).GetProperty("queryName").GetString());
        Assert.True((await admin.GetFromJsonAsync<JsonElement>($"{url}/hot")).GetProperty("isRunning").GetBoolean());
        // A POST to query/hot reruns the saved query and again returns only p1.
        Assert.Single((await (await admin.PostAsync($"{url}/query/hot", null)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("items").EnumerateArray());

        Assert.Single((await admin.GetFromJsonAsync<JsonElement>($"{url}/RepeatedQueryResults/hot")).GetProperty("items").EnumerateArray());
        // A stop flips isRunning to false in the name list, and a start answers 204 again.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync($"{url}/ContinuousQuery/stop/hot", null)).StatusCode);
        Assert.False(Assert.Single((await admin.GetFromJsonAsync<JsonElement>($"{url}/ContinuousQueryNames")).EnumerateArray()).GetProperty("isRunning").GetBoolean());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync($"{url}/ContinuousQuery/start/hot", null)).StatusCode);
        // The historical data route for the query answers 204, with no content.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.GetAsync($"{url}/historicalData/hot")).StatusCode);
        // The fields are listed again because with cannot add a member to an anonymous type;
        // saving the existing query again answers 200, not the 204 of the first save, and the flag
        // is stored under querySpec.aiGenerated.
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync($"{url}/hot", new { query.ModelName, query.QueryName, query.PropertyNames, query.Where, query.Continuous, AIGenerated = true })).StatusCode);
        Assert.True((await admin.GetFromJsonAsync<JsonElement>($"{url}/hot")).GetProperty("querySpec").GetProperty("aiGenerated").GetBoolean());

        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"{url}/hot")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{url}/hot")).StatusCode);
    }

    [Fact]
    public async Task The_ai_assistant_keeps_settings_and_notifications_and_chats_through_the_language_model_service()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        PutPumps();
        var url = $"/api/v1/account/AiAssistant/{org}/{dep}";
        // Settings are saved with 204, and the refresh interval of 60 is read back.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync($"{url}/settings",
            new { ConsentGiven = true, AiEnabled = true, DetectionRefreshInterval = 60, SaveAnomalyDataIntervalSec = 10 })).StatusCode);
        Assert.Equal(60, (await admin.GetFromJsonAsync<JsonElement>($"{url}/settings")).GetProperty("detectionRefreshInterval").GetInt32());

        // One Anomaly message for p1 of Pump must come back both by module name and by a query on
        // instance id and message type.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsJsonAsync($"{url}/messages", new { Type = "Anomaly", ModuleName = "Pump", InstanceId = "p1", Message = "runs hot" })).StatusCode);
        Assert.Equal("runs hot", Assert.Single((await admin.GetFromJsonAsync<JsonElement>($"{url}/messages/Pump")).EnumerateArray()).GetProperty("message").GetString());
        Assert.Single((await admin.GetFromJsonAsync<JsonElement>($"{url}/messages/query?instanceId=p1&messageType=Anomaly")).EnumerateArray());
        // After all messages are deleted, the list answers 204 with no body rather than an empty
        // array.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"{url}/messages")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.GetAsync($"{url}/messages")).StatusCode);
        // At this point the list of widget names with detection enabled is asserted empty.
        Assert.Empty((await admin.GetFromJsonAsync<JsonElement>($"{url}/detectionEnabledNames")).GetProperty("widgetNames").EnumerateArray());

        // An OpenAI key is stored on the organization before the chat request is sent.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync($"/api/v1/Organization/{org}/externalApiKeys", new { OpenAIKey = "sk-local" })).StatusCode);
        var chat = await admin.PostAsJsonAsync($"{url}/chat/Pump", new { Prompt = "Which pumps run hot?" });
        // The assertion expects the chat response to be exactly the prompt that was sent.
        Assert.Equal("Which pumps run hot?", (await chat.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("response").GetString());
        // The first message sent to the language model must mention Temperature, which shows that
        // the Pump schema written by PutPumps reached the prompt.
        Assert.Contains(_ws.Llm.Requests, r => ((string)r["messages"]![0]!["content"]!).Contains("Temperature"));
    }

    [Fact]
    public async Task Retraining_settings_are_read_and_changed_and_retraining_data_counted_and_deleted()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        // The managers below seed the store directly through this connection to the fixture's
        // grid, bypassing the HTTP routes.
        string conn = $"bootstrapGateways=127.0.0.1:{_ws.Grid.Port}";
        // Seeds a rule-based FastTree algorithm named Overheat for the model Boiler, together with
        // its retraining settings and a one-byte payload.
        await Aldator.Modules.MachineLearning.AnomalyDetectionManager.AddRuleBasedAlgorithmAndMetadataToStore("Boiler", conn,
            new MachineLearningTrainedAlgorithmInfo { ReferenceName = "Overheat", DigitalTwinModelName = "Boiler", AlgorithmType = BinaryClassificationAlgorithm.FastTree },
            new MachineLearningAlgorithmRetrainingSettings { DigitalTwinModelName = "Boiler", AlgorithmReferenceName = "Overheat", AlgorithmType = BinaryClassificationAlgorithm.FastTree },
            new byte[] { 1 }, null);
        // One retraining data point is added, so the count route starts at 1.
        await new RetrainingDataManager(conn, null).AddDataAsync("Boiler", "Overheat", new RetrainingData { Values = new[] { 1f }, IsAnomaly = true });
        var url = $"/api/v1/account/ContinuousMachineLearning/{org}/{dep}";

        // The seeded settings report the auto-retraining level None, and an algorithm name that
        // was not seeded answers 404.
        Assert.Equal("None", (await admin.GetFromJsonAsync<JsonElement>($"{url}/retrainingSettings/Boiler/Overheat")).GetProperty("autoRetrainingLevel").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{url}/retrainingSettings/Boiler/Underheat")).StatusCode);
        var settings = new { DigitalTwinModelName = "Boiler", AlgorithmReferenceName = "Overheat", AlgorithmType = "FastTree", AutoRetrainingLevel = "Immediate", MinimumNumberOfDataPointsForRetraining = 50 };
        // A full update answers 200; the same update with AlgorithmType set to TensorFlowModel is
        // refused with 400, and an unknown algorithm name answers 404.
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync($"{url}/retrainingSettings/Boiler/Overheat", settings)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync($"{url}/retrainingSettings/Boiler/Overheat", settings with { AlgorithmType = "TensorFlowModel" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsJsonAsync($"{url}/retrainingSettings/Boiler/Underheat", settings with { AlgorithmReferenceName = "Underheat" })).StatusCode);
        // Adds settings under the key "BoilerRoom__Overheat", whose model name begins with
        // "Boiler"; the listing for Boiler must still hold a single entry, so it does not match
        // model names by prefix.
        await Aldator.Modules.MachineLearning.AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(GridConnection.Connect(conn)).AddOrUpdateAsync("BoilerRoom__Overheat",
            new MachineLearningAlgorithmRetrainingSettings { DigitalTwinModelName = "BoilerRoom", AlgorithmReferenceName = "Overheat" });
        var listed = Assert.Single((await admin.GetFromJsonAsync<JsonElement>($"{url}/algorithms/Boiler")).EnumerateArray());
        // The listed entry carries the 50 from the earlier PUT, which shows that the update was
        // stored.
        Assert.Equal(50, listed.GetProperty("minimumNumberOfDataPointsForRetraining").GetInt32());

        Assert.Equal(1, await admin.GetFromJsonAsync<int>($"{url}/retrainingData/Boiler/Overheat/count"));
        // Deleting the retraining data answers 200, and the count drops from 1 to 0.
        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"{url}/retrainingData/Boiler/Overheat")).StatusCode);
        Assert.Equal(0, await admin.GetFromJsonAsync<int>($"{url}/retrainingData/Boiler/Overheat/count"));
    }
}

/*
 * Drives grid-backed routes of the web service on the admin's deployment: twin model upload and
 * lookup, shared data objects, the grid log, statistics, simulation and connections. ModelZip
 * packs a model definition JSON into an in-memory zip, File wraps raw bytes as a multipart part,
 * and the tests combine the two into multipart forms. Each test signs in, resolves the
 * organization and deployment, and then checks every route's status code and body. These checks
 * run in an order where later steps rely on earlier writes, such as a duplicate upload after the
 * first one or a read after a delete.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

/// <summary>The grid-facing routes of 004: twin models, shared data, the grid log, statistics, simulation and connections.</summary>
[Collection("web service")]
public class GridRoutesTests
{
    private readonly WebServiceFixture _ws;
    public GridRoutesTests(WebServiceFixture ws) { _ws = ws; }

    /// <summary>
    /// Wraps raw bytes as a multipart part with no content type header; it is used here for both
    /// model zips and shared-data files.
    /// </summary>
    internal static ByteArrayContent File(byte[] bytes) => new(bytes);

    /// <summary>
    /// Returns the bytes of a zip holding one entry named ModelDefinition-&lt;model&gt;.json with
    /// the given text, so the model "Counter" gives an entry named ModelDefinition-Counter.json.
    /// </summary>
    internal static byte[] ModelZip(string model, string json)
    {
        using var zip = new MemoryStream();
        // The writer is disposed before the archive, and the archive before ToArray, which flushes
        // the entry text and then finishes the zip's central directory; leaveOpen true leaves
        // disposing the MemoryStream to the outer using.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry("ModelDefinition-" + model + ".json").Open()))
            writer.Write(json);
        return zip.ToArray();
    }

    /// <summary>
    /// A valid Counter model with three instance properties and one rule, Sum, that adds the
    /// incoming Add value to Count; the failing upload corrupts the rule text of this same string.
    /// </summary>
    private const string Counter = """
    {
      "ModelName": "Counter", "LanguageVersion": "2",
      "InstancePropertyDefinitions": [ { "Name": "Id", "Type": "String" }, { "Name": "Model", "Type": "String" }, { "Name": "Count", "Type": "Number" } ],
      "MessagePropertiesDefinition": { "Incoming": [ { "Name": "Add", "Type": "Number" } ] },
      "MessageRules": [ { "Name": "Sum", "Text": "DO Count = Count + Incoming.Add" } ]
    }
    """;

    [Fact]
    public async Task Twin_models_are_uploaded_listed_read_and_deleted_and_bad_or_unknown_ones_get_the_services_answers()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        var twins = $"/api/v1/Twins/{org}/{dep}";

        // Each upload sends the model name, the status "Stored" and the zipped definition as the
        // modelFile part.
        async Task<HttpResponseMessage> Upload(string json) => await admin.PostAsync(twins, new MultipartFormDataContent {
            { new StringContent("Counter"), "TwinDetails.ModelName" }, { new StringContent("Stored"), "TwinDetails.Status" },
            { File(ModelZip("Counter", json)), "modelFile", "Counter.zip" } });

        // A doubled plus sign makes the Sum rule unparsable; the service answers 500, and its body
        // names the failing rule after "The model is not valid:".
        var bad = await Upload(Counter.Replace("Count + Incoming.Add", "Count + + Incoming.Add"));
        Assert.Equal(HttpStatusCode.InternalServerError, bad.StatusCode);
        Assert.Contains("The model is not valid: Sum:", await bad.Content.ReadAsStringAsync());

        // The first valid upload answers 201, and an identical second upload answers 409 because
        // the model name is already taken.
        Assert.Equal(HttpStatusCode.Created, (await Upload(Counter)).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, (await Upload(Counter)).StatusCode);
        var listed = await admin.GetFromJsonAsync<JsonElement>(twins);
        Assert.Equal("Counter", listed[0].GetProperty("modelName").GetString());
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync($"{twins}/Counter")).StatusCode);
        // An unknown model name answers 404 on the twin read and deploy routes and on the module
        // route alike.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{twins}/Nothing")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PostAsync($"{twins}/Nothing/deploy", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/v1/Modules/{org}/{dep}/Nothing")).StatusCode);

        // The service's own notes go to the deployment's grid log.
        var log = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/System/messages/{org}/{dep}");
        // The log must hold the exact text that the successful add writes.
        Assert.Contains(log.EnumerateArray(), m => m.GetProperty("message").GetString() == "Digital Twin added: Counter");

        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"{twins}/Counter")).StatusCode);
        // With Counter deleted, the list route answers 204 with no body, so an empty list is shown
        // by the status code and not by an empty array.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.GetAsync(twins)).StatusCode);
    }

    [Fact]
    public async Task Shared_data_statistics_simulation_and_connection_routes_answer_from_the_deployments_grid()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);

        var shared = $"/api/v1/SharedData/{org}/{dep}";
        // Stores the object "site" under the "__global" segment from an uploaded JSON file, which
        // answers 201.
        var created = await admin.PostAsync($"{shared}/__global", new MultipartFormDataContent {
            { new StringContent("site"), "objectName" }, { File(Encoding.UTF8.GetBytes("{\"name\":\"north\"}")), "dataFile", "site.json" } });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        // The stored bytes come back as a JSON string, which System.Text.Json decodes from base64
        // into the byte array, so the original text is recovered.
        var read = await admin.GetFromJsonAsync<byte[]>($"{shared}/__global/site");
        Assert.Equal("{\"name\":\"north\"}", Encoding.UTF8.GetString(read!));
        // A model segment that names no known model answers 404; the assertion message carries the
        // status and the body so that a failure shows what came back.
        var noModel = await admin.PostAsync($"{shared}/NoModel", new MultipartFormDataContent {
            { new StringContent("x"), "objectName" }, { File(new byte[1]), "dataFile", "x" } });
        Assert.True(noModel.StatusCode == HttpStatusCode.NotFound, noModel.StatusCode + await noModel.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"{shared}/__global/site")).StatusCode);
        // After the delete answers 200, reading the same object answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{shared}/__global/site")).StatusCode);

        // No host has published metrics: the statistics are not there yet.
        Assert.Equal(HttpStatusCode.Accepted, (await admin.GetAsync($"/api/v1/System/{org}/{dep}")).StatusCode);

        // No model is deployed here, so the simulation overview lists zero models and a one-hour
        // start is refused with 400 and a message naming the cause.
        var simulation = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Simulation/{org}/{dep}");
        Assert.Equal(0, simulation.GetProperty("models").GetArrayLength());
        var start = await admin.PostAsJsonAsync($"/api/v1/Simulation/{org}/{dep}/Start",
            new { StartTime = DateTimeOffset.UnixEpoch, EndTime = DateTimeOffset.UnixEpoch.AddHours(1), TimeInterval = 1 });
        Assert.Equal(HttpStatusCode.BadRequest, start.StatusCode);
        Assert.Contains("No digital twin model is deployed", await start.Content.ReadAsStringAsync());

        // Connection categories are read from a route without organization or deployment, and they
        // must include Persistence.
        var categories = await admin.GetFromJsonAsync<JsonElement>("/api/v1/Connections/Categories");
        Assert.Contains(categories.EnumerateArray(), c => c.GetProperty("name").GetString() == "Persistence");
        // Connection parameters are sent as one form field per parameter, named parameters[key];
        // this Slack connection has the status Deployed and a single url parameter.
        var added = await admin.PostAsync($"/api/v1/Connections/{org}/{dep}", new MultipartFormDataContent {
            { new StringContent("alerts"), "ConnectionName" }, { new StringContent("Slack"), "Type" }, { new StringContent("Deployed"), "Status" },
            { new StringContent("http://127.0.0.1:9/hook"), "parameters[url]" } });
        Assert.True(added.StatusCode == HttpStatusCode.Created, await added.Content.ReadAsStringAsync());
        var summary = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Connections/{org}/{dep}/connectionSummary");
        // The summary lists the new connection under alertConnections.
        Assert.Equal("alerts", summary.GetProperty("alertConnections")[0].GetProperty("connectionName").GetString());

        // The statistics cover the messaging connections; the provider kept beside them has none.
        var kafka = await admin.PostAsync($"/api/v1/Connections/{org}/{dep}", new MultipartFormDataContent {
            { new StringContent("kafka"), "ConnectionName" }, { new StringContent("Kafka"), "Type" }, { new StringContent("Disabled"), "Status" },
            { new StringContent("bootstrap.servers=127.0.0.1:9"), "parameters[On-premises Kafka connect properties]" }, { new StringContent("Counter,in"), "parameters[Consume Topics]" } });
        Assert.True(kafka.StatusCode == HttpStatusCode.Created, await kafka.Content.ReadAsStringAsync());
        var statistics = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Connections/{org}/{dep}/statistics");
        // Assert.Single fails if the Slack connection shows up in the statistics as well.
        Assert.Equal("kafka", Assert.Single(statistics.EnumerateArray()).GetProperty("connectionName").GetString());
        // The per-connection statistics route answers 404 for the alert connection.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/v1/Connections/{org}/{dep}/alerts/statistics")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"/api/v1/Connections/{org}/{dep}/kafka")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"/api/v1/Connections/{org}/{dep}/alerts")).StatusCode);
        // A second delete of the same name answers 404, so repeated deletes report a different
        // status.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"/api/v1/Connections/{org}/{dep}/alerts")).StatusCode);
        // With no Persistence connection left, the active-connection route answers 204 rather than
        // 404.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.GetAsync($"/api/v1/Connections/{org}/{dep}/Persistence/active")).StatusCode);
    }
}

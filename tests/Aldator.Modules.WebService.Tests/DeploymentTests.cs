/*
 * Exercises deployment-scoped routes of the web service over HTTP: API keys, deployment naming and
 * grid connection strings, UI refresh intervals and map icons. Each HTTP test signs in as the
 * admin through the shared fixture, resolves the admin's organization and deployment, and then
 * checks the status code and body after every write. These checks run in an order where each read
 * depends on the write just before it. One test does not use HTTP: it builds a store checker
 * directly against a local port that has just been closed, and compares its answer before and
 * after a failed check.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

/// <summary>
/// Joining the "web service" collection makes xUnit run these tests one after another rather than
/// in parallel with other classes in the collection, and it supplies the WebServiceFixture instance
/// the constructor takes.
/// </summary>
[Collection("web service")]
public class DeploymentTests
{
    private readonly WebServiceFixture _ws;
    public DeploymentTests(WebServiceFixture ws) { _ws = ws; }

    [Fact]
    public async Task Api_keys_are_created_listed_read_described_and_deleted_and_unknown_ones_are_refused()
    {
        // SignIn returns a pair whose first item is the HttpClient used for every admin call
        // below; the second item is not needed here.
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        // The organization and deployment identifiers become path segments of every
        // deployment-scoped route in this test.
        var (org, dep) = await _ws.AdminDeployment(admin);
        var baseUrl = $"/api/v1/account/ApiKeys/{org}/{dep}";
        var created = await admin.PostAsJsonAsync(baseUrl, new { Description = "sensor feed" });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        var key = await created.Content.ReadFromJsonAsync<JsonElement>();
        // The create body carries the numeric id used in later paths and the key string, which
        // must be exactly 40 characters long.
        var id = key.GetProperty("id").GetInt32();
        Assert.Equal(40, key.GetProperty("key").GetString()!.Length);
        Assert.Contains((await admin.GetFromJsonAsync<JsonElement>(baseUrl)).EnumerateArray(), k => k.GetProperty("id").GetInt32() == id);
        // The update answers 204 with no body, so the new description is checked by reading that
        // key back.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync($"{baseUrl}/{id}", new { Description = "renamed" })).StatusCode);
        Assert.Equal("renamed", (await admin.GetFromJsonAsync<JsonElement>($"{baseUrl}/{id}")).GetProperty("description").GetString());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"{baseUrl}/{id}")).StatusCode);
        // Once deleted, the same id answers 404 rather than an empty 200.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{baseUrl}/{id}")).StatusCode);
        // A deployment name unknown under the organization is refused with 401, not 404.
        Assert.Equal(HttpStatusCode.Unauthorized, (await admin.GetAsync($"/api/v1/account/ApiKeys/{org}/no-such-deployment")).StatusCode);
    }

    [Fact]
    public async Task A_deployment_is_renamed_given_a_grid_and_resynced_against_it()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        // A rename answers 202 Accepted; the new name is then read from the first entry of the
        // organization's deployment list.
        Assert.Equal(HttpStatusCode.Accepted, (await admin.PutAsJsonAsync($"/api/v1/Deployments/{org}/{dep}", new { Name = "Plant A" })).StatusCode);
        var deployments = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}/Deployments");
        Assert.Equal("Plant A", deployments[0].GetProperty("name").GetString());

        // Points the deployment at the fixture's grid by giving one gateway address and the grid's
        // port.
        var put = await admin.PutAsJsonAsync($"/api/v1/Deployments/{org}/{dep}/ConnectionString", new { IpAddresses = new[] { "127.0.0.1" }, Port = _ws.Grid.Port });
        Assert.Equal(HttpStatusCode.Accepted, put.StatusCode);
        // The connection string is returned as plain text in the form
        // bootstrapGateways=address:port, so with a grid port of 5000 the body ends in ":5000".
        Assert.Equal($"bootstrapGateways=127.0.0.1:{_ws.Grid.Port}",
            await admin.GetStringAsync($"/api/v1/Deployments/{org}/{dep}/ConnectionString"));
        // A resync of the named deployment answers 204, and a resync of an unknown deployment name
        // answers 404.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync($"/api/v1/Deployments/{org}/{dep}/resync", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PostAsync($"/api/v1/Deployments/{org}/nothing/resync", null)).StatusCode);
        // An empty address list is refused with 400, whatever the port.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync($"/api/v1/Deployments/{org}/{dep}/ConnectionString", new { IpAddresses = Array.Empty<string>(), Port = 1 })).StatusCode);
    }

    [Fact]
    public async Task The_store_checker_refuses_requests_before_the_grid_answers_and_after_it_failed()
    {
        // Port 0 makes the OS pick a free port; stopping the listener straight after leaves that
        // port closed, so connection attempts to it are refused.
        var closed = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();

        // The checker reads its connection string from configuration, supplied here as a single
        // in-memory entry that names the closed port, and it logs to a null logger.
        var checker = new Aldator.Modules.WebService.ServiceLayer.StoreChecker.StoreCheckerService(
            new Microsoft.Extensions.Configuration.ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> {
                ["Security:Authentication:DefaultAldatorConnectionString"] = $"bootstrapGateways=127.0.0.1:{closedPort}" }).Build(),
            Microsoft.Extensions.Logging.Abstractions.NullLogger<Aldator.Modules.WebService.ServiceLayer.StoreChecker.StoreCheckerService>.Instance);
        // Before any check has run, the checker's result is an object result with status 502.
        Assert.Equal(502, Assert.IsType<Microsoft.AspNetCore.Mvc.ObjectResult>(checker.GetActionResultFromStoreConnection()).StatusCode);
        await checker.CheckAsync();
        // After CheckAsync has tried the closed port and failed, the result becomes 503.
        Assert.Equal(503, Assert.IsType<Microsoft.AspNetCore.Mvc.ObjectResult>(checker.GetActionResultFromStoreConnection()).StatusCode);
    }

    [Fact]
    public async Task Refresh_intervals_and_map_icons_are_kept_per_deployment()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, dep) = await _ws.AdminDeployment(admin);
        var url = $"/api/v1/Ui/{org}/{dep}";
        // The five intervals are all different, so a read-back shows which field was stored; the
        // table interval, for example, must come back as 4000.
        var intervals = new { DashboardRefreshIntervalInMilliseconds = 1000, DefaultRefreshIntervalInMilliseconds = 2000,
            QueryResultsMapRefreshIntervalInMilliseconds = 3000, QueryResultsTableRefreshIntervalInMilliseconds = 4000, SimulationRefreshIntervalInMilliseconds = 5000 };
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync($"{url}/refreshIntervals", intervals)).StatusCode);
        Assert.Equal(4000, (await admin.GetFromJsonAsync<JsonElement>($"{url}/refreshIntervals")).GetProperty("queryResultsTableRefreshIntervalInMilliseconds").GetInt32());
        // A copy of the same intervals with the dashboard interval set to 0 is refused with 400,
        // and the error body names that field.
        var bad = await admin.PutAsJsonAsync($"{url}/refreshIntervals", intervals with { DashboardRefreshIntervalInMilliseconds = 0 });
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.Contains("DashboardRefreshIntervalInMilliseconds", await bad.Content.ReadAsStringAsync());

        // Builds a multipart upload with the icon name "pump" and four fixed bytes labelled
        // image/png as the mapIconFile part; only the file name changes between calls.
        HttpContent Icon(string fileName) => new MultipartFormDataContent {
            { new StringContent("pump"), "IconName" },
            { new ByteArrayContent(new byte[] { 0x89, 0x50, 0x4E, 0x47 }) { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } }, "mapIconFile", fileName } };
        // The content and the content type are the same in both uploads, so the file name alone
        // decides the outcome: .png is accepted with 200 and .txt is refused with 400.
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync($"{url}/mapIcons", Icon("pump.png"))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync($"{url}/mapIcons", Icon("pump.txt"))).StatusCode);
        var icons = await admin.GetFromJsonAsync<JsonElement>($"{url}/mapIcons");
        // The listing reports the file type of the stored icon in upper case, as PNG.
        Assert.Equal("PNG", icons[0].GetProperty("fileType").GetString());
        // Icons are fetched by icon name, not file name, and both the content type and the four
        // bytes must come back unchanged.
        var icon = await admin.GetAsync($"{url}/mapIcons/pump");
        Assert.Equal("image/png", icon.Content.Headers.ContentType!.MediaType);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, await icon.Content.ReadAsByteArrayAsync());
        // Deleting an icon answers 200, unlike the 204 of API key deletion, and the icon then
        // answers 404.
        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"{url}/mapIcons/pump")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"{url}/mapIcons/pump")).StatusCode);
    }
}

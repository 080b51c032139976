/*
 * Exercises the messaging API end to end: each test posts or reads over HTTP with the seeded key
 * and checks what reaches the grid or comes back. The constructor migrates a SQLite database in a
 * temp folder and seeds one organization whose deployment holds the API key. It then points the
 * app at that database and at the in-process grid through in-memory settings. Dispose tears down
 * the client, the factory and the grid, then removes the folder.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.KeyEncoding;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Client;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.Messaging.Api;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.WebService.Messaging.Tests;

/// <summary>
/// The messaging API (Aldator.Modules.WebService.Messaging.Api) on ASP.NET Core's test host, over a web-service database made by the SQLite migrations
/// with one API key, and the grid stand-in in process, which starts the rules-engine worker from the preinstalled-IG folder
/// (.ci/run links it there); the posting test plays the module's side.
/// </summary>
public sealed class MessagesTests : IDisposable
{
    /// <summary>
    /// The only key stored in the database. It is 40 characters long, the same length as the
    /// unknown key the refusal test tries.
    /// </summary>
    private const string ApiKey = "0123456789abcdef0123456789abcdef01234567";
    /// <summary>
    /// Started on port 0; the port actually in use is read back through Port when the connection
    /// string is built.
    /// </summary>
    private readonly StateServer.Server _grid = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "IgBootstrapper.dll"));
    private readonly string _folder = Directory.CreateTempSubdirectory("msgapi").FullName;
    private readonly WebApplicationFactory<Startup> _factory;
    private readonly HttpClient _client;
    /// <summary>
    /// Used both as the web app's default grid connection and by the tests' own grid connections,
    /// so both sides reach the same grid.
    /// </summary>
    private string GridConnectionString => $"bootstrapGateways=127.0.0.1:{_grid.Port}";

    public MessagesTests()
    {
        var db = $"Data Source={Path.Combine(_folder, "ws.db")}";
        // Migrations come from the SqliteMigrations assembly, and the seeding context is closed
        // before the factory opens the same file.
        using (var ctx = new DataContext(new DbContextOptionsBuilder<DataContext>().UseSqlite(db, b => b.MigrationsAssembly("SqliteMigrations")).Options)) {
            ctx.Database.Migrate();
            var org = new Organization { OrgName = "o", ExternalId = "o1" };
            var deployment = new Deployment { Name = "d", ExternalId = "d1" };
            deployment.ApiKeys.Add(new Aldator.Modules.WebService.DataLayer.EfClasses.ApiKey { KeyValue = ApiKey });
            org.Deployments.Add(deployment);
            ctx.Organizations.Add(org);
            ctx.SaveChanges();
        }
        var settings = new Dictionary<string, string?> {
            ["DatabaseType"] = "sqlite",
            ["ConnectionStrings:sqlite"] = db,
            ["Security:Authentication:RequireApiKey"] = "true",
            ["Security:Authentication:DefaultAldatorConnectionString"] = GridConnectionString,
        };
        _factory = new WebApplicationFactory<Startup>().WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(settings)));
        _client = _factory.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") });
    }

    [Fact]
    public async Task Posted_messages_reach_the_module_instance_with_a_valid_key()
    {
        // The handler fills a concurrent queue, so its enqueues and the test's reads need no lock.
        var received = new ConcurrentQueue<(string? Key, MessageModuleEventInfo Info, MessageList List)>();
        var module = new CacheBuilder<string, byte[]>("Pumps", GridConnection.Connect(GridConnectionString)).Build();
        // Registering the posted-event handler on a Pumps cache makes this test the module that
        // Pumps messages are delivered to.
        ServiceEvents.SetPostedEventHandler(module, (key, payload) => {
            received.Enqueue((key, MessageModuleEventInfo.FromJsonString(payload.EventInfo)!, MessageList.ParsePostEventPayload(payload.Bytes)));
            return Task.CompletedTask;
        });

        var response = await _client.PostAsJsonAsync($"/api/v1/Messages/Pumps/p1?apiKey={ApiKey}", new object[] { new { temp = 1 }, new { temp = 2 } });
        Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
        // Read right after the 202, so the post must already have been delivered, as one event
        // carrying both messages.
        var (key, info, list) = Assert.Single(received);
        Assert.Equal(("p1", "Pumps", "p1"), (key, info.TargetModuleName, info.TargetId));
        Assert.Equal("__aldator_RESTConnector".ToAppId(), info.SenderAppId);
        // Each element of the posted JSON array arrives as its own UTF-8 message.
        Assert.Equal(new[] { "{\"temp\":1}", "{\"temp\":2}" }, list.Messages.Select(m => Encoding.UTF8.GetString(m)));

        var noModule = await _client.PostAsJsonAsync($"/api/v1/Messages/Nothing/x?apiKey={ApiKey}", new object[] { new { a = 1 } });
        // Posting to a module with no cache behind it gives 500, not 404.
        Assert.Equal(HttpStatusCode.InternalServerError, noModule.StatusCode);
    }

    [Fact]
    public async Task A_twins_answers_to_its_data_source_are_read_and_acknowledged_with_a_valid_key()
    {
        // The README's example model, whose rule answers its data source when too hot, run by the rules-engine worker that the grid starts.
        var conn = GridConnection.Connect(GridConnectionString);
        using var zip = new MemoryStream();
        // leaveOpen keeps the memory stream usable after the archive is disposed, and disposing
        // the archive completes the zip before ToArray reads it.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            archive.CreateEntryFromFile(Path.Combine(AppContext.BaseDirectory, "ModelDefinition-Thermostat.json"), "ModelDefinition-Thermostat.json");
        await DeploymentManager.AddRulesBasedModelToCacheAsync(zip.ToArray(), "Thermostat", conn, NullLogger.Instance);
        await DeploymentManager.StartRulesEngineModel(conn, "Thermostat", false, NullLogger.Instance);
        var igId = Constants.CreateModuleIGName("Thermostat").ToInvocationGridId();
        // Polls every 100 ms for up to 600 tries, about 60 seconds, until a worker has joined the
        // model's invocation grid. The test goes on either way.
        for (int i = 0; i < 600 && !WorkerJoined(igId); i++) await Task.Delay(100);

        const string path = $"/api/v1/Messages/Thermostat/t1?apiKey={ApiKey}";
        // Each post sends one message with a Number-typed Temp property whose value is given as a
        // string.
        async Task Post(string temp) => Assert.Equal(HttpStatusCode.Accepted, (await _client.PostAsync(path, new StringContent(
            "[{\"Properties\":{\"Temp\":{\"Type\":\"Number\",\"Value\":\"" + temp + "\"}}}]", Encoding.UTF8, "application/json"))).StatusCode);
        async Task<string[]> Answers()
        {
            var response = await _client.GetAsync(path);
            // A 204 means no answers are waiting; otherwise each entry's message string is parsed
            // as JSON and its Temperature value returned.
            if (response.StatusCode == HttpStatusCode.NoContent) return [];
            return (await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JsonElement>()).EnumerateArray().Select(m => JsonDocument.Parse(m.GetProperty("message").GetString()!)
                .RootElement.GetProperty("Properties").GetProperty("Temperature").GetProperty("Value").ToString()).ToArray();
        }
        async Task Ack() => Assert.Equal(HttpStatusCode.OK, (await _client.PostAsync($"/api/v1/Messages/Thermostat/t1/ack?apiKey={ApiKey}", null)).StatusCode);

        await Post("21");
        // A post of 21 draws no answer, while 31.5 draws one that echoes the temperature.
        Assert.Empty(await Answers());
        await Post("31.5");
        Assert.Equal(["31.5"], await Answers());
        // An answer that comes after the read stays through the acknowledgement.
        await Post("32");
        await Ack();
        Assert.Equal(["32"], await Answers());
        // This acknowledgement covers the 32 answer just read, so nothing is left afterwards.
        await Ack();
        Assert.Empty(await Answers());
    }

    private bool WorkerJoined(uint igId)
    {
        // The grid's tables are read under its Sync lock. The result is true once the invocation
        // grid exists and has at least one worker process.
        lock (_grid.Grid.Sync) return _grid.Grid.InvocationGrids.TryGetValue(igId, out var ig) && ig.WorkerPids.Count > 0;
    }

    [Fact]
    public async Task A_missing_short_or_unknown_key_is_refused()
    {
        // Covers an empty key, a too-short one and a 40-character key that matches nothing stored.
        // Each one must get 401 from all three endpoints.
        foreach (var key in new[] { "", "short", new string('f', 40) }) {
            Assert.Equal(HttpStatusCode.Unauthorized, (await _client.PostAsJsonAsync($"/api/v1/Messages/Pumps/p1?apiKey={key}", new object[] { new { a = 1 } })).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync($"/api/v1/Messages/Pumps/p1?apiKey={key}")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _client.PostAsync($"/api/v1/Messages/Pumps/p1/ack?apiKey={key}", null)).StatusCode);
        }
    }

    public void Dispose()
    {
        _client.Dispose();
        _factory.Dispose();
        _grid.Dispose();
        // A failed delete leaves the folder behind instead of failing the test run.
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }
}

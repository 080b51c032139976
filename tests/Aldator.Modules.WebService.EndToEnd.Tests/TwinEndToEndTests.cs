/*
 * Drives the web service and the messaging API in-process through WebApplicationFactory against a
 * local state server, keeping every store as files in a temporary folder. The constructor writes a
 * signing certificate and builds one settings dictionary that both hosts read. It then starts the
 * web service, seeds the on-premises administrator and runs the store check. Each test signs in
 * through SignInAsync, deploys a model or package, posts messages through the messaging API and
 * reads the twins back over HTTP. The tests cover a grid restart with resync, control and saving
 * of a simulation run, and a package holding two modules.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.Api;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Aldator.Modules.WebService.ServiceLayer.Simulation;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using MessagingStartup = Aldator.Modules.WebService.Messaging.Api.Startup;

namespace Aldator.Modules.WebService.EndToEnd.Tests;

public sealed class TwinEndToEndTests : IDisposable
{
    private const string Admin = "admin@localhost.net", Password = "Admin#Pass1";
    /// <summary>
    /// Not readonly, because the first test replaces it with a new server on another port; Dispose
    /// stops whichever one is current.
    /// </summary>
    private StateServer.Server _grid = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "IgBootstrapper.dll"));
    private readonly string _folder = Directory.CreateTempSubdirectory("e2e").FullName;
    private readonly WebApplicationFactory<Program> _webService;
    private readonly WebApplicationFactory<MessagingStartup> _messaging;
    private readonly Dictionary<string, string?> _settings;

    /// <summary>
    /// One message body: a single Number property Amount of 5, which the Counter model's Sum rule
    /// adds to Count.
    /// </summary>
    private const string Add = "{\"Properties\":{\"Amount\":{\"Type\":\"Number\",\"Value\":\"5\"}}}";

    private const string Counter = """
    {
      "ModelName": "Counter", "LanguageVersion": "2",
      "InstancePropertyDefinitions": [ { "Name": "Id", "Type": "String" }, { "Name": "Model", "Type": "String" }, { "Name": "Count", "Type": "Number" } ],
      "MessagePropertiesDefinition": { "Incoming": [ { "Name": "Amount", "Type": "Number" } ] },
      "MessageRules": [ { "Name": "Sum", "Text": "DO Count = Count + Incoming.Amount" } ]
    }
    """;

    /// <summary>The Counter model with a simulation rule that counts the steps of a run.</summary>
    private const string TickingCounter = """
    {
      "ModelName": "Counter", "LanguageVersion": "2",
      "InstancePropertyDefinitions": [ { "Name": "Id", "Type": "String" }, { "Name": "Model", "Type": "String" }, { "Name": "Count", "Type": "Number" }, { "Name": "Ticks", "Type": "Number" } ],
      "MessagePropertiesDefinition": { "Incoming": [ { "Name": "Amount", "Type": "Number" } ] },
      "MessageRules": [ { "Name": "Sum", "Text": "DO Count = Count + Incoming.Amount" } ],
      "SimulationRules": [ { "Name": "Tick", "Text": "DO Ticks = Ticks + 1" } ]
    }
    """;

    public TwinEndToEndTests()
    {
        using (var rsa = RSA.Create(2048))
        {
            var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Valid from a day back, so it is already valid now, and for ten days. It is exported
            // as PFX with the password the settings below give the web service.
            using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(10));
            File.WriteAllBytes(Path.Combine(_folder, "signing.pfx"), cert.Export(X509ContentType.Pfx, "pw"));
        }
        string grid = $"bootstrapGateways=127.0.0.1:{_grid.Port}", db = $"Data Source={Path.Combine(_folder, "ws.db")}";
        // settings and _settings are one dictionary. The lambdas below capture it, and the first
        // test later changes its grid connection string through _settings.
        var settings = _settings = new Dictionary<string, string?>
        {
            ["DatabaseType"] = "sqlite", ["DeploymentType"] = "OnPrem",
            ["ConnectionStrings:sqlite"] = db,
            ["ConnectionStrings:IdentityDBConnection"] = $"Data Source={Path.Combine(_folder, "identity.db")}",
            ["Security:Authentication:SigningCertificate:Path"] = Path.Combine(_folder, "signing.pfx"),
            ["Security:Authentication:SigningCertificate:Password"] = "pw",
            ["Security:Authentication:ValidIssuer"] = "https://localhost/auth",
            ["Security:Authentication:OnPremAdminPassword"] = Password,
            ["Security:Authentication:DefaultAldatorConnectionString"] = grid,
            ["Security:Authentication:RequireApiKey"] = "false",
        };
        _webService = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
        {
            b.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(settings));
            // Registered as a startup filter so its middleware goes ahead of the app's own
            // pipeline.
            b.ConfigureServices(s => s.AddTransient<IStartupFilter, AcPortFilter>());
        });
        // Reading Server builds and starts the host, which the Services calls below need.
        _ = _webService.Server;
        Program.SeedOnPremAdmin(_webService.Services);
        // Blocks because a constructor cannot await, so the store check has finished before any
        // test runs.
        _webService.Services.GetRequiredService<Aldator.Modules.WebService.ServiceLayer.StoreChecker.IStoreCheckerService>().CheckAsync().Wait();
        // Not started here: its host is built on first use, from the settings as they are at that
        // moment.
        _messaging = new WebApplicationFactory<MessagingStartup>().WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(settings)));
    }

    [Fact]
    public async Task An_uploaded_model_runs_in_its_worker_and_messages_through_the_messaging_api_change_the_twins_read_back()
    {
        var (web, twins) = await DeployCounterAsync();
        await PostAmountsAsync();

        // The messaging API posts the messages to the twin in the grid; the worker's rule adds them up.
        var c1 = await web.GetFromJsonAsync<JsonElement>($"{twins}/Counter/instances/c1");
        // c1 starts at 1 from the instance CSV and the two messages add 5 each: 1 + 5 + 5 = 11.
        Assert.Equal(11, c1.GetProperty("Count").GetDouble());

        // The grid restarts empty (here a new one, which the deployment and the messaging API are pointed at): resync writes the
        // providers back and deploys the model again, its worker joins, and a message creates a twin.
        var deployment = twins.Replace("/Twins/", "/Deployments/");
        // Registers a SQLite persistence provider named "store", so resync has a provider to write
        // back into the new grid.
        Assert.Equal(HttpStatusCode.Created, (await web.PostAsync(twins.Replace("/Twins/", "/Connections/"), new MultipartFormDataContent {
            { new StringContent("store"), "ConnectionName" }, { new StringContent("SQLite"), "Type" }, { new StringContent("Deployed"), "Status" },
            { new StringContent("Data Source=" + Path.Combine(_folder, "store.db")), "parameters[connectionString]" } })).StatusCode);
        // Stops the old grid and starts a fresh, empty one on a new port; the deployment is then
        // moved to it.
        _grid.Dispose();
        _grid = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "IgBootstrapper.dll"));
        var moved = await web.PutAsJsonAsync($"{deployment}/ConnectionString", new { IpAddresses = new[] { "127.0.0.1" }, Port = _grid.Port });
        Assert.Equal(HttpStatusCode.Accepted, moved.StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await web.PostAsync($"{deployment}/resync", null)).StatusCode);
        var providers = Aldator.Modules.Common.ProviderDirectory.GetCache(Aldator.Client.GridConnection.Connect($"bootstrapGateways=127.0.0.1:{_grid.Port}"));
        Assert.Equal("store", Assert.Single((await providers.ReadAsync(Aldator.Modules.Common.Constants.PersistenceProviderDirectoryKey)).Value).Name);
        bool Joined() { lock (_grid.Grid.Sync) return _grid.Grid.ServiceLog.Any(l => l.Contains("joined IG '__aldator_module_IG_Counter'")); }
        // Polls the new grid's service log every 250 ms. The body fails the test once 60 s pass
        // without the join line.
        for (var deadline = DateTime.UtcNow.AddSeconds(60); !Joined(); await Task.Delay(250))
            Assert.True(DateTime.UtcNow < deadline, "The model's worker did not join the restarted grid.");
        // PostAmountsAsync already built _messaging with the old port, so a new messaging host is
        // built from the updated settings.
        _settings["Security:Authentication:DefaultAldatorConnectionString"] = $"bootstrapGateways=127.0.0.1:{_grid.Port}";
        using (var restarted = new WebApplicationFactory<MessagingStartup>().WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(_settings))))
            Assert.Equal(HttpStatusCode.Accepted, (await restarted.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") })
                .PostAsync("/api/v1/Messages/Counter/c3", new StringContent($"[{Add}]", Encoding.UTF8, "application/json"))).StatusCode);
        // c3 did not exist before. The message creates it, and one Amount of 5 gives Count 5.
        Assert.Equal(5, (await web.GetFromJsonAsync<JsonElement>($"{twins}/Counter/instances/c3")).GetProperty("Count").GetDouble());

        Assert.Equal(HttpStatusCode.NoContent, (await web.PostAsync($"{twins}/Counter/restart", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await web.DeleteAsync($"{twins}/Counter?removeInstances=true")).StatusCode);
    }

    [Fact]
    public async Task A_simulation_over_the_models_worker_steps_pauses_resumes_and_stops_and_messages_are_processed_after_it()
    {
        var (web, twins) = await DeployCounterAsync(TickingCounter, "Id,Count,Ticks\nc1,1,0\nc2,2,0\n");
        var simulation = twins.Replace("/Twins/", "/Simulation/");
        var start = DateTimeOffset.UnixEpoch;
        // A one-hour window with TimeInterval 1 and TargetSpeedup 10. The step count below assumes
        // each step moves currentTime by one second.
        var parameters = new { StartTime = start, EndTime = start.AddHours(1), TimeInterval = 1, TargetSpeedup = 10 };
        async Task CommandAsync(string command)
        {
            var answer = await web.PostAsJsonAsync($"{simulation}/{command}", parameters);
            Assert.True(answer.StatusCode == HttpStatusCode.NoContent, $"{command}: {await answer.Content.ReadAsStringAsync()}");
        }
        async Task<JsonElement> ReadAsync() => await web.GetFromJsonAsync<JsonElement>(simulation);

        // Start returns once the worker has reported its start; each step waits for the worker's report.
        await CommandAsync("Start");
        // Waits up to 100 × 100 ms = 10 s for the run to pass start + 2 s, so at least three steps
        // have run before the pause.
        for (int i = 0; i < 100 && (await ReadAsync()).GetProperty("currentTime").GetDateTimeOffset() < start.AddSeconds(2); i++) await Task.Delay(100);
        Assert.True((await ReadAsync()).GetProperty("currentTime").GetDateTimeOffset() >= start.AddSeconds(2));
        await CommandAsync("Pause");
        await CommandAsync("Resume");
        await CommandAsync("Stop");
        var stopped = await ReadAsync();
        Assert.Equal("Stopped", stopped.GetProperty("status").GetString());

        // The model's simulation rule ran on each twin once at each step, from the start time to the last step.
        var steps = (stopped.GetProperty("currentTime").GetDateTimeOffset() - start).TotalSeconds + 1;
        foreach (var id in new[] { "c1", "c2" })
            Assert.Equal(steps, (await web.GetFromJsonAsync<JsonElement>($"{twins}/Counter/instances/{id}")).GetProperty("Ticks").GetDouble());

        // A run that reaches its end time is saved as stopped, as a restarted Aldator.Modules.WebService.Api reads it.
        parameters = parameters with { EndTime = start.AddSeconds(2), TargetSpeedup = 0 };
        await CommandAsync("Start");
        // DataContext is scoped, so each read opens its own scope and reads the stored simulation
        // row.
        int Saved() { using var scope = _webService.Services.CreateScope(); return scope.ServiceProvider.GetRequiredService<DataContext>().Simulations.Single().Status; }
        for (int i = 0; i < 100 && Saved() != (int)SimulationStatus.Stopped; i++) await Task.Delay(100);
        Assert.Equal((int)SimulationStatus.Stopped, Saved());

        // Aldator.Modules.WebService.Api stops during a run (the run it holds is let go once its round under way has ended) and starts again: one Stop frees the worker.
        parameters = parameters with { EndTime = start.AddHours(1), TargetSpeedup = 1 };
        await CommandAsync("Start");
        // Reaches the private static Runs dictionary and SimulationRun's _round semaphore by
        // reflection, so renaming either breaks this test. Each run is removed, paused and its
        // round semaphore taken. This mimics the service dropping the run it holds once the round
        // under way has ended.
        var runs = (ConcurrentDictionary<string, SimulationRun>)typeof(SimulationService).GetField("Runs", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        foreach (var key in runs.Keys)
            if (runs.TryRemove(key, out var held))
            {
                held.Pause();
                await ((SemaphoreSlim)typeof(SimulationRun).GetField("_round", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(held)!).WaitAsync();
            }
        // The status still reads Running even though no run is held in memory any more.
        Assert.Equal("Running", (await ReadAsync()).GetProperty("status").GetString());
        await CommandAsync("Stop");
        Assert.Equal("Stopped", (await ReadAsync()).GetProperty("status").GetString());

        // Once the worker has stopped, it processes real messages again.
        await PostAmountsAsync();
        // The simulation rule changes only Ticks, so c1's Count is again 1 + 5 + 5 = 11 once
        // messages are processed.
        Assert.Equal(11, (await web.GetFromJsonAsync<JsonElement>($"{twins}/Counter/instances/c1")).GetProperty("Count").GetDouble());
    }

    [Fact]
    public async Task The_example_module_package_runs_from_its_zip_and_deleting_one_of_its_modules_leaves_the_other_running()
    {
        var (web, deployment) = await SignInAsync();
        var modules = $"/api/v1/Modules/{deployment}";
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Aldator.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'))!;
        using var zip = new MemoryStream();
        // Zips the example's Debug build output in memory, so the example must be built before
        // this test runs.
        ZipFile.CreateFromDirectory(Path.Combine(root, "examples/Sensors/bin/Debug/net10.0"), zip);
        var upload = await web.PostAsync(modules, new MultipartFormDataContent {
            { new StringContent("Deployed"), "status" }, { new StringContent("0"), "backingStorePolicy" }, { new StringContent("0"), "writeBehindIntervalSecs" },
            { new ByteArrayContent(zip.ToArray()), "moduleFile", "Sensors.zip" } });
        Assert.True(upload.StatusCode == HttpStatusCode.Created, await upload.Content.ReadAsStringAsync());
        // The package's worker joins the "Sensors" invocation grid and serves both of the
        // package's modules.
        bool Joined() { lock (_grid.Grid.Sync) return _grid.Grid.ServiceLog.Any(l => l.Contains("joined IG '__aldator_module_IG_Sensors'")); }
        for (var deadline = DateTime.UtcNow.AddSeconds(60); !Joined(); await Task.Delay(250))
            Assert.True(DateTime.UtcNow < deadline, "The package's worker did not join its invocation grid.");

        var messaging = _messaging.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") });
        async Task<int> PostReadingAsync()
        {
            var posted = await messaging.PostAsync("/api/v1/Messages/Readings/s1", new StringContent("[{\"value\":21.5}]", Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.Accepted, posted.StatusCode);
            // Each reading raises the Count of the first sample instance by one: 1 after the first
            // post and 2 after the second.
            return (await web.GetFromJsonAsync<JsonElement>($"{modules}/Readings/sampleInstances"))[0].GetProperty("Count").GetInt32();
        }
        Assert.Equal(1, await PostReadingAsync());
        var limits = new CacheBuilder<string, byte[]>("Limits", GridConnection.Connect($"bootstrapGateways=127.0.0.1:{_grid.Port}")).Build();
        // Calls the "set" method on Limits object s1 with the payload "30" and expects those bytes
        // back in the response payload.
        var set = await limits.SingleObjectInvokeAsync("s1", "set", new SmiRequestPayload { StringKey = "s1", Payload = "30"u8.ToArray() }.ToBytes());
        Assert.Equal("30", Encoding.UTF8.GetString(SmiResponsePayload.ParseSmiResponsePayload(set.ResultObject).Payload!));

        // The package's worker runs on for the module that is left.
        Assert.Equal(HttpStatusCode.NoContent, (await web.DeleteAsync($"{modules}/Limits")).StatusCode);
        // Readings still counts after Limits is deleted, so the worker kept running.
        Assert.Equal(2, await PostReadingAsync());
        Assert.Equal(HttpStatusCode.NoContent, (await web.DeleteAsync($"{modules}/Readings")).StatusCode);
    }

    /// <summary>Signs in as the administrator and uploads the Counter model (or the given definition) with the twins c1 and c2; returns the client and the twins route.</summary>
    private async Task<(HttpClient Web, string Twins)> DeployCounterAsync(string definition = Counter, string csv = "Id,Count\nc1,1\nc2,2\n")
    {
        var (web, deployment) = await SignInAsync();
        var twins = $"/api/v1/Twins/{deployment}";

        using var zip = new MemoryStream();
        // leaveOpen is true so the MemoryStream outlives the archive. Disposing the archive first
        // writes the zip's central directory, which ToArray then includes.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry("ModelDefinition-Counter.json").Open()))
            writer.Write(definition);
        // The multipart field names are the form keys the upload endpoint binds. The default CSV
        // gives c1 a Count of 1 and c2 a Count of 2.
        var upload = await web.PostAsync(twins, new MultipartFormDataContent {
            { new StringContent("Counter"), "TwinDetails.ModelName" }, { new StringContent("Added"), "TwinDetails.Status" },
            { new ByteArrayContent(zip.ToArray()), "modelFile", "Counter.zip" },
            { new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "instanceCsvFile", "counters.csv" } });
        Assert.True(upload.StatusCode == HttpStatusCode.Created, await upload.Content.ReadAsStringAsync());
        // Exactly the two CSV rows must exist as instances before a test uses them.
        Assert.Equal(2, (await web.GetFromJsonAsync<JsonElement>($"{twins}/Counter/instances")).GetArrayLength());
        return (web, twins);
    }

    /// <summary>Signs in as the administrator; returns the client and the on-premises "{org}/{deployment}".</summary>
    private async Task<(HttpClient Web, string Deployment)> SignInAsync()
    {
        var web = _webService.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") });
        // The password is the OnPremAdminPassword setting the constructor seeded. The returned
        // access_token becomes the bearer header for every later call.
        var login = await (await web.PostAsJsonAsync("/auth/loginpwd", new { Username = Admin, Password })).Content.ReadFromJsonAsync<JsonElement>();
        web.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.GetProperty("access_token").GetString());
        // Uses the first organization listed and its first deployment.
        var org = (await web.GetFromJsonAsync<JsonElement>("/api/v1/Organization"))[0].GetProperty("organizationExternalId").GetString();
        var dep = (await web.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}/Deployments"))[0].GetProperty("externalId").GetString();
        return (web, $"{org}/{dep}");
    }

    /// <summary>Posts two messages that add 5 each to twin c1 through the messaging API.</summary>
    private async Task PostAmountsAsync()
    {
        var messaging = _messaging.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") });
        // Both messages go in one JSON array in a single request, which the API must answer with
        // 202 Accepted.
        var posted = await messaging.PostAsync("/api/v1/Messages/Counter/c1", new StringContent($"[{Add},{Add}]", Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.Accepted, posted.StatusCode);
    }

    public void Dispose()
    {
        _messaging.Dispose();
        _webService.Dispose();
        _grid.Dispose();
        // Files in the folder may still be held open by a host's connections. An IOException
        // leaves the folder behind instead of failing the test.
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }

    /// <summary>The test host has no sockets: requests are given the AC console's port, as Kestrel would.</summary>
    private sealed class AcPortFilter : IStartupFilter
    {
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            // Runs before every request, so endpoints that check the local port see the console's
            // port.
            app.Use((context, nextMiddleware) => { context.Connection.LocalPort = AppSSLPorts.ACPort; return nextMiddleware(context); });
            next(app);
        };
    }
}

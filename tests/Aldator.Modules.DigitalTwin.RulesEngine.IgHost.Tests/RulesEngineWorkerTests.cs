/*
 * Runs the Thermostat rules model end to end. DeployThermostatAsync deploys the model into a grid
 * server started in this process, then starts its worker the way the grid would: it builds Startup
 * and passes the startup parameters recorded for the model's invocation grid. Tests drive twins
 * through DigitalTwinModelEndpoint or the CSV loader program. They read the stored twin back from
 * the "Thermostat" cache with the rules-model serializer. The last test writes a twin behind to a
 * SQLite file, shuts the grid down, and checks that a fresh grid loads the twin back through from
 * that file.
 */
using System.IO.Compression;
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.DigitalTwin.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Client;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.Tests;
using Aldator.Modules.Hosting;
using Dapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.DigitalTwin.RulesEngine.IgHost.Tests;

public class RulesEngineWorkerTests
{
    /// <summary>
    /// Deploys the Thermostat model with Aldator.Modules.DigitalTwin.RulesEngine.Client and starts its worker as the grid does: the startup with the parameters Aldator.Modules.DigitalTwin.RulesEngine.Client deployed.
    /// With a store, the model's settings name a SQLite provider on that file that loads through and writes behind every second, as Aldator.Modules.WebService.Api sets them.
    /// </summary>
    private static async Task<GridConnection> DeployThermostatAsync(StateServer.Server server, string? store = null)
    {
        var conn = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{server.Port}");
        // The static definition is process-wide. Clearing it keeps a model left by an earlier test
        // from being reused instead of the one deployed here.
        RulesEngineEnvironmentStatics.RulesEngineModelDefinition = null;

        // The model is packed as a zip with a single ModelDefinition-Thermostat.json entry. The
        // inner using block closes the archive before zip.ToArray(), so the zip is complete.
        // leaveOpen true keeps the MemoryStream usable after that.
        using var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry("ModelDefinition-Thermostat.json").Open()))
        {
            writer.Write(ThermostatModel.Json);
        }
        await DeploymentManager.AddRulesBasedModelToCacheAsync(zip.ToArray(), "Thermostat", conn, NullLogger.Instance);
        if (store != null)
        {
            // The provider definition, the directory entry naming it as SQLite, and the module
            // config are all written before the model is started. Together they give load-through
            // plus write-behind every 1 second.
            await ProviderDefinitions.GetCache(conn, ProviderType.Persistence).AddOrUpdateAsync("Store", $"{{\"connectionString\":\"Data Source={store}\"}}");
            await ProviderDirectory.GetCache(conn).AddOrUpdateAsync(Constants.PersistenceProviderDirectoryKey, [new ProviderDirectoryItem { Name = "Store", Type = "SQLite" }]);
            await ModuleConfigs.GetCache(conn).AddOrUpdateAsync("Thermostat",
                new ModuleConfig { PersistenceProviderName = "Store", BackingStorePolicy = BackingStorePolicy.LoadThrough | BackingStorePolicy.WriteBehind, WriteBehindIntervalSecs = 1 });
        }
        await DeploymentManager.StartRulesEngineModel(conn, "Thermostat", false, NullLogger.Instance);

        // The grid starts this worker from its preinstalled folder, with the startup parameters Aldator.Modules.DigitalTwin.RulesEngine.Client deployed.
        string igName = Constants.CreateModuleIGName("Thermostat");
        StateServer.InvocationGridRecord ig;
        // The record is read under the grid's Sync lock because the server's dictionary is shared
        // with its own threads.
        lock (server.Grid.Sync) ig = server.Grid.InvocationGrids[igName.ToInvocationGridId()];
        // The recorded code location is this Startup's namespace, so this is the Startup to run.
        Assert.Equal(typeof(Startup).Namespace, ig.CodeLocation);
        // A small service provider holds what Startup is given here: the shared connection, a
        // MetricsManager on it, an empty configuration, logging, an HTTP client and ModulePackage.
        var services = new ServiceCollection().AddHttpClient().AddSingleton(conn).AddSingleton(new MetricsManager(conn))
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build()).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        // Configure gets exactly the startup parameters and invocation-grid name that
        // StartRulesEngineModel recorded.
        new Startup(services.GetRequiredService<ModulePackage>()).Configure(conn, NullLogger.Instance, ig.StartupParameters, igName);
        return conn;
    }

    /// <summary>
    /// Uses RuleBasedModuleSerialization so the bytes the worker stored decode as a
    /// RuleBasedDigitalTwinModel.
    /// </summary>
    private static async Task<RuleBasedDigitalTwinModel> ReadTwinAsync(GridConnection conn, string id) =>
        (await new CacheBuilder<string, RuleBasedDigitalTwinModel>("Thermostat", conn)
            .SetSerialization(RuleBasedModuleSerialization.Serialize, RuleBasedModuleSerialization.Deserialize<RuleBasedDigitalTwinModel>).Build()
            .ReadAsync(id)).Value;

    /// <summary>
    /// Builds a message with one Number property, Temp, whose value is passed as a string.
    /// </summary>
    private static byte[] Message(string temp) => Encoding.UTF8.GetBytes("{\"Properties\":{\"Temp\":{\"Type\":\"Number\",\"Value\":\"" + temp + "\"}}}");

    [Fact]
    public async Task ARuleModelDeployedBy009RunsInItsWorkerAndMessagesSentThroughTheTwinClientChangeTheTwins()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var conn = await DeployThermostatAsync(server);

        var endpoint = new DigitalTwinModelEndpoint(conn, "Thermostat");
        Assert.Equal(CreateResult.Created, await endpoint.CreateTwinAsync("t1", new { Temperature = 22.5, Alarm = false }));
        // Both messages go in one send. The twin ends at the last reading, 31.5, which is above
        // 30, so the alarm rule sets Alarm.
        await endpoint.SendAsync("t1", [Message("25"), Message("31.5")]);

        var twin = await ReadTwinAsync(conn, "t1");
        // InvariantCulture makes "31.5" parse the same way under any machine locale.
        Assert.Equal(31.5, double.Parse(twin.InstanceProperties["Temperature"].Value, System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal("True", twin.InstanceProperties["Alarm"].Value);
    }

    [Fact]
    public async Task TheCsvLoaderCreatesTheTwinsOfAFileInTheDeployedModelsWorker()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var conn = await DeployThermostatAsync(server);
        // A GUID in the name gives each run its own CSV file.
        var path = Path.Combine(Path.GetTempPath(), $"twins-{Guid.NewGuid()}.csv");
        // Without a Temperature column the twins start from its initial value, which the model's rules read and assign.
        File.WriteAllLines(path, ["Id,Alarm", "t1,false", "t2,true"]);
        try
        {
            // The loader's Main runs in this process with the connection string, model name and
            // file path, and must return 0.
            Assert.Equal(0, await Streaming.DigitalTwin.LoadTwinsFromFile.Program.Main([conn.ConnectionString, "Thermostat", path]));
        }
        finally
        {
            File.Delete(path);
        }

        // t1 had no Temperature column, so it keeps the model's initial value "20". t2's alarm
        // comes from the file.
        Assert.Equal("20", (await ReadTwinAsync(conn, "t1")).InstanceProperties["Temperature"].Value);
        Assert.Equal("True", (await ReadTwinAsync(conn, "t2")).InstanceProperties["Alarm"].Value);
        // Sending 31.5 to a twin the CSV created raises its alarm, so CSV twins run the model's
        // rules too.
        await new DigitalTwinModelEndpoint(conn, "Thermostat").SendAsync("t1", [Message("31.5")]);
        Assert.Equal("True", (await ReadTwinAsync(conn, "t1")).InstanceProperties["Alarm"].Value);
    }

    [Fact]
    public async Task ATwinWrittenBehindToSqliteIsLoadedBackByTheWorkerAfterItLeftTheGrid()
    {
        var store = Path.Combine(Path.GetTempPath(), $"twins-{Guid.NewGuid()}.db");
        try
        {
            // Disposing this first server ends its grid, so the second server starts with no twins
            // in memory.
            using (var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper")))
            {
                var conn = await DeployThermostatAsync(server, store);
                await new DigitalTwinModelEndpoint(conn, "Thermostat").SendAsync("t1", [Message("31.5")]);
                // Polls at most 50 times, 100 ms apart (about 5 seconds), until write-behind has
                // put a row in AldatorModuleInstances. A Busy error is swallowed and retried; any
                // other SQLite error fails the test.
                using var db = new System.Data.SQLite.SQLiteConnection($"Data Source={store}");
                // The worker may hold the file while it writes: a busy read is tried again.
                for (int i = 0; i < 50; i++)
                {
                    try { if (db.ExecuteScalar<int>("SELECT COUNT(*) FROM AldatorModuleInstances") > 0) break; }
                    catch (System.Data.SQLite.SQLiteException e) when (e.ResultCode == System.Data.SQLite.SQLiteErrorCode.Busy) { }
                    await Task.Delay(100);
                }
            }

            // A new grid holds no twin: the message loads t1 from its row, whose alarm a reading of 25 would not raise,
            // with the reading its spike detection kept.
            using var next = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
            // The same store file is given, so the new worker loads through from the rows the
            // first grid wrote.
            var nextConn = await DeployThermostatAsync(next, store);
            await new DigitalTwinModelEndpoint(nextConn, "Thermostat").SendAsync("t1", [Message("25")]);
            var twin = await ReadTwinAsync(nextConn, "t1");
            Assert.Equal("25", twin.InstanceProperties["Temperature"].Value);
            // A reading of 25 does not raise the alarm, so True can only come from the loaded row.
            // The data points hold 31.5 from before and then 25.
            Assert.Equal("True", twin.InstanceProperties["Alarm"].Value);
            Assert.Equal([31.5f, 25f], twin.AnomalyDetectionDataPoints["Temperature"].Items.Select(p => p.Data));
        }
        finally
        {
            // Clearing the pools releases pooled connections that could still hold the file open,
            // so File.Delete can remove it.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            File.Delete(store);
        }
    }
}

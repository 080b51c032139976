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
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.DigitalTwin.RulesEngine.IgHost.Tests;

public class RulesEngineWorkerTests
{
    /// <summary>Deploys the Thermostat model with 009 and starts its worker as the grid does: the startup with the parameters 009 deployed.</summary>
    private static async Task<GridConnection> DeployThermostatAsync(StateServer.Server server)
    {
        var conn = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{server.Port}");
        RulesEngineEnvironmentStatics.RulesEngineModelDefinition = null;

        using var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry("ModelDefinition-Thermostat.json").Open()))
        {
            writer.Write(ThermostatModel.Json);
        }
        await DeploymentManager.AddRulesBasedModelToCacheAsync(zip.ToArray(), "Thermostat", conn, NullLogger.Instance);
        await DeploymentManager.StartRulesEngineModel(conn, "Thermostat", false, NullLogger.Instance);

        // The grid starts this worker from its preinstalled folder, with the startup parameters 009 deployed.
        string igName = Constants.CreateModuleIGName("Thermostat");
        StateServer.InvocationGridRecord ig;
        lock (server.Grid.Sync) ig = server.Grid.InvocationGrids[igName.ToInvocationGridId()];
        Assert.Equal(typeof(Startup).Namespace, ig.CodeLocation);
        var services = new ServiceCollection().AddHttpClient().AddSingleton(conn).AddSingleton(new MetricsManager(conn))
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build()).AddLogging().AddSingleton<ModulePackage>().BuildServiceProvider();
        new Startup(services.GetRequiredService<ModulePackage>()).Configure(conn, NullLogger.Instance, ig.StartupParameters, igName);
        return conn;
    }

    private static async Task<RuleBasedDigitalTwinModel> ReadTwinAsync(GridConnection conn, string id) =>
        (await new CacheBuilder<string, RuleBasedDigitalTwinModel>("Thermostat", conn)
            .SetSerialization(RuleBasedModuleSerialization.Serialize, RuleBasedModuleSerialization.Deserialize<RuleBasedDigitalTwinModel>).Build()
            .ReadAsync(id)).Value;

    [Fact]
    public async Task ARuleModelDeployedBy009RunsInItsWorkerAndMessagesSentThroughTheTwinClientChangeTheTwins()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var conn = await DeployThermostatAsync(server);

        var endpoint = new DigitalTwinModelEndpoint(conn, "Thermostat");
        Assert.Equal(CreateResult.Created, await endpoint.CreateTwinAsync("t1", new { Temperature = 22.5, Alarm = false }));
        byte[] Message(string temp) => Encoding.UTF8.GetBytes("{\"Properties\":{\"Temp\":{\"Type\":\"Number\",\"Value\":\"" + temp + "\"}}}");
        await endpoint.SendAsync("t1", [Message("25"), Message("31.5")]);

        var twin = await ReadTwinAsync(conn, "t1");
        Assert.Equal(31.5, double.Parse(twin.InstanceProperties["Temperature"].Value, System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal("True", twin.InstanceProperties["Alarm"].Value);
    }

    [Fact]
    public async Task TheCsvLoaderCreatesTheTwinsOfAFileInTheDeployedModelsWorker()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var conn = await DeployThermostatAsync(server);
        var path = Path.Combine(Path.GetTempPath(), $"twins-{Guid.NewGuid()}.csv");
        File.WriteAllLines(path, ["Id,Temperature,Alarm", "t1,21.5,false", "t2,35,true"]);
        try
        {
            Assert.Equal(0, await Streaming.DigitalTwin.LoadTwinsFromFile.Program.Main([conn.ConnectionString, "Thermostat", path]));
        }
        finally
        {
            File.Delete(path);
        }

        Assert.Equal("21.5", (await ReadTwinAsync(conn, "t1")).InstanceProperties["Temperature"].Value);
        Assert.Equal("True", (await ReadTwinAsync(conn, "t2")).InstanceProperties["Alarm"].Value);
    }
}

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
    [Fact]
    public async Task ARuleModelDeployedBy009RunsInItsWorkerAndMessagesSentThroughTheTwinClientChangeTheTwins()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var conn = GridConnection.Connect($"bootstrapGateways=127.0.0.1:{server.Port}");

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

        var endpoint = new DigitalTwinModelEndpoint(conn, "Thermostat");
        Assert.Equal(CreateResult.Created, await endpoint.CreateTwinAsync("t1", new { Temperature = 22.5, Alarm = false }));
        byte[] Message(string temp) => Encoding.UTF8.GetBytes("{\"Properties\":{\"Temp\":{\"Type\":\"Number\",\"Value\":\"" + temp + "\"}}}");
        await endpoint.SendAsync("t1", [Message("25"), Message("31.5")]);

        var twins = new CacheBuilder<string, RuleBasedDigitalTwinModel>("Thermostat", conn)
            .SetSerialization(RuleBasedModuleSerialization.Serialize, RuleBasedModuleSerialization.Deserialize<RuleBasedDigitalTwinModel>).Build();
        var twin = (await twins.ReadAsync("t1")).Value;
        Assert.Equal(31.5, double.Parse(twin.InstanceProperties["Temperature"].Value, System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal("True", twin.InstanceProperties["Alarm"].Value);
    }
}

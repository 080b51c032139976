/*
 * Tests DeploymentManager on the Thermostat model: model validation, which reports each broken
 * rule by name, and deployment of a zipped model into the grid. After deployment, a
 * RuleBasedDigitalTwinModel reads that definition during Init. The assembly attribute turns off
 * parallel runs for every test in the assembly. This keeps tests that set the process-wide
 * RulesEngineEnvironmentStatics from overlapping.
 */
using System.IO.Compression;
using System.Text;
using Aldator.Client;
using Aldator.Modules.DigitalTwin.RulesEngine.Client;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Aldator.Modules.DigitalTwin.RulesEngine.Tests;

public class DeploymentTests
{
    [Fact]
    public void ValidModelHasNoValidationErrors()
    {
        var (model, errors) = DeploymentManager.DeserializeAndValidateModel(ThermostatModel.Json);

        Assert.Empty(errors);
        Assert.Equal(3, model.MessageRules.Count);
    }

    [Fact]
    public void InvalidRulesAreReportedWithTheParsersErrors()
    {
        // Two faults are introduced. Rule "Store" assigns to Humidity, which is not an instance
        // property, and rule "TooHot" loses its THEN. Each fault must yield exactly one error
        // tagged with its rule's name.
        var json = ThermostatModel.Json
            .Replace("DO Temperature = Incoming.Temp", "DO Humidity = Incoming.Temp")
            .Replace("IF Temperature > 30 AND Alarm = false THEN", "IF Temperature > 30 AND Alarm = false");

        var (_, errors) = DeploymentManager.DeserializeAndValidateModel(json);

        Assert.Equal(2, errors.Count);
        var unknownProperty = errors.Single(e => e.RuleName == "Store");
        Assert.Equal("Use a valid instance property name.", unknownProperty.ErrorMessage);
        Assert.Equal(3, unknownProperty.Position);
        Assert.Contains("THEN", errors.Single(e => e.RuleName == "TooHot").ErrorMessage);
    }

    [Fact]
    public async Task DeployedModelIsWhatTheTwinsOfTheGridLoad()
    {
        using var server = StateServer.Server.Start(0);
        var connectionString = $"bootstrapGateways=127.0.0.1:{server.Port}";
        var conn = GridConnection.Connect(connectionString);

        // Deployment reports the model's algorithms and whether it has simulation rules;
        // Thermostat has neither.
        var (algorithms, hasSimulationRules) = await DeploymentManager.AddRulesBasedModelToCacheAsync(
            Zip("ModelDefinition-Thermostat.json", ThermostatModel.Json), "Thermostat", conn, NullLogger.Instance);
        Assert.Empty(algorithms);
        Assert.False(hasSimulationRules);

        // The environment is saved here and restored in finally, because these statics outlive the
        // test and other tests read them.
        var environment = RulesEngineEnvironmentStatics.HostEnvironment;
        try
        {
            // As in the rules-engine worker: the twin reads its model definition from the grid.
            RulesEngineEnvironmentStatics.HostEnvironment = RulesEngineHostEnvironment.AldatorClientInvocationGrid;
            // These settings reproduce the worker's environment. With the definition cleared, Init
            // has to fetch the model from the grid using the connection string and model name.
            RulesEngineEnvironmentStatics.ConnectionStringToCache = connectionString;
            RulesEngineEnvironmentStatics.ModelName = "Thermostat";
            RulesEngineEnvironmentStatics.RulesEngineModelDefinition = null;

            var twin = new RuleBasedDigitalTwinModel();
            twin.Init("t1", "Thermostat");

            // Rule index 1 being TooHot and a starting Temperature of "20" show the twin got the
            // deployed definition.
            Assert.Equal("TooHot", twin.ModelDefinition.MessageRules[1].Name);
            Assert.Equal("20", twin.InstanceProperties["Temperature"].Value);
        }
        finally
        {
            RulesEngineEnvironmentStatics.HostEnvironment = environment;
            RulesEngineEnvironmentStatics.RulesEngineModelDefinition = null;
        }

        // Removes the model's definition from the grid once the test is done.
        await DeploymentManager.RemoveRuleBasedModuleFromDefinitionAsync("Thermostat", conn);
    }

    /// <summary>
    /// Writes one UTF-8 entry into an in-memory zip. leaveOpen keeps the stream open after the
    /// archive is disposed, and the archive is closed before ToArray so the bytes form a complete
    /// zip.
    /// </summary>
    private static byte[] Zip(string entryName, string content)
    {
        using var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry(entryName).Open(), Encoding.UTF8))
        {
            writer.Write(content);
        }

        return stream.ToArray();
    }
}

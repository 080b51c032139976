/*
 * Tests the twin service end to end on a GridFixture. The first test uploads a model zip with CSV
 * instances and a machine-learning algorithm, runs the rules-engine worker in this process, and
 * sends a message that changes a twin's state. It also checks schema, statistics, merged log
 * history, instance removal and model deletion. The second embeds two algorithms in the model zip,
 * syncs them into the database, and checks that settings changes and the retraining invocation
 * grid survive a redeploy. The third checks the errors for a bad rule, an unknown model and an
 * unknown user.
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Tests;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.ServiceLayer.ContinuousMachineLearning;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.ModuleInstance;
using Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats;
using Aldator.Modules.WebService.ServiceLayer.ModuleSchema;
using Aldator.Modules.WebService.ServiceLayer.Twin;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class TwinServiceTests
{
    /// <summary>
    /// Builds a zip in memory with a single ModelDefinition entry for the model. The archive is
    /// opened with leaveOpen so that disposing it writes the zip's directory without closing the
    /// stream, and ToArray can read the finished bytes afterwards.
    /// </summary>
    internal static ResourceFile ModelZip(string json, string model = "Thermostat")
    {
        using var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry("ModelDefinition-" + model + ".json").Open()))
            writer.Write(json);
        return new ResourceFile { Filename = model + ".zip", FileContents = zip.ToArray(), ResourceFileType = ResourceFileType.Twin };
    }

    [Fact]
    public async Task An_uploaded_model_is_deployed_with_its_instances_and_messages_change_the_twins_state()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        var twins = new TwinService(ctx, NullLogger<TwinService>.Instance);
        // Two instances, t1 at 21 and t2 at 22, both with Hot false.
        var csv = new ResourceFile { Filename = "t.csv", ResourceFileType = ResourceFileType.InstanceCsv,
            FileContents = Encoding.UTF8.GetBytes("Id,Temperature,Hot\nt1,21,false\nt2,22,false\n") };

        // The model predicts with an algorithm uploaded beside it: its metadata and trained algorithm, with retraining settings, as Aldator.Modules.WebService.Api keeps them.
        var model = JsonNode.Parse(ThermostatModel.Json)!;
        // The added Hot property is the target of the Predict rule, which sets it from the anomaly
        // prediction over the Readings collection; the next line maps Readings to the HeatDetector
        // algorithm.
        model["InstancePropertyDefinitions"]!.AsArray().Add(new JsonObject { ["Name"] = "Hot", ["Type"] = "Boolean" });
        model["MessageRules"]!.AsArray().Add(new JsonObject { ["Name"] = "Predict", ["Text"] = "DO Hot = GET_ANOMALY_PREDICTION(\"Readings\")" });
        model["DataCollectionAnomalyDetectionDefinitions"] = new JsonArray(new JsonObject { ["DataCollectionName"] = "Readings", ["MachineLearningAlgorithmReferenceName"] = "HeatDetector" });
        // This identifier is checked against the module configuration after deployment.
        model["AzureDigitalTwinModelName"] = "dtmi:example:Thermostat;1";
        using var algorithm = new MemoryStream();
        // The algorithm zip holds two entries: HeatDetector.json with the algorithm's metadata and
        // column mappings, and HeatDetector.zip with the trained model bytes.
        using (var archive = new ZipArchive(algorithm, ZipArchiveMode.Create, true))
        {
            using (var writer = new StreamWriter(archive.CreateEntry("HeatDetector.json").Open()))
                writer.Write(JsonSerializer.Serialize(new MachineLearningTrainedAlgorithmInfo { ReferenceName = "HeatDetector", AlgorithmType = BinaryClassificationAlgorithm.FastTree, ColumnMappings = ContinuousMachineLearningTests.Mappings }));
            using var entry = archive.CreateEntry("HeatDetector.zip").Open();
            entry.Write(await ContinuousMachineLearningTests.TrainAsync());
        }
        // The retraining settings travel as the resource file's parameters, serialized as
        // camel-case JSON.
        var ml = new ResourceFile { Filename = "HeatDetector.zip", ResourceFileType = ResourceFileType.MachineLearningAlgorithm, FileContents = algorithm.ToArray(),
            Parameters = CamelCaseJsonSerialization.Serialize(new MachineLearningAlgorithmRetrainingSettings { DigitalTwinModelName = "Thermostat", AlgorithmReferenceName = "HeatDetector" }) };

        // The worker is started before the model is added, so it is already polling when
        // deployment creates the model's invocation grid. It is awaited right after the add.
        var worker = f.RunRulesEngineWorkerWhenDeployedAsync("Thermostat");
        await twins.AddNewTwinModel(GridFixture.User, f.Key, new TwinDetails { ModelName = "Thermostat", Status = ModuleStatus.Added },
            ModelZip(model.ToJsonString()), csv, ml, "", "", 0, 0);
        await worker;
        // The module host's Azure Digital Twins provider takes the model id from the module configuration.
        Assert.Equal("dtmi:example:Thermostat;1", (await ModuleConfigs.GetCache(f.Grid).ReadAsync("Thermostat")).Value.AzureDigitalTwinModelIdentifier);

        // The single model reaches Deployed status.
        Assert.Equal(ModuleStatus.Deployed, Assert.Single(twins.GetTwinModelDetails(GridFixture.User, f.Key)).Status);
        var instances = new ModuleInstanceServiceFactory(ctx).GetService("Thermostat");
        // The two keys come from the CSV rows.
        Assert.Equal(new[] { "t1", "t2" }, await instances.GetKeysAsync(GridFixture.User, f.Key));

        // A message, as the messaging web service (Aldator.Modules.WebService.Messaging.Api) posts it, changes the twin.
        await new MessageSender(f.Grid).SendToDigitalTwinModelAsync("Thermostat", "t1", null,
            [Encoding.UTF8.GetBytes("{\"Properties\":{\"Temp\":{\"Type\":\"Number\",\"Value\":\"31.5\"}}}")], 0);
        // The stored module is read as a Newtonsoft JToken so its fields can be indexed by name.
        var t1 = (Newtonsoft.Json.Linq.JToken)(await instances.GetAsync(GridFixture.User, f.Key, "t1")).Module!;
        Assert.Equal(31.5, (double)t1["Temperature"]!);
        Assert.True((bool)t1["Hot"]!);

        var fields = await new ModuleSchemaService(ctx).GetPropertiesAsync(GridFixture.User, f.Key, "Thermostat");
        Assert.Contains("Temperature", fields.Keys);
        var stats = await new ModuleOrConnectionStatsService(ctx).GetModuleStatisticsAsync(GridFixture.User, f.Key, "Thermostat");
        // The instance count is 2, for t1 and t2.
        Assert.Equal(2, stats!.InstanceCount);

        // An alert the model's host leaves for the model shows in the model's messages, after the service's own.
        var alert = new MemoryStream();
        AlertMessageHelper.Serialize(alert, new AlertMessage { Severity = UIAlertSeverity.Warning, Text = "Too hot" });
        // The alert is stored in the log messages namespace under the model's name.
        await new Aldator.Client.CacheBuilder<string, byte[]>(Constants.LogMessagesNamespace, f.Grid).Build().AddOrUpdateAsync("Thermostat", alert.ToArray());
        var logger = new GridLogger(ctx, NullLogger<GridLogger>.Instance);
        logger.LogInformation(GridFixture.User, f.Key, "Thermostat deployed", "Thermostat");
        var log = await logger.GetLogHistoryAsync(GridFixture.User, f.Key, null, "Thermostat");
        // The service's own entry comes first, then the alert; the alert's severity becomes the
        // string Warning.
        Assert.Equal(new[] { "Thermostat deployed", "Too hot" }, log.Select(m => m.Message));
        Assert.Equal("Warning", log.Last().Severity);
        // Asking without a model name returns nothing, because both entries belong to Thermostat.
        Assert.Empty(await logger.GetLogHistoryAsync(GridFixture.User, f.Key));
        // Clearing by model name empties that model's history.
        await logger.ClearLogHistoryAsync(GridFixture.User, f.Key, "Thermostat");
        Assert.Empty(await logger.GetLogHistoryAsync(GridFixture.User, f.Key, null, "Thermostat"));

        // RemoveAsync returns true for an existing key, and a later read returns null.
        Assert.True(await instances.RemoveAsync(GridFixture.User, f.Key, "t2"));
        Assert.Null(await instances.GetAsync(GridFixture.User, f.Key, "t2"));

        // Deleting with removeInstances true removes both the model details and the remaining
        // instance keys.
        await twins.DeleteTwin(GridFixture.User, f.Key, "Thermostat", removeInstances: true);
        Assert.Empty(twins.GetTwinModelDetails(GridFixture.User, f.Key));
        Assert.Empty(await instances.GetKeysAsync(GridFixture.User, f.Key));
    }

    [Fact]
    public async Task A_model_whose_algorithm_came_in_its_zip_is_redeployed_once_the_web_service_has_copied_the_algorithm()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        var twins = new TwinService(ctx, NullLogger<TwinService>.Instance);
        var model = JsonNode.Parse(ThermostatModel.Json)!;
        // Each name gets its own trained algorithm info and retraining settings inside the model
        // definition, and its own zip entry named Thermostat__<name>.zip.
        string[] names = ["HeatDetector", "ColdDetector"];
        model["MachineLearningTrainedAlgorithmInfos"] = JsonSerializer.SerializeToNode(names.Select(n => new MachineLearningTrainedAlgorithmInfo { ReferenceName = n, DigitalTwinModelName = "Thermostat", AlgorithmType = BinaryClassificationAlgorithm.FastTree, ColumnMappings = ContinuousMachineLearningTests.Mappings }));
        model["MachineLearningAlgorithmRetrainingSettings"] = JsonSerializer.SerializeToNode(names.Select(n => new MachineLearningAlgorithmRetrainingSettings { DigitalTwinModelName = "Thermostat", AlgorithmReferenceName = n, AlgorithmType = BinaryClassificationAlgorithm.FastTree }));
        // The model zip's bytes are copied into a writable stream so the archive can be reopened
        // in Update mode and the algorithm entries added.
        var zip = new MemoryStream();
        zip.Write(ModelZip(model.ToJsonString()).FileContents);
        var trained = await ContinuousMachineLearningTests.TrainAsync();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Update, true))
            foreach (var name in names)
                using (var entry = archive.CreateEntry("Thermostat__" + name + ".zip").Open())
                    entry.Write(trained);
        // Only the model zip is uploaded; there is no CSV and no separate algorithm file.
        await twins.AddNewTwinModel(GridFixture.User, f.Key, new TwinDetails { ModelName = "Thermostat", Status = ModuleStatus.Added },
            new ResourceFile { Filename = "Thermostat.zip", FileContents = zip.ToArray(), ResourceFileType = ResourceFileType.Twin }, null, null, "", "", 0, 0);

        // Reading or updating the algorithm's settings has Aldator.Modules.WebService.Api copy the grid's algorithm into the database; the model still redeploys with it.
        var settings = new ContinuousMachineLearningSettingsService(ctx, NullLogger<ContinuousMachineLearningSettingsService>.Instance);
        // The sync copies the algorithm entries from the grid into the database, so the settings
        // service can read them.
        await new DbSynchronizationManager(ctx, settings, NullLogger.Instance).SyncMlAlgorithmEntriesFromStoreToDb(GridFixture.User, f.Key);
        // Settings PUT since for each of its algorithms stay in force, and immediate retraining starts again, after a redeploy (as after a grid restart and resync).
        foreach (var (name, points) in names.Zip([3, 4]))
        {
            var put = await settings.GetAsync(GridFixture.User, f.Key, "Thermostat__" + name);
            put.AutoRetrainingLevel = RetrainingLevel.Immediate;
            put.MinimumNumberOfDataPointsForRetraining = points;
            Assert.True(await settings.UpdateAsync(GridFixture.User, f.Key, put));
        }
        // The retraining invocation grid is stopped before the redeploy; the last line's retrieval
        // throws unless the redeploy started it again.
        InvocationGridManager.StopIG(f.Grid, "__ML_Retraining_IgWorker");
        await twins.DeployTwin(GridFixture.User, f.Key, "Thermostat");
        // The redeployed configuration still lists HeatDetector.
        Assert.Contains("HeatDetector", (await ModuleConfigs.GetCache(f.Grid).ReadAsync("Thermostat")).Value.MachineLearningAlgorithms);
        // Each algorithm keeps the minimum number of data points set before the redeploy.
        Assert.Equal(3, (await settings.GetAsync(GridFixture.User, f.Key, "Thermostat__HeatDetector")).MinimumNumberOfDataPointsForRetraining);
        Assert.Equal(4, (await settings.GetAsync(GridFixture.User, f.Key, "Thermostat__ColdDetector")).MinimumNumberOfDataPointsForRetraining);
        InvocationGridManager.RetrieveInvocationGridObject(f.Grid, "__ML_Retraining_IgWorker".ToInvocationGridId());
    }

    [Fact]
    public async Task A_model_with_a_bad_rule_and_an_unknown_model_get_the_services_errors()
    {
        using var f = new GridFixture();
        using var ctx = f.NewContext();
        var twins = new TwinService(ctx, NullLogger<TwinService>.Instance);
        // The doubled = makes the rule unparsable.
        var bad = ThermostatModel.Json.Replace("DO Temperature = Incoming.Temp", "DO Temperature = = Incoming.Temp");

        var error = await Assert.ThrowsAsync<ApplicationException>(() => twins.AddNewTwinModel(GridFixture.User, f.Key,
            new TwinDetails { ModelName = "Thermostat", Status = ModuleStatus.Added }, ModelZip(bad), null, null, "", "", 0, 0));
        // The error message must contain "Store", and no model is left behind.
        Assert.Contains("Store", error.Message);
        Assert.Empty(twins.GetTwinModelDetails(GridFixture.User, f.Key));

        // An unknown model name throws KeyNotFoundException on both read and deploy.
        Assert.Throws<KeyNotFoundException>(() => twins.GetTwin(GridFixture.User, f.Key, "Nothing"));
        await Assert.ThrowsAsync<KeyNotFoundException>(() => twins.DeployTwin(GridFixture.User, f.Key, "Nothing"));
        // A user with no account in the database gets InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => twins.GetTwinModelDetails("stranger@example.test", f.Key));
    }
}

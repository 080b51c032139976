/*
 * Tests the continuous machine learning settings and data services, and the database sync, against
 * a grid that holds a small FastTree detector trained on the spot. TrainAsync writes a synthetic
 * CSV and runs a FastTree-only experiment. StoreTrainedAlgorithmAsync stores the result with its
 * retraining settings, which the single test needs before the settings exist. The test then edits
 * settings, adds and clears retraining data, and downloads and re-uploads the algorithm while a
 * recorder registered on the model's invocation grid captures reload requests. Finally it syncs
 * the grid's algorithms into a database module.
 */
using System.Globalization;
using System.IO.Compression;
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.MethodInvocation;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.WebService.ServiceLayer.ContinuousMachineLearning;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aldator.Modules.WebService.GridServices.Tests;

public class ContinuousMachineLearningTests : IDisposable
{
    private readonly TestDeployment _d = new();
    private readonly ContinuousMachineLearningSettingsService _settings;
    private readonly ContinuousMachineLearningDataService _data;
    /// <summary>
    /// The settings key for model Thermostat and algorithm HeatDetector, joined by a double
    /// underscore.
    /// </summary>
    private const string Key = "Thermostat__HeatDetector";

    public ContinuousMachineLearningTests()
    {
        _settings = new ContinuousMachineLearningSettingsService(_d.Context, NullLogger<ContinuousMachineLearningSettingsService>.Instance);
        _data = new ContinuousMachineLearningDataService(_d.Context, NullLogger<ContinuousMachineLearningDataService>.Instance);
    }

    public void Dispose() => _d.Dispose();

    /// <summary>
    /// Temperature sits at file column 0 with internal index 1; the Anomaly column at position 1
    /// has index -1.
    /// </summary>
    internal static readonly List<MachineLearningColumnMapping> Mappings = new()
    {
        new() { ColumnName = "Temperature", ColumnPositionInFile = 0, InternalIndex = 1 },
        new() { ColumnName = "Anomaly", ColumnPositionInFile = 1, InternalIndex = -1 },
    };

    /// <summary>Trains a small detector and stores it as a rule model's deployment does.</summary>
    private async Task StoreTrainedAlgorithmAsync()
    {
        // The info and the retraining settings name the same model and algorithm. They are stored
        // through the grid's connection string along with the trained bytes.
        var info = new MachineLearningTrainedAlgorithmInfo { ReferenceName = "HeatDetector", DigitalTwinModelName = "Thermostat", AlgorithmType = BinaryClassificationAlgorithm.FastTree, ColumnMappings = Mappings };
        var settings = new MachineLearningAlgorithmRetrainingSettings { DigitalTwinModelName = "Thermostat", AlgorithmReferenceName = "HeatDetector", AlgorithmType = BinaryClassificationAlgorithm.FastTree };
        await AnomalyDetectionManager.AddRuleBasedAlgorithmAndMetadataToStore("Thermostat", _d.Grid.ConnectionString, info, settings, await TrainAsync(), null);
    }

    /// <summary>A FastTree detector of Temperature: readings above 5 are anomalies.</summary>
    internal static async Task<byte[]> TrainAsync()
    {
        var lines = new List<string> { "Temperature,Anomaly" };
        // Every fourth row is an anomaly at 6 to 8 degrees, and the others read 1 to 3. For
        // example, i=0 gives "6,True", i=1 gives "2,False" and i=4 gives "7,True". That is 50
        // anomalies out of 200, with a gap between 3 and 6.
        for (int i = 0; i < 200; i++) lines.Add(string.Join(",", (i % 4 == 0 ? 6 + i % 3 : 1 + i % 3).ToString(CultureInfo.InvariantCulture), i % 4 == 0));
        // A GUID in the name keeps concurrent runs from sharing the file, and finally removes it
        // even if training throws.
        string path = Path.Combine(Path.GetTempPath(), $"training-{Guid.NewGuid()}.csv");
        File.WriteAllLines(path, lines);
        try
        {
            // Every available algorithm except FastTree is excluded, so FastTree is the only one
            // run.
            var exclude = BinaryClassificationAlgorithms.GetAvailableAlgorithms().Where(a => a != BinaryClassificationAlgorithm.FastTree).ToList();
            var results = await BinaryClassificationExperimentManager.RunManualExperiment("Readings", exclude, path, 60, 2, Mappings, (_, _) => { }, _ => { });
            // Results are keyed by the algorithm's name as a string.
            var model = results[nameof(BinaryClassificationAlgorithm.FastTree)].PredictionModel;
            return model.GetAlgorithmAsMemoryStream(model.Transformer).ToArray();
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>Stands for the model's worker: records the algorithms it is asked to reload.</summary>
    private sealed class ReloadRecorder : InvokeOnceHandler
    {
        /// <summary>
        /// Each Evaluate call adds its payload, decoded as UTF-8, and returns an empty result.
        /// </summary>
        public readonly List<string> Requests = new();
        public ReloadRecorder(GridConnection conn) : base(conn, NullLogger.Instance) { }
        public override byte[] Evaluate(byte[] param) { Requests.Add(Encoding.UTF8.GetString(param)); return Array.Empty<byte>(); }
        /// <summary>
        /// Merge keeps the first result.
        /// </summary>
        public override byte[] Merge(byte[] result1, byte[] result2) => result1;
    }

    [Fact]
    public async Task SettingsDataAndAlgorithmsThroughTheGrid()
    {
        // Storing the algorithm first creates the settings entry that GetAsync reads.
        await StoreTrainedAlgorithmAsync();

        var settings = await _settings.GetAsync(TestDeployment.User, _d.Key, Key);
        Assert.Equal(Key, Assert.Single(await _settings.GetKeysAsync(TestDeployment.User, _d.Key)));
        settings.AutoRetrainingLevel = RetrainingLevel.Immediate;
        settings.MinimumNumberOfDataPointsForRetraining = 5;
        Assert.True(await _settings.UpdateAsync(TestDeployment.User, _d.Key, settings));
        Assert.Equal(5, (await _settings.GetAsync(TestDeployment.User, _d.Key, Key)).MinimumNumberOfDataPointsForRetraining);
        // The update leaves the retraining worker's invocation grid in place; this retrieval
        // throws if it is missing.
        InvocationGridManager.RetrieveInvocationGridObject(_d.Grid, "__ML_Retraining_IgWorker".ToInvocationGridId());
        // A key with no stored algorithm throws KeyNotFoundException.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => _settings.GetAsync(TestDeployment.User, _d.Key, "Thermostat__None"));

        var reported = new RetrainingDataManager(_d.Grid.ConnectionString, null);
        await reported.AddDataAsync("Thermostat", "HeatDetector", new RetrainingData { Values = new[] { 7.5f }, IsAnomaly = true });
        await reported.AddDataAsync("Thermostat", "HeatDetector", new RetrainingData { Values = new[] { 2f }, IsAnomaly = false });
        Assert.Equal(2, await _data.GetNewTrainingDatapointsCountAsync(TestDeployment.User, _d.Key, "Thermostat", "HeatDetector"));
        string csv = await _data.GetNewTrainingDataAsCsvFileAsync(TestDeployment.User, _d.Key, "Thermostat", "HeatDetector");
        // The CSV has one more line than the two points added: 3 non-empty lines.
        Assert.Equal(3, csv.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        await _data.DeleteTrainingDataAsync(TestDeployment.User, _d.Key, "Thermostat", "HeatDetector");
        // After deletion the count of new points is 0.
        Assert.Equal(0, await _data.GetNewTrainingDatapointsCountAsync(TestDeployment.User, _d.Key, "Thermostat", "HeatDetector"));

        var download = new MemoryStream();
        (await _data.GetCurrentAlgorithmFromStoreAsync(TestDeployment.User, _d.Key, "Thermostat", "HeatDetector"))!.CopyTo(download);
        using (var zip = new ZipArchive(new MemoryStream(download.ToArray())))
        {
            // The download is a zip that holds the algorithm's JSON and its model zip, both named
            // after the reference name.
            Assert.Equal(new[] { "HeatDetector.json", "HeatDetector.zip" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
        }

        var worker = new ReloadRecorder(_d.Grid);
        // The recorder answers "Reload ML Algorithm" calls on the Thermostat module's invocation
        // grid.
        ServiceEvents.SetInvokeOnceHandler(Constants.CreateModuleIGName("Thermostat").ToInvocationGridId(), "Reload ML Algorithm", worker);
        await _data.UpdateAlgorithmToStoreAsync(TestDeployment.User, _d.Key, "Thermostat", "HeatDetector", new MemoryStream(download.ToArray()));
        // Uploading the algorithm sends exactly one reload request, and it carries the settings
        // key.
        Assert.Equal(Key, Assert.Single(worker.Requests));
        // An upload for an algorithm with no stored entry throws ArgumentNullException.
        await Assert.ThrowsAsync<ArgumentNullException>(() =>
            _data.UpdateAlgorithmToStoreAsync(TestDeployment.User, _d.Key, "Thermostat", "ColdDetector", new MemoryStream(download.ToArray())));

        // The database's copy of the model's algorithm follows the grid's.
        var module = new Aldator.Modules.WebService.DataLayer.EfClasses.Module { DeploymentId = 1, Name = "Thermostat" };
        // The database module starts with the downloaded bytes as its algorithm resource file.
        module.ResourceFiles.Add(new Aldator.Modules.WebService.DataLayer.EfClasses.ResourceFile { Filename = "HeatDetector.zip",
            ResourceFileType = Aldator.Modules.WebService.DataLayer.EfClasses.ResourceFileType.MachineLearningAlgorithm, FileContents = download.ToArray() });
        _d.Context.Modules.Add(module);
        await _d.Context.SaveChangesAsync();
        // Settings for an algorithm the grid lacks (a misnamed upload beside the model) are passed over.
        await AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(_d.Grid).AddOrUpdateAsync("Thermostat__ColdDetector", new MachineLearningAlgorithmRetrainingSettings { DigitalTwinModelName = "Thermostat", AlgorithmReferenceName = "ColdDetector" });
        // The sync runs with the database module in place and the extra ColdDetector settings in
        // the cache.
        await new DbSynchronizationManager(_d.Context, _settings, NullLogger.Instance).SyncMlAlgorithmEntriesFromStoreToDb(TestDeployment.User, _d.Key);
        // ColdDetector added no file, so the module still has one resource file, now carrying
        // HeatDetector and its retraining settings as Parameters.
        var copy = Assert.Single(module.ResourceFiles);
        Assert.Equal("HeatDetector", AnomalyDetectionManager.GetAlgorithmReferenceNameFromResourceFile(new MemoryStream(copy.FileContents)).referenceName);
        Assert.Equal("HeatDetector", CamelCaseJsonSerialization.Deserialize<MachineLearningAlgorithmRetrainingSettings>(copy.Parameters!).AlgorithmReferenceName);
    }
}

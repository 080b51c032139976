/*
 * Tests the ML retraining worker end to end on an in-process state server. A logistic regression
 * model is trained on generated CSV data and stored for two twin models: Thermostat is retrained
 * immediately, while Boiler only gathers data. Forty new data points are added for each, and a
 * recorder is registered for each model's invocation grid to catch reload requests. The test then
 * starts the worker through Startup.Configure and swaps its sync object for one that expires every
 * 200 ms. It checks that only Thermostat's algorithm is retrained, that its reload is requested
 * once, and that Boiler is never asked.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Client.MethodInvocation;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.MLRetraining.IgHost;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Aldator.Modules.MLRetraining.Tests;

public class RetrainingWorkerTests
{
    /// <summary>
    /// Temperature and Pressure are the first two CSV columns, with internal indexes 1 and 2;
    /// Anomaly, the third column holding True/False, has index -1.
    /// </summary>
    private static readonly List<MachineLearningColumnMapping> Mappings = new()
    {
        new MachineLearningColumnMapping { ColumnName = "Temperature", ColumnPositionInFile = 0, InternalIndex = 1 },
        new MachineLearningColumnMapping { ColumnName = "Pressure", ColumnPositionInFile = 1, InternalIndex = 2 },
        new MachineLearningColumnMapping { ColumnName = "Anomaly", ColumnPositionInFile = 2, InternalIndex = -1 },
    };

    /// <summary>Stands in for the model's worker: keeps the reload requests it is sent.</summary>
    private sealed class ReloadRecorder(GridConnection conn) : InvokeOnceHandler(conn, NullLogger.Instance)
    {
        public ConcurrentQueue<string> Requests { get; } = new();
        /// <summary>
        /// Records each request's parameter bytes as UTF-8 text and answers with an empty result;
        /// Merge also returns empty, since the test reads only Requests.
        /// </summary>
        public override byte[] Evaluate(byte[] paramBytes) { Requests.Enqueue(Encoding.UTF8.GetString(paramBytes)); return Array.Empty<byte>(); }
        public override byte[] Merge(byte[] result1Bytes, byte[] result2Bytes) => Array.Empty<byte>();
    }

    private static async Task<byte[]> TrainAsync()
    {
        // A fixed seed makes the generated training data the same on every run.
        var random = new Random(7);
        var lines = new List<string> { "Temperature,Pressure,Anomaly" };
        for (var i = 0; i < 200; i++)
        {
            // Every fourth row is an anomaly, with temperature in [6, 9); the others fall in [1,
            // 4). Pressure is noise in [0, 2), and the label is written as True or False.
            var anomaly = i % 4 == 0;
            var temperature = anomaly ? 6 + random.NextDouble() * 3 : 1 + random.NextDouble() * 3;
            lines.Add(string.Join(",", temperature.ToString(CultureInfo.InvariantCulture), (random.NextDouble() * 2).ToString(CultureInfo.InvariantCulture), anomaly));
        }
        var path = Path.Combine(Path.GetTempPath(), $"training-{Guid.NewGuid()}.csv");
        File.WriteAllLines(path, lines);
        try
        {
            // All algorithms except LbfgsLogisticRegression go into the list, and the result is
            // then read under LbfgsLogisticRegression's name.
            var others = BinaryClassificationAlgorithms.GetAvailableAlgorithms().Where(a => a != BinaryClassificationAlgorithm.LbfgsLogisticRegression).ToList();
            var results = await BinaryClassificationExperimentManager.RunManualExperiment("Readings", others, path, 60, 3, Mappings, (_, _) => { }, _ => { });
            var result = results[nameof(BinaryClassificationAlgorithm.LbfgsLogisticRegression)];
            return result.PredictionModel.GetAlgorithmAsMemoryStream(result.PredictionModel.Transformer).ToArray();
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public async Task WhenItsTimerExpiresTheWorkerRetrainsAlgorithmsWithEnoughNewDataAndAsksTheModelToReloadThem()
    {
        using var server = StateServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "no-bootstrapper"));
        var connectionString = $"bootstrapGateways=127.0.0.1:{server.Port}";
        var conn = GridConnection.Connect(connectionString);

        var info = new MachineLearningTrainedAlgorithmInfo
        {
            ReferenceName = "HeatDetector", DigitalTwinModelName = "Thermostat",
            AlgorithmType = BinaryClassificationAlgorithm.LbfgsLogisticRegression, ColumnMappings = Mappings,
        };
        // Both settings require at least 20 new points and set the last update one day back, so
        // the points added below come after it.
        MachineLearningAlgorithmRetrainingSettings Settings(string model, string algorithm, RetrainingLevel level) => new()
        {
            DigitalTwinModelName = model, AlgorithmReferenceName = algorithm, AlgorithmType = BinaryClassificationAlgorithm.LbfgsLogisticRegression,
            AutoRetrainingLevel = level, MinimumNumberOfDataPointsForRetraining = 20, TimeOfLastUpdate = DateTimeOffset.UtcNow.AddDays(-1),
        };
        byte[] trained = await TrainAsync();
        await AnomalyDetectionManager.AddRuleBasedAlgorithmAndMetadataToStore("Thermostat", connectionString, info, Settings("Thermostat", "HeatDetector", RetrainingLevel.Immediate), trained, null);
        (info.ReferenceName, info.DigitalTwinModelName) = ("Gatherer", "Boiler");
        await AnomalyDetectionManager.AddRuleBasedAlgorithmAndMetadataToStore("Boiler", connectionString, info, Settings("Boiler", "Gatherer", RetrainingLevel.GatherDataOnly), trained, null);

        // New data reported by the twins since the last training.
        var data = new RetrainingDataManager(connectionString, NullLogger.Instance);
        for (var i = 0; i < 40; i++)
        {
            // The points alternate between 8 marked anomalous and 2 marked normal, 20 of each; the
            // 40 points per model exceed the minimum of 20.
            var point = new RetrainingData { Values = [i % 2 == 0 ? 8f : 2f, 1f], IsAnomaly = i % 2 == 0 };
            await data.AddDataAsync("Thermostat", "HeatDetector", point);
            await data.AddDataAsync("Boiler", "Gatherer", point);
        }

        var recorder = new ReloadRecorder(conn);
        // Each recorder takes the "Reload ML Algorithm" calls addressed to one module's invocation
        // grid id.
        ServiceEvents.SetInvokeOnceHandler(Constants.CreateModuleIGName("Thermostat").ToInvocationGridId(), "Reload ML Algorithm", recorder);
        var boiler = new ReloadRecorder(conn);
        ServiceEvents.SetInvokeOnceHandler(Constants.CreateModuleIGName("Boiler").ToInvocationGridId(), "Reload ML Algorithm", boiler);

        new Startup().Configure(conn, NullLogger.Instance, Array.Empty<byte>(), "__ML_Retraining_IgWorker");

        // The worker keeps its timer object with a one-minute timeout; here it is made to expire at once.
        var sync = new CacheBuilder<Guid, string>(Constants.MachineLearningRetrainingSyncObjectNamespace, conn).Build();
        var policy = sync.GetPolicyBuilder();
        policy.Timeout = TimeSpan.FromMilliseconds(200);
        policy.TimeoutType = TimeoutType.Absolute;
        // First waits until the worker has created its sync object, so the replacement below
        // cannot be overwritten by that creation.
        Assert.True(await Eventually(async () => (await sync.ReadAsync(Guid.Parse("10fac005-f878-47b7-a538-d83484dd424f"))).Result == ServerResult.Retrieved));
        await sync.RemoveAsync(Guid.Parse("10fac005-f878-47b7-a538-d83484dd424f"));
        // Re-adds the object under the same key with an absolute 200 ms timeout, so its expiry
        // triggers the worker's check within moments.
        await sync.AddAsync(Guid.Parse("10fac005-f878-47b7-a538-d83484dd424f"), "MLRetrainingSyncObject", policy.Build());

        Assert.True(await Eventually(() => Task.FromResult(!recorder.Requests.IsEmpty)));
        // The request names the algorithm as model and reference name joined by two underscores.
        Assert.Equal("Thermostat__HeatDetector", recorder.Requests.First());
        var stored = await AnomalyDetectionManager.GetAlgoContentCache(conn).ReadAsync("Thermostat__HeatDetector");
        // The stored content differs from the original training output, so the algorithm was
        // retrained and saved.
        Assert.NotEqual(trained, stored.Value);

        // The timer expires again every 200 ms: without new data nothing is retrained, and the other model is asked nothing.
        await Task.Delay(2000);
        // Only the first expiry found new data, so the later expiries over these 2 seconds add no
        // request; Boiler's GatherDataOnly setting means it is never asked to reload.
        Assert.Single(recorder.Requests);
        Assert.Empty(boiler.Requests);
    }

    /// <summary>
    /// Polls every 100 ms for up to 60 seconds and returns false at the deadline without a final
    /// check.
    /// </summary>
    private static async Task<bool> Eventually(Func<Task<bool>> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(60);
        while (DateTime.UtcNow < deadline)
        {
            if (await condition()) return true;
            await Task.Delay(100);
        }
        return false;
    }
}

/*
 * Tests the machine learning anomaly detection pieces. One test checks that training CSV numbers
 * are read the same under a culture that uses a comma as the decimal mark. The other trains
 * classifiers on generated data and checks the accuracy of SymbolicSgdLogisticRegression. It
 * stores that model in an in-process grid the way a rule model's deployment does, loads it through
 * AnomalyDetectionManager, and checks that hot readings are classified as anomalies and cool ones
 * are not.
 */
using System.Globalization;
using Aldator.Modules.Common;
using Xunit;

namespace Aldator.Modules.MachineLearning.Tests;

public class AnomalyDetectionTests
{
    private static readonly List<MachineLearningColumnMapping> Mappings = new()
    {
        new MachineLearningColumnMapping { ColumnName = "Temperature", ColumnPositionInFile = 0, InternalIndex = 1 },
        new MachineLearningColumnMapping { ColumnName = "Pressure", ColumnPositionInFile = 1, InternalIndex = 2 },
        new MachineLearningColumnMapping { ColumnName = "Anomaly", ColumnPositionInFile = 2, InternalIndex = -1 },
    };

    /// <summary>Normal readings are cool, anomalies hot; pressure is noise.</summary>
    private static string WriteTrainingFile()
    {
        var random = new Random(7);
        var lines = new List<string> { "Temperature,Pressure,Anomaly" };
        for (var i = 0; i < 400; i++)
        {
            var anomaly = i % 4 == 0;
            // Anomalous temperatures fall in [6, 9) and normal ones in [1, 4), so temperature
            // alone separates the classes.
            var temperature = anomaly ? 6 + random.NextDouble() * 3 : 1 + random.NextDouble() * 3;
            var pressure = random.NextDouble() * 2;
            // Invariant culture writes dot decimals whatever the current culture, matching what
            // the reader is expected to parse.
            lines.Add(string.Join(",", temperature.ToString(CultureInfo.InvariantCulture), pressure.ToString(CultureInfo.InvariantCulture), anomaly));
        }

        var path = Path.Combine(Path.GetTempPath(), $"training-{Guid.NewGuid()}.csv");
        File.WriteAllLines(path, lines);
        return path;
    }

    [Fact]
    public void TrainingData_IsReadAlikeUnderACommaDecimalCulture()
    {
        var path = Path.Combine(Path.GetTempPath(), $"training-{Guid.NewGuid()}.csv");
        File.WriteAllLines(path, new[] { "Temperature,Pressure,Anomaly", "2.5,1.25,False" });
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // Under de-DE the decimal mark is a comma, so a culture-dependent parse would not read
            // "2.5" as 2.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var point = (BinaryClassificationData2)Assert.Single(BinaryClassificationData.GetDataPointsFromCsv(path, 3, Mappings));
            // Prop1 holds the Temperature column, which has internal index 1.
            Assert.Equal(2.5f, point.Prop1);
        }
        finally
        {
            // The original culture is restored even when an assertion fails, so later tests are
            // not affected.
            CultureInfo.CurrentCulture = culture;
            File.Delete(path);
        }
    }

    [Fact]
    public async Task TrainedAlgorithmIsSavedLoadedAndDetectsAnomalies()
    {
        var path = WriteTrainingFile();
        var errors = new List<string>();
        try
        {
            // All algorithms except SymbolicSgdLogisticRegression go into the list, and the result
            // is then read under SymbolicSgdLogisticRegression's name.
            var others = BinaryClassificationAlgorithms.GetAvailableAlgorithms().Where(a => a != BinaryClassificationAlgorithm.SymbolicSgdLogisticRegression).ToList();
            var results = await BinaryClassificationExperimentManager.RunManualExperiment("Readings", others, path, 120, 3, Mappings,
                (status, isError) => { if (isError) errors.Add(status); }, _ => { });

            Assert.Empty(errors);
            var result = results[nameof(BinaryClassificationAlgorithm.SymbolicSgdLogisticRegression)];
            Assert.True(result.Metrics.Accuracy > 0.9, $"accuracy {result.Metrics.Accuracy}");

            // Stored in the grid as a rule model's deployment stores it, then loaded from there by the
            // anomaly detection provider the twins use.
            using var server = StateServer.Server.Start(0);
            var connectionString = $"bootstrapGateways=127.0.0.1:{server.Port}";
            var saved = result.PredictionModel.GetAlgorithmAsMemoryStream(result.PredictionModel.Transformer).ToArray();
            var info = new MachineLearningTrainedAlgorithmInfo
            {
                ReferenceName = "HeatDetector",
                DigitalTwinModelName = "Thermostat",
                AlgorithmType = BinaryClassificationAlgorithm.SymbolicSgdLogisticRegression,
                ColumnMappings = Mappings,
            };
            // Only the model and reference names are set; the other retraining settings keep their
            // defaults.
            var settings = new MachineLearningAlgorithmRetrainingSettings { DigitalTwinModelName = "Thermostat", AlgorithmReferenceName = "HeatDetector" };
            await AnomalyDetectionManager.AddRuleBasedAlgorithmAndMetadataToStore("Thermostat", connectionString, info, settings, saved, null);
            // The detector finds the stored algorithm by model name and reference name on the same
            // server.
            var detector = new AnomalyDetectionManager("Thermostat", "HeatDetector", connectionString, null);

            // 8.5 lies in the anomalous temperature range [6, 9) and 2 in the normal range [1, 4);
            // pressure stays at 1, inside its noise range.
            Assert.True(detector.DetectAnomaly(new Dictionary<string, float> { ["Temperature"] = 8.5f, ["Pressure"] = 1 }));
            Assert.False(detector.DetectAnomaly(new Dictionary<string, float> { ["Temperature"] = 2, ["Pressure"] = 1 }));
        }
        finally
        {
            File.Delete(path);
        }
    }
}

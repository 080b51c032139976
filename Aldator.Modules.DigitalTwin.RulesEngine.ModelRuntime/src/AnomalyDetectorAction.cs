/*
 * Decides whether the newest value in a window of anomaly-detection data points is a spike. It
 * runs ML.NET's IID spike detector over the Data column. The detector is fitted once, on an empty
 * data view, the first time DetectSpike runs, and its history length comes from that call's
 * DataPointsCount. Later calls reuse it, so a different DataPointsCount on a later call still
 * gates input but does not change the detector.
 */
using Microsoft.ML;
using Microsoft.ML.Transforms.TimeSeries;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    public class AnomalyDetectorAction
    {
        private ITransformer _iidSpikeTransform;
        private IidSpikeEstimator _iidSpikeEstimator;
        private MLContext _mlContext = new MLContext();

        public AnomalyDetectorAction()
        {
        }

        public AnomalyDetails? DetectSpike(AnomalyDetector ad, List<AnomalyDetectionDataPoint> datapoints)
        {
            if (_iidSpikeTransform == null) // for now, we do not support retraining --> only building the model once
            {
                InitializeModel(true, ad.DataPointsCount);
            }
            // Null, empty or short input returns null without running the model. For example,
            // DataPointsCount 10 with 9 points gives null.
            if (datapoints != null && datapoints.Count > 0 && datapoints.Count >= ad.DataPointsCount)
            {
                var dataView = CreateDataView(datapoints);
                var transformedData = _iidSpikeTransform.Transform(dataView);

                // detect spike on property Data
                var predictions = _mlContext.Data.CreateEnumerable<SpikePrediction>(transformedData, reuseRowObject: false);

                // The transform gives one prediction row per input row, so these counts are
                // expected to be equal.
                if (predictions.Count() != datapoints.Count)
                {
                    throw new Exception($"Something went wrong: we obtained {predictions.Count()} predictions and have {datapoints.Count} data points.");
                }

                // Only the last row's alert flag decides the result, and earlier spikes in the
                // window are ignored. Details lists every value, as in "Last 3 values: 1,2,50".
                if (predictions.ElementAt(datapoints.Count - 1).Prediction[0] == 1)
                {
                    return new AnomalyDetails() {PropertyName = ad.PropertyName, Value = datapoints[datapoints.Count - 1].Data, Timestamp = (DateTimeOffset)datapoints[datapoints.Count - 1].TimeStamp, Details = $"Last {datapoints.Count} values: {String.Join(',', datapoints.Select(d => d.Data))}", Type = AnomalyType.Spike };
                }
            }
            return null;
        }

        private void InitializeModel(bool spikeDetection, int dataPointsCount)
        {
            if (spikeDetection)
            {
                // Replaces the field's context. CreateDataView later loads data through this same
                // context.
                _mlContext = new MLContext();
                if (spikeDetection)
                {
                    // The arguments are a 95 percent confidence and a p-value history of
                    // dataPointsCount rows. TwoSided flags both upward and downward spikes.
                    _iidSpikeEstimator = _mlContext.Transforms.DetectIidSpike("Prediction", nameof(AnomalyDetectionDataPoint.Data), 95, dataPointsCount, AnomalySide.TwoSided);
                    // Fitting reads only the column schema from this empty view.
                    _iidSpikeTransform = _iidSpikeEstimator.Fit(CreateEmptyDataView());
                }
            }
        }

        private IDataView CreateEmptyDataView()
        {
            IEnumerable<AnomalyDetectionDataPoint> anomalyDetectionData = new List<AnomalyDetectionDataPoint>();
            return _mlContext.Data.LoadFromEnumerable(anomalyDetectionData);
        }

        private IDataView CreateDataView(List<AnomalyDetectionDataPoint> datapoints)
        {
            IEnumerable<AnomalyDetectionDataPoint> anomalyDetectionData = datapoints;
            return _mlContext.Data.LoadFromEnumerable(anomalyDetectionData);
        }
    }
}

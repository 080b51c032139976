// Stand-in for Microsoft.ML.TimeSeries (not served here): DetectIidSpike, IidSpikeEstimator and
// AnomalySide, the members the rules engine calls. Each value is scored against the values before it
// in a window of pvalueHistoryLength points (Gaussian two-sided or one-sided tail probability of its
// distance from their mean); the output column holds [alert, raw score, p-value] per row, and alert
// is 1 when the p-value falls below 1 - confidence/100.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.Data;

namespace Microsoft.ML.Transforms.TimeSeries
{
    public enum AnomalySide
    {
        Positive,
        Negative,
        TwoSided
    }

    public sealed class IidSpikeEstimator : IEstimator<ITransformer>
    {
        private readonly string _outputColumnName;
        private readonly string _inputColumnName;
        private readonly double _confidence;
        private readonly int _pvalueHistoryLength;
        private readonly AnomalySide _side;

        internal IidSpikeEstimator(string outputColumnName, string inputColumnName, double confidence, int pvalueHistoryLength, AnomalySide side)
        {
            if (confidence <= 0 || confidence >= 100)
            {
                throw new ArgumentOutOfRangeException(nameof(confidence), "The confidence must be between 0 and 100.");
            }

            if (pvalueHistoryLength < 2)
            {
                throw new ArgumentOutOfRangeException(nameof(pvalueHistoryLength), "The history length must be at least 2.");
            }

            _outputColumnName = outputColumnName;
            _inputColumnName = inputColumnName;
            _confidence = confidence;
            _pvalueHistoryLength = pvalueHistoryLength;
            _side = side;
        }

        public ITransformer Fit(IDataView input)
        {
            CheckInput(input.Schema);
            return new IidSpikeDetector(_outputColumnName, _inputColumnName, _confidence, _pvalueHistoryLength, _side);
        }

        public SchemaShape GetOutputSchema(SchemaShape inputSchema)
        {
            // Unlike ML.NET, whose estimator returns the input's schema shape with the
            // three-element output vector added, this stub throws for any schema.
            throw new NotSupportedException("The IID spike detector stand-in only fits and transforms.");
        }

        private void CheckInput(DataViewSchema schema)
        {
            var column = schema.GetColumnOrNull(_inputColumnName);
            if (column == null || column.Value.Type != NumberDataViewType.Single)
            {
                throw new ArgumentException($"The input column '{_inputColumnName}' must exist and hold Single values.");
            }
        }
    }

    public sealed class IidSpikeDetector : ITransformer
    {
        private readonly string _outputColumnName;
        private readonly string _inputColumnName;
        private readonly double _confidence;
        private readonly int _historyLength;
        private readonly AnomalySide _side;

        internal IidSpikeDetector(string outputColumnName, string inputColumnName, double confidence, int historyLength, AnomalySide side)
        {
            _outputColumnName = outputColumnName;
            _inputColumnName = inputColumnName;
            _confidence = confidence;
            _historyLength = historyLength;
            _side = side;
        }

        public bool IsRowToRowMapper => false;

        /// <summary>
        /// The inputSchema is ignored here, and the schema holds only the output column; ML.NET
        /// returns the input's columns with the output column added.
        /// </summary>
        public DataViewSchema GetOutputSchema(DataViewSchema inputSchema) => Transform(new MLContext().Data.LoadFromEnumerable(new List<SpikeRow>())).Schema;

        public IRowToRowMapper GetRowToRowMapper(DataViewSchema inputSchema) => throw new NotSupportedException();

        /// <summary>
        /// The fitted detector saves with the model in ML.NET, but this stub throws when saved.
        /// </summary>
        void ICanSaveModel.Save(ModelSaveContext ctx) => throw new NotSupportedException("The IID spike detector stand-in cannot be saved.");

        public IDataView Transform(IDataView input)
        {
            var values = new List<float>();
            var column = input.Schema.GetColumnOrNull(_inputColumnName);
            // A missing input column gives an empty view here, where ML.NET throws.
            if (column != null)
            {
                using (var cursor = input.GetRowCursor(new[] { column.Value }))
                {
                    var getter = cursor.GetGetter<float>(column.Value);
                    float value = 0;
                    while (cursor.MoveNext())
                    {
                        getter(ref value);
                        values.Add(value);
                    }
                }
            }

            var rows = new List<SpikeRow>();
            for (var i = 0; i < values.Count; i++)
            {
                rows.Add(new SpikeRow { Prediction = Score(values, i) });
            }

            var definition = SchemaDefinition.Create(typeof(SpikeRow));
            definition[0].ColumnName = _outputColumnName;
            // The view holds only the output column and drops the input's columns, which ML.NET's
            // transform keeps, adding this one.
            return new MLContext().Data.LoadFromEnumerable(rows, definition);
        }

        private double[] Score(List<float> values, int index)
        {
            var value = values[index];
            var history = values.Skip(Math.Max(0, index - _historyLength)).Take(index - Math.Max(0, index - _historyLength)).ToList();
            var pValue = 0.5;
            if (history.Count >= 2)
            {
                var mean = history.Average();
                var std = Math.Sqrt(history.Sum(v => (v - mean) * (v - mean)) / (history.Count - 1));
                var distance = value - mean;
                if (std == 0)
                {
                    pValue = distance == 0 ? 0.5 : 0;
                }
                else
                {
                    var z = distance / std;
                    switch (_side)
                    {
                        case AnomalySide.Positive:
                            pValue = UpperTail(z);
                            break;
                        case AnomalySide.Negative:
                            pValue = UpperTail(-z);
                            break;
                        default:
                            pValue = 2 * UpperTail(Math.Abs(z));
                            break;
                    }
                }
            }

            var alert = pValue < 1 - _confidence / 100 ? 1.0 : 0.0;
            return new[] { alert, value, pValue };
        }

        // Upper tail of the standard normal distribution (Abramowitz and Stegun 7.1.26 for erfc).
        private static double UpperTail(double z)
        {
            var x = z / Math.Sqrt(2);
            var t = 1 / (1 + 0.3275911 * Math.Abs(x));
            var erfc = t * (0.254829592 + t * (-0.284496736 + t * (1.421413741 + t * (-1.453152027 + t * 1.061405429)))) * Math.Exp(-x * x);
            return x >= 0 ? erfc / 2 : 1 - erfc / 2;
        }

        private sealed class SpikeRow
        {
            [VectorType(3)]
            public double[] Prediction { get; set; } = new double[3];
        }
    }
}

namespace Microsoft.ML
{
    using Microsoft.ML.Transforms.TimeSeries;

    public static class TimeSeriesCatalog
    {
        /// <summary>Creates an estimator that flags each value whose p-value against the values before it falls below 1 - confidence/100.</summary>
        public static IidSpikeEstimator DetectIidSpike(this TransformsCatalog catalog, string outputColumnName, string inputColumnName,
            double confidence, int pvalueHistoryLength, AnomalySide side = AnomalySide.TwoSided)
        {
            return new IidSpikeEstimator(outputColumnName, inputColumnName, confidence, pvalueHistoryLength, side);
        }
    }
}

/*
 * Output row for binary predictions: the PredictedLabel column maps to Label, alongside Score.
 */
using Aldator.Modules.Common;
using Microsoft.ML;
using Microsoft.ML.Data;

namespace Aldator.Modules.MachineLearning
{
	public class BinaryClassificationPrediction
	{
		[ColumnName("PredictedLabel")] public bool Label { get; set; }
		public float Score { get; set; }
	}
}

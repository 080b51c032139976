// Stand-in for Microsoft.ML.Mkl.Components (not served here): the SymbolicSgdLogisticRegression
// trainer that the ML part calls. It trains a logistic regression by stochastic gradient descent with
// Platt calibration, handing the work on to ML.NET's served SgdCalibrated trainer, so the models it
// produces save and load with ML.NET alone.
using Microsoft.ML.Calibrators;
using Microsoft.ML.Data;

namespace Microsoft.ML.Trainers
{
    public sealed class SymbolicSgdLogisticRegressionBinaryTrainer
        : IEstimator<BinaryPredictionTransformer<CalibratedModelParametersBase<LinearBinaryModelParameters, PlattCalibrator>>>
    {
        private readonly SgdCalibratedTrainer _trainer;

        internal SymbolicSgdLogisticRegressionBinaryTrainer(SgdCalibratedTrainer trainer)
        {
            _trainer = trainer;
        }

        public BinaryPredictionTransformer<CalibratedModelParametersBase<LinearBinaryModelParameters, PlattCalibrator>> Fit(IDataView input)
            => _trainer.Fit(input);

        /// <summary>Continues training from the given linear model's weights.</summary>
        public BinaryPredictionTransformer<CalibratedModelParametersBase<LinearBinaryModelParameters, PlattCalibrator>> Fit(IDataView trainData, LinearModelParameters modelParameters)
            => _trainer.Fit(trainData, modelParameters);

        public SchemaShape GetOutputSchema(SchemaShape inputSchema) => _trainer.GetOutputSchema(inputSchema);
    }
}

namespace Microsoft.ML
{
    using Microsoft.ML.Trainers;

    public static class MklComponentsCatalog
    {
        public static SymbolicSgdLogisticRegressionBinaryTrainer SymbolicSgdLogisticRegression(this BinaryClassificationCatalog.BinaryClassificationTrainers catalog,
            string labelColumnName = "Label", string featureColumnName = "Features", int numberOfIterations = 50)
        {
            return new SymbolicSgdLogisticRegressionBinaryTrainer(catalog.SgdCalibrated(labelColumnName, featureColumnName, numberOfIterations: numberOfIterations));
        }
    }
}

using Microsoft.ML;
using Microsoft.ML.Trainers;
using Microsoft.ML.Trainers.FastTree;
using Microsoft.ML.Trainers.LightGbm;
using Aldator.Modules.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// Holds binary classification algorithms.
    /// </summary>
    public class BinaryClassificationAlgorithms
    {
        /// <summary>
        /// Gets a list of all available algorithms.
        /// </summary>
        /// <returns></returns>
        public static List<BinaryClassificationAlgorithm> GetAvailableAlgorithms()
        {
            return Enum.GetValues(typeof(BinaryClassificationAlgorithm)).Cast<BinaryClassificationAlgorithm>().ToList();
        }

        /// <summary>
        /// Get trainer for a given binary classification algorithm.
        /// </summary>
        /// <param name="algorithm">Binary classification algorithm.</param>
        /// <returns></returns>
        public static IEstimator<ITransformer> GetTrainer(BinaryClassificationAlgorithm algorithm)
        {
            MLContext mlContext = new MLContext();

            switch (algorithm)
            {
                // Average perceptron binary trianer.
                case BinaryClassificationAlgorithm.AveragedPerceptron:
                    return mlContext.BinaryClassification.Trainers.AveragedPerceptron();
                // Fast Forest binary trianer.
                case BinaryClassificationAlgorithm.FastForest:
                    return mlContext.BinaryClassification.Trainers.FastForest();
                // Fast Tree binary trianer.
                case BinaryClassificationAlgorithm.FastTree:
                    return mlContext.BinaryClassification.Trainers.FastTree();
                // Binary classification using logistic regression.
                case BinaryClassificationAlgorithm.LbfgsLogisticRegression:
                    return mlContext.BinaryClassification.Trainers.LbfgsLogisticRegression();
                // The LightGBM binary trainer.
                case BinaryClassificationAlgorithm.LightGBM:
                    return mlContext.BinaryClassification.Trainers.LightGbm();
                // PegasosSvm trainer.
                case BinaryClassificationAlgorithm.LinearSupportVectorMachine:
                    return mlContext.BinaryClassification.Trainers.LinearSvm();
                // Logistic regression trained with stochastic dual coordinate ascent.
                case BinaryClassificationAlgorithm.SdcaLogisticRegression:
                    return mlContext.BinaryClassification.Trainers.SdcaLogisticRegression();
                // Estimator may be used for large-scale binary classification with logistic loss. 
                // The underlying SGD optimizer uses exponential moving averages to improve the convergence and introduces Platt scaling (calibration step).
                case BinaryClassificationAlgorithm.SgdCalibrated:
                    return mlContext.BinaryClassification.Trainers.SgdCalibrated();
                // This is a stochastic gradient descent (SGD) binary classification model trainer for dense features.
                case BinaryClassificationAlgorithm.SymbolicSgdLogisticRegression:
                    return mlContext.BinaryClassification.Trainers.SymbolicSgdLogisticRegression();
                // This is a binary classifier that uses a field-aware factorization machine.
                case BinaryClassificationAlgorithm.FieldAwareFactorizationMachine:
                    return mlContext.BinaryClassification.Trainers.FieldAwareFactorizationMachine();
                default:
                    throw new Exception("Not supported");
            }
        }
    }
}

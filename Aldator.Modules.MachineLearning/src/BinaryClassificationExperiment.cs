/*
 * Trains, scores, saves and applies ML.NET binary classifiers whose features are float columns
 * named Prop1, Prop2 and so on. BuildAndTrain loads a CSV, keeps a fifth of the rows in
 * TestDataView and fits a concatenate-then-trainer pipeline on the rest. Evaluate and
 * EvaluateNonCalibrated score that held-out view, so they need BuildAndTrain, or a set
 * TestDataView, first. The static Save overloads write a trained transformer to a file, and
 * Predict applies a model row by row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.ML;
using Microsoft.ML.Data;
using Aldator.Modules.Common;

namespace Aldator.Modules.MachineLearning
{
    class BinaryClassificationExperiment
    {
        /// <summary>
        /// Created once per instance and used for training, splitting, caching and evaluating; the
        /// static Save methods take their context as an argument instead.
        /// </summary>
        public MLContext MlContext { get; } = new MLContext();
        /// <summary>
        /// Null until BuildAndTrain runs; it then holds the 20 percent test split that both
        /// evaluate methods score, and a later BuildAndTrain call replaces it.
        /// </summary>
        public IDataView TestDataView { get; set; }

        public BinaryClassificationExperiment()
        {
        }

        public BinaryClassificationPredictionModel BuildAndTrain(string pathToTrainingCsv, uint numberOfColumns, List<MachineLearningColumnMapping> columnMappings, IEstimator<ITransformer> algorithm)
        {

            List<string> columns = new List<string>();
            // Starts at 1 and stops before numberOfColumns, so 15 gives Prop1 to Prop14, 3 gives
            // Prop1 and Prop2, and 0 or 1 leaves the list empty.
            for (int idx = 1; idx < numberOfColumns; idx++)
            {
                columns.Add(string.Format("Prop{0}", idx));
            }

            // Add a pipeline with the concatenate transform and the algorithm passed in
            EstimatorChain<ITransformer> pipeline = MlContext.Transforms.Concatenate("Features",
                    columns.ToArray()).
                Append(algorithm, Microsoft.ML.Data.TransformerScope.Everything);

            // Create a dataview with all the datapoints from the csv file
            IDataView dataView = BinaryClassificationData.GetDataViewFromCsvFile(MlContext,
                numberOfColumns, pathToTrainingCsv, columnMappings);


            //Split the dataview into a train and test split
            DataOperationsCatalog.TrainTestData trainTestSplit = MlContext.Data.TrainTestSplit(dataView, testFraction: 0.2);
            IDataView trainingDataView = trainTestSplit.TrainSet;
            // Stored on the instance rather than returned, which is how the evaluate methods later
            // reach rows the model was not fitted on.
            TestDataView = trainTestSplit.TestSet;

            // Cache the training data
            trainingDataView = MlContext.Data.Cache(trainingDataView);

            // Train the algorithm based on the training dataview. 
            var model = pipeline.Fit(trainingDataView);
            return new BinaryClassificationPredictionModel(model);
        }

        public static void Save(MLContext mlContext, BinaryClassificationPredictionModel model, string modelName)
        {
            // Save to the default location and with a predefined name. 
            Save(mlContext, model, string.Empty, modelName);
        }

        public static void Save(MLContext mlContext, BinaryClassificationPredictionModel model, string path, string modelName)
        {
            // Save the model to the provided path or, when no path is given, 
            // to the default location with the model name. 
            string filepath = path;
            // A null path and an empty path both fall back to the default folder; any other path
            // is used as the full file path and modelName is then not used.
            if (string.IsNullOrEmpty(filepath))
            {
                filepath = Path.Combine(PathToSavedModels, modelName);
            }
            mlContext.Model.Save(model.Transformer, null, filepath);

        }

        public CalibratedBinaryClassificationMetrics Evaluate(BinaryClassificationPredictionModel model, uint numberOfColumns, List<MachineLearningColumnMapping> columnMappings)
        {
            // Validate the test set
            IDataView scoredTestData = TestDataView;
            // Throws when no training run has filled TestDataView on this instance.
            if (scoredTestData == null)
            {
                throw new Exception("The Testing dataset was not initialized properly.");
            }

            // Transform the set to the score format
            IDataView scoredData = model.Transformer.Transform(scoredTestData);

            // Calculate the metrics
            CalibratedBinaryClassificationMetrics metrics = MlContext.
                BinaryClassification.Evaluate(scoredData, "Label", "Score", "Probability", "PredictedLabel");
            return metrics;
        }

        /// <summary>
        /// Same flow as Evaluate, but no Probability column is read, so it suits a trainer whose
        /// output has only Score and PredictedLabel.
        /// </summary>
        public BinaryClassificationMetrics EvaluateNonCalibrated(BinaryClassificationPredictionModel model, uint numberOfColumns, List<MachineLearningColumnMapping> columnMappings)
        {
            IDataView scoredTestData = TestDataView;
            if (scoredTestData == null)
            {
                throw new Exception("The Testing dataset was not initialized properly.");
            }
            if (model == null)
            {
                throw new Exception("The model wass not initialized.");
            }
            IDataView scoredData = model.Transformer.Transform(scoredTestData);

            BinaryClassificationMetrics metrics = MlContext.
                BinaryClassification.EvaluateNonCalibrated(scoredData, "Label", "Score", "PredictedLabel");

            return metrics;
        }


        /// <summary>
        /// Lazy iterator: no prediction runs until the caller enumerates, and enumerating twice
        /// predicts every row twice.
        /// </summary>
        public IEnumerable<BinaryClassificationPrediction> Predict(BinaryClassificationPredictionModel model, IEnumerable<BinaryClassificationData> data)
        {
            foreach (BinaryClassificationData dataPoint in data)
            {
                yield return model.Predict(dataPoint);
            }
        }

        /// <summary>
        /// Built once from the current user's application data folder plus a fixed subfolder; the
        /// Save overloads write here when no path is given.
        /// </summary>
        public static string PathToSavedModels { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AldaTor_Software\\RuleBasedModels");
    }
}

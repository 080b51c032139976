/*
 * Holds one trained model together with its metrics, algorithm, row type and collection name, as
 * filled in by the experiment manager. It can export that model to a zip file or to a byte array.
 */
using System;
using Aldator.Modules.Common;
using Microsoft.ML;
using Microsoft.ML.Data;

namespace Aldator.Modules.MachineLearning
{
    public class BinaryClassificationExperimentResult
    {
        /// <summary>
        /// Set only by the ExportToDisk overloads, so SavedFileName stays null until one of them
        /// succeeds.
        /// </summary>
        private string _serializedFileName;

        public string DataCollectionName { get; set; }

        public BinaryClassificationAlgorithm? Algorithm { get; set; }

        public BinaryClassificationPredictionModel PredictionModel { get; set; }

        public BinaryClassificationMetrics Metrics { get; set; }

        public string SavedFileName 
        { 
            get 
            { 
                return _serializedFileName; 
            } 
        }

        public Type DataType { get; set; } = typeof(BinaryClassificationData);

        public void ExportToDisk(string modelName)
        {
            if (PredictionModel == null)
            {
                throw new Exception("Cannot export the model.");
            }
            // With modelName "model", the file name is "model-", then the algorithm name, then
            // ".zip". The relative path resolves against the current directory.
            string path = modelName + "-" + Algorithm.ToString() + ".zip";
            BinaryClassificationExperiment.Save(new MLContext(), PredictionModel, path);
            _serializedFileName = path;
        }

        /// <summary>
        /// The path is used exactly as given, and modelName has no effect on it.
        /// </summary>
        public void ExportToDisk(string modelName, string path)
        {
            if (PredictionModel == null)
            {
                throw new Exception("Cannot export the model.");
            }
            BinaryClassificationExperiment.Save(new MLContext(), PredictionModel, path);
            _serializedFileName = path;
        }

    public byte[] ExportAsByteArray()
    {
        if (PredictionModel == null)
        {
            throw new Exception("Cannot export the model.");
        }

            // Serializes the model's transformer in memory and leaves SavedFileName unchanged.
            return PredictionModel.GetAlgorithmAsMemoryStream(PredictionModel.Transformer).ToArray();
        }
    }
}

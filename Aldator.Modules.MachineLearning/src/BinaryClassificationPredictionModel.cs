/*
 * Wraps one binary classifier and serves single-row predictions from it, plus warm-started
 * retraining. The model is either an ML.NET transformer chain (loaded from a file or stream, or
 * passed in already fitted) or an ONNX model applied through ML.NET, and PredictionModelType
 * decides which prediction path Predict takes. Both paths share one untyped _predictionEngine
 * whose generic input type is picked from the number of input values: the ONNX constructor builds
 * it at once, and the ML.NET path builds it on the first Predict. RetrainAlgorithm pushes new
 * labelled rows through the existing chain, refits the chain's last predictor starting from its
 * learned parameters, and returns the saved result as a MemoryStream. Only the ONNX constructor
 * assigns AlgorithmType, so callers of the other constructors must set it before retraining.
 */
using Microsoft.ML;
using Microsoft.ML.Calibrators;
using Microsoft.ML.Data;
using Microsoft.ML.Trainers;
using Aldator.Modules.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace Aldator.Modules.MachineLearning
{
    public class BinaryClassificationPredictionModel
    {
        /// <summary>
        /// Only RetrainAlgorithm reads this list here: its Count is passed as the number of feature
        /// values when the new rows are turned into a data view, so it must hold as many mappings
        /// as the original model has inputs.
        /// </summary>
        public List<MachineLearningColumnMapping> ColumnMappings { get; set; } = new();

        /// <summary>
        /// Loads a saved ML.NET model from a file path; the input schema that Load also returns is
        /// discarded.
        /// </summary>
        public BinaryClassificationPredictionModel(string path)
        {
            _mlContext = new MLContext();
            Transformer = _mlContext.Model.Load(path, out _);
            // Left null so that the first PredictMLDotNet call builds an engine whose input type
            // matches that call's data.Count.
            _predictionEngine = null;
            PredictionModelType = PredictionModelType.MLDotNet;
        }

        /// <summary>
        /// Same as the path constructor, but reads the saved model from a stream such as the one
        /// RetrainAlgorithm or GetAlgorithmAsMemoryStream returns.
        /// </summary>
        public BinaryClassificationPredictionModel(Stream stream)
        {
            _mlContext = new MLContext();
            Transformer = _mlContext.Model.Load(stream, out _);
            _predictionEngine = null;
            PredictionModelType = PredictionModelType.MLDotNet;
        }

        /// <summary>
        /// Wraps a transformer that is already fitted, without loading anything; RetrainAlgorithm
        /// accepts it only if it is a TransformerChain&lt;ITransformer&gt;.
        /// </summary>
        public BinaryClassificationPredictionModel(ITransformer transformer)
        {
            _mlContext = new MLContext();
            Transformer = transformer;
            _predictionEngine = null;
            PredictionModelType = PredictionModelType.MLDotNet;
        }

        /// <summary>
        /// Builds a model around an ONNX graph held in memory; size is the number of input values
        /// and must be 1 to 10, since values of 0 or less are rejected here and values above 10
        /// make GetTensorflowPredictionEngine throw.
        /// </summary>
        public BinaryClassificationPredictionModel(MemoryStream onnxFileAsStream, int size)
        {
            if (size <= 0)
            {
                throw new ArgumentException("The number of properties must be greater than 0.");
            }
            // Routes every Predict call to PredictTensorflow and makes RetrainAlgorithm refuse
            // this model.
            PredictionModelType = PredictionModelType.TensorFlow;
            AlgorithmType = BinaryClassificationAlgorithm.TensorFlowModel;
            _mlContext = new MLContext();
            // ApplyOnnxModel takes a file path, so the stream is written to a file with a GUID
            // name in the current working directory.
            var tempFileName = $"{Guid.NewGuid()}.onnx";
            using (var fs = new FileStream(tempFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                // CopyTo copies from the current position, so the stream is rewound in case the
                // caller left Position at the end after writing the model into it.
                onnxFileAsStream.Position = 0;
                onnxFileAsStream.CopyTo(fs);
            }
            // Fit needs a data view whose schema matches the model input; this one is built for
            // size values and only supplies that schema.
            var dataView = TensorflowData.GetDataView(_mlContext, size);
            // Reads the model input from the "input_vector" column and writes the model output to
            // "output_0". Both names must match the node names in the ONNX graph and the column
            // names of the TensorflowData and TensorflowDataOutput classes; PredictTensorflow
            // reads output_0.
            var pipe = _mlContext.Transforms.ApplyOnnxModel(new string[] { "output_0" },
                                                            new string[] { "input_vector" },
                                                            tempFileName);
            Transformer = pipe.Fit(dataView);
            // Unlike the ML.NET path, the engine is created here, typed for exactly size inputs,
            // so every later Predict call must pass data with the same Count.
            _predictionEngine = GetTensorflowPredictionEngine(size);
            // The temporary file is deleted only after Fit and engine creation. Any failure to
            // delete it is swallowed, so a failed delete leaves the file on disk without an error.
            try
            {
                File.Delete(tempFileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Serializes whatever transformer is passed, not necessarily Transformer, with no input
        /// schema. The stream is returned exactly as Save leaves it, without rewinding, so a caller
        /// that reads or reloads it may need to set Position to 0 first.
        /// </summary>
        public MemoryStream GetAlgorithmAsMemoryStream(ITransformer transformer)
        {
            var stream = new MemoryStream();
            _mlContext.Model.Save(transformer, null, stream);
            return stream;
        }

        /// <summary>
        /// Set only by the constructors; retraining never replaces it and instead returns a new
        /// serialized model.
        /// </summary>
        public ITransformer Transformer { get; }

        /// <summary>
        /// Settable, but changing it after construction only switches which Predict path runs; it
        /// does not rebuild _predictionEngine for the other path.
        /// </summary>
        public PredictionModelType PredictionModelType { get; set; }

        public BinaryClassificationAlgorithm AlgorithmType { get; set; }

        /// <summary>
        /// Any value other than MLDotNet, not only TensorFlow, goes to the ONNX prediction path.
        /// </summary>
        public BinaryClassificationPrediction Predict(MachineLearningData data)
        {
            if (PredictionModelType == PredictionModelType.MLDotNet)
            {
                return PredictMLDotNet(data);
            }
            else
            {
                return PredictTensorflow(data);
            }
        }

        /// <summary>
        /// Re-trains the algorithm using the provided data, and the same algorithm parameters as used in training. The Tensorflow algorithm type is not supported. The data types used for training the original algorithm
        /// need to be used to optimize the added dataset.
        /// </summary>
        public MemoryStream RetrainAlgorithm(List<BinaryClassificationData> newDatapoints)
        {
            // The ONNX path has no trainer whose parameters could be warm-started, so such models
            // are rejected before any data is built.
            if (PredictionModelType == PredictionModelType.TensorFlow)
            {
                throw new Exception("Automated retraining of Tensorflow models is not supported.");
            }
            else if (!MachineLearningAlgorithmRetrainingSettings.SupportsAutomatedRetraining(AlgorithmType))
            {
                throw new Exception($"Automated retraining of {AlgorithmType} algorithms is not supported.");
            }

            // Turns the new labelled rows into a data view with ColumnMappings.Count feature
            // values per row, using the same MLContext as the loaded model.
            var data = BinaryClassificationData.GetDataViewFromList(_mlContext, (uint)ColumnMappings.Count, newDatapoints);
            // Retraining needs the individual steps, so only a TransformerChain works; a single
            // transformer given to the ITransformer constructor yields null here and throws.
            var originalPipeline = Transformer as TransformerChain<ITransformer>;
            if (originalPipeline == null)
            {
                throw new Exception("Could not retrieve the ITransformer chain or object to identify existing parameters.");
            }
            // The last step of the chain is taken as the trained predictor whose parameters seed
            // the new training run.
            var originalModel = originalPipeline.LastTransformer;
            // Runs the new rows through the whole original chain so that the trainers receive the
            // "Features" and "Label" columns in the form the chain produces.
            var transformedData = originalPipeline.Transform(data);

            // FieldAwareFactorizationMachine has its own parameter type; AveragedPerceptron and
            // LinearSupportVectorMachine keep plain LinearBinaryModelParameters; every other type
            // goes to the calibrated path, which itself handles only three algorithms.
            if (AlgorithmType == BinaryClassificationAlgorithm.FieldAwareFactorizationMachine)
            {
                return RetrainFieldAwareFactorizationMachine(originalPipeline, originalModel, transformedData);
            }
            else if (AlgorithmType == BinaryClassificationAlgorithm.AveragedPerceptron ||
                AlgorithmType == BinaryClassificationAlgorithm.LinearSupportVectorMachine)
            {
                return RetrainWithLinearBinaryModelParameters(originalPipeline, originalModel, transformedData);
            }
            else
            {
                return RetrainWithCalibratedModelParameters(originalPipeline, originalModel, transformedData);
            }
        }

        /// <summary>
        /// Expects the predictor's model to be a linear model wrapped with a Platt calibrator. Its
        /// SubModel, the uncalibrated linear part, is the starting point for the refit. The cast to
        /// ISingleFeaturePredictionTransformer&lt;object&gt; works for any concrete model type
        /// because the interface is covariant in its model type; it throws InvalidCastException if
        /// the last step is not such a transformer.
        /// </summary>
        private MemoryStream RetrainWithCalibratedModelParameters(TransformerChain<ITransformer> originalPipeline, ITransformer originalModel, IDataView transformedData)
        {
            var originalParameters = (((ISingleFeaturePredictionTransformer<object>)originalModel)
                .Model as
                CalibratedModelParametersBase<LinearBinaryModelParameters, PlattCalibrator>);
            // The "as" cast yields null when the model has another parameter or calibrator type,
            // for example a model that was not Platt-calibrated.
            if (originalParameters == null)
            {
                throw new Exception("Unable to retrieve the original parameters to the algorithm.");
            }

            if (AlgorithmType == BinaryClassificationAlgorithm.LbfgsLogisticRegression)
            {
                // The trainer settings are fixed here rather than read from the original model: L1
                // 1, L2 1, optimization tolerance 1e-7, history size 20, no non-negativity. Fit
                // with the old linear parameters warm-starts training from those weights.
                var newOriginalModel = _mlContext.BinaryClassification.Trainers
                    .LbfgsLogisticRegression("Label", "Features", null, 1f, 1f, 1E-07f, 20, false)
                    .Fit(transformedData, (LinearBinaryModelParameters)originalParameters.SubModel);

                // Append returns a new chain with the refit predictor added at the end;
                // originalPipeline is left as it was.
                var newPipeline = originalPipeline.Append(
                    newOriginalModel, TransformerScope.Everything);
                var retrainedModelAsStream = new MemoryStream();
                // Saved with the schema of the transformed data, and the stream is returned
                // without rewinding, as in GetAlgorithmAsMemoryStream.
                _mlContext.Model.Save(newPipeline, transformedData.Schema, retrainedModelAsStream);
                return retrainedModelAsStream;
            }
            else if (AlgorithmType == BinaryClassificationAlgorithm.SgdCalibrated)
            {
                // Fixed settings: 20 iterations, learning rate 0.01, L2 regularization 1e-6, and
                // no example weight column.
                var newOriginalModel = _mlContext.BinaryClassification.Trainers
                    .SgdCalibrated("Label", "Features", null, 20, 0.01, 0.000001f)
                    .Fit(transformedData, (LinearBinaryModelParameters)originalParameters.SubModel);

                var newPipeline = originalPipeline.Append(
                    newOriginalModel, TransformerScope.Everything);
                var retrainedModelAsStream = new MemoryStream();
                _mlContext.Model.Save(newPipeline, transformedData.Schema, retrainedModelAsStream);
                return retrainedModelAsStream;
            }
            else if (AlgorithmType == BinaryClassificationAlgorithm.SymbolicSgdLogisticRegression)
            {
                // Fixed at 50 iterations, with the old linear parameters as the starting point.
                var newOriginalModel = _mlContext.BinaryClassification.Trainers
                    .SymbolicSgdLogisticRegression("Label", "Features", 50)
                    .Fit(transformedData, (LinearBinaryModelParameters)originalParameters.SubModel);

                var newPipeline = originalPipeline.Append(
                    newOriginalModel, TransformerScope.Everything);
                var retrainedModelAsStream = new MemoryStream();
                _mlContext.Model.Save(newPipeline, transformedData.Schema, retrainedModelAsStream);
                return retrainedModelAsStream;
            }
            else
            {
                // Reached when SupportsAutomatedRetraining accepted an AlgorithmType that is none
                // of the three handled in this method.
                throw new Exception("The selected algorithm type does not support automated retraining.");
            }
        }

        /// <summary>
        /// Handles predictors whose model is an uncalibrated LinearBinaryModelParameters; the same
        /// covariant cast as in the calibrated path is used.
        /// </summary>
        private MemoryStream RetrainWithLinearBinaryModelParameters(TransformerChain<ITransformer> originalPipeline, ITransformer originalModel, IDataView transformedData)
        {
            var originalParameters = (((ISingleFeaturePredictionTransformer<object>)originalModel).Model as LinearBinaryModelParameters);
            if (originalParameters == null)
            {
                throw new Exception("Unable to retrieve the original parameters to the algorithm.");
            }

            if (AlgorithmType == BinaryClassificationAlgorithm.AveragedPerceptron)
            {
                // Fixed settings: default loss, learning rate 1, no learning-rate decay, L2 0, 10
                // iterations, warm-started from the old weights.
                var originalModel_updated = _mlContext.BinaryClassification.Trainers
                    .AveragedPerceptron("Label", "Features", null, 1f, false, 0f, 10)
                    .Fit(transformedData, originalParameters);

                var newPipeline = originalPipeline.Append(
                    originalModel_updated, TransformerScope.Everything);
                var retrainedModelAsStream = new MemoryStream();
                _mlContext.Model.Save(newPipeline, transformedData.Schema, retrainedModelAsStream);
                return retrainedModelAsStream;
            }
            else
            {
                // The else branch stands for LinearSupportVectorMachine, because RetrainAlgorithm
                // sends only that type and AveragedPerceptron here; it runs a single iteration
                // from the old weights.
                var originalModel_updated = _mlContext.BinaryClassification.Trainers
                    .LinearSvm("Label", "Features", null, 1)
                    .Fit(transformedData, originalParameters);

                var newPipeline = originalPipeline.Append(
                    originalModel_updated, TransformerScope.Everything);
                var retrainedModelAsStream = new MemoryStream();
                _mlContext.Model.Save(newPipeline, transformedData.Schema, retrainedModelAsStream);
                return retrainedModelAsStream;
            }
        }

        /// <summary>
        /// Refits a field-aware factorization machine from its previous model parameters and saves
        /// the extended chain.
        /// </summary>
        private MemoryStream RetrainFieldAwareFactorizationMachine(TransformerChain<ITransformer> originalPipeline, ITransformer originalModel, IDataView transformedData)
        {
            // A direct cast, so a last step of any other type throws InvalidCastException before
            // the null check is reached.
            var originalParameters = ((FieldAwareFactorizationMachinePredictionTransformer)originalModel).Model;
            if (originalParameters == null)
            {
                throw new Exception("Unable to retrieve the original parameters to the algorithm.");
            }

            // This trainer takes the feature column first and the label column second, the reverse
            // of the linear trainers above. Fit's second argument is the validation set, none
            // here, and the third is the model it warm-starts from.
            var originalModel_updated = _mlContext.BinaryClassification.Trainers
                .FieldAwareFactorizationMachine("Features", "Label")
                .Fit(transformedData, null, originalParameters);

            var newPipeline = originalPipeline.Append(
                originalModel_updated, TransformerScope.Everything);
            var retrainedModelAsStream = new MemoryStream();
            _mlContext.Model.Save(newPipeline, transformedData.Schema, retrainedModelAsStream);
            return retrainedModelAsStream;
        }

        /// <summary>
        /// Uses the engine built by the ONNX constructor. data.Count must equal the size given
        /// there, or the engine type check throws. The runtime type of data must also be the
        /// matching TensorflowDataN class; otherwise prediction stays null and the final exception
        /// is thrown.
        /// </summary>
        private BinaryClassificationPrediction PredictTensorflow(MachineLearningData data)
        {
            if (_predictionEngine == null)
            {
                throw new Exception("Prediction engine for Tensorflow algorithm is not initialized.");
            }

            if (data == null)
            {
                throw new Exception("The Tensorflow data cannot be null to get a prediction.");
            }

            TensorflowDataOutput prediction = null;
            // Each case recovers the typed engine from the untyped field by pattern matching,
            // because the input class differs for every count from 1 to 10.
            switch (data.Count)
            {
                case 1:
                    if (_predictionEngine is not PredictionEngine<TensorflowData1, TensorflowDataOutput> predictionEngine1)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData1 inputData1)
                    {
                        prediction = predictionEngine1.Predict(inputData1);
                    }
                    break;
                case 2:
                    if (_predictionEngine is not PredictionEngine<TensorflowData2, TensorflowDataOutput> predictionEngine2)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData2 inputData2)
                    {
                        prediction = predictionEngine2.Predict(inputData2);
                    }
                    break;
                case 3:
                    if (_predictionEngine is not PredictionEngine<TensorflowData3, TensorflowDataOutput> predictionEngine3)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData3 inputData3)
                    {
                        prediction = predictionEngine3.Predict(inputData3);
                    }
                    break;
                case 4:
                    if (_predictionEngine is not PredictionEngine<TensorflowData4, TensorflowDataOutput> predictionEngine4)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData4 inputData4)
                    {
                        prediction = predictionEngine4.Predict(inputData4);
                    }
                    break;
                case 5:
                    if (_predictionEngine is not PredictionEngine<TensorflowData5, TensorflowDataOutput> predictionEngine5)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData5 inputData5)
                    {
                        prediction = predictionEngine5.Predict(inputData5);
                    }
                    break;
                case 6:
                    if (_predictionEngine is not PredictionEngine<TensorflowData6, TensorflowDataOutput> predictionEngine6)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData6 inputData6)
                    {
                        prediction = predictionEngine6.Predict(inputData6);
                    }
                    break;
                case 7:
                    if (_predictionEngine is not PredictionEngine<TensorflowData7, TensorflowDataOutput> predictionEngine7)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData7 inputData7)
                    {
                        prediction = predictionEngine7.Predict(inputData7);
                    }
                    break;
                case 8:
                    if (_predictionEngine is not PredictionEngine<TensorflowData8, TensorflowDataOutput> predictionEngine8)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData8 inputData8)
                    {
                        prediction = predictionEngine8.Predict(inputData8);
                    }
                    break;
                case 9:
                    if (_predictionEngine is not PredictionEngine<TensorflowData9, TensorflowDataOutput> predictionEngine9)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData9 inputData9)
                    {
                        prediction = predictionEngine9.Predict(inputData9);
                    }
                    break;
                case 10:
                    if (_predictionEngine is not PredictionEngine<TensorflowData10, TensorflowDataOutput> predictionEngine10)
                    {
                        throw new Exception("Could not initialize prediction engine.");
                    }
                    if (data is TensorflowData10 inputData10)
                    {
                        prediction = predictionEngine10.Predict(inputData10);
                    }
                    break;
                // Counts above 10, and 0 or negative ones, have no input class here.
                default:
                    throw new Exception("The number of properties is not supported.");
            }
            // The output must contain exactly one value, which is treated as a probability: 0.73
            // gives Label true and Score 0.73, while exactly 0.5 gives false. The null-conditional
            // chain also sends a null prediction or a null output array to the exception below.
            if (prediction?.output_0?.Length == 1)
            {
                return new BinaryClassificationPrediction
                {
                    Label = prediction.output_0[0] > 0.5,
                    Score = prediction.output_0[0]
                };
            }
            throw new Exception("An error occured while running the algorithm, and the prediction is undetermined.");
        }

        /// <summary>
        /// Builds the engine lazily on the first call, typed by that call's data.Count, and reuses
        /// it afterwards. Because ??= never replaces an existing engine, all later calls must use
        /// the same count. For example, a first call with Count 4 builds an engine for
        /// BinaryClassificationData4, and a later call with Count 5 fails the type check and
        /// throws. This path supports 1 to 15 inputs, compared with 1 to 10 for the ONNX path.
        /// </summary>
        private BinaryClassificationPrediction PredictMLDotNet(MachineLearningData data)
        {
            if (data == null)
            {
                throw new Exception("The prediction data cannot be null");
            }

            // Each case both creates the engine if needed and checks its generic type; the braces
            // give each case its own scope for the pattern variables.
            switch (data.Count)
            {
                case 1:
                    {
                        // CreatePredictionEngine derives the input schema from the
                        // BinaryClassificationDataN class, so that class must match the columns
                        // the loaded model expects.
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData1, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData1, BinaryClassificationPrediction> predictionEngine1)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData1 data1)
                        {
                            return predictionEngine1.Predict(data1);
                        }
                        break;
                    }
                case 2:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData2, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData2, BinaryClassificationPrediction> predictionEngine2)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData2 data2)
                        {
                            return predictionEngine2.Predict(data2);
                        }
                        break;
                    }
                case 3:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData3, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData3, BinaryClassificationPrediction> predictionEngine3)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData3 data3)
                        {
                            return predictionEngine3.Predict(data3);
                        }
                        break;
                    }
                case 4:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData4, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData4, BinaryClassificationPrediction> predictionEngine4)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData4 data4)
                        {
                            return predictionEngine4.Predict(data4);
                        }
                        break;
                    }
                case 5:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData5, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData5, BinaryClassificationPrediction> predictionEngine5)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData5 data5)
                        {
                            return predictionEngine5.Predict(data5);
                        }
                        break;
                    }
                case 6:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData6, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData6, BinaryClassificationPrediction> predictionEngine6)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData6 data6)
                        {
                            return predictionEngine6.Predict(data6);
                        }
                        break;
                    }
                case 7:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData7, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData7, BinaryClassificationPrediction> predictionEngine7)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData7 data7)
                        {
                            return predictionEngine7.Predict(data7);
                        }
                        break;
                    }
                case 8:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData8, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData8, BinaryClassificationPrediction> predictionEngine8)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData8 data8)
                        {
                            return predictionEngine8.Predict(data8);
                        }
                        break;
                    }
                case 9:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData9, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData9, BinaryClassificationPrediction> predictionEngine9)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData9 data9)
                        {
                            return predictionEngine9.Predict(data9);
                        }
                        break;
                    }
                case 10:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData10, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData10, BinaryClassificationPrediction> predictionEngine10)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData10 data10)
                        {
                            return predictionEngine10.Predict(data10);
                        }
                        break;
                    }
                case 11:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData11, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData11, BinaryClassificationPrediction> predictionEngine11)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData11 data11)
                        {
                            return predictionEngine11.Predict(data11);
                        }
                        break;
                    }
                case 12:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData12, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData12, BinaryClassificationPrediction> predictionEngine12)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData12 data12)
                        {
                            return predictionEngine12.Predict(data12);
                        }
                        break;
                    }
                case 13:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData13, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData13, BinaryClassificationPrediction> predictionEngine13)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData13 data13)
                        {
                            return predictionEngine13.Predict(data13);
                        }
                        break;
                    }
                case 14:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData14, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData14, BinaryClassificationPrediction> predictionEngine14)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData14 data14)
                        {
                            return predictionEngine14.Predict(data14);
                        }
                        break;
                    }
                case 15:
                    {
                        _predictionEngine ??= _mlContext.Model.CreatePredictionEngine<BinaryClassificationData15, BinaryClassificationPrediction>(Transformer);
                        if (_predictionEngine is not PredictionEngine<BinaryClassificationData15, BinaryClassificationPrediction> predictionEngine15)
                        {
                            throw new Exception("The prediction engine could not be retrieved.");
                        }
                        if (data is BinaryClassificationData15 data15)
                        {
                            return predictionEngine15.Predict(data15);
                        }
                        break;
                    }
                // Counts of 0, negative counts and counts above 15 have no input class here.
                default:
                    throw new Exception("The number of properties is not supported.");
            }

            // Reached when the count matched a case but data is not an instance of the matching
            // BinaryClassificationDataN class.
            throw new Exception("The data could not be used to get a prediction.");
        }


        /// <summary>
        /// Returns object because the engines differ in their generic input type; PredictTensorflow
        /// recovers the concrete type by pattern matching on the same count.
        /// </summary>
        private object GetTensorflowPredictionEngine(int size)
        {
            switch (size)
            {
                case 1:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData1, TensorflowDataOutput>(Transformer);
                case 2:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData2, TensorflowDataOutput>(Transformer);
                case 3:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData3, TensorflowDataOutput>(Transformer);
                case 4:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData4, TensorflowDataOutput>(Transformer);
                case 5:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData5, TensorflowDataOutput>(Transformer);
                case 6:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData6, TensorflowDataOutput>(Transformer);
                case 7:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData7, TensorflowDataOutput>(Transformer);
                case 8:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData8, TensorflowDataOutput>(Transformer);
                case 9:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData9, TensorflowDataOutput>(Transformer);
                case 10:
                    return _mlContext.Model.CreatePredictionEngine<TensorflowData10, TensorflowDataOutput>(Transformer);
                default:
                    throw new Exception("Could not create prediction model: unsupported number of input variables in Tensorflow model.");
            }
        }

        /// <summary>
        /// One context per instance, shared by loading, pipeline building, engine creation and
        /// saving, so retrained models are saved with the same context that loaded the original.
        /// </summary>
        private MLContext _mlContext;

        /// <summary>
        /// Holds one PredictionEngine whose generic types depend on the model kind and the input
        /// count. It is null until the ONNX constructor or the first PredictMLDotNet call sets it.
        /// </summary>
        private object _predictionEngine { get; set; }
    }
}

/*
 * Rule-engine functions that read the current numeric values of a digital twin data collection and
 * hand them to an anomaly detection provider, either as labelled retraining data or for a
 * prediction. Both functions take a ContextDescriptor followed by user arguments. They check, in
 * the same order, the argument count, the descriptor, the collection, its anomaly detection
 * definition, the registered provider and the tracked property list. Then they build a
 * name-to-float map from the tracked properties before calling the provider. The only state they
 * share is the constant count of leading context arguments.
 */
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// Functions used to provide data that can be used to train a machine learning algorithm that reports anomalies. For functions to request classification or regression predictions use the AnalyticsFunctions.
    /// </summary>
    public class AnomalyDetectionFunctions
    {
        /// <summary>
        /// Number of leading arguments placed before the user-visible ones; both functions expect
        /// the ContextDescriptor at index 0 and add this to their own parameter count.
        /// </summary>
        private const int _numberOfDTVariables = 1;

        [Name("REPORT_ANOMALY_DATA")]
        [ReturnType(ResolutionType.Number)]
        [Description("Capture retraining data for a machine learning algorithm associated with a data collection.")]
        [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to store in the shared data.")]
        [Parameter("isAnomaly", ResolutionType.Boolean, "TRUE if the current values constitute an anomaly. FALSE otherwise.")]
        [RequiresInstanceDetails]
        [Category(FunctionCategory.Miscellaneous)]
        [Async]
        [Example("REPORT_ANOMALY_DATA(\"MyCollection\", true)", "Captures that the content of MyCollection constitutes an anomaly.")]
        public static async Task<Object> ReportAnomalyData(params object[] parameters)
        {
            const int FUNCTIONS_NUMBER_OF_PARAMETERS = 2;
            // For example 1 + 2 = 3 slots: descriptor, collection name, anomaly flag. The error
            // message reports only the user-visible count of 2.
            int requiredArgumentCount = _numberOfDTVariables + FUNCTIONS_NUMBER_OF_PARAMETERS;
            if (parameters.Length != requiredArgumentCount)
            {
                throw new ArgumentException($"The function takes {FUNCTIONS_NUMBER_OF_PARAMETERS} parameters");
            }

            // The pattern both type-checks index 0 and binds it, so a null or wrong-typed first
            // argument is rejected here.
            if (parameters[0] is not ContextDescriptor contextDescriptor)
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = contextDescriptor.ProcessingContext;
            var collections = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;
            var collectionModelProperties = new ModelPropertyCollection() { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties };

            // A non-string argument becomes null here rather than throwing an invalid cast.
            string collectionName = parameters[1] as string;
            // Looking up only after ContainsKey turns an unknown name into the descriptive
            // ArgumentException below instead of a KeyNotFoundException.
            var collection = collections.ContainsKey(collectionName) ? collections[collectionName] : null;
            if (collection is null)
            {
                throw new ArgumentException($"There is no data collection with the name: {collectionName}");
            }

            // Having a data collection is not enough; its anomaly detection definition supplies
            // the algorithm reference name used to pick the provider.
            if (!(contextDescriptor.DigitalTwinInstance.DataCollectionAnomalyDetectionDefinitions.ContainsKey(collectionName)))
            {
                throw new ArgumentException($"The data collection {collectionName} is not configured for anomaly detection.");
            }

            // Get algorithm
            var modelName = contextDescriptor.DigitalTwinInstance.DataCollectionAnomalyDetectionDefinitions[collectionName].MachineLearningAlgorithmReferenceName;
            // Providers are keyed in the processing context by that reference name, so an instance
            // can name an algorithm the context never registered.
            if (!processingContext.AnomalyDetectionProviders.ContainsKey(modelName))
            {
                throw new ArgumentException($"The processing context is not initialized for a machine learning algorithm named {modelName}.");
            }

            IAnomalyDetectionProvider anomalyDetectionProvider = processingContext.AnomalyDetectionProviders[modelName];

            // An empty tracking list is rejected up front. The map sent to the provider can still
            // be empty if none of the tracked properties resolves to a Number.
            if (collection.PropertiesToTrack.Count == 0)
            {
                throw new ArgumentException("The data collection definition does not have any property to send");
            }

            // Round-trips through a string, so a bool true becomes "True" and parses. Strings such
            // as "yes" make Convert.ToBoolean throw a FormatException.
            bool isAnomaly = Convert.ToBoolean(parameters[2].ToString());

            // Defaults to an empty mapping. Per-collection overrides, keyed by the collection
            // name, replace it and are passed to GetProperty alongside the instance properties.
            var mapping = new ModelPropertyCollection();
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(collectionName))
            {
                mapping = new ModelPropertyCollection() { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[collectionName] };
            }

            Dictionary<string, float> dataPoints = new();

            foreach (var property in collection.PropertiesToTrack)
            {
                var propertyValue = DataCollectionDefinition.GetProperty(property, collectionModelProperties, mapping);
                // Only Number-typed values are kept. A tracked string property is left out without
                // any error, so the provider sees fewer keys than PropertiesToTrack lists.
                if (propertyValue.Type == ModelPropertyType.Number)
                {
                    // Assigning through the indexer means a name listed twice overwrites its
                    // earlier value instead of throwing. Convert.ToSingle narrows the value to
                    // float precision.
                    dataPoints[property] = Convert.ToSingle(propertyValue.Value);
                }
            }

            await anomalyDetectionProvider.ReportAnomalyDataAsync(dataPoints, isAnomaly);

            // 0 is the fixed numeric result, returned only after the provider call has completed.
            return 0;
        }

        /// <summary>
        /// Runs the same validation and data gathering as REPORT_ANOMALY_DATA, but without a label
        /// and synchronously, and returns the provider's verdict.
        /// </summary>
        [Name("GET_ANOMALY_PREDICTION")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Get an anomaly prediction for a given data collection using the associated machine learning algorithm (if configured).")]
        [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to store in the shared data.")]
        [RequiresInstanceDetails]
        [Category(FunctionCategory.Miscellaneous)]
        [Example("GET_ANOMALY_PREDICTION(\"MyCollection\")", "Get a prediction from the associated ML algorithm on whether the current values of MyCollection constitute an anomaly.")]
        public static Object DetectAnomaly(params object[] parameters)
        {
            // 1 + 1 = 2 slots: descriptor and collection name.
            const int FUNCTIONS_NUMBER_OF_PARAMETERS = 1;
            int requiredArgumentCount = _numberOfDTVariables + FUNCTIONS_NUMBER_OF_PARAMETERS;
            if (parameters.Length != requiredArgumentCount)
            {
                throw new ArgumentException($"The function takes {FUNCTIONS_NUMBER_OF_PARAMETERS} parameters");
            }

            if (parameters[0] is not ContextDescriptor contextDescriptor)
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = contextDescriptor.ProcessingContext;
            var collections = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;
            var collectionModelProperties = new ModelPropertyCollection() { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties };

            string collectionName = parameters[1] as string;
            var collection = collections.ContainsKey(collectionName) ? collections[collectionName] : null;
            if (collection is null)
            {
                throw new ArgumentException($"The provided data collection name is not valid: {collectionName}");
            }

            if (!(contextDescriptor.DigitalTwinInstance.DataCollectionAnomalyDetectionDefinitions.ContainsKey(collectionName)))
            {
                throw new ArgumentException($"The provided data collection is not configured for anomaly detection.");
            }

            // Get algorithm
            var modelName = contextDescriptor.DigitalTwinInstance.DataCollectionAnomalyDetectionDefinitions[collectionName].MachineLearningAlgorithmReferenceName;
            if (!processingContext.AnomalyDetectionProviders.ContainsKey(modelName))
            {
                throw new ArgumentException($"The processing context is not initialized for a machine learning algorithm named {modelName}.");
            }

            IAnomalyDetectionProvider anomalyDetectionProvider = processingContext.AnomalyDetectionProviders[modelName];

            if (collection.PropertiesToTrack.Count == 0)
            {
                throw new ArgumentException("The data collection definition does not have any property to send");
            }

            var mapping = new ModelPropertyCollection();
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(collectionName))
            {
                mapping = new ModelPropertyCollection() { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[collectionName] };
            }

            Dictionary<string, float> dataPoints = new();

            foreach (var property in collection.PropertiesToTrack)
            {
                var propertyValue = DataCollectionDefinition.GetProperty(property, collectionModelProperties, mapping);
                if (propertyValue.Type == ModelPropertyType.Number)
                {
                    dataPoints[property] = Convert.ToSingle(propertyValue.Value);
                }
            }

            // The provider's result is returned unchanged, and the function declares a Boolean
            // return type.
            return anomalyDetectionProvider.DetectAnomaly(dataPoints);
        }
    }
}

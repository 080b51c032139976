namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    using Aldator.Modules.DigitalTwin.Abstractions;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides ext methods for running anomaly detection on a <see cref="RuleBasedDigitalTwinModel"/>
    /// </summary>
    public static class RuleBasedTwinModelExt
    {
        
        /// <summary>
        /// Run spike-based anomaly detection for all enabled properties.
        /// </summary>
        /// <param name="model">The associated <see cref="RuleBasedDigitalTwinModel"/></param>
        /// <param name="context">The relevant <see cref="IProcessingContext"/>.</param>
        /// <returns>
        /// A map of property names to <see cref="AnomalyDetails"/> if any spike anomalies are detected.
        /// </returns>
        public static async Task<Dictionary<string, AnomalyDetails>> CheckForDataSpikes(this RuleBasedDigitalTwinModel model, ProcessingContext<RuleBasedDigitalTwinModel> context)
        {
            var anomalyDetails = new Dictionary<string, AnomalyDetails>();
            foreach (var definition in model.PropertyAnomalyDetectionDefinitions.Where(d => d.Value.SpikeDetectionEnabled))
            {
                var propertyName = definition.Key;

                if (model.AnomalyDetectors.ContainsKey(propertyName) && model.AnomalyDetectionDataPoints.ContainsKey(propertyName))
                {
                    var analyzer = new AnomalyDetectorAction();

                    var spikeAnomaly = analyzer.DetectSpike(model.AnomalyDetectors[propertyName], model.AnomalyDetectionDataPoints[propertyName].Items);

                    if (spikeAnomaly != null)
                    {
                        anomalyDetails[propertyName] = spikeAnomaly;
                    }
                }  
            }
            return anomalyDetails;
        }

        /// <summary>
        /// Run trend-change detection for all enabled properties.
        /// </summary>
        /// <param name="model">The associated <see cref="RuleBasedDigitalTwinModel"/></param>
        public static void CheckForTrendChanges(this RuleBasedDigitalTwinModel model)
        {
            foreach (var definition in model.PropertyAnomalyDetectionDefinitions.Where(d => d.Value.TrendDetectionEnabled))
            {
                var propertyName = definition.Key;

                if (model.AnomalyDetectors.ContainsKey(propertyName) && model.AnomalyDetectionDataPoints.ContainsKey(propertyName))
                {
                    model.AnomalyDetectors[propertyName].DetectTrendChange(model);
                }
            }
        }

        /// <summary>
        /// Run automatic anomaly detection for all enabled data collections.
        /// </summary>
        /// <param name="model">The associated <see cref="RuleBasedDigitalTwinModel"/></param>
        /// <param name="message">The current <see cref="RuleBasedTwinMessage"/></param>
        /// <param name="processingContext"></param>
        /// <returns>
        /// if any list contains any anomalies detected - Potential type of anomaly: Error, ChangePoint, or Anomaly.
        /// </returns>
        public static List<AnomalyDetails> DetectAnomaliesForDataCollections(
            this RuleBasedDigitalTwinModel model, 
            RuleBasedTwinMessage message, 
            ProcessingContext<RuleBasedDigitalTwinModel> processingContext)
        {
            var currentTime = message.OriginationTimestamp;
            foreach (var anomalyDefinition in model.DataCollectionAnomalyDetectionDefinitions.Values)
            {
                if (anomalyDefinition.IsAutomated)
                {
                    var dataCollection = model.DataCollectionDefinitions.ContainsKey(anomalyDefinition.DataCollectionName) ? model.DataCollectionDefinitions[anomalyDefinition.DataCollectionName] : null;
                    if (dataCollection != null)
                    {
                        // Get properties to run anomaly detection on. Acceptable names are "PropertyName" or "Incoming.PropertyName"
                        var propertyMap = new Dictionary<string, float>();
                        foreach (var propertyName in dataCollection.PropertiesToTrack)
                        {
                            var splitPropertyName = propertyName.Split(new string[] { "Incoming." }, StringSplitOptions.RemoveEmptyEntries);
                            float propertyValue;

                            if (splitPropertyName.Length == 1 && splitPropertyName[0].Length != propertyName.Length)
                            {
                                // Which means it came in as an "Incoming.PropertyName"
                                if (message.Properties.ContainsKey(splitPropertyName[0]))
                                {
                                    propertyValue = Convert.ToSingle(message.Properties[splitPropertyName[0]].Value);
                                }
                                else
                                {
                                    throw new Exception("Unable to retrieve property " + propertyName + " in message properties");
                                }
                            } else
                            {                                
                                if (model.InstanceProperties.ContainsKey(propertyName))
                                {
                                    propertyValue = Convert.ToSingle(model.InstanceProperties[propertyName].Value);
                                }
                                else
                                {
                                    throw new Exception("Unable to retrieve property " + propertyName + " in instance properties");
                                }
                            }
                            propertyMap.Add(propertyName, propertyValue);
                        }

                        if (propertyMap.Count == dataCollection.PropertiesToTrack.Count)
                        {
                            var detector = processingContext.AnomalyDetectionProviders.ContainsKey(anomalyDefinition.MachineLearningAlgorithmReferenceName) ? processingContext.AnomalyDetectionProviders[anomalyDefinition.MachineLearningAlgorithmReferenceName] : null;
                            if (detector == null)
                            {
                                throw new Exception($"Anomaly detection manager {anomalyDefinition.MachineLearningAlgorithmReferenceName} not found for data collection {anomalyDefinition.DataCollectionName}.");
                            }
                            if (detector.DetectAnomaly(propertyMap))
                            {
                                var messageDetail = string.Join(",", propertyMap.Select(kvp => $"{kvp.Key}:{kvp.Value}"));
                                var anomalyDetail = new AnomalyDetails()
                                {
                                    PropertyName = dataCollection.Name,
                                    Type = AnomalyType.DataCollection,
                                    Timestamp = currentTime,
                                    Value = 0, // N/A for data collection anomaly
                                    Details = $"For data collection {dataCollection.Name}, possible anomaly detected on {currentTime.ToString("G")}: {messageDetail}"
                                };

                                model.ReportAnomaly(anomalyDetail);
                            }
                        }
                    }
                }
            }
            return model.GetDataCollectionAnomalies();            
        }

        /// <summary>
        /// Capture incoming data points to be used for anomaly detection.
        /// </summary>
        /// <param name="model">The associated <see cref="RuleBasedDigitalTwinModel"/></param>
        /// <param name="timestamp">The current time returned by <see cref="IProcessingContext.GetCurrentTime()"/>.</param>
        /// <param name="message">The current <see cref="RuleBasedTwinMessage"/></param>
        public  static void CaptureDataPoints(this RuleBasedDigitalTwinModel model, DateTimeOffset timestamp, RuleBasedTwinMessage message)
        {
            var currentTime = timestamp.UtcDateTime;

            // First, capture anomaly detection points from instance properties, if defined
            if (model.PropertyAnomalyDetectionDefinitions.Count > 0)
            {
                var numericProperties = model.InstanceProperties.Where(kvp => model.PropertyAnomalyDetectionDefinitions.ContainsKey(kvp.Key));

                if (numericProperties != null && numericProperties.Count() > 0)
                {
                    foreach (var property in numericProperties)
                    {
                        if (property.Value.Type == ModelPropertyType.Number && model.PropertyAnomalyDetectionDefinitions.ContainsKey(property.Key))
                        {
                            var propertyDefinition = model.PropertyAnomalyDetectionDefinitions[property.Key];
                            var numValue = Convert.ToSingle(property.Value.Value);
                            
                            // Add data point to new or existing list.
                            if (!model.AnomalyDetectionDataPoints.ContainsKey(property.Key))
                            {
                                model.AnomalyDetectionDataPoints.Add(property.Key, new ManagedList<AnomalyDetectionDataPoint>(propertyDefinition.Size));
                            } 
                            else if (model.AnomalyDetectionDataPoints[property.Key] == null)
                            {
                                model.AnomalyDetectionDataPoints[property.Key] = new ManagedList<AnomalyDetectionDataPoint>(propertyDefinition.Size);
                            }

                            model.AnomalyDetectionDataPoints[property.Key].AddItem(new AnomalyDetectionDataPoint() { Data = numValue, TimeStamp = currentTime });
                        }
                    }
                }
            }

            // Now capture anomaly detection points from numeric message properties, if defined
            var messagePropertyDefinitions = model.ModelDefinition?.MessagePropertiesDefinition?.Incoming;
            if (messagePropertyDefinitions != null && messagePropertyDefinitions.Count() > 0)
            {
                var numericProperty = messagePropertyDefinitions.Where(p => p.Type == ModelPropertyType.Number);
                foreach (var incomingProperty in numericProperty)
                {
                    // We expect the full message property path including "Incoming." to do the lookup.
                    // Get numeric properties and their detection preferences that are enabled for anomaly detection
                    var propertyName = "Incoming." + incomingProperty.Name;
                    var detectionDefinition = model.ModelDefinition.PropertyAnomalyDetectionDefinitions.FirstOrDefault(d => String.Compare(propertyName, d.PropertyName,true) == 0);
                    if (detectionDefinition != null)
                    {
                        var messageProperty = message.Properties.ContainsKey(incomingProperty.Name) ? message.Properties[incomingProperty.Name] : null;
                        if (messageProperty != null)
                        {
                            var numValue = Convert.ToSingle(messageProperty.Value);
                            // Add data point to new or existing list.
                            if (!model.AnomalyDetectionDataPoints.ContainsKey(propertyName))
                            {
                                model.AnomalyDetectionDataPoints.Add(propertyName, new ManagedList<AnomalyDetectionDataPoint>(detectionDefinition.Size));
                            }
                            else if (model.AnomalyDetectionDataPoints[propertyName] == null)
                            {
                                model.AnomalyDetectionDataPoints[propertyName] = new ManagedList<AnomalyDetectionDataPoint>(detectionDefinition.Size);
                            }

                            model.AnomalyDetectionDataPoints[propertyName].AddItem(new AnomalyDetectionDataPoint() { Data = numValue, TimeStamp = currentTime });
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// Report detected anomalies so they can be generated in the output for the current instance tick.
        /// </summary>
        /// <param name="model">The associated <see cref="RuleBasedDigitalTwinModel"/></param>
        /// <param name="anomaly">The <see cref="AnomalyDetails"/> to be added to the list for the current instance tick.</param>
        /// <remarks>
        /// Time-triggered collection details are tracked separately from rule-generated collection details.
        /// </remarks>
        public static void ReportAnomaly(this RuleBasedDigitalTwinModel model, AnomalyDetails anomaly)
        {
            if (anomaly.Type == AnomalyType.ChangePoint)
            {
                model.CurrentChangePoints.Add(anomaly);
            } else if (anomaly.Type == AnomalyType.DataCollection)
            {
                var propName = anomaly.PropertyName;
                if (model.DataCollectionAnomalyDetectionDefinitions.ContainsKey(propName))
                {
                    if (model.DataCollectionAnomalyDetectionDefinitions[propName].IntervalInSeconds == 0)
                    {
                        model.CurrentDataCollectionAnomalies.Add(anomaly);                        
                    } else
                    {
                        if (!model.AllDataCollectionAnomalies.ContainsKey(propName))
                        {
                            // Initialize new list to add detail.
                            model.AllDataCollectionAnomalies[anomaly.PropertyName] = new ConcurrentBag<AnomalyDetails>();
                        }
                        model.AllDataCollectionAnomalies[anomaly.PropertyName].Add(anomaly);
                    }
                }
            }
        }
    }
}

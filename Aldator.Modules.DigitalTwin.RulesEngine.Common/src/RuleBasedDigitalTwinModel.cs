/*
 * Models one rule-based digital twin instance. It gets its model definition from a static shared
 * by every instance, which is read once from a named cache in the two grid host environments. From
 * that definition it builds property values, event lists, anomaly detectors and machine-learning
 * lookups. Reported anomalies go into bags that callers drain, and data-collection anomalies with
 * a nonzero interval are first buffered per collection and released by timers that Init starts.
 * State is saved through ISerializable or SerializeToJson and restored through the serialization
 * constructor or DeserializeFromJson; both restore paths set SkipInit, so a later Init keeps the
 * restored values.
 */
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Threading;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common
{
    [Serializable]
    public class RuleBasedDigitalTwinModel : DigitalTwinBase<RuleBasedDigitalTwinModel>, ISerializable
    {
        public RuleBasedDigitalTwinModel()
            : base()
        {
            // Initialize the source app ID to that of the client to indicate that it is the actual source of latest updates.
            SourceNamespaceAppId = 0;

            // Starts at the largest ulong value, 18446744073709551615, which SerializeToJson
            // writes out unchanged until something else sets it.
            NextSimulationTimeUnixMsec = UInt64.MaxValue;

            // Allocates the empty dictionaries so that Init and the Init helpers can add to them
            // straight away.
            Initialize();
        }

        /// <summary>
        /// Outside the two grid host environments this returns without touching ModelDefinition, so
        /// the instance keeps whatever definition was assigned earlier, as Clone does. Inside them
        /// the definition is read from the cache once, under
        /// RulesEngineEnvironmentStatics.ModelName, and stored in the static; every later instance
        /// then reuses that same object.
        /// </summary>
        public void SetRulesEngineModelDefinition()
        {
            var hostEnvironment = RulesEngineEnvironmentStatics.HostEnvironment;
            if (hostEnvironment != RulesEngineHostEnvironment.AldatorClientInvocationGrid &&
                hostEnvironment != RulesEngineHostEnvironment.NamedCacheInvocationGrid)
            {
                return;
            }

            if (RulesEngineEnvironmentStatics.RulesEngineModelDefinition == null)
            {
                var connection = GridConnection.Connect(RulesEngineEnvironmentStatics.ConnectionStringToCache);
                var modelDefinitionCacheBuilder =
                    new CacheBuilder<string, RuleBasedModelDefinition>(Constants.RulesEngineModelDefinitionsNamespace, connection);

                var modelDefinitionCache =
                    modelDefinitionCacheBuilder
                        .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<RuleBasedModelDefinition>)
                        .Build();

                var modelDefinitionCacheEntry = modelDefinitionCache.Read(RulesEngineEnvironmentStatics.ModelName);
                // Any cache result other than Retrieved is treated as fatal, and its value is put
                // in the message so that a missing or failed read can be told apart.
                if (modelDefinitionCacheEntry.Result == ServerResult.Retrieved)
                {
                    RulesEngineEnvironmentStatics.RulesEngineModelDefinition = modelDefinitionCacheEntry.Value;
                }
                else
                {
                    throw new Exception($"Unexpected result reading rules engine model definition '{RulesEngineEnvironmentStatics.ModelName}' from AldaTor service: {modelDefinitionCacheEntry.Result}");
                }
            }

            ModelDefinition = RulesEngineEnvironmentStatics.RulesEngineModelDefinition;
        }
        /// <summary>
        /// Needs a definition, either loaded here or assigned beforehand, and throws without one.
        /// The Init helpers use Dictionary.Add, so calling Init a second time on an instance that
        /// was not skipped throws on the repeated keys.
        /// </summary>
        public override void Init(string id, string model)
        {
            base.Init(id, model);

            SetRulesEngineModelDefinition();

            if (ModelDefinition != null)
            {
                // Id is assigned before InitProperties runs, because InitProperties copies Id into
                // a property named "Id".
                Id = id;
                Model = model;

                // SkipInit is true only after DeserializeObject or DeserializeFromJson. In that
                // case the restored collections are kept, and only the Id and Model values are
                // rewritten and the timers started.
                if (!SkipInit)
                {
                    InitProperties();

                    InitEventLists();

                    InitDataCollections();

                    InitAnomalyDetectionForProperties();

                    InitAnomalyDetectionForDataCollections();

                    InitMachineLearningAlgoMetadata();

                    InitMachineLearningRetrainingSettings();
                }

                // The exact keys "Id" and "Model" must already be in InstanceProperties, either
                // from the definition or from a restore path, or these indexers throw
                // KeyNotFoundException.
                InstanceProperties["Id"].Value = id;
                InstanceProperties["Model"].Value = model;

                // Each Init call starts a new set of timers, one for each collection that
                // qualifies.
                StartAnomalyDetectionForDataCollections();
            }
            else
            {
                throw new Exception("The model definition for " + model + " could not be retrieved successfully.");
            }
        }

        [DataMember]
        public Dictionary<string, ModelPropertyObject> InstanceProperties { get; set; }

        [DataMember]
        public Dictionary<string, List<RulesEngineEvent>> EventLists { get; set; }

        /// <summary>
        /// Holds ChangePoint anomalies from ReportAnomaly until GetChangePoints drains them.
        /// </summary>
        public ConcurrentBag<AnomalyDetails> CurrentChangePoints { get; set; } = new ConcurrentBag<AnomalyDetails>();

        /// <summary>
        /// Holds data-collection anomalies that are ready to be read. ReportAnomaly adds to it
        /// directly for zero-interval collections, and the timers add to it for the others.
        /// </summary>
        public ConcurrentBag<AnomalyDetails> CurrentDataCollectionAnomalies { get; set; } = new ConcurrentBag<AnomalyDetails>();

        /// <summary>
        /// Buffers anomalies for each collection that has a nonzero interval. Access goes through
        /// dataCollectionAnomaliesLock, because Dictionary is not thread-safe and the timer
        /// callbacks run on pool threads.
        /// </summary>
        public Dictionary<string, ConcurrentBag<AnomalyDetails>> AllDataCollectionAnomalies { get; set; } = new Dictionary<string, ConcurrentBag<AnomalyDetails>>();

        public Dictionary<string, Dictionary<string, ModelPropertyObject>> InstancePropertyOverrides { get; set; } = new Dictionary<string, Dictionary<string, ModelPropertyObject>>();

        [DataMember]
        public Dictionary<string, EventListDefinition> EventListDefinitions { get; set; }

        [DataMember]
        public Dictionary<string, DataCollectionDefinition> DataCollectionDefinitions { get; set; }

        [DataMember]
        public Dictionary<string, PropertyAnomalyDetectionDefinition> PropertyAnomalyDetectionDefinitions { get; set; }

        [DataMember]
        public Dictionary<string, ManagedList<AnomalyDetectionDataPoint>> AnomalyDetectionDataPoints { get; set; }

        public Dictionary<string, AnomalyDetector> AnomalyDetectors { get; set; }

        public Dictionary<string, DataCollectionAnomalyDetectionDefinition> DataCollectionAnomalyDetectionDefinitions { get; set; }

        public Dictionary<string, MachineLearningTrainedAlgorithmInfo> MachineLearningTrainedAlgorithmInfos { get; set; }

        public Dictionary<string, MachineLearningAlgorithmRetrainingSettings> MachineLearningAlgorithmRetrainingSettings { get; set; }

        public RuleBasedModelDefinition ModelDefinition { get; set; }

        public bool AutoTimersHaveStarted { get; set; }

        private bool SkipInit { get; set; }

        private readonly object dataCollectionAnomaliesLock = new object();

        /// <summary>
        /// Keeps a reference to every timer started, so that the timers stay reachable and keep
        /// firing.
        /// </summary>
        private readonly List<Timer> dataCollectionAnomalyTimers = new List<Timer>();

        /// <summary>
        /// Removes every change point taken during the drain and returns them. ConcurrentBag gives
        /// no FIFO order, so the list order is not the order in which they were reported.
        /// </summary>
        public List<AnomalyDetails> GetChangePoints()
        {
            List<AnomalyDetails> changePoints = new List<AnomalyDetails>();
            while (!CurrentChangePoints.IsEmpty)
            {
                AnomalyDetails changePoint;
                // TryTake can fail when another thread removes the last item between IsEmpty and
                // this call. The loop then checks IsEmpty again instead of spinning on a null.
                if (CurrentChangePoints.TryTake(out changePoint))
                {
                    changePoints.Add(changePoint);
                }
            }
            return changePoints;
        }

        /// <summary>
        /// Works the same way as GetChangePoints, on the bag of ready data-collection anomalies.
        /// </summary>
        public List<AnomalyDetails> GetDataCollectionAnomalies()
        {
            List<AnomalyDetails> anomalies = new List<AnomalyDetails>();
            while (!CurrentDataCollectionAnomalies.IsEmpty)
            {
                AnomalyDetails anomaly;
                if (CurrentDataCollectionAnomalies.TryTake(out anomaly))
                {
                    anomalies.Add(anomaly);
                }
            }
            return anomalies;
        }

        /// <summary>
        /// Sorts an anomaly by its Type. Types other than ChangePoint and DataCollection are
        /// ignored, and so is a DataCollection anomaly whose PropertyName has no detection
        /// definition.
        /// </summary>
        public void ReportAnomaly(AnomalyDetails anomaly)
        {
            if (anomaly.Type == AnomalyType.ChangePoint)
            {
                CurrentChangePoints.Add(anomaly);
                return;
            }

            if (anomaly.Type == AnomalyType.DataCollection)
            {
                var dataCollectionName = anomaly.PropertyName;
                if (DataCollectionAnomalyDetectionDefinitions.ContainsKey(dataCollectionName))
                {
                    // An interval of 0 means the anomaly is released at once. Any other interval
                    // buffers it until that collection's timer fires.
                    if (DataCollectionAnomalyDetectionDefinitions[dataCollectionName].IntervalInSeconds == 0)
                    {
                        CurrentDataCollectionAnomalies.Add(anomaly);
                    }
                    else
                    {
                        // The same lock as ReportLatestDataCollectionAnomalies, so that creating a
                        // bag and draining it cannot interleave.
                        lock (dataCollectionAnomaliesLock)
                        {
                            if (!AllDataCollectionAnomalies.ContainsKey(dataCollectionName))
                            {
                                AllDataCollectionAnomalies[anomaly.PropertyName] = new ConcurrentBag<AnomalyDetails>();
                            }

                            AllDataCollectionAnomalies[anomaly.PropertyName].Add(anomaly);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for collections named in
        /// RulesEngineEnvironmentStatics.DataCollectionAnomalyDetectionModelNames. Definitions
        /// missing from that list get no timer.
        /// </summary>
        private void StartAnomalyDetectionForDataCollections()
        {
            foreach (var definition in DataCollectionAnomalyDetectionDefinitions)
            {
                var dataCollectionName = definition.Key;
                if (!RulesEngineEnvironmentStatics.DataCollectionAnomalyDetectionModelNames.Contains(dataCollectionName))
                {
                    continue;
                }

                // For example, an interval of 30 seconds gives 30000 ms, so the timer first fires
                // after 30000 ms and then every 30000 ms. An interval of 0 starts no timer, which
                // matches the immediate path in ReportAnomaly.
                var timeInMsec = definition.Value.IntervalInSeconds * 1000;
                if (timeInMsec > 0)
                {
                    // Set a timer for publishing latest anomalies.
                    dataCollectionAnomalyTimers.Add(new Timer(ReportLatestDataCollectionAnomalies, dataCollectionName, timeInMsec, timeInMsec));
                }
            }
        }

        /// <summary>
        /// Timer callback. Its state is the collection name that was passed when the timer was
        /// created.
        /// </summary>
        private void ReportLatestDataCollectionAnomalies(object dataCollectionNameAsObject)
        {
            var dataCollectionName = dataCollectionNameAsObject.ToString();
            lock (dataCollectionAnomaliesLock)
            {
                if (dataCollectionName != null && AllDataCollectionAnomalies.ContainsKey(dataCollectionName))
                {
                    // Moves the buffered anomalies into the ready bag. The emptied bag stays in
                    // the dictionary and is reused by later reports.
                    while (AllDataCollectionAnomalies[dataCollectionName].TryTake(out AnomalyDetails anomaly))
                    {
                        CurrentDataCollectionAnomalies.Add(anomaly);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the definition-derived dictionaries with empty ones and throws away what they
        /// held. The anomaly bags and InstancePropertyOverrides are not touched here.
        /// </summary>
        private void Initialize()
        {
            InstanceProperties = new Dictionary<string, ModelPropertyObject>();
            EventListDefinitions = new Dictionary<string, EventListDefinition>();
            EventLists = new Dictionary<string, List<RulesEngineEvent>>();

            DataCollectionDefinitions = new Dictionary<string, DataCollectionDefinition>();

            PropertyAnomalyDetectionDefinitions = new Dictionary<string, PropertyAnomalyDetectionDefinition>();
            AnomalyDetectionDataPoints = new Dictionary<string, ManagedList<AnomalyDetectionDataPoint>>();
            AnomalyDetectors = new Dictionary<string, AnomalyDetector>();

            DataCollectionAnomalyDetectionDefinitions = new Dictionary<string, DataCollectionAnomalyDetectionDefinition>();

            MachineLearningAlgorithmRetrainingSettings = new Dictionary<string, MachineLearningAlgorithmRetrainingSettings>();
            MachineLearningTrainedAlgorithmInfos = new Dictionary<string, MachineLearningTrainedAlgorithmInfo>();

            AutoTimersHaveStarted = false;
        }

        #region ISerializable Implementation
        /// <summary>
        /// Does not chain to the parameterless constructor, so SourceNamespaceAppId and
        /// NextSimulationTimeUnixMsec are not set here. Field initializers such as the anomaly bags
        /// still run.
        /// </summary>
        public RuleBasedDigitalTwinModel(
          SerializationInfo info,
          StreamingContext context)
        {
            DeserializeObject(info);
        }

        void ISerializable.GetObjectData(
          SerializationInfo info,
          StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            SerializeObject(info);
        }
        #endregion

        /// <summary>
        /// ModelDefinition is copied before Init, so that Init does not throw in hosts where
        /// SetRulesEngineModelDefinition returns early. Init rebuilds the properties from the
        /// definition's initial values, and then only the current property values are copied over.
        /// Event lists, data points and anomalies are not carried across, and the clone starts its
        /// own timers.
        /// </summary>
        public RuleBasedDigitalTwinModel Clone()
        {
            var modelClone = new RuleBasedDigitalTwinModel();
            modelClone.ModelDefinition = ModelDefinition;
            modelClone.Init(Id, Model);
            modelClone.Id = Id;

            foreach (var property in InstanceProperties)
            {
               // Every source key must also exist in the rebuilt clone, or this indexer throws
               // KeyNotFoundException.
               modelClone.InstanceProperties[property.Key].Value = property.Value.Value;
            }

            return modelClone;
        }

        /// <summary>
        /// Adds or replaces each event list definition by name. An event list is created only when
        /// none exists, so events already held are kept.
        /// </summary>
        private void InitEventLists()
        {
            foreach (var list in ModelDefinition.EventListDefinitions)
            {
                if (!EventListDefinitions.ContainsKey(list.Name))
                {
                    EventListDefinitions.Add(list.Name, list);
                }
                else
                {
                    EventListDefinitions[list.Name] = list;
                }

                if (!EventLists.ContainsKey(list.Name))
                {
                    EventLists.Add(list.Name, new List<RulesEngineEvent>());
                }
            }
        }

        /// <summary>
        /// Adds or replaces each data collection definition by its Name, so a later definition with
        /// the same name wins.
        /// </summary>
        private void InitDataCollections()
        {
            foreach (var dataCollection in ModelDefinition.DataCollectionDefinitions)
            {
                if (!DataCollectionDefinitions.ContainsKey(dataCollection.Name))
                {
                    DataCollectionDefinitions.Add(dataCollection.Name, dataCollection);
                }
                else
                {
                    DataCollectionDefinitions[dataCollection .Name] = dataCollection;
                }
            }
        }

        /// <summary>
        /// Uses Add, so a repeated PropertyName throws ArgumentException, and the method must run
        /// against dictionaries that Initialize has just cleared. Unlike the other helpers it does
        /// not check for a null source list.
        /// </summary>
        private void InitAnomalyDetectionForProperties()
        {
            foreach (var propertyAnomalyDefinition in ModelDefinition.PropertyAnomalyDetectionDefinitions)
            {
                PropertyAnomalyDetectionDefinitions.Add(propertyAnomalyDefinition.PropertyName, propertyAnomalyDefinition);

                // The threshold is stored as a percentage, so a definition value of 25 reaches the
                // detector as 0.25.
                AnomalyDetectors[propertyAnomalyDefinition.PropertyName] = new AnomalyDetector(
                    propertyAnomalyDefinition.PropertyName,
                    propertyAnomalyDefinition.Size,
                    propertyAnomalyDefinition.SpikeDetectionEnabled,
                    propertyAnomalyDefinition.TrendDetectionEnabled,
                    propertyAnomalyDefinition.TrendDetectionThreshold/100.0,
                    propertyAnomalyDefinition.TrendDetectionTimeFrameInSeconds);

                // Each property's data point list is built with the same Size as its detector.
                AnomalyDetectionDataPoints[propertyAnomalyDefinition.PropertyName] = new ManagedList<AnomalyDetectionDataPoint>(propertyAnomalyDefinition.Size);
            }
        }

        /// <summary>
        /// A null or empty source list is skipped. Otherwise entries are keyed by
        /// DataCollectionName, and a repeated name throws ArgumentException.
        /// </summary>
        private void InitAnomalyDetectionForDataCollections()
        {
            if (ModelDefinition.DataCollectionAnomalyDetectionDefinitions != null && ModelDefinition.DataCollectionAnomalyDetectionDefinitions.Count > 0)
            {
                foreach (var dataCollectionAnomalyDefinition in ModelDefinition.DataCollectionAnomalyDetectionDefinitions)
                {
                    DataCollectionAnomalyDetectionDefinitions.Add(dataCollectionAnomalyDefinition.DataCollectionName, dataCollectionAnomalyDefinition);
                }
            }
        }

        /// <summary>
        /// Keyed by ReferenceName, and a repeated name throws ArgumentException.
        /// </summary>
        private void InitMachineLearningAlgoMetadata()
        {
            if (ModelDefinition.MachineLearningTrainedAlgorithmInfos != null && ModelDefinition.MachineLearningTrainedAlgorithmInfos.Count > 0)
            {
                foreach (MachineLearningTrainedAlgorithmInfo mlAlgoMetadata in ModelDefinition.MachineLearningTrainedAlgorithmInfos)
                {
                    MachineLearningTrainedAlgorithmInfos.Add(mlAlgoMetadata.ReferenceName, mlAlgoMetadata);
                }
            }
        }

        /// <summary>
        /// Keyed by AlgorithmReferenceName, and a repeated name throws ArgumentException.
        /// </summary>
        private void InitMachineLearningRetrainingSettings()
        {
            if (ModelDefinition.MachineLearningAlgorithmRetrainingSettings != null && ModelDefinition.MachineLearningAlgorithmRetrainingSettings.Count > 0)
            {
                foreach (MachineLearningAlgorithmRetrainingSettings mlRetrainingSettings in ModelDefinition.MachineLearningAlgorithmRetrainingSettings)
                {
                    MachineLearningAlgorithmRetrainingSettings.Add(mlRetrainingSettings.AlgorithmReferenceName, mlRetrainingSettings);
                }
            }
        }

        /// <summary>
        /// Creates one property object per definition, and a later definition with the same name
        /// replaces an earlier one. A type is checked only when an initial value exists, so a
        /// NotDefined type throws only in that case.
        /// </summary>
        private void InitProperties()
        {
            if (ModelDefinition != null)
            {
                foreach (var property in ModelDefinition.InstancePropertyDefinitions)
                {
                    InstanceProperties[property.Name] = ModelPropertyObject.CreateNewPropertyObject(property.Type);

                    if (property.InitialValue != null)
                    {
                        var stringValue = property.InitialValue.ToString();
                        switch (property.Type)
                        {
                            case ModelPropertyType.NotDefined:
                                throw new Exception("Undefined type for property " + property.Name);
                            case ModelPropertyType.Number:
                                {
                                    double doubleValue;
                                    // Parsed with the current culture. "12.5" passes where '.' is
                                    // the decimal separator, "abc" throws, and the stored value
                                    // stays the original string.
                                    if (!double.TryParse(stringValue, out doubleValue))
                                    {
                                        throw new Exception(stringValue + " cannot be parsed as a double precision number.");
                                    }
                                    break;
                                }
                            case ModelPropertyType.Boolean:
                                {
                                    bool boolValue;
                                    // bool.TryParse accepts "true" or "False" in any case, but not
                                    // "1" or "yes".
                                    if (!bool.TryParse(stringValue, out boolValue))
                                    {
                                        throw new Exception(stringValue + " cannot be parsed as a boolean.");
                                    }
                                    break;
                                }
                            // DateTimeString values are not checked, and any other type falls
                            // through to be stored as text.
                            case ModelPropertyType.DateTimeString:
                                break;
                        }

                        InstanceProperties[property.Name].Value = stringValue;
                    }

                    // For the built-in instance properties (like "Model" and "Id"), store the appropriate initial values.
                    if (string.Compare(property.Name, "Model", ignoreCase: true) == 0)
                    {
                        // The name is matched without case, so a property called "model" gets the
                        // definition's ModelName and any initial value is overwritten.
                        InstanceProperties[property.Name].Value = ModelDefinition.ModelName;
                    }
                    else if (string.Compare(property.Name, "Id", ignoreCase: true) == 0)
                    {
                        InstanceProperties[property.Name].Value = Id;
                    }
                }
            }
        }

        /// <summary>
        /// Writes Id, Model and the definition as Newtonsoft JSON, then each property under its own
        /// name except the exact keys "Id" and "Model". SerializationInfo.AddValue throws if a
        /// property name repeats an entry that is already written, such as "EventLists".
        /// </summary>
        private void SerializeObject(SerializationInfo info)
        {
            info.AddValue("Id", Id);
            info.AddValue("Model", Model);
            info.AddValue("ModelDefinition", JsonConvert.SerializeObject(ModelDefinition));

            foreach (var property in InstanceProperties)
            {
                if (string.CompareOrdinal(property.Key, "Id") != 0 && string.CompareOrdinal(property.Key, "Model") != 0)
                {
                    info.AddValue(property.Key, JToken.FromObject(property.Value.Value));
                }
            }

            info.AddValue("EventLists", EventLists);
            info.AddValue("AnomalyDetectionDataPoints", AnomalyDetectionDataPoints);
        }

        /// <summary>
        /// Writes a flat JSON object. Number and Boolean values are parsed back so that they appear
        /// as JSON numbers and booleans. For example, "3.5" is written as 3.5, while a value that
        /// cannot be parsed is left out entirely.
        /// </summary>
        public string SerializeToJson()
        {
            var jsonObject = new JObject();
            // JObject.Add throws on duplicate keys, so a property named like one of these fixed
            // keys would throw later in the loop.
            jsonObject.Add("Id", Id);
            jsonObject.Add("Model", Model);
            jsonObject.Add("SourceNamespaceAppId", SourceNamespaceAppId);
            jsonObject.Add("NextSimulationTimeUnixMsec", NextSimulationTimeUnixMsec);

            foreach (var property in InstanceProperties)
            {
                if (string.CompareOrdinal(property.Key, "Id") != 0 && string.CompareOrdinal(property.Key, "Model") != 0)
                {
                 switch (property.Value.Type)
                    {
                        case ModelPropertyType.Number:
                            if (double.TryParse(property.Value.Value, out var numberSerializedValue))
                            {
                                jsonObject.Add(property.Key, JToken.FromObject(numberSerializedValue));
                            }
                            break;
                        case ModelPropertyType.Boolean:
                            if (bool.TryParse(property.Value.Value, out var boolSerializedValue))
                            {
                                jsonObject.Add(property.Key, JToken.FromObject(boolSerializedValue));
                            }
                            break;
                        default:
                            jsonObject.Add(property.Key, JToken.FromObject(property.Value.Value));
                            break;
                    }
                }
            }

            jsonObject.Add("EventLists", JToken.FromObject(EventLists));
            jsonObject.Add("AnomalyDetectionDataPoints", JToken.FromObject(AnomalyDetectionDataPoints));

            return JsonConvert.SerializeObject(jsonObject);
        }

        /// <summary>
        /// Unlike Init, this never calls InitProperties. Only "Id", "Model" and the pending
        /// properties that match a definition end up in InstanceProperties.
        /// </summary>
        public void DeserializeFromJson(string instanceId, string modelName, Dictionary<string, List<RulesEngineEvent>> eventLists, Dictionary<string, ManagedList<AnomalyDetectionDataPoint>> anomalyDetectionDataPoints, List<(string name, JsonElement value)> pendingProperties)
        {
            // Loads the definition first, because every Init helper below reads ModelDefinition
            // and throws NullReferenceException without it.
            SetRulesEngineModelDefinition();

            Initialize();

            SkipInit = true;
            this.Id = instanceId;
            this.Model = modelName;
            InitEventLists();
            InitDataCollections();
            InitAnomalyDetectionForProperties();
            InitAnomalyDetectionForDataCollections();
            InitMachineLearningAlgoMetadata();
            InitMachineLearningRetrainingSettings();
            // Replaces the empty lists that the helpers just built with the caller's restored
            // collections.
            this.EventLists = eventLists;
            this.AnomalyDetectionDataPoints = anomalyDetectionDataPoints;

            InstanceProperties.Add("Id", ModelPropertyObject.CreateNewPropertyObject(ModelPropertyType.String, instanceId));
            InstanceProperties.Add("Model", ModelPropertyObject.CreateNewPropertyObject(ModelPropertyType.String, modelName));
            foreach ((var name, var value) in pendingProperties)
            {
                // Names are matched with ordinal, case-sensitive equality, and a pending property
                // without a matching definition is dropped. A defined "Id" or "Model" entry
                // overwrites the values added just above.
                var propertyDef = ModelDefinition?.InstancePropertyDefinitions.FirstOrDefault(p => p.Name == name);
                if (propertyDef != null)
                {
                    var objValue = ConvertJsonElement(value);

                    InstanceProperties[name] = ModelPropertyObject.CreateNewPropertyObject(propertyDef.Type, objValue);
                }
            }
        }

        /// <summary>
        /// Integral numbers that fit in Int64 come back as long and others as double, so 42 becomes
        /// 42L and 4.2 becomes 4.2. Objects and arrays are returned as the JsonElement itself, and
        /// null or undefined values as null.
        /// </summary>
        private static object ConvertJsonElement(JsonElement element)
            => element.ValueKind switch
            {
                JsonValueKind.String => element.GetString(),
                JsonValueKind.Number => element.TryGetInt64(out var l) ? l : element.GetDouble(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Object => element,
                JsonValueKind.Array => element,
                _ => null
            };

        /// <summary>
        /// Takes the definition from the serialized JSON rather than from the static cache, so a
        /// restored instance has its own copy of the definition.
        /// </summary>
        private void DeserializeObject(SerializationInfo info)
        {
            Initialize();

            SkipInit = true;
            Id = info.GetString("Id");
            Model = info.GetString("Model");

            var modelDefinitionJson = info.GetString("ModelDefinition");
            ModelDefinition = JsonConvert.DeserializeObject<RuleBasedModelDefinition>(modelDefinitionJson);

            InstanceProperties = new Dictionary<string, ModelPropertyObject>();
            EventListDefinitions = new Dictionary<string, EventListDefinition>();
            DataCollectionDefinitions = new Dictionary<string, DataCollectionDefinition>();

            InitEventLists();
            InitDataCollections();
            InitAnomalyDetectionForProperties();
            InitAnomalyDetectionForDataCollections();
            InitMachineLearningAlgoMetadata();
            InitMachineLearningRetrainingSettings();

            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Name == "EventLists")
                {
                    EventLists = JsonConvert.DeserializeObject<Dictionary<string, List<RulesEngineEvent>>>(enumerator.Value.ToString());
                    continue;
                }
                else if (enumerator.Name == "AnomalyDetectionDataPoints")
                {
                    AnomalyDetectionDataPoints = JsonConvert.DeserializeObject<Dictionary<string, ManagedList<AnomalyDetectionDataPoint>>>(enumerator.Value.ToString());
                    continue;
                }

                // Every entry not handled above, including "Id", "Model" and "ModelDefinition", is
                // matched to a property definition by exact name. Entries without a match are
                // ignored, so "Id" and "Model" are restored only if the definition declares them.
                var propertyDefinition = ModelDefinition.InstancePropertyDefinitions.FirstOrDefault(p => p.Name == enumerator.Name);
                if (propertyDefinition != null)
                {
                    InstanceProperties.Add(propertyDefinition.Name, ModelPropertyObject.CreateNewPropertyObject(propertyDefinition.Type, enumerator.Value));
                }
            }
        }
    }
}

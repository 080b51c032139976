/*
 * Writes twins to the cache stream and reads them back. Serialize uses the rule-based twin's own
 * JSON and Newtonsoft for any other type. Deserialize walks the root object once: known members go
 * into locals and every other member is kept as a pending instance property. It then builds a
 * RuleBasedDigitalTwinModel from these and fills in each defined property the JSON lacks. Last it
 * sets the optional source app id and next simulation time, and casts the twin to T.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.Json;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
    using Newtonsoft.Json;

    /// <summary>
    /// Cache serialization of rule-based twins: the JSON of RuleBasedDigitalTwinModel.SerializeToJson
    /// (Id, Model, one member per instance property, event lists and anomaly data points). Reading
    /// also accepts a partial object, such as the one a client sends to create a twin: the defined
    /// properties it lacks take their initial values.
    /// </summary>
    public static class RuleBasedModuleSerialization
    {
        /// <summary>
        /// Writes UTF-8 bytes with no byte-order mark at the stream's current position. It neither
        /// flushes nor rewinds the stream.
        /// </summary>
        public static void Serialize<T>(T obj, Stream stream)
        {
            var json = obj is RuleBasedDigitalTwinModel model ? model.SerializeToJson() : JsonConvert.SerializeObject(obj);
            var bytes = Encoding.UTF8.GetBytes(json);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The root must be a JSON object, because EnumerateObject throws on any other kind, such
        /// as an array.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            using var document = JsonDocument.Parse(stream);
            var root = document.RootElement;

            string id = null;
            string modelName = null;
            var eventLists = new Dictionary<string, List<RulesEngineEvent>>();
            var dataPoints = new Dictionary<string, ManagedList<AnomalyDetectionDataPoint>>();
            // Any member whose name is not matched below is taken as an instance property, so a
            // twin's properties need no fixed list here.
            var pendingProperties = new List<(string name, JsonElement value)>();
            uint? sourceAppId = null;
            ulong? nextSimulationTime = null;

            foreach (var member in root.EnumerateObject())
            {
                switch (member.Name)
                {
                    case "Id":
                        id = member.Value.ToString();
                        break;
                    case "Model":
                        modelName = member.Value.ToString();
                        break;
                    case "SourceNamespaceAppId":
                        // GetUInt32 throws for a value that is not a number in the uint range,
                        // such as -1 or "12".
                        sourceAppId = member.Value.GetUInt32();
                        break;
                    case "NextSimulationTimeUnixMsec":
                        nextSimulationTime = member.Value.GetUInt64();
                        break;
                    case "EventLists":
                        // A JSON null here deserializes to null, and the ?? keeps the empty
                        // dictionary, so the twin never receives null event lists.
                        eventLists = JsonConvert.DeserializeObject<Dictionary<string, List<RulesEngineEvent>>>(member.Value.GetRawText()) ?? eventLists;
                        break;
                    case "AnomalyDetectionDataPoints":
                        dataPoints = JsonConvert.DeserializeObject<Dictionary<string, ManagedList<AnomalyDetectionDataPoint>>>(member.Value.GetRawText()) ?? dataPoints;
                        break;
                    default:
                        // Clone keeps the element readable after the using disposes the document
                        // at the end of this method.
                        pendingProperties.Add((member.Name, member.Value.Clone()));
                        break;
                }
            }

            var twin = new RuleBasedDigitalTwinModel();
            // The fill-in loop below reads ModelDefinition and InstanceProperties only after this
            // call.
            twin.DeserializeFromJson(id, modelName, eventLists, dataPoints, pendingProperties);

            // A defined property the JSON lacks (a twin created from a CSV row has only its columns) starts as a new twin's does.
            foreach (var property in twin.ModelDefinition?.InstancePropertyDefinitions ?? new List<ModelPropertyDefinition>())
            {
                // Values that came from the JSON are never overwritten. Only a missing name gets a
                // new object, built from InitialValue when the definition has one and from the
                // type's default otherwise.
                if (!twin.InstanceProperties.ContainsKey(property.Name))
                {
                    twin.InstanceProperties[property.Name] = property.InitialValue == null ? ModelPropertyObject.CreateNewPropertyObject(property.Type) : ModelPropertyObject.CreateNewPropertyObject(property.Type, property.InitialValue);
                }
            }
            // Set only when the member was present. If it is absent, the value the new twin
            // already holds is kept.
            if (sourceAppId.HasValue)
            {
                twin.SourceNamespaceAppId = sourceAppId.Value;
            }

            if (nextSimulationTime.HasValue)
            {
                twin.NextSimulationTimeUnixMsec = nextSimulationTime.Value;
            }

            // The twin is always built as a RuleBasedDigitalTwinModel. So T must be that type or
            // one it converts to, such as object; any other T throws after all the work.
            if (twin is T result)
            {
                return result;
            }

            throw new InvalidOperationException($"Rule-based serialization cannot produce a {typeof(T).Name}.");
        }
    }
}

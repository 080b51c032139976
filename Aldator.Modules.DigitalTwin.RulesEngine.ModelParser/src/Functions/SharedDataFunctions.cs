/*
 * Copies a digital twin instance's data collection values into, and back out of, two key-value
 * stores reached through the processing context: one shared by instances of the current model and
 * one shared globally. Each public function receives a parameter array whose first element is the
 * context descriptor, followed by the rule's own arguments, and checks both before acting. The PUT
 * functions gather the collection's tracked properties, with that collection's overrides, into a
 * SharedDataPayload, and PutPayloadAsync serializes it to UTF-8 JSON and sends it to the store
 * chosen by the payload's Type. The GET functions read bytes for a key, decode them, and
 * GetPropertyValuesFromPayloadAsync assigns the matching stored values back onto the instance
 * properties. The REMOVE and CLEAR functions delete one key or a whole store and report the
 * outcome as a Boolean.
 */
using Newtonsoft.Json;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Text;
using System.Threading.Tasks;
using static Aldator.Modules.DigitalTwin.RulesEngine.Common.RuleBasedDigitalTwinModel;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// Defines functions related to the shared data.
    /// </summary>
    public class SharedDataFunctions
    {
        /// <summary>
        /// Count of leading values placed ahead of the rule's own arguments; every function expects
        /// parameters[0] to be the context descriptor, so PUT("MyCollection", "myKey") arrives as a
        /// three-element array and CLEAR() as a one-element array.
        /// </summary>
        private const int _numberOfDTVariables = 1;

        /// <summary>
        /// Model-scoped store: builds a payload from the named data collection and writes it under
        /// the key, returning the Boolean result of the write.
        /// </summary>
        [Name("PUT")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Stores the content of a data collection in the model's shared data for use by other instances of the current model.")]
        [Category(FunctionCategory.SharedData)]
        [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to store in the shared data.")]
        [Parameter("key", ResolutionType.String, "The key under which the data will be stored.")]
        [RequiresInstanceDetails]
        [Async]
        [Example("PUT(\"MyCollection\", \"myKey\")", "Stores the content of MyCollection into the current model's shared data store, under the key \"myKey\".")]
        [Remarks("The provided data collection can only contain instance properties (not incoming message properties).")]
        public static async Task<object> PutModelSharedData(params object[] parameters)
        {
            // The arity check counts only the rule's own arguments, so the message reports 2 even
            // though the array must hold 3 elements.
            var requiredParams = 2;
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            // The pattern match both validates the first element and binds it as context for the
            // rest of the method.
            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;
            var dataCollections = context.DigitalTwinInstance.DataCollectionDefinitions;

            // Wraps the instance properties in a property collection so they can be passed to
            // DataCollectionDefinition.GetProperty together with the override collection.
            var instance = new ModelPropertyCollection
            {
                Properties = context.DigitalTwinInstance.InstanceProperties
            };

            // A non-string argument becomes null here and falls through to the lookup below.
            var dataCollectionName = parameters[1] as string;
            // An unknown collection name yields null, which is turned into an ArgumentException
            // naming the value passed.
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;
            if (dataCollection == null)
            {
                throw new ArgumentException("The provided data collection name is not valid: " + dataCollectionName);
            }

            // A collection with no tracked properties is rejected, so an empty payload is never
            // written to the store.
            if (dataCollection.PropertiesToTrack.Count == 0)
            {
                throw new ArgumentException("The data collection definition does not have any property to send");
            }

            // The key is taken with ToString rather than a cast, so a numeric argument such as 5
            // is stored under the key "5".
            var key = parameters[2].ToString();
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The key cannot be empty.");
            }

            // Starts from an empty override collection so GetProperty always receives one;
            // overrides are looked up by data collection name, not by property name.
            var instanceOverride = new ModelPropertyCollection();
            if (context.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName))
            {
                instanceOverride = new ModelPropertyCollection
                {
                    Properties = context.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName]
                };
            }

            var serializedPayload = new ModelPropertyCollection();

            // Only the properties the collection tracks are copied, each keyed by its property
            // name, with its value resolved by GetProperty from the instance and override
            // collections.
            foreach (var property in dataCollection.PropertiesToTrack)
            {
                serializedPayload.Properties[property] = DataCollectionDefinition.GetProperty(property, instance, instanceOverride);
            }

            // Type Model makes PutPayloadAsync write to the model-scoped store; Key is written
            // into the serialized JSON as well as being used as the store key.
            var payload = new SharedDataPayload
            {
                Properties = serializedPayload,
                Type = SharedDataType.Model,
                Key = key
            };

            // The Boolean from PutPayloadAsync is returned boxed as object to match the function
            // signature shared by the rule functions.
            return await PutPayloadAsync(processingContext, payload);
        }

        /// <summary>
        /// Global store: same steps as PUT, differing only in the payload Type, which sends the
        /// write to the global store.
        /// </summary>
        [Name("PUT_GLOBAL")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Stores the content of a data collection in the global shared data for use by any models.")]
        [Category(FunctionCategory.SharedData)]
        [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to store in the shared data.")]
        [Parameter("key", ResolutionType.String, "The key under which the data will be stored.")]
        [RequiresInstanceDetails]
        [Async]
        [Example("PUT_GLOBAL(\"MyCollection\", \"myKey\")", "Stores the content of MyCollection into the global shared data, under the key \"myKey\".")]
        [Remarks("The provided data collection can only contain instance properties (not incoming message properties).")]
        public static async Task<object> PutGlobalSharedData(params object[] parameters)
        {
            var requiredParams = 2;
            // The array must hold the context descriptor plus exactly two arguments, the
            // collection name and the key.
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;
            var dataCollections = context.DigitalTwinInstance.DataCollectionDefinitions;

            var instance = new ModelPropertyCollection
            {
                Properties = context.DigitalTwinInstance.InstanceProperties
            };

            var dataCollectionName = parameters[1] as string;
            // An unknown collection name yields null and raises the ArgumentException below.
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;
            if (dataCollection == null)
            {
                throw new ArgumentException("The provided data collection name is not valid: " + dataCollectionName);
            }

            // Empty tracked-property lists are rejected before any store access.
            if (dataCollection.PropertiesToTrack.Count == 0)
            {
                throw new ArgumentException("The data collection definition does not have any property to send");
            }

            // ToString accepts non-string keys, e.g. a number 5 becomes the key "5".
            var key = parameters[2].ToString();
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The key cannot be empty.");
            }

            var instanceOverride = new ModelPropertyCollection();
            // Overrides are optional; without an entry for this collection name the empty
            // collection from the previous line is used.
            if (context.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName))
            {
                instanceOverride = new ModelPropertyCollection
                {
                    Properties = context.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName]
                };
            }

            var serializedPayload = new ModelPropertyCollection();

            // Each tracked property is resolved through GetProperty and written into the payload
            // collection under its own name.
            foreach (var property in dataCollection.PropertiesToTrack)
            {
                serializedPayload.Properties[property] = DataCollectionDefinition.GetProperty(property, instance, instanceOverride);
            }

            // Type Global routes the write to the global store in PutPayloadAsync.
            var payload = new SharedDataPayload
            {
                Properties = serializedPayload,
                Type = SharedDataType.Global,
                Key = key
            };

            return await PutPayloadAsync(processingContext, payload);
        }

        /// <summary>
        /// Reads the payload stored under the key in the global store and assigns its values onto
        /// the instance properties tracked by the named collection.
        /// </summary>
        [Name("GET_GLOBAL")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Populates the content of a data collection from values retrieved from the global shared data.")]
        [Category(FunctionCategory.SharedData)]
        [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to retrieve from the shared data.")]
        [Parameter("key", ResolutionType.String, "The key under which the data is stored.")]
        [RequiresInstanceDetails]
        [Async]
        [Example("GET_GLOBAL(\"MyCollection\", \"myKey\")", "Populates the content of MyCollection with data retrieved from the global shared data under \"myKey\".")]
        [Remarks("The provided data collection can only contain instance properties (not incoming message properties).")]
        public static async Task<object> GetGlobalSharedData(params object[] parameters)
        {
            var requiredParams = 2;
            // Arity check: the context descriptor plus the collection name and key.
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;
            var dataCollections = context.DigitalTwinInstance.DataCollectionDefinitions;

            var instance = new ModelPropertyCollection
            {
                Properties = context.DigitalTwinInstance.InstanceProperties
            };

            // A non-string name becomes null and fails the lookup below.
            var dataCollectionName = parameters[1] as string;
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;
            // Unlike the PUT functions there is no check for an empty tracked-property list; with
            // none, the assignment loop simply does nothing.
            if (dataCollection == null)
            {
                throw new ArgumentException("The provided data collection name is not valid: " + dataCollectionName);
            }

            // The key is taken with ToString, matching how the PUT functions take theirs, so a
            // value written by PUT_GLOBAL is found by the same argument.
            var key = parameters[2].ToString();
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The key cannot be empty.");
            }

            // The result carries a Status and the stored bytes; the bytes were written by
            // PutPayloadAsync as UTF-8 JSON.
            var value = await processingContext.SharedGlobalData.GetAsync(key);
            // A status other than ObjectRetrieved is only logged as a warning; the method does not
            // return early here.
            if (value.Status != CacheOperationStatus.ObjectRetrieved)
            {
                await processingContext.LogMessageAsync(LogSeverity.Warning, $"No value was found in the global shared data for key '{key}'.");
            }

            // Decodes the stored bytes back into the JSON text that PutPayloadAsync produced.
            var dataValue = Encoding.UTF8.GetString(value.Value);

            // The helper's result, false only when processing the JSON throws, becomes this
            // function's return value.
            return await GetPropertyValuesFromPayloadAsync(processingContext, instance, dataCollection, key, dataValue);
        }

        /// <summary>
        /// Model-scoped counterpart of GET_GLOBAL: reads from the store shared by instances of the
        /// current model and applies the stored values to the named collection's properties.
        /// </summary>
        [Name("GET")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Populates the content of a data collection from values retrieved from the model shared data.")]
        [Category(FunctionCategory.SharedData)]
        [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to retrieve from the shared data.")]
        [Parameter("key", ResolutionType.String, "The key under which the data is stored.")]
        [RequiresInstanceDetails]
        [Async]
        [Example("GET(\"MyCollection\", \"myKey\")", "Populates the content of MyCollection with data retrieved from the model shared data, stored under \"myKey\".")]
        [Remarks("The provided data collection can only contain instance properties (not incoming message properties).")]
        public static async Task<object> GetModelSharedData(params object[] parameters)
        {
            var requiredParams = 2;
            // Arity check: the context descriptor plus the collection name and key.
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;
            var dataCollections = context.DigitalTwinInstance.DataCollectionDefinitions;

            var instance = new ModelPropertyCollection
            {
                Properties = context.DigitalTwinInstance.InstanceProperties
            };

            var dataCollectionName = parameters[1] as string;
            // Unknown collection names become null and raise the ArgumentException below.
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;
            if (dataCollection == null)
            {
                throw new ArgumentException("The provided data collection name is not valid: " + dataCollectionName);
            }

            // ToString is used for the key, as in PUT, so both functions resolve the same argument
            // to the same store key.
            var key = parameters[2].ToString();
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The key cannot be empty.");
            }

            // Reads from the model-scoped store, the one PUT writes to.
            var value = await processingContext.SharedModelData.GetAsync(key);
            if (value.Status != CacheOperationStatus.ObjectRetrieved)
            {
                await processingContext.LogMessageAsync(LogSeverity.Warning, $"No value was found in the global shared data for key '{key}'.");
            }

            // Converts the stored UTF-8 bytes to JSON text for the helper to parse.
            var dataValue = Encoding.UTF8.GetString(value.Value);

            return await GetPropertyValuesFromPayloadAsync(processingContext, instance, dataCollection, key, dataValue);
        }

        /// <summary>
        /// Deletes one key from the model-scoped store; returns true only when the store reports
        /// ObjectRemoved.
        /// </summary>
        [Name("REMOVE")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Removes the content stored the model shared data under a provided key.")]
        [Category(FunctionCategory.SharedData)]
        [Parameter("key", ResolutionType.String, "The key under which the data is to be removed in the model shared data.")]
        [RequiresInstanceDetails]
        [Async]
        [Example("REMOVE(\"myKey\")", "Removes the data stored under \"myKey\" in the model shared data.")]
        public static async Task<object> RemoveModelSharedData(params object[] parameters)
        {
            // One argument, so the array must hold exactly two elements: the context descriptor
            // and the key.
            var requiredParams = 1;
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;

            // Here the key is cast with as rather than ToString, so a non-string argument such as
            // a number becomes null and is rejected as empty, unlike in PUT and GET.
            var key = parameters[1] as string;
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The provided key name cannot be empty.");
            }

            // Any status other than ObjectRemoved is logged as a warning and reported to the rule
            // as false instead of throwing.
            var value = await processingContext.SharedModelData.RemoveAsync(key);
            if (value.Status != CacheOperationStatus.ObjectRemoved)
            {
                await processingContext.LogMessageAsync(LogSeverity.Warning, $"We could not remove the data in the global shared data for key '{key}'.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes one key from the global store; returns true only when the store reports
        /// ObjectRemoved.
        /// </summary>
        [Name("REMOVE_GLOBAL")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Removes the content stored the global shared data under a provided key.")]
        [Category(FunctionCategory.SharedData)]
        [Parameter("key", ResolutionType.String, "The key under which the data is to be removed in the global shared data.")]
        [RequiresInstanceDetails]
        [Async]
        [Example("REMOVE_GLOBAL(\"myKey\")", "Removes the data stored under \"myKey\" in the global shared data.")]
        public static async Task<object> RemoveGlobalSharedData(params object[] parameters)
        {
            var requiredParams = 1;
            // Array length must be exactly two: the context descriptor and the key.
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;

            // A non-string key becomes null through the cast and is rejected below.
            var key = parameters[1] as string;
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The provided key name cannot be empty.");
            }

            // The status of the global store's remove call decides the Boolean returned to the
            // rule.
            var value = await processingContext.SharedGlobalData.RemoveAsync(key);
            if (value.Status != CacheOperationStatus.ObjectRemoved)
            {
                await processingContext.LogMessageAsync(LogSeverity.Warning, $"We could not remove the data in the global shared data for key '{key}'.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Empties the whole model-scoped store; returns true only when the store reports
        /// CacheCleared.
        /// </summary>
        [Name("CLEAR")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Removes ALL content stored the model shared data.")]
        [Category(FunctionCategory.SharedData)]
        [RequiresInstanceDetails]
        [Async]
        [Example("CLEAR()", "Removes all data stored in the model shared data.")]
        [Remarks("Use carefully as this cannot be undone.")]
        public static async Task<object> ClearModelSharedData(params object[] parameters)
        {
            // With no rule arguments the array must contain only the context descriptor, so its
            // length must be exactly one.
            var requiredParams = 0;
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;

            // Clears every key in the model-scoped store in one call; only the status is checked.
            var value = await processingContext.SharedModelData.ClearAsync();
            if (value.Status != CacheOperationStatus.CacheCleared)
            {
                await processingContext.LogMessageAsync(LogSeverity.Warning, $"We could not remove the data in the global shared data.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Empties the whole global store; returns true only when the store reports CacheCleared.
        /// </summary>
        [Name("CLEAR_GLOBAL")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Removes ALL content stored the global shared data.")]
        [Category(FunctionCategory.SharedData)]
        [RequiresInstanceDetails]
        [Async]
        [Example("CLEAR_GLOBAL()", "Removes all data stored in the global shared data.")]
        [Remarks("Use carefully as this cannot be undone.")]
        public static async Task<object> ClearGlobalSharedData(params object[] parameters)
        {
            var requiredParams = 0;
            // Array length must be exactly one: the context descriptor alone.
            if (parameters.Length != requiredParams + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {requiredParams} parameters");
            }

            if (!(parameters[0] is ContextDescriptor context))
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var processingContext = context.ProcessingContext;

            // Clears every key in the global store; any status other than CacheCleared yields
            // false after a warning.
            var value = await processingContext.SharedGlobalData.ClearAsync();
            if (value.Status != CacheOperationStatus.CacheCleared)
            {
                await processingContext.LogMessageAsync(LogSeverity.Warning, $"We could not remove the data in the global shared data.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses a stored SharedDataPayload and copies its values onto the instance properties
        /// tracked by the data collection, skipping and logging each property that cannot be
        /// applied. Returns false only when parsing or assignment throws; skipped properties still
        /// give true.
        /// </summary>
        private static async Task<object> GetPropertyValuesFromPayloadAsync(ProcessingContext<RuleBasedDigitalTwinModel> processingContext, ModelPropertyCollection instance, DataCollectionDefinition dataCollection, string key, string jsonPayload)
        {
            // Null or empty JSON text means nothing to apply, so the instance is left untouched
            // and the method returns true.
            if (!string.IsNullOrEmpty(jsonPayload))
            {
                try
                {
                    // Try to parse it into a SharedDataPayload object
                    var sharedData = JsonConvert.DeserializeObject<SharedDataPayload>(jsonPayload);

                    // If successful, the data stored was retrieved successfully for the requested key.
                    // Walk the Data Collection definition and set properties in the instance
                    if (sharedData != null)
                    {
                        // Walks the collection's tracked properties, not the payload's, so extra
                        // properties present in the stored payload are ignored.
                        foreach (var property in dataCollection.PropertiesToTrack)
                        {
                            // A tracked property that the instance does not define is skipped with
                            // a warning instead of being created.
                            if (!instance.Properties.ContainsKey(property))
                            {
                                await processingContext.LogMessageAsync(LogSeverity.Warning, $"The property {property} is not part of the instance properties.");
                                continue;
                            }

                            // Properties absent from the stored payload, e.g. written by a
                            // collection tracking fewer properties, are skipped and keep their
                            // current instance value.
                            if (!sharedData.Properties.Properties.ContainsKey(property))
                            {
                                await processingContext.LogMessageAsync(LogSeverity.Warning, $"The property {property} could not be retrieved from the shared data.");
                                continue;
                            }

                            // Only the stored value is used; the rest of the stored property is
                            // discarded.
                            var value = sharedData.Properties.Properties[property].Value;

                            // TryAssign lets the instance property refuse a value its type cannot
                            // take; the loop carries on, so one refused value does not stop the
                            // remaining properties.
                            if (!instance.Properties[property].TryAssign(value))
                            {
                                await processingContext.LogMessageAsync(LogSeverity.Warning, $"The property {property} is of type {instance.Properties[property].Type.ToString()} and could not be assigned the new value '{value}'.");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Log the error because the payload retrieved from the stored data for the key provided is not a valid SharedDataPayload object
                    await processingContext.LogMessageAsync(LogSeverity.Warning, $"An error occurred while retrieving the shared data for '{key}': {ex.Message}");
                    // Any exception, including JSON that does not deserialize as a
                    // SharedDataPayload, yields false; assignments already made earlier in the
                    // loop are kept.
                    return false;
                }
            }

            // Reached after an empty payload or a completed loop, regardless of how many
            // properties were skipped.
            return true;
        }

        /// <summary>
        /// Serializes the payload and writes it to the store selected by its Type, returning false
        /// only when the store does not report ObjectPut.
        /// </summary>
        private static async Task<bool> PutPayloadAsync(ProcessingContext<RuleBasedDigitalTwinModel> processingContext, SharedDataPayload payload)
        {
            // A null payload is not written and the method still returns true.
            if (payload != null)
            {
                // The whole payload, including Type and Key, is serialized, which is why the GET
                // functions deserialize the stored JSON as a SharedDataPayload.
                var serializedPayload = JsonConvert.SerializeObject(payload);
                var bytes = Encoding.UTF8.GetBytes(serializedPayload);

                // Type decides the destination: Global goes to the global store and Model to the
                // model-scoped store.
                if (payload.Type == SharedDataType.Global)
                {
                    var value = await processingContext.SharedGlobalData.PutAsync(payload.Key, bytes);
                    // Only ObjectPut counts as success; any other status is logged and returned as
                    // false.
                    if (value.Status != CacheOperationStatus.ObjectPut)
                    {
                        await processingContext.LogMessageAsync(LogSeverity.Warning, $"The data for key {payload.Key} could not be added to the global shared data.");
                        return false;
                    }
                }
                else if (payload.Type == SharedDataType.Model)
                {
                    // Model payloads are written to the store shared by instances of the current
                    // model, under the same key.
                    var value = await processingContext.SharedModelData.PutAsync(payload.Key, bytes);
                    if (value.Status != CacheOperationStatus.ObjectPut)
                    {
                        await processingContext.LogMessageAsync(LogSeverity.Warning, $"The data for key {payload.Key} could not be added to the global shared data.");
                        return false;
                    }
                }
            }

            // Also reached for a Type that is neither Global nor Model, in which case nothing is
            // written.
            return true;
        }
    }
}

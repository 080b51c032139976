/*
 * Rule-engine action functions that log a message, send a property snapshot to the twin's data
 * source, or send one to another twin instance. Each function receives a flat object array: slot 0
 * must hold the ContextDescriptor, and the rule's own arguments follow in declared order. The
 * three data-collection functions share one path. They look up the named collection in the
 * instance's definitions, pick that collection's overrides or an empty set, and resolve each
 * tracked property through DataCollectionDefinition.GetProperty from instance, override and
 * incoming properties. They then hand the result to the processing context and return true.
 */
using Newtonsoft.Json;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// Holds only static functions; the attributes on each method describe its rule name, argument
    /// types and examples, and the method itself checks arity and casts the untyped arguments.
    /// </summary>
    public class ActionFunctions
    {
        /// <summary>
        /// Counts the leading context slot that every function receives ahead of the rule
        /// arguments; each arity check adds it, so a function with 2 rule arguments expects an
        /// array of length 3.
        /// </summary>
        private const int _numberOfDTVariables = 1;

        /// <summary>
        /// Helps log messages in the digital twin state.
        /// </summary>
        /// <param name="parameters">List of parameters used in function invocation.</param>
        /// <returns></returns>
        [Name("LOG_MESSAGE")]
        [ReturnType(ResolutionType.Boolean)]
        [Parameter("severity", ResolutionType.Number, "The severity of the log message.")]
        [Parameter("message", ResolutionType.String, "The message text to log.")]
        [Category(FunctionCategory.Messages)]
        [Async]
        [RequiresInstanceDetails]
        [Example("LOG_MESSAGE(2, \"The temperature is getting too hot\")", "A message is logged to the system with severity 'Warning'")]
        [Example("Severity 0", "(Verbose) Used for logging of lengthy messages")]
        [Example("Severity 1", "(Informational) Indicates that the log message has an informational purpose")]
        [Example("Severity 2", "(Warning) Indicates that the log message is an application warning")]
        [Example("Severity 3", "(Error) Indicates that the log message should be treated as an application error")]
        [Example("Severity 4", "(Critical) Indicates that a critical error occurred and caused a major failure requiring immediate attention")]
        [Example("Severity 5", "(None) Indicates that the log message should not be stored")]
        [Description("Logs a message to the logging system.")]
        public static async Task<object> LogMessage(params object[] parameters)
        {
            int numberParameters = 2;
            // For LOG_MESSAGE the array must hold exactly 3 items: the context descriptor, the
            // severity and the message.
            if (parameters.Length != numberParameters + _numberOfDTVariables) // +1 for the instance descriptor
            {
                throw new ArgumentException($"The function takes {numberParameters} parameters");
            }

            // Get context to call service functions
            var contextDescriptor = parameters[0] as ContextDescriptor;
            // The "as" cast gives null both for a missing descriptor and for an object of another
            // type, so both cases end here.
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // Falls back to Information whenever the severity cannot be read as an integer.
            LogSeverity severity = LogSeverity.Information;
            // A null severity becomes an empty string, which fails the parse below and keeps the
            // default.
            string logSeverity = parameters[1]?.ToString() ?? String.Empty;
            // The argument is parsed from its text form: a numeric 2 gives "2" and parses, while
            // 2.5 gives "2.5", which fails int.TryParse and leaves Information.
            if (int.TryParse(logSeverity, out var value))
            {
                // The integer is cast to the enum without a range check, so any integer, including
                // ones outside the documented 0 to 5, is passed on.
                severity = (LogSeverity)value;
            }

            // A non-string message yields null, and that null is passed to the logger unchanged.
            string message = parameters[2] as string;


            var context = contextDescriptor.ProcessingContext;
            // The context is checked only after the arguments are read, so a bad descriptor is
            // reported before a missing context.
            if (context == null)
            {
                throw new Exception("The processing context is not defined.");
            }

            // Awaits the context's logger; any exception it throws propagates to the caller of the
            // function.
            await context.LogMessageAsync(severity, message);

            // Returns true to satisfy the Boolean return type, since no result comes back from
            // logging.
            return true;
        }

        /// <summary>
        /// Logs a message, with the content of a data collection
        /// </summary>
        /// <param name="parameters">List of parameters used in function invocation.</param>
        /// <returns></returns>
        [Name("LOG_MESSAGE_WITH_DATA")]
        [ReturnType(ResolutionType.Boolean)]
        [Parameter("severity", ResolutionType.Number, "The severity of the log message.")]
        [Parameter("message", ResolutionType.String, "The message text to log.")]
        [Parameter("dataCollection", ResolutionType.String, "The name of the data collection to send.")]
        [Category(FunctionCategory.Messages)]
        [RequiresInstanceDetails]
        [Async]
        [Example("LOG_MESSAGE_WITH_DATA(3, \"The temperature is getting too hot\", \"TempCollection\")", "A message is logged to the system with severity Error, and includes all properties defined in \"TempCollection\"")]
        [Example("Severity 0", "(Verbose) Used for logging of lengthy messages")]
        [Example("Severity 1", "(Informational) Indicates that the log message has an informational purpose")]
        [Example("Severity 2", "(Warning) Indicates that the log message is an application warning")]
        [Example("Severity 3", "(Error) Indicates that the log message should be treated as an application error")]
        [Example("Severity 4", "(Critical) Indicates that a critical error occurred and caused a major failure requiring immediate attention")]
        [Example("Severity 5", "(None) Indicates that the log message should not be stored")]
        [Description("Logs a message to the logging system with the additional data coming from the provided data collection.")]
        public static async Task<object> LogMessageWithData(params object[] parameters)
        {
            int numberParameters = 3;
            // Expects 4 items: the descriptor, the severity, the message and the data collection
            // name.
            if (parameters.Length != numberParameters + _numberOfDTVariables) // +1 for the instance descriptor
            {
                throw new ArgumentException($"The function takes {numberParameters} parameters");
            }

            // Get context to call service functions
            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // Severity is read the same way as in LogMessage: default Information, with an integer
            // parse and an unchecked enum cast below.
            string logSeverity = parameters[1]?.ToString() ?? String.Empty;
            // Wraps the instance's own properties so they can be passed to GetProperty as one of
            // its three sources.
            var instanceProperties = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties };
            var incomingProperties = contextDescriptor.IncomingProperties;
            // Collection definitions are looked up by the name the rule passes as its fourth
            // argument.
            var dataCollections = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;

            string message = parameters[2] as string;
            // A non-string collection name gives null here.
            string dataCollectionName = parameters[3] as string;

            LogSeverity severity = LogSeverity.Information;
            if (int.TryParse(logSeverity, out var value))
            {
                severity = (LogSeverity)value;
            }

            // Retrieve the data collection
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;
            // An unknown collection name is rejected, and the message includes the name that was
            // asked for.
            if (dataCollection == null)
            {
                throw new Exception("The provided data collection name is not valid: " + dataCollectionName);
            }

            // Get override properties, if any
            ModelPropertyCollection overrideCollection = new ModelPropertyCollection();
            // Overrides are stored per collection name; without an entry, the empty collection
            // created above is used, so GetProperty always gets an override set.
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName))
            {
                overrideCollection = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName] };
            }

            // Go property by property to build the final resulting collection
            string extendedMessage = message;
            // Appends one line per tracked property; for message "Hot" and a tracked property Temp
            // resolving to 42, the text becomes "Hot\n - Temp : 42". A collection with no tracked
            // properties logs the bare message, as this function does not check for an empty
            // collection.
            foreach (var propertyName in dataCollection.PropertiesToTrack)
            {
                // Retrieve the property
                var propertyValue = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, overrideCollection, incomingProperties);
                // A null Value concatenates as an empty string, giving " - Temp : ".
                extendedMessage += "\n - " + propertyName + " : " + propertyValue.Value;
            }

            // The context is checked only after all properties are resolved, so collection errors
            // surface first.
            var context = contextDescriptor.ProcessingContext;
            if (context == null)
            {
                throw new Exception("The processing context is not defined.");
            }

            // Logs the extended text in one call, so all property lines arrive as a single entry.
            await context.LogMessageAsync(severity, extendedMessage);

            return true;
        }

        /// <summary>
        /// Sends a set of properties to a data source, as described in a data collection
        /// </summary>
        /// <param name="parameters">List of parameters used in function invocation.</param>
        /// <returns></returns>
        [Name("SEND_TO_DATASOURCE")]
        [ReturnType(ResolutionType.Boolean)]
        [Parameter("dataCollection", ResolutionType.String, "The name of the data collection to send.")]
        [Category(FunctionCategory.Messages)]
        [RequiresInstanceDetails]
        [Async]
        [Description("Send a message to the data source associated with the digital twin instance.")]
        public static async Task<object> SendToSourceWithData(params object[] parameters)
        {
            int numberParameters = 1;
            // Expects 2 items: the descriptor and the data collection name.
            if (parameters.Length != numberParameters + _numberOfDTVariables) // +1 for the instance descriptor
            {
                throw new ArgumentException($"The function takes {numberParameters} parameters");
            }

            // Get context to call service functions
            var contextDescriptor = parameters[0] as ContextDescriptor;

            // A null descriptor or one of the wrong type is rejected here.
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // The same three property sources as in the logging function feed GetProperty below.
            var instanceProperties = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties };
            var incomingProperties = contextDescriptor.IncomingProperties;
            var dataCollections = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;

            // The second slot holds the collection name; a non-string gives null.
            string dataCollectionName = parameters[1] as string;

            // Retrieve the data collection
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;

            // An unknown name throws and reports the name.
            if (dataCollection == null)
            {
                throw new Exception("The provided data collection name is not valid: " + dataCollectionName);
            }

            // Sending an empty snapshot is refused, so a data-source message always carries at
            // least one property.
            if (dataCollection.PropertiesToTrack.Count == 0)
            {
                throw new Exception("The data collection definition does not have any property to send");
            }

            // Get override properties, if any
            ModelPropertyCollection overrideCollection = new ModelPropertyCollection();
            // Uses the named collection's overrides if present, otherwise an empty set.
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName))
            {
                overrideCollection = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName] };
            }

            // Go property by property to build the final resulting collection
            ModelPropertyCollection finalCollection = new ModelPropertyCollection();
            // Builds a fresh collection holding only the tracked properties, keyed by property
            // name, each resolved from the three sources.
            foreach (var propertyName in dataCollection.PropertiesToTrack)
            {
                // Retrieve the property
                var propertyValue = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, overrideCollection, incomingProperties);
                finalCollection.Properties.Add(propertyName, propertyValue);
            }

            // The context is checked after the snapshot is built, so definition errors are
            // reported first.
            var context = contextDescriptor.ProcessingContext;
            if (context == null)
            {
                throw new Exception("The processing context is not configured.");
            }

            // Prepare serialized message.
            var message = new RuleBasedTwinMessage(null, context.GetCurrentTime())
            {
                Properties = finalCollection.Properties
            };
            // Serialized with Newtonsoft.Json and then encoded as UTF-8 bytes; SEND_TO_TWIN uses
            // System.Text.Json instead, so a change to the message's serialization attributes
            // affects the two paths differently.
            var serializedMessage = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));

            // Send the stitched collection to the corresponding data source
            await context.SendToDataSourceAsync(serializedMessage);

            // Returns true after the send has been awaited; send failures propagate as exceptions.
            return true;
        }

        /// <summary>
        /// Sends a set of properties to another digital twin instance, as described in a data collection
        /// </summary>
        /// <param name="parameters">List of parameters used in function invocation.</param>
        /// <returns></returns>
        [Name("SEND_TO_TWIN")]
        [ReturnType(ResolutionType.Boolean)]
        [Parameter("modelName", ResolutionType.String, "The name of the model you want to send a message to.")]
        [Parameter("instanceId", ResolutionType.String, "The instance Id of the specific instance you want to send a message to.")]
        [Parameter("dataCollection", ResolutionType.String, "The name of the data collection to send.")]
        [Category(FunctionCategory.Messages)]
        [RequiresInstanceDetails]
        [Async]
        [Description("Send a message to another digital twin instance.")]
        public static async Task<object> SendToTwinWithData(params object[] parameters)
        {
            int numberParameters = 3;
            // Expects 4 items: the descriptor, the target model name, the target instance id and
            // the collection name.
            if (parameters.Length != numberParameters + _numberOfDTVariables) // +1 for the instance descriptor
            {
                throw new ArgumentException($"The function takes {numberParameters} parameters");
            }

            // Get context to call service functions
            var contextDescriptor = parameters[0] as ContextDescriptor;

            // Rejects a missing descriptor or an object of another type.
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // Property sources for GetProperty, as in the other send function.
            var instanceProperties = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties };
            var incomingProperties = contextDescriptor.IncomingProperties;
            var dataCollections = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;

            // Target names are cast, not converted, so non-string arguments arrive at
            // SendToTwinAsync as null.
            string targetModelName = parameters[1] as string;
            string targetInstanceId = parameters[2] as string;
            string dataCollectionName = parameters[3] as string;

            // Retrieve the data collection
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;

            // An unknown collection name throws with the name included.
            if (dataCollection == null)
            {
                throw new Exception("The provided data collection name is not valid: " + dataCollectionName);
            }

            // Refuses a snapshot with no properties.
            if (dataCollection.PropertiesToTrack.Count == 0)
            {
                throw new Exception("The data collection definition does not have any property to send");
            }

            // Get override properties, if any
            ModelPropertyCollection overrideCollection = new ModelPropertyCollection();
            // Falls back to an empty override set when the collection has none.
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName))
            {
                overrideCollection = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName] };
            }

            // Here the context is checked before property resolution, unlike SEND_TO_DATASOURCE.
            var context = contextDescriptor.ProcessingContext;
            if (context == null)
            {
                throw new Exception("The processing context is not configured.");
            }

            // Prepare serialized message.
            var message = new RuleBasedTwinMessage(null, context.GetCurrentTime());

            // Fills the message's own property collection directly, one entry per tracked name;
            // assigning through the indexer lets a later entry with the same name replace an
            // earlier one.
            foreach (var propertyName in dataCollection.PropertiesToTrack)
            {
                // Retrieve the property
                ModelPropertyObject property = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, overrideCollection, incomingProperties);
                message.Properties[propertyName] = property;
            }
            // Serializes straight to UTF-8 bytes with System.Text.Json, whereas the data-source
            // path uses Newtonsoft.Json.
            var serializedMessage = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(message);

            // Send the stitched collection to the target twin instance
            await context.SendToTwinAsync(targetModelName, targetInstanceId, serializedMessage);
            // Returns true once the send to the target twin has completed.
            return true;
        }
    }
}

/*
 * Implements the rule-language functions for simulation: each public static method carries its
 * rule-facing name in its Name attribute and receives a params object array whose element 0 is the
 * ContextDescriptor, followed by the user's own arguments. Every function first checks the array
 * length against its user-visible argument count plus one and casts element 0. It then reaches the
 * simulation controller through the descriptor's processing context. The synchronous functions
 * query or reschedule the current twin and return false when no controller is attached, while the
 * async ones emit telemetry or create, load and delete twins and report every problem by throwing.
 * The three creation functions share one private helper, and a CreationType value steers it
 * between building a twin from a data collection and asking the controller to load one from
 * persistence.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    using System;
    using System.Text.Json;
    using System.Threading.Tasks;

    using Aldator.Modules.DigitalTwin.Abstractions;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

    /// <summary>
    /// Defines a set of language functions that act as externals.
    /// </summary>
    public class SimulationFunctions
    {
        /// <summary>
        /// Defines the number of variables for digital twin.
        /// </summary>
        const int _numberOfDTVariables = 1;

        /// <summary>
        /// Determines how CreateOrLoadInstance functions.
        /// </summary>
        private enum CreationType
        {
            /// <summary>
            /// Builds the new twin from the named data collection and hands it to the controller's
            /// CreateTwinAsync; selected by CREATE_INSTANCE.
            /// </summary>
            CreateFromObject,
            /// <summary>
            /// Only asks the controller to load the twin from persistence; no data collection
            /// argument is taken and no twin object is built; selected by LOAD_INSTANCE.
            /// </summary>
            CreateFromPersistenceStore,
            /// <summary>
            /// Builds the twin from the data collection like CreateFromObject, but passes it to
            /// CreateTwinFromPersistenceStoreAsync together with the model name and ID; selected by
            /// CREATE_OR_LOAD_INSTANCE.
            /// </summary>
            CreateFromPersistenceStoreWithDefault
        }

        /// <summary>
        /// Return the simulation time increment.
        /// </summary>
        [Name("GET_TIME_INCREMENT")]
        [ReturnType(ResolutionType.Integer)]
        [Description("Return the time increment in milliseconds for the simulation.")]
        [Category(FunctionCategory.Simulation)]
        [Tag("DisableOutsideOfSimulation")]
        [RequiresInstanceDetails]
        [Example("GET_TIME_INCREMENT()", "Returns the current time increment in milliseconds for the simulation.")]
        [Remarks("This method is only available in simulation rules.")]
        public static object GetSimulationTimeIncrement(params object[] parameters)
        {
            // Zero user arguments; the length check adds _numberOfDTVariables for the context
            // descriptor at index 0, so a valid call arrives as a one-element array.
            int expected = 0;
            if (parameters.Length != expected + _numberOfDTVariables)
            {
                // The message reports only the user-visible count, so a rule calling
                // GET_TIME_INCREMENT(5) is told it takes 0 parameters even though the array held
                // two elements.
                throw new ArgumentException($"The function takes {expected} parameters");
            }

            // The as-cast yields null rather than throwing when element 0 is some other type, and
            // the next check turns that into an exception.
            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // Only the controller is tested here; a missing controller is treated as running
            // outside a simulation.
            ISimulationController instance = contextDescriptor.ProcessingContext.SimulationController;
            if (instance != null)
            {
                // TotalMilliseconds is a double, so a 5-second increment returns 5000.0 and a 2.5
                // ms increment keeps its fraction.
                return instance.GetSimulationTimeIncrement().TotalMilliseconds;
            }

            // Without a controller the function reports an increment of zero instead of failing,
            // so the rule still gets a value.
            return 0;
        }

        /// <summary>
        /// Instruct the simulation controller to delay this instance.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        [Name("DELAY")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Delays the wake-up for the current instance for the specified number of milliseconds. Note that the delay is rounded to the nearest time increment.")]
        [Category(FunctionCategory.Simulation)]
        [Parameter("Duration", ResolutionType.Integer, "duration of the delay")]
        [RequiresInstanceDetails]
        [Tag("DisableOutsideOfSimulation")]
        [Example("DELAY(2000)", "Delays the wake-up for the current instance for 2000 milliseconds.")]
        [Remarks("This method is only available in simulation rules.")]
        [Remarks("The delay is rounded to the nearest time increment. For example, if the delay is for 2000ms and the simulation time increment is 5000ms, the delay will effectively be 5000ms.")]
        public static object Delay(params object[] parameters)
        {
            // One user argument, the duration in milliseconds, so the array must hold two
            // elements.
            int expected = 1;
            if (parameters.Length != expected + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {expected} parameters");
            }

            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

#pragma warning disable CS8604 // Possible null reference argument.
            ProcessingContext<RuleBasedDigitalTwinModel> context = contextDescriptor.ProcessingContext;
#pragma warning restore CS8604 // Possible null reference argument.

            // Convert.ToInt32 accepts numeric values or numeric strings: 2000, 2000.4 and "2000"
            // all give 2000, and a null argument gives 0. Non-numeric text or values beyond the
            // Int32 range throw. The conversion runs before the controller check, so a bad
            // duration throws even when no simulation is attached.
            int arg1 = Convert.ToInt32(parameters[1]);

            ISimulationController instance = context.SimulationController;
            if (instance != null)
            {
                
                // The raw duration goes to the controller unchanged. Any rounding to the time
                // increment is not done here, such as 2000 ms becoming 5000 ms with a 5000 ms
                // step.
                instance.Delay(TimeSpan.FromMilliseconds(arg1));
                return true;
            }

            // False tells the rule that no simulation controller was available, so nothing was
            // scheduled.
            return false;
        }

        /// <summary>
        /// Instruct the simulation controller to delay this instance indefinitely.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        [Name("DELAY_INDEFINITELY")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Marks this instance as done with simulation tasks.")]
        [Category(FunctionCategory.Simulation)]
        [RequiresInstanceDetails]
        [Tag("DisableOutsideOfSimulation")]
        [Example("DELAY_INDEFINITELY()", "This instance will no longer get scheduled to run in simulation.")]
        [Remarks("This method is only available in simulation rules.")]
        public static object DelayIndefinitely(params object[] parameters)
        {
            // No user arguments; only the context descriptor is expected.
            int expected = 0;
            if (parameters.Length != expected + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {expected} parameters");
            }

            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

#pragma warning disable CS8604 // Possible null reference argument.
            ISimulationController instance = contextDescriptor.ProcessingContext.SimulationController;
#pragma warning restore CS8604 // Possible null reference argument.
            if (instance != null)
            {
                // The twin stays out of later simulation steps until RUN_THIS_TWIN wakes it, as
                // the attributes on both functions describe.
                instance.DelayIndefinitely();
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Instruct the simulation controller to trigger this instance.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        [Name("RUN_THIS_TWIN")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("A simulated instance can go to \"sleep\" during simulation by calling DELAY_INDEFINITELY. The RUN_THIS_TWIN function will allow the instance to wake up so it participates to the current simulation step.")]
        [Category(FunctionCategory.Simulation)]
        [RequiresInstanceDetails]
        [Example("RUN_THIS_TWIN()", "This instance will wake up and participate to the current simulation step.")]
        [Remarks("This method is available in simulation and message rules.")]
        public static object RunThisTwin(params object[] parameters)
        {
            // This function lacks the DisableOutsideOfSimulation tag, and its remarks allow
            // message rules too. In a context without a controller it returns false below instead
            // of waking anything.
            int expected = 0;
            if (parameters.Length != expected + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {expected} parameters");
            }

            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

#pragma warning disable CS8604 // Possible null reference argument.
            ISimulationController instance = contextDescriptor.ProcessingContext.SimulationController;
#pragma warning restore CS8604 // Possible null reference argument.
            if (instance != null)
            {
                // Wakes the current twin so it takes part in the current simulation step, undoing
                // an earlier DELAY_INDEFINITELY.
                instance.RunThisTwin();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Instruct the simulation controller to emit telemetry from one digital twin instance.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        /// <remarks>The first parameter in the array is the context, all remaining parameters from user.</remarks>
        [Name("EMIT_TELEMETRY")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Sends a telemetry message to the corresponding real-time instance of a digital twin. The message contains all properties defined in the data collection, encoded in JSON format as required by real-time digital twins.")]
        [Category(FunctionCategory.Simulation)]
        [Parameter("modelName", ResolutionType.String, "The name of model to send the message to.")]
        [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to send to the instance.")]
        [RequiresInstanceDetails]
        [Async]
        [Tag("DisableOutsideOfSimulation")]
        [Example("EMIT_TELEMETRY(\"RTDTModel\", \"MyCollection\")", "Sends a message to the corresponding real-time instance of a digital twin.")]
        [Remarks("This method is only available in simulation rules.")]
        [Remarks("While testing in the Development tool, this method logs a message.")]
        public static async Task<object> EmitTelemetry(params object[] parameters)
        {
            // Two user arguments: the target model name at index 1 and the data collection name at
            // index 2.
            int expected = 2;
            if (parameters.Length != expected + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {expected} parameters");
            }

            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // The processing context itself is checked here, so a missing context raises a clear
            // message instead of a null dereference later.
            var context = contextDescriptor.ProcessingContext;
            if (context == null)
            {
                throw new Exception("The processing context is not configured.");
            }

            // Collections are looked up on the calling twin instance, so only collections known to
            // that twin can be sent.
            var dataCollectionDefinitions = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;

            // Wraps the calling twin's current properties as the base source of values for
            // GetProperty.
            var instanceProperties = new ModelPropertyCollection
            {
                Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties
            };
            // A non-string argument becomes null through the as-cast and gets the empty-name
            // error, so EMIT_TELEMETRY(42, "MyCollection") fails here.
            var specifiedName = parameters[1] as string;
            if (String.IsNullOrEmpty(specifiedName)) 
            {
                throw new ArgumentException("The model name cannot be empty.");
            }
            
            var specifiedCollectionName = parameters[2] as string;
            // A name missing from the definitions maps to null and is rejected below, with the
            // offending name in the message.
            var dataCollectionDefinition = dataCollectionDefinitions.ContainsKey(specifiedCollectionName) ? dataCollectionDefinitions[specifiedCollectionName] : null;
            if (dataCollectionDefinition == null)
            {
                throw new ArgumentException("The provided data collection name is not valid: " + specifiedCollectionName);
            }
            // An empty collection would produce a message with no properties, so it is refused.
            if (dataCollectionDefinition.PropertiesToTrack.Count == 0)
            {
                throw new ArgumentException("The data collection definition does not have any property to send");
            }

            // Starts as an empty collection so GetProperty always receives a non-null override
            // source. It is replaced only when overrides were registered under this collection
            // name.
            var instanceOverrides = new ModelPropertyCollection();
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(specifiedCollectionName))
            {
                instanceOverrides = new ModelPropertyCollection
                {
                    Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[specifiedCollectionName]
                };
            }

            // The message is stamped with the processing context's current time.
            var downlinkMsg = new RuleBasedTwinMessage(null, context.GetCurrentTime(), false);
            foreach (var propertyName in dataCollectionDefinition.PropertiesToTrack)
            {
                // Each tracked property is resolved from the twin's values and the collection's
                // overrides. The null last argument means no incoming properties take part, unlike
                // in CreateInstanceAsync. A property listed twice is written twice under the same
                // key.
                downlinkMsg.Properties[propertyName] = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, instanceOverrides, null);
            }

            // The message is serialized with System.Text.Json into UTF-8 bytes, and the target is
            // given only by model name.
            await context.SimulationController.EmitTelemetryAsync(specifiedName, JsonSerializer.SerializeToUtf8Bytes(downlinkMsg));

            // Failures from the controller propagate as exceptions, so true is the only value this
            // function returns.
            return true;
        }


        /// <summary>
        /// Instruct the simulation controller to create an instance of a digital twin.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        /// <remarks>The first parameter in the array is the context, all remaining parameters from user.</remarks>
        [Name("CREATE_INSTANCE")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Create a new digital twin instance. The values contained in the provided data collection will be used to initialize the new instance.")]
        [Category(FunctionCategory.Simulation)]
        [Parameter("modelName", ResolutionType.String, "Name of the model to create an instance for.")]
        [Parameter("twinId", ResolutionType.String, "The instance identifier of the twin to create.")]
        [Parameter("dataCollectionName", ResolutionType.String, "The data collection containing values to initialize the new instance.")]
        [RequiresInstanceDetails]
        [Async]
        [Tag("DisableOutsideOfSimulation")]
        [Example("CREATE_INSTANCE(\"MyModel\", \"12345\", \"myData\")", "Creates a new instance of the model \"MyModel\" with the identifier \"12345\".")]
        [Remarks("This method is only available in simulation rules.")]
        public static async Task<object> CreateInstance(params object[] parameters)
        {
#pragma warning disable CS8603 // Possible null reference return.
            // Awaits the shared helper in CreateFromObject mode, which needs three user arguments:
            // model name, twin ID and data collection name.
            return await CreateInstanceAsync(CreationType.CreateFromObject, parameters);
#pragma warning restore CS8603 // Possible null reference return.
        }

        /// <summary>
        /// Instruct the simulation controller to create an instance of a digital twin, monitoring the persistence store.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        /// <remarks>The first parameter in the array is the context, all remaining parameters from user.</remarks>
        [Name("CREATE_OR_LOAD_INSTANCE")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Attempts to load an instance from a persistence store. If no persistence provider is configured, a new instance will be created and the values in the provided data collection will be used to initialize the new instance.")]
        [Category(FunctionCategory.Simulation)]
        [Parameter("modelName", ResolutionType.String, "Name of the model to create an instance for.")]
        [Parameter("twinId", ResolutionType.String, "The instance identifier of the twin to create.")]
        [Parameter("dataCollectionName", ResolutionType.String, "The data collection containing values to initialize the new instance if needed.")]
        [RequiresInstanceDetails]
        [Async]
        [Tag("DisableOutsideOfSimulation")]
        [Example("CREATE_OR_LOAD_INSTANCE(\"MyModel\", \"12345\", \"myData\")", "Creates a new instance of the model \"MyModel\" with the identifier \"12345\".")]
        [Remarks("This method is only available in simulation rules.")]
        [Remarks("If no persistence provider is configured or no instance with the provided ID exists, a new instance will be created and initialized with the values present in the data collection. You can use override functions to specify new values.")]
        public static async Task<object> CreateOrLoadInstance(params object[] parameters)
        {
#pragma warning disable CS8603 // Possible null reference return.
            // Takes the same three arguments as CREATE_INSTANCE. The built twin goes to the
            // persistence-store call as the fallback this function's description promises when
            // nothing is loaded.
            return await CreateInstanceAsync(CreationType.CreateFromPersistenceStoreWithDefault, parameters);
#pragma warning restore CS8603 // Possible null reference return.
        }

        /// <summary>
        /// Instruct the simulation controller to load an instance of a digital twin from the persistence store.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        /// <remarks>The first parameter in the array is the context, all remaining parameters from user.</remarks>
        [Name("LOAD_INSTANCE")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Load an instance from a persistence store. If no persistence provider is configured, or if no instance with the given ID is present in the persistence store, no instance is created.")]
        [Category(FunctionCategory.Simulation)]
        [Parameter("modelName", ResolutionType.String, "Name of the model to create an instance for.")]
        [Parameter("twinId", ResolutionType.String, "The instance identifier of the twin to create.")]
        [RequiresInstanceDetails]
        [Async]
        [Tag("DisableOutsideOfSimulation")]
        [Example("LOAD_INSTANCE(\"MyModel\", \"12345\")", "Creates a new instance of the model \"MyModel\" with the identifier \"12345\".")]
        [Remarks("This method is only available in simulation rules.")]
        public static async Task<object> LoadInstance(params object[] parameters)
        {
#pragma warning disable CS8603 // Possible null reference return.
            // Load-only mode takes two user arguments and never reads a data collection.
            return await CreateInstanceAsync(CreationType.CreateFromPersistenceStore, parameters);
#pragma warning restore CS8603 // Possible null reference return.
        }

        private static async Task<object> CreateInstanceAsync(CreationType type, params object[] parameters)
        {
            // Load-only takes the model name and twin ID, and both creating modes add a data
            // collection name. With the context descriptor, the array must hold 3 or 4 elements.
            int numParameters = type == CreationType.CreateFromPersistenceStore ? 2 : 3;
            if (parameters.Length != numParameters + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {numParameters} parameters");
            }

            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

#pragma warning disable CS8604 // Possible null reference argument.
            // As in DELAY, the processing context is not null-checked, so a null context fails
            // only when its controller is read.
            ProcessingContext<RuleBasedDigitalTwinModel> processingContext = contextDescriptor.ProcessingContext;
#pragma warning restore CS8604 // Possible null reference argument.

            // The first argument is the context, need to adjust indices accordingly.
            var modelName = parameters[1] as string;
            // Empty or non-string model names are rejected before anything is created or loaded.
            if (String.IsNullOrEmpty(modelName))
            {
                throw new ArgumentException("The model name cannot be empty.");
            }

            var twinId = parameters[2] as string;
            if (String.IsNullOrEmpty(twinId))
            {
                throw new ArgumentException("The instance ID cannot be empty.");
            }

            // The load path stops here, so LOAD_INSTANCE never touches parameters[3] or the
            // calling twin's data collections.
            if (type == CreationType.CreateFromPersistenceStore)
            {
                await processingContext.SimulationController.CreateTwinFromPersistenceStoreAsync(modelName, twinId);
                return true;
            }

            // The new twin takes its ModelDefinition from the calling twin, while Model and Id
            // come from the arguments.
            var instance = new RuleBasedDigitalTwinModel
            {
                Model = modelName,
                Id = twinId,
                ModelDefinition = contextDescriptor.DigitalTwinInstance.ModelDefinition
            };

            // Init runs before the property loop, so the loop's ContainsKey test and writes see
            // the state of the initialized twin.
            instance.Init(twinId, modelName);

            // Unlike the model name and ID, the collection name gets no empty check; its validity
            // is judged only by the definitions lookup.
            var collectionName = parameters[3] as string;
            var dataCollectionDefinitions = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;
            var dataCollectionDefinition = dataCollectionDefinitions.ContainsKey(collectionName) ? dataCollectionDefinitions[collectionName] : null;
            if (dataCollectionDefinition == null)
            {
                // This check and the next throw plain Exception rather than ArgumentException.
                // They run after the twin object is built but before any controller call, so an
                // invalid collection creates nothing.
                throw new Exception("The provided data collection name is not valid: " + collectionName);
            }
            if (dataCollectionDefinition.PropertiesToTrack.Count == 0)
            {
                throw new Exception("The data collection definition does not have any property to send");
            }

            var instanceProperties = new ModelPropertyCollection
            {
                Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties
            };
            // The descriptor's incoming properties are passed to GetProperty as a further source
            // for the new twin's values, whereas EMIT_TELEMETRY passes null there.
            var incomingProperties = contextDescriptor.IncomingProperties;
            var instanceOverrides = new ModelPropertyCollection();
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(collectionName))
            {
                instanceOverrides = new ModelPropertyCollection
                {
                    Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[collectionName]
                };
            }

            foreach (var propertyName in dataCollectionDefinition.PropertiesToTrack)
            {
                // A property the new twin does not define is logged as an error but still written,
                // so the call does not fail. With tracked properties A and B where only A exists
                // on the new twin, B is logged and both keys are set.
                if (instance.InstanceProperties.ContainsKey(propertyName) == false)
                {
                    await contextDescriptor.ProcessingContext.LogMessageAsync(LogSeverity.Error, $"Unknown property {propertyName} for model {modelName}.");
                }
                instance.InstanceProperties[propertyName] = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, instanceOverrides, incomingProperties);
            }

            // Both creating modes hand the fully populated twin to the controller; load-only mode
            // returned earlier, so no other type reaches this point.
            if (type == CreationType.CreateFromObject)
            {
                await processingContext.SimulationController.CreateTwinAsync(modelName, twinId, instance);
            }
            else if (type == CreationType.CreateFromPersistenceStoreWithDefault)
            {
                await processingContext.SimulationController.CreateTwinFromPersistenceStoreAsync(modelName, twinId, instance);
            }

            // Success is always reported as true; errors surface as exceptions from validation or
            // from the controller.
            return true;
        }


        /// <summary>
        /// Instruct the simulation controller to delete an instance of a digital twin.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        /// <remarks>The first parameter in the array is the context, all remaining parameters from user.</remarks>
        [Name("DELETE_INSTANCE")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Delete an existing digital twin instance.")]
        [Category(FunctionCategory.Simulation)]
        [Parameter("modelName", ResolutionType.String, "Name of the model to delete an instance from.")]
        [Parameter("twinId", ResolutionType.String, "The instance identifier of the twin to delete.")]
        [RequiresInstanceDetails]
        [Async]
        [Tag("DisableOutsideOfSimulation")]
        [Example("DELETE_INSTANCE(\"MyModel\", \"12345\")", "Deletes the instance of the model \"MyModel\" with the identifier \"12345\".")]
        [Remarks("This method is only available in simulation rules.")]
        public static async Task<object> DeleteInstance(params object[] parameters)
        {
            // The first argument is the context, need to adjust indices accordingly.
            int numParameters = 2;

            // Go ahead and check the count.
            if (parameters.Length != numParameters + _numberOfDTVariables)
            {
                // Two user arguments, model name and twin ID, so a valid array has three elements.
                throw new ArgumentException($"The function takes {numParameters} parameters");
            }

            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

#pragma warning disable CS8604 // Possible null reference argument.
            // As in the creation helper, the processing context is not null-checked before its
            // controller is used.
            ProcessingContext<RuleBasedDigitalTwinModel> processingContext = contextDescriptor.ProcessingContext;
#pragma warning restore CS8604 // Possible null reference argument.

            // The first argument is the context, need to adjust indices accordingly.
            var modelName = parameters[1] as string;
            // Empty or non-string values for either argument are rejected before the controller is
            // called.
            if (String.IsNullOrEmpty(modelName))
            {
                throw new ArgumentException("The model name cannot be empty.");
            }

            var twinId = parameters[2] as string;
            if (String.IsNullOrEmpty(twinId))
            {
                throw new ArgumentException("The instance ID cannot be empty.");
            }

            // Deletion can target any twin by model and ID, not only the caller. The controller's
            // result is not inspected, so true is returned whenever the call completes without
            // throwing.
            await processingContext.SimulationController.DeleteTwinAsync(modelName, twinId);

            return true;
        }
        /// <summary>
        /// Instruct the simulation controller to delete the current instance of a digital twin.
        /// </summary>
        /// <param name="parameters">Parameters to the function.</param>
        /// <returns>True on success, otherwise false.</returns>
        /// <remarks>The first parameter in the array is the context, all remaining parameters from user.</remarks>
        [Name("DELETE_THIS_INSTANCE")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Delete the digital twin instance.")]
        [Category(FunctionCategory.Simulation)]
        [RequiresInstanceDetails]
        [Async]
        [Tag("DisableOutsideOfSimulation")]
        [Example("DELETE_THIS_INSTANCE()", "Deletes the instance of the model (itself).")]
        [Remarks("This method is only available in simulation rules.")]
        public static async Task<object> DeleteThisInstance(params object[] parameters)
        {
            // No user arguments; the twin to delete is implied by the context the descriptor
            // carries.
            int expected = 0;
            if (parameters.Length != expected + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {expected} parameters");
            }

            var contextDescriptor = parameters[0] as ContextDescriptor;
            if (contextDescriptor == null)
            {
                throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // No model name or ID is passed, because the controller identifies the current twin
            // itself.
            await contextDescriptor.ProcessingContext.SimulationController.DeleteThisTwinAsync();

            return true;
        }
    }
}

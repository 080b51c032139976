/*
 * Implements the simulation functions that rules call by name. Each one is a static method that
 * receives the evaluation context first, followed by the rule's own arguments. Every method checks
 * the argument count against its declared count plus one for the context. It then checks that the
 * first argument is a ContextDescriptor, and only then acts through the processing context's
 * SimulationController. The timing functions (time increment, delay, indefinite delay, wake-up)
 * return false or 0 when no controller is present. The telemetry, create and delete functions
 * build their data from the calling instance and await the controller. No state is kept between
 * calls; everything a method uses comes from the parameters passed in.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions;

/// <summary>
/// All members are static. The attributes on each method supply the rule-facing name, parameter
/// list, return kind, category and example text, while the method body does the work.
/// </summary>
public class SimulationFunctions
{
     private const int _numberOfDTVariables = 1;

     /// <summary>
     /// Takes no user arguments, so parameters holds only the context. The result is the
     /// controller's increment, a TimeSpan, converted to milliseconds: a five-second increment
     /// gives 5000. With no controller it gives 0.
     /// </summary>
     [Name("GET_TIME_INCREMENT")]
     [ReturnType(ResolutionType.Number)]
     [Description("Return the time increment in milliseconds for the simulation.")]
     [Category(FunctionCategory.Simulation)]
     [Tag(FunctionTags.DisableOutsideOfSimulation)]
     [RequiresInstanceDetails]
     [Example("GET_TIME_INCREMENT()", "Returns the current time increment in milliseconds for the simulation.")]
     [Remarks("This method is only available in simulation rules.")]
     public static object GetSimulationTimeIncrement(params object[] parameters)
     {
          // Counts only the user arguments; the check below adds one for the context descriptor
          // that must come first.
          int numberOfParameters = 0;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          // Any other first argument, including null, fails the pattern and throws before the
          // context is touched.
          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
          }

          //
          // If the twin is used in simulation, the time increment is the time increment of the simulation.
          //
          var simulationController = contextDescriptor.ProcessingContext.SimulationController;

          if (simulationController is not null)
          {
               return simulationController.GetSimulationTimeIncrement().TotalMilliseconds;
          }

          return 0;
     }

     /// <summary>
     /// Passes the requested duration to the controller unchanged; no rounding to the time
     /// increment happens in this method. The return value only reports whether a controller
     /// received the delay.
     /// </summary>
     [Name("DELAY")]
     [ReturnType(ResolutionType.Action)]
     [Description("Delays the wake-up for the current instance for the specified number of milliseconds. Note that the delay is rounded to the nearest time increment.")]
     [Category(FunctionCategory.Simulation)]
     [Parameter("Duration", ResolutionType.Number, "duration of the delay")]
     [RequiresInstanceDetails]
     [Tag(FunctionTags.DisableOutsideOfSimulation)]
     [Example("DELAY(2000)", "Delays the wake-up for the current instance for 2000 milliseconds.")]
     [Remarks("This method is only available in simulation rules.")]
     [Remarks("The delay is rounded to the nearest time increment. For example, if the delay is for 2000ms and the simulation time increment is 5000ms, the delay will effectively be 5000ms.")]
     public static object Delay(params object[] parameters)
     {
          int numberOfParameters = 1;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
          }

          var processingContext = contextDescriptor.ProcessingContext;
          // Index ^1 is the last element, which the count check makes the single user argument.
          // Convert.ToInt32 rounds a fractional double to the nearest integer, so 2000.6 becomes
          // 2001 and a midpoint such as 2.5 becomes 2. A value outside the int range throws
          // OverflowException, and a non-numeric string throws FormatException.
          var milliseconds = Convert.ToInt32(parameters[^1]);

          //
          // If the twin is used in simulation, update the delay.
          //
          if (processingContext.SimulationController is not null)
          {
               processingContext.SimulationController.Delay(TimeSpan.FromMilliseconds(milliseconds));

               // True marks the command as succeeded; the false below means there was no
               // simulation controller, so the call had no effect.
               return true;
          }

          return false;
     }

     /// <summary>
     /// Asks the controller to stop scheduling this instance; per the function's description it
     /// stays asleep until RUN_THIS_INSTANCE wakes it. Without a controller it does nothing and
     /// returns false.
     /// </summary>
     [Name("DELAY_INDEFINITELY")]
     [ReturnType(ResolutionType.Action)]
     [Description("Marks this instance as done with simulation tasks.")]
     [Category(FunctionCategory.Simulation)]
     [RequiresInstanceDetails]
     [Tag(FunctionTags.DisableOutsideOfSimulation)]
     [Example("DELAY_INDEFINITELY()", "This instance will no longer get scheduled to run in simulation.")]
     [Remarks("This method is only available in simulation rules.")]
     public static object DelayIndefinitely(params object[] parameters)
     {
          int numberOfParameters = 0;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
          }

          if (contextDescriptor.ProcessingContext.SimulationController is not null)
          {
               contextDescriptor.ProcessingContext.SimulationController.DelayIndefinitely();

               return true;
          }

          return false;
     }

     /// <summary>
     /// Unlike the other functions here, it carries no DisableOutsideOfSimulation tag, matching its
     /// remark that message rules may also call it. Without a controller it does nothing and
     /// returns false.
     /// </summary>
     [Name("RUN_THIS_INSTANCE")]
     [ReturnType(ResolutionType.Action)]
     [Description("A simulated instance can go to \"sleep\" during simulation by calling DELAY_INDEFINITELY. The RUN_THIS_INSTANCE function will allow the instance to wake up so it participates to the current simulation step.")]
     [Category(FunctionCategory.Simulation)]
     [RequiresInstanceDetails]
     [Example("RUN_THIS_INSTANCE()", "This instance will wake up and participate to the current simulation step.")]
     [Remarks("This method is available in simulation and message rules.")]
     public static object RunThisInstance(params object[] parameters)
     {
          int numberOfParameters = 0;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
          }

          if (contextDescriptor.ProcessingContext.SimulationController is not null)
          {
               contextDescriptor.ProcessingContext.SimulationController.RunThisInstance();

               return true;
          }

          return false;
     }

     /// <summary>
     /// Reads every property tracked by the named data collection from the calling instance and
     /// writes the values into a RuleBasedTwinMessage stamped with the context's current time. It
     /// then serializes the message to UTF-8 JSON and awaits the controller to deliver it to the
     /// named model. Checks run in order: count, context, processing context, model name,
     /// collection name, non-empty collection. The first failure throws and nothing is sent.
     /// </summary>
     [Name("EMIT_TELEMETRY")]
     [ReturnType(ResolutionType.Action)]
     [Description("Sends a telemetry message to the corresponding real-time instance of a digital twin. The message contains all properties defined in the data collection, encoded in JSON format as required by real-time digital twins.")]
     [Category(FunctionCategory.Simulation)]
     [Parameter("modelName", ResolutionType.String, "The name of model to send the message to.")]
     [Parameter("dataCollectionName", ResolutionType.String, "Name of data collection containing data to send to the instance.")]
     [RequiresInstanceDetails]
     [Async]
     [Tag(FunctionTags.DisableOutsideOfSimulation)]
     [Example("EMIT_TELEMETRY(\"RTDTModel\", \"MyCollection\")", "Sends a message to the corresponding real-time instance of a digital twin.")]
     [Remarks("This method is only available in simulation rules.")]
     [Remarks("While testing in the Development tool, this method logs a message.")]
     public static async Task<object> EmitTelemetry(params object[] parameters)
     {
          int numberOfParameters = 2;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
          }

          var processingContext = contextDescriptor.ProcessingContext;

          if (processingContext is null)
          {
               throw new Exception("The processing context is not configured.");
          }

          var dataCollectionDefinitions = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;
          // Wraps the calling instance's properties in a ModelPropertyCollection so that
          // GetProperty can read them as one of its sources.
          ModelPropertyCollection propertyCollection = new ModelPropertyCollection
          {
               Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties
          };

          //
          // Get the name of model to send the message to
          //
          if (parameters[1] is not string externalModelName || string.IsNullOrEmpty(externalModelName))
          {
               throw new ArgumentException("The model name cannot be empty.");
          }

          //
          // Get the data collection name.
          //
          var dataCollectionName = parameters[2] as string;

          // The `as` cast above turns a non-string argument into null. The lookup must find a
          // definition for the name, so an unknown collection name is rejected before any message
          // is built.
          if (dataCollectionDefinitions.GetValueOrDefault(dataCollectionName!) is not DataCollectionDefinition dataCollectionDefinition)
          {
               throw new ArgumentException("The provided data collection name is not valid: " + dataCollectionName);
          }

          // A collection with no tracked properties would produce a message with no values, so it
          // is refused.
          if (dataCollectionDefinition.PropertiesToTrack.Count == 0)
          {
               throw new ArgumentException("The data collection definition does not have any property to send");
          }

          //
          // Check if there is a value for this collection in the overrides
          //
          ModelPropertyCollection propertyOverridesCollection = new();
          // The override collection starts empty, so GetProperty always receives a collection even
          // when this data collection has no override entry.
          if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName!))
          {
               propertyOverridesCollection = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName!] };
          }

          // Each tracked property below becomes one entry in the message's Properties map, keyed
          // by its name. If a name is listed twice, the later write wins.
          var message = new RuleBasedTwinMessage(null, processingContext.GetCurrentTime());

          foreach (var propertyToTrack in dataCollectionDefinition.PropertiesToTrack)
          {
               message.Properties[propertyToTrack] = DataCollectionDefinition.GetProperty(propertyToTrack, propertyCollection, propertyOverridesCollection);
          }

          // System.Text.Json turns the message object into the UTF-8 JSON bytes handed to the
          // controller; nothing has been sent before the await below.
          byte[] jsonToSend = JsonSerializer.SerializeToUtf8Bytes(message);

          // Awaited so that a delivery failure reaches the rule as an exception instead of being
          // lost; true is returned only after delivery completes.
          await processingContext.SimulationController.EmitTelemetryAsync(externalModelName, jsonToSend);

          return true;
     }

     /// <summary>
     /// Returns the task from CreateInstanceAsync directly. Because all the checks live in that
     /// async method, a bad argument surfaces as a faulted task rather than a synchronous throw.
     /// </summary>
     [Name("CREATE_INSTANCE")]
     [ReturnType(ResolutionType.Action)]
     [Description("Create a new digital twin instance. The values contained in the provided data collection will be used to initialize the new instance.")]
     [Category(FunctionCategory.Simulation)]
     [Parameter("modelName", ResolutionType.String, "Name of the model to create an instance for.")]
     [Parameter("twinId", ResolutionType.String, "The instance identifier of the twin to create.")]
     [Parameter("dataCollectionName", ResolutionType.String, "The data collection containing values to initialize the new instance.")]
     [RequiresInstanceDetails]
     [Async]
     [Tag(FunctionTags.DisableOutsideOfSimulation)]
     [Example("CREATE_INSTANCE(\"MyModel\", \"12345\", \"myData\")", "Creates a new instance of the model \"MyModel\" with the identifier \"12345\".")]
     [Remarks("This method is only available in simulation rules.")]
     public static Task<object> CreateInstance(params object[] parameters)
     {
          return CreateInstanceAsync(parameters);
     }

     /// <summary>
     /// Builds a RuleBasedDigitalTwinModel for the given model name and id and fills the tracked
     /// properties of the named data collection. It then awaits the controller to register the new
     /// instance. The new instance takes the calling instance's ModelDefinition, whichever model
     /// name is passed.
     /// </summary>
     static private async Task<object> CreateInstanceAsync(params object[] parameters)
     {
          int numberOfParameters = 3;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
          }

          var processingContext = contextDescriptor.ProcessingContext;

          //
          // Get the name of model to create an instance for.
          //
          if (parameters[1] is not string modelName || string.IsNullOrEmpty(modelName))
          {
               throw new ArgumentException("The model name cannot be empty.");
          }

          //
          // Get the instance ID
          //
          if (parameters[2] is not string twinId || string.IsNullOrEmpty(twinId))
          {
               throw new ArgumentException("The instance ID cannot be empty.");
          }

          //
          // Create the new instance.
          //
          var instance = new RuleBasedDigitalTwinModel
          {
               Model = modelName,
               Id = twinId,
               ModelDefinition = contextDescriptor.DigitalTwinInstance.ModelDefinition
          };

          // Init runs after the initializer has already set Model and Id, and receives the same id
          // and model name. The property check in the loop reads the instance's properties as they
          // stand after this call.
          instance.Init(twinId, modelName);

          //
          // Get the data collection name.
          //
          var dataCollectionName = parameters[3] as string;

          var dataCollectionDefinitions = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;
          if (dataCollectionDefinitions.GetValueOrDefault(dataCollectionName!) is not DataCollectionDefinition dataCollectionDefinition)
          {
               throw new Exception("The provided data collection name is not valid: " + dataCollectionName);
          }

          if (dataCollectionDefinition.PropertiesToTrack.Count == 0)
          {
               throw new Exception("The data collection definition does not have any property to send");
          }

          // Each value is resolved from three sources: the caller's own properties, this
          // collection's overrides (or an empty collection) and the context's incoming properties.
          ModelPropertyCollection instanceProperties = new ModelPropertyCollection
          {
               Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties
          };

          ModelPropertyCollection incomingProperties = contextDescriptor.IncomingProperties;

          //
          // Check if there is a value for this collection in the overrides
          //
          ModelPropertyCollection propertyOverridesCollection = new();
          if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName!))
          {
               propertyOverridesCollection = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName!] };
          }

          foreach (var propertyName in dataCollectionDefinition.PropertiesToTrack)
          {
               // A tracked name missing from the new instance only logs a warning. The assignment
               // below still runs, so the instance ends up holding that property anyway.
               if (!instance.InstanceProperties.ContainsKey(propertyName))
               {
                    await contextDescriptor.ProcessingContext.LogMessageAsync(Abstractions.LogSeverity.Warning, $"Unknown property {propertyName} for model {modelName}.");
               }

               instance.InstanceProperties[propertyName] = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, propertyOverridesCollection, incomingProperties);
          }

          // The instance reaches the controller only after every property is set; if any earlier
          // step throws, nothing is created.
          await processingContext.SimulationController!.CreateInstanceAsync(modelName, twinId, instance);

          return true;
     }

     /// <summary>
     /// Checks that the model name and twin id are each a non-empty string, then awaits the
     /// controller to delete that instance. It returns true once the await completes, and a failure
     /// in the controller propagates as an exception.
     /// </summary>
     [Name("DELETE_INSTANCE")]
     [ReturnType(ResolutionType.Action)]
     [Description("Delete an existing digital twin instance.")]
     [Category(FunctionCategory.Simulation)]
     [Parameter("modelName", ResolutionType.String, "Name of the model to delete an instance from.")]
     [Parameter("twinId", ResolutionType.String, "The instance identifier of the twin to delete.")]
     [RequiresInstanceDetails]
     [Async]
     [Tag(FunctionTags.DisableOutsideOfSimulation)]
     [Example("DELETE_INSTANCE(\"MyModel\", \"12345\")", "Deletes the instance of the model \"MyModel\" with the identifier \"12345\".")]
     [Remarks("This method is only available in simulation rules.")]
     public static async Task<object> DeleteInstance(params object[] parameters)
     {
          int numberOfParameters = 2;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
          }

          var processingContext = contextDescriptor.ProcessingContext;

          //
          // Get the name of model to delete an instance from.
          //
          if (parameters[1] is not string modelName || string.IsNullOrEmpty(modelName))
          {
               throw new ArgumentException("The model name cannot be empty.");
          }

          //
          // Get the instance ID
          //
          if (parameters[2] is not string twinId || string.IsNullOrEmpty(twinId))
          {
               throw new ArgumentException("The instance ID cannot be empty.");
          }

          await processingContext.SimulationController!.DeleteInstanceAsync(modelName, twinId);

          return true;
     }

     /// <summary>
     /// Takes no user arguments, so the only inputs checked are the count and the context. The
     /// controller itself determines which instance is the calling one.
     /// </summary>
     [Name("DELETE_THIS_INSTANCE")]
     [ReturnType(ResolutionType.Action)]
     [Description("Delete the digital twin instance.")]
     [Category(FunctionCategory.Simulation)]
     [RequiresInstanceDetails]
     [Async]
     [Tag(FunctionTags.DisableOutsideOfSimulation)]
     [Example("DELETE_THIS_INSTANCE()", "Deletes the instance of the model (itself).")]
     [Remarks("This method is only available in simulation rules.")]
     public static async Task<object> DeleteThisInstance(params object[] parameters)
     {
          int numberOfParameters = 0;

          if (parameters.Length != numberOfParameters + _numberOfDTVariables)
          {
               throw new System.ArgumentException($"The function takes {numberOfParameters} parameters");
          }

          if (parameters[0] is not ContextDescriptor contextDescriptor)
          {
               throw new ArgumentException("Invalid parameters provided to function. Expected a context descriptor.");
          }

          await contextDescriptor.ProcessingContext.SimulationController!.DeleteThisInstanceAsync();

          return true;
     }
}

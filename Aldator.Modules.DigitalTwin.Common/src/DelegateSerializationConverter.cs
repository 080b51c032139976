/*
 * Turns a timer handler delegate into one JSON string and back. Write records the handler's
 * declaring type, its method name and the twin type, joined by '^'. Read splits that string and
 * first checks that the twin type is this converter's TDigitalTwin. It then rebinds the method,
 * trying a public static method first. Failing that, it binds a non-public static method as is,
 * or an instance method on a newly created handler object. The target object of an instance
 * delegate is never written, so Read always binds to a fresh instance built by its parameterless
 * constructor.
 */
using Aldator.Modules.DigitalTwin.Abstractions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Aldator.Modules.DigitalTwin.Common
{
    // Custom JsonConverter for TimerAsyncHandler<TDigitalTwin> delegates
    public class DelegateSerializationConverter<TDigitalTwin> : JsonConverter<TimerAsyncHandler<TDigitalTwin>> where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
    {
        private const char delimiterSymbol = '^';

        public override TimerAsyncHandler<TDigitalTwin> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Read the string representation of the method name
            if (reader.TokenType != JsonTokenType.String)
            {
                throw new JsonException("Expected string token for timer handler delegate.");
            }

            // A JSON null string becomes empty text, which then fails the three-part check below.
            string methodName = reader.GetString() ?? string.Empty;

            // Parse the method name to get the method info
            var methodParts = methodName.Split(delimiterSymbol);
            // Parts past the third are ignored; only handler type, method name and twin type are
            // used.
            if (methodParts.Length < 3)
            {
                throw new JsonException("The serialized timer runtime details format is not recognized.");
            }

            // Validate twin type matches
            Type? serializedTwinType = Type.GetType(methodParts[2]);
            Type expectedTwinType = typeof(TDigitalTwin);
            if (serializedTwinType == null || serializedTwinType != expectedTwinType)
            {
                throw new JsonException($"The serialized digital twin type '{methodParts[2]}' does not match the expected type '{expectedTwinType.AssemblyQualifiedName}'.");
            }

            TimerAsyncHandler<TDigitalTwin>? eventHandlerDelegate = null;

            Type? timerEventHandlerType = Type.GetType(methodParts[0]);
            // Generic handlers are closed over TDigitalTwin so that their sender parameter matches
            // the delegate signature.
            var methodInfo = timerEventHandlerType?.GetMethod(methodParts[1], BindingFlags.Public | BindingFlags.Static);

            if (methodInfo != null && methodInfo.IsGenericMethodDefinition)
            {
                // It is expected that this closed generic method definition will match the signature of TimerAsyncHandler<TDigitalTwin> delegate
                // (sender, args) where "sender" is of type TDigitalTwin.
                methodInfo = methodInfo.MakeGenericMethod(typeof(TDigitalTwin));
            }

            if (methodInfo != null)
            {
                // Found an eligible static-based event handler.

                eventHandlerDelegate = (TimerAsyncHandler<TDigitalTwin>?)Delegate.CreateDelegate(typeof(TimerAsyncHandler<TDigitalTwin>),
                                                                                                    methodInfo,
                                                                                                    throwOnBindFailure: false);
            }
            else
            {
                // Try finding the timer event handler type
                // among the non-static (aka instance-based) ones

                methodInfo = timerEventHandlerType?.GetMethod(methodParts[1],
                                                             BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);

                if (methodInfo != null && methodInfo.IsGenericMethodDefinition)
                {
                    // It is expected that this closed generic method definition will match the signature of TimerAsyncHandler<TDigitalTwin> delegate
                    // (sender, args) where "sender" is of type TDigitalTwin.
                    methodInfo = methodInfo.MakeGenericMethod(typeof(TDigitalTwin));
                }

                if (methodInfo != null && methodInfo.IsStatic)
                {
                    eventHandlerDelegate = (TimerAsyncHandler<TDigitalTwin>?)Delegate.CreateDelegate(typeof(TimerAsyncHandler<TDigitalTwin>),
                                                                                                        methodInfo,
                                                                                                        throwOnBindFailure: false);
                }
                else if (methodInfo != null && timerEventHandlerType != null)
                {
                    // The handler type needs a parameterless constructor. Activator.CreateInstance
                    // throws if it has none.
                    var eventHandlerInstance = Activator.CreateInstance(timerEventHandlerType);
                    if (eventHandlerInstance == null)
                    {
                        throw new JsonException("The twin deserialization failed because an instance of the timer handler could not be created.");
                    }

                    // This overload binds an instance method by name on the new object, and it
                    // throws rather than returning null when binding fails.
                    eventHandlerDelegate = (TimerAsyncHandler<TDigitalTwin>)Delegate.CreateDelegate(typeof(TimerAsyncHandler<TDigitalTwin>),
                                                                                                    eventHandlerInstance,
                                                                                                    methodInfo.Name);
                }
                else
                {
                    // Failed to resolve the event handler delegate.
                    // Indicate this via throwing JsonException
                    
                    throw new JsonException("The twin deserialization failed since one of the user timer's event handler type was not detected.");
                }
            }

            // Reached when the static bind returned null, for example when a static method with
            // the right name has the wrong parameters.
            if (eventHandlerDelegate is null)
            {
                throw new JsonException("Failed to create timer handler delegate.");
            }
            
            return eventHandlerDelegate;
        }

        public override void Write(Utf8JsonWriter writer, TimerAsyncHandler<TDigitalTwin> value, JsonSerializerOptions options)
        {
            if (value is null)
            {
                throw new JsonException("Timer handler is null and cannot be serialized.");
            }

            if (value.Method?.DeclaringType == null)
            {
                throw new JsonException("Timer handler method or declaring type is null and cannot be serialized.");
            }

            // Write the string representation of the method name
            string methodName = $"{value.Method.DeclaringType.AssemblyQualifiedName}{delimiterSymbol}{value.Method.Name}{delimiterSymbol}{typeof(TDigitalTwin).AssemblyQualifiedName}";
            writer.WriteStringValue(methodName);
        }
    }
}

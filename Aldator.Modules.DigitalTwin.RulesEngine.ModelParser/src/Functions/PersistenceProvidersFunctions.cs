/*
 * Exposes Azure Digital Twins property reads and writes, plus a check for whether a provider is
 * set, as static rule-engine functions that the attributes describe to the parser. Each public
 * function takes a params array whose first slot holds a ContextDescriptor and whose later slots
 * hold the rule's own arguments. The get and update wrappers pass a target Type to the private
 * GetPropertyAsync or UpdatePropertyAsync. Those helpers check the argument count, take the
 * provider from the descriptor's ProcessingContext and make a typed provider call. Each wrapper
 * catches MockEnvironmentException and returns a fixed fallback value in place of a result.
 */
using System;
using System.Threading.Tasks;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// Holds only static members and no instance state. The one constant below is the only shared
    /// value, and every arity check reads it.
    /// </summary>
    public class PersistenceProvidersFunctions
    {
        /// <summary>
        /// Counts the leading slots that come before the rule's own arguments; here that single
        /// slot holds the ContextDescriptor. Each arity check adds it to the visible argument
        /// count, so GET_ADT_NUMBER_PROPERTY called with 3 arguments needs a parameters.Length of
        /// 4.
        /// </summary>
        private const int _numberOfDTVariables = 1;

        /// <summary>
        /// The attributes carry the rule-facing name, argument list, result type, example and
        /// remarks. The method body itself reads none of them, so a change to the signature or
        /// arity must be made in both places.
        /// </summary>
        [Name("GET_ADT_NUMBER_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.Number)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a model other than the current model. This function is intended for properties outside of this current model.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are retrieving a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [RequiresInstanceDetails]
        [Async]
        [Example("GET_ADT_NUMBER_PROPERTY(\"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\")", "12")]
        [Remarks("This function only retrieves actual values when executed in a real deployment. In the test environment, it always returns 0.")]
        [Remarks("This function is intended for properties outside of this current model. When specifying the name of the property to retrieve, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> GetNumberProperty(params object[] parameters)
        {
            // GetPropertyAsync returns its value boxed as object, so this cast unboxes it. The
            // cast works because the helper's double branch boxes a double.
            try
            {
                return (double)(await GetPropertyAsync(typeof(double), parameters));
            }
            catch (MockEnvironmentException)
            {
                // The fallback applies only to MockEnvironmentException. Any other exception, such
                // as the ArgumentException from a wrong argument count, still reaches the caller.
                return 0;
            }
        }

        [Name("GET_ADT_BOOL_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a model other than the current model. This function is intended for properties outside of this current model.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are retrieving a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [RequiresInstanceDetails]
        [Async]
        [Example("GET_ADT_BOOL_PROPERTY(\"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\")", "True")]
        [Remarks("This function only retrieves actual values when executed in a real deployment. In the test environment, it always returns true.")]
        [Remarks("This function is intended for properties outside of this current model. When specifying the name of the property to retrieve, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> GetBoolProperty(params object[] parameters)
        {
            try
            {
                // The helper's bool branch boxes a bool, so this unboxing cast matches the stored
                // type.
                return (bool)(await GetPropertyAsync(typeof(bool), parameters));
            }
            catch (MockEnvironmentException)
            {
                // Fallback of true, the value that the remarks quote.
                return true;
            }
        }

        [Name("GET_ADT_STRING_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.String)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a model other than the current model. This function is intended for properties outside of this current model.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are retrieving a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [RequiresInstanceDetails]
        [Async]
        [Example("GET_ADT_STRING_PROPERTY( \"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\")", "\"This is some text\"")]
        [Remarks("This function only retrieves actual values when executed in a real deployment. In the test environment, it always returns an empty string.")]
        [Remarks("This function is intended for properties outside of this current model. When specifying the name of the property to retrieve, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> GetStringProperty(params object[] parameters)
        {
            try
            {
                // A string cast on a reference is not an unboxing, so a null value from the
                // provider comes through as null, not as an exception.
                return (string)(await GetPropertyAsync(typeof(string), parameters));
            }
            catch (MockEnvironmentException)
            {
                // The empty string is returned only for the mock case. A real null value from the
                // provider is returned unchanged by the line above.
                return string.Empty;
            }
        }

        [Name("GET_ADT_DATE_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.DateTimeString)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a model other than the current one. This function is intended for properties outside of this current model.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are retrieving a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [RequiresInstanceDetails]
        [Async]
        [Example("GET_ADT_DATE_PROPERTY( \"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\")", "\"2021-03-04\"")]
        [Remarks("This function only retrieves actual values when executed in a real deployment. In the test environment, it always returns 1/1/0001 12:00:00 AM +00:00.")]
        [Remarks("This function is intended for properties outside of this current model. When specifying the name of the property to retrieve, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> GetDateProperty(params object[] parameters)
        {
            try
            {
                // For DateTimeOffset the helper has already parsed the provider's string, so
                // retVal holds a boxed DateTimeOffset.
                var retVal = await GetPropertyAsync(typeof(DateTimeOffset), parameters);
                // The value is turned back into text and parsed again. Both steps use the current
                // culture, so the round trip normally succeeds, and the else branch is reached
                // only when that text cannot be read back.
                if (DateTimeOffset.TryParse(retVal.ToString(), out DateTimeOffset dateValue))
                {
                    // The "u" format gives the sortable universal form. For example, an
                    // offset-zero value of 2021-03-04 10:30 becomes "2021-03-04 10:30:00Z".
                    return dateValue.ToString("u");
                }
                else
                {
                    throw new Exception("The property is expected to be a date but does not have a valid date format.");
                }
            }
            catch (MockEnvironmentException)
            {
                // The fallback is DateTimeOffset.MinValue, the value that the remarks above quote
                // as the test-environment result.
                return DateTimeOffset.MinValue;
            }
        }

        [Name("UPDATE_ADT_NUMBER_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.Action)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a given model. This function is intended for updates of properties outside of this current model.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are updating a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [Parameter("newValue", ResolutionType.Number, "The new value to assign to the property")]
        [RequiresInstanceDetails]
        [Async]
        [Example("UPDATE_ADT_NUMBER_PROPERTY( \"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\", 12)", "No return value")]
        [Remarks("This function only updates actual values when executed in a real deployment. In the test environment, it is effectively a no-op instruction.")]
        [Remarks("This function is intended for updates of properties outside of this current model. When specifying the name of the property to update, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> UpdateNumberProperty(params object[] parameters)
        {
            try
            {
                // UpdatePropertyAsync returns null after a successful write, so the rule gets no
                // value back in either case.
                return await UpdatePropertyAsync(typeof(double), parameters);
            }
            catch (MockEnvironmentException)
            {
                // This is the same null as the success path, so the result does not show whether
                // the update was mocked or real.
                return null;
            }
        }

        [Name("UPDATE_ADT_BOOL_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.Action)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a given model. This function is intended for updates of properties outside of this current model.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are updating a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [Parameter("newValue", ResolutionType.Boolean, "The new value to assign to the property")]
        [RequiresInstanceDetails]
        [Async]
        [Example("UPDATE_ADT_BOOL_PROPERTY(\"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\", false)", "No return value")]
        [Remarks("This function only updates actual values when executed in a real deployment. In the test environment, it is effectively a no-op instruction.")]
        [Remarks("This function is intended for updates of properties outside of this current model. When specifying the name of the property to update, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> UpdateBoolProperty(params object[] parameters)
        {
            try
            {
                // The helper parses the new value with bool.TryParse, so "True", "false" and other
                // case variants are accepted.
                return await UpdatePropertyAsync(typeof(bool), parameters);
            }
            catch (MockEnvironmentException)
            {
                return null;
            }
        }

        [Name("UPDATE_ADT_STRING_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.Action)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a given model.  This function is intended for updates of properties outside of this current model. If you intend on updating a property of your current model, use UPDATE_STRING_RTDT_PROPERTY instead.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are updating a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [Parameter("newValue", ResolutionType.String, "The new value to assign to the property")]
        [RequiresInstanceDetails]
        [Async]
        [Example("UPDATE_ADT_STRING_PROPERTY(\"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\", \"This is a new value\")", "No return value")]
        [Remarks("This function only updates actual values when executed in a real deployment. In the test environment, it is effectively a no-op instruction.")]
        [Remarks("This function is intended for updates of properties outside of this current model. When specifying the name of the property to update, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> UpdateStringProperty(params object[] parameters)
        {
            try
            {
                // Strings need no parsing: the helper's final else branch sends
                // newValue.ToString() unchanged.
                return await UpdatePropertyAsync(typeof(string), parameters);
            }
            catch (MockEnvironmentException)
            {
                return null;
            }
        }

        [Name("UPDATE_ADT_DATE_PROPERTY")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.Action)]
        [Description("Retrieve the value of a given property (by name) for a given instance of a given model. This function is intended for updates of properties outside of this current model.")]
        [Parameter("modelId", ResolutionType.String, "The full ID of the model")]
        [Parameter("instanceId", ResolutionType.String, "The ID of the instance you are updating a property for")]
        [Parameter("propertyName", ResolutionType.String, "The fully qualified name of the property (see remarks)")]
        [Parameter("newValue", ResolutionType.DateTimeString, "The new value to assign to the property")]
        [RequiresInstanceDetails]
        [Async]
        [Example("UPDATE_ADT_DATE_PROPERTY( \"dtmi:mycompany:mymodel;1\", \"instance3\", \"/namespace/Property1\", \"2021-03-04\")", "No return value")]
        [Remarks("This function only updates actual values when executed in a real deployment. In the test environment, it is effectively a no-op instruction.")]
        [Remarks("This function is intended for updates of properties outside of this current model. When specifying the name of the property to update, you will need the fully qualified name, using the component name. For instance, if the property you need to act on is in an Azure DT model whose component is named 'myComponent', then the property name will be '/myComponent/propertyName'")]
        public static async Task<object> UpdateDateProperty(params object[] parameters)
        {
            try
            {
                // The helper converts the parsed date to a UTC DateTime before writing, so the
                // original offset is not kept in the stored value.
                return await UpdatePropertyAsync(typeof(DateTimeOffset), parameters);
            }
            catch (MockEnvironmentException)
            {
                return null;
            }
        }

        [Name("IS_ADT_CONFIGURED")]
        [Category(FunctionCategory.AzureDigitalTwin)]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Determines whether an Azure Digital Twin provider is configured.")]
        [RequiresInstanceDetails]
        [Example("IS_ADT_CONFIGURED()", "True")]
        public static object IsPersistenceConfigured(params object[] parameters)
        {
            // There are no rule arguments, so only the context slot is allowed and
            // parameters.Length must be exactly 1.
            var numberOfParameters = 0;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {numberOfParameters} parameters");
            }

            // The pattern match checks the type and binds the descriptor in one step. A null in
            // slot 0 fails the match and raises the same exception.
            if (!(parameters[0] is ContextDescriptor contextDescriptor))
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // The result is only a null comparison on the same provider reference that the get and
            // update helpers call through.
            return (contextDescriptor.ProcessingContext.AzureDigitalTwinsProvider != null);
        }

        /// <summary>
        /// This is the shared reader for the GET_ADT_* wrappers. It checks for three rule arguments
        /// plus the context slot, turns them into strings and picks the provider's generic
        /// GetPropertyAsync from returnType. The result is boxed as object, so each wrapper casts
        /// it back to the type it asked for.
        /// </summary>
        private static async Task<object> GetPropertyAsync(Type returnType, params object[] parameters)
        {
            var numberOfParameters = 3;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {numberOfParameters} parameters");
            }

            // Slot 0 must hold the ContextDescriptor; the rule arguments start at slot 1.
            if (!(parameters[0] is ContextDescriptor contextDescriptor))
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // ToString is called on each argument, so a non-string argument such as a number is
            // used in its text form. A null argument throws NullReferenceException here, before
            // the provider is reached.
            var modelId = parameters[1].ToString();
            var instanceId = parameters[2].ToString();
            var propertyName = parameters[3].ToString();

            // The provider is read again from the descriptor's processing context on every call,
            // so nothing is cached between rule evaluations.
            var provider = contextDescriptor.ProcessingContext.AzureDigitalTwinsProvider;

            // The branch is chosen by exact Type equality. Only bool, string, double and
            // DateTimeOffset are handled, and any other type falls through to the throw at the
            // end.
            if (returnType == typeof(bool))
            {
                return await provider.GetPropertyAsync<bool>(modelId, instanceId, propertyName);
            }
            else if (returnType == typeof(string))
            {
                return await provider.GetPropertyAsync<string>(modelId, instanceId, propertyName);
            }
            else if (returnType == typeof(double))
            {
                return await provider.GetPropertyAsync<double>(modelId, instanceId, propertyName);
            }
            else if (returnType == typeof(DateTimeOffset))
            {
                // Dates are fetched as strings and parsed here, so the wrapper receives a
                // DateTimeOffset. For example, "2021-03-04" parses to midnight on that day with
                // the local offset.
                if (DateTimeOffset.TryParse((await provider.GetPropertyAsync<string>(modelId, instanceId, propertyName)).ToString(), out var convertedValue))
                {
                    return convertedValue;
                }
            }

            // This line is also reached when the fetched date text does not parse, so that case
            // surfaces with this same message.
            throw new Exception("Unsupported type.");
        }

        /// <summary>
        /// This is the shared writer for the UPDATE_ADT_* wrappers. It checks for four rule
        /// arguments plus the context slot, parses the new value into the expected type and calls
        /// the provider's typed UpdatePropertyAsync. A parse failure throws before any write is
        /// attempted, so a bad value never reaches the provider.
        /// </summary>
        private static async Task<object> UpdatePropertyAsync(Type expectedPropertyType, params object[] parameters)
        {
            var numberOfParameters = 4;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {numberOfParameters} parameters");
            }

            // Slot 0 must hold the ContextDescriptor, the same rule as in the reader.
            if (!(parameters[0] is ContextDescriptor contextDescriptor))
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var modelId = parameters[1].ToString();
            var instanceId = parameters[2].ToString();
            var propertyName = parameters[3].ToString();
            // The new value is kept as an object and converted below according to
            // expectedPropertyType, by way of its ToString text.
            var newPropertyValue = parameters[4];

            var provider = contextDescriptor.ProcessingContext.AzureDigitalTwinsProvider;

            if (expectedPropertyType == typeof(DateTimeOffset))
            {
                // Accepts any text that DateTimeOffset.TryParse can read in the current culture,
                // including the ISO form used in the function's example.
                if (DateTimeOffset.TryParse(newPropertyValue.ToString(), out var dateValue))
                {
                    // UtcDateTime shifts the value to UTC and drops the offset. For example,
                    // "2021-03-04T10:00:00+02:00" becomes 2021-03-04 08:00:00 with Kind Utc, and
                    // it is sent as a DateTime, not a DateTimeOffset.
                    var utcDate = dateValue.UtcDateTime;
                    await provider.UpdatePropertyAsync<DateTime>(modelId, instanceId, propertyName, utcDate);
                }
                else
                {
                    throw new Exception("The new value is expected to be a date but does not have a valid date format.");
                }
            }
            else if (expectedPropertyType == typeof(bool))
            {
                // bool.TryParse ignores case and trims surrounding whitespace, so a boxed true
                // (text "True") and the literal "false" both parse, while "1" or "yes" lead to the
                // exception below.
                if (bool.TryParse(newPropertyValue.ToString(), out bool boolValue))
                {
                    await provider.UpdatePropertyAsync<bool>(modelId, instanceId, propertyName, boolValue);
                }
                else
                {
                    throw new Exception("The new value is expected to be a boolean but could not be parsed as one.");
                }
            }
            else if (expectedPropertyType == typeof(double))
            {
                // double.TryParse follows the current culture, so the number 12 and the text "12"
                // both give 12.0, and separators are read using that culture's rules.
                if (double.TryParse(newPropertyValue.ToString(), out var doubleVal))
                {
                    await provider.UpdatePropertyAsync<double>(modelId, instanceId, propertyName, doubleVal);
                }
                else
                {
                    throw new Exception("The new value is expected to be a number but could not be parsed as one.");
                }
            }
            else
            {
                // Any other type, string included, ends up here, and the value's ToString text is
                // written unchanged.
                var stringValue = newPropertyValue.ToString();
                await provider.UpdatePropertyAsync<string>(modelId, instanceId, propertyName, stringValue);
            }

            // Null is returned after any successful write, matching the Action result type, which
            // carries no value.
            return null;
        }

        /// <summary>
        /// Maps a type name to the CLR type used by the get and update helpers, ignoring case. For
        /// example, "Number" or "DOUBLE" give double, and "Date" or "DateTimeString" give
        /// DateTimeOffset. An unknown name throws, and a null name throws NullReferenceException
        /// from ToLower.
        /// </summary>
        private static Type GetTypeFromString(string propertyType)
        {
            // ToLower uses the current culture, and the match happens after lowering, so every
            // case label must stay lower case.
            switch (propertyType.ToLower())
            {
                case "string":
                    return typeof(string);
                case "number":
                case "double":
                    return typeof(double);
                case "boolean":
                    return typeof(bool);
                case "datetimestring":
                case "date":
                    return typeof(DateTimeOffset);
                default:
                    // The message lists the four supported families; any name outside the case
                    // labels above ends here.
                    throw new Exception("Unsupported type: " + propertyType + ". Only properties of type String, Number, Boolean and Date are currently supported.");
            }
        }
    }
}

/*
 * Provides built-ins that work from the rule's execution context: the current time, conversion of
 * a date to Unix milliseconds, and property overrides scoped to one rule. Functions that need
 * instance details expect a ContextDescriptor at index 0 of the params array, ahead of the rule's
 * own arguments, and throw if it is absent. The four OVERRIDE_ wrappers differ only in the
 * ModelPropertyType they pass to OverrideValue. OverrideValue writes a new property object into
 * the twin instance's InstancePropertyOverrides, a dictionary keyed first by collection name and
 * then by property name. GET_UNIX_TIME_IN_MILLISEC needs no context and reads only its single
 * argument.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions;

/// <summary>
/// Miscellaneous functions for use in Digital Twins.
/// </summary>
public class MiscFunctions
{
    private const int _numberOfDTVariables = 1;

    /// <summary>
    /// Get the current time.
    /// </summary>
    [Name("GET_CURRENT_TIME")]
    [ReturnType(ResolutionType.DateTimeString)]
    [Category(FunctionCategory.Miscellaneous)]
    [RequiresInstanceDetails]
    [Description("Get a string representation of the current time (UTC). If used in simulation mode, returns the current simulation time.")]
    [Remarks("If used in simulation mode, this function returns the current simulation time.")]
    public static object GetCurrentTime(params object[] parameters)
    {
        // The as cast gives null both for a missing context and for an argument of another type,
        // so the single check below rejects both cases.
        ContextDescriptor context = parameters[0] as ContextDescriptor;

        if (context == null)
        {
            throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
        }

        // The "u" format pattern produces sortable text of the form yyyy-MM-dd HH:mm:ssZ from
        // whatever time the processing context reports, so the rule receives a string, not a date
        // object.
        return context.ProcessingContext.GetCurrentTime().ToString("u");
    }

    /// <summary>
    /// Convert a date to UNIX timestamp in ms.
    /// </summary>
    [Name("GET_UNIX_TIME_IN_MILLISEC")]
    [ReturnType(ResolutionType.Number)]
    [Parameter("date", ResolutionType.DateTimeString, "The date to convert to UNIX.")]
    [Category(FunctionCategory.Miscellaneous)]
    [Description("Converts the provided date into UNIX time in milliseconds.")]
    public static object ConvertToUnixMilliseconds(params object[] parameters)
    {
        int numberOfParameters = 1;

        // A date object is converted directly, keeping its zone; any other argument is parsed
        // from its string form.
        if (parameters.Length != numberOfParameters)
        {
            throw new ArgumentException($"The function takes {numberOfParameters} parameters");
        }

        if (parameters[0] is DateTimeOffset offsetValue)
        {
            return (double)offsetValue.ToUnixTimeMilliseconds();
        }

        if (parameters[0] is DateTime dateValue)
        {
            return (double)new DateTimeOffset(dateValue).ToUnixTimeMilliseconds();
        }

        // An empty string does not fail: it maps to DateTimeOffset.MinValue, which converts to
        // -62135596800000 milliseconds.
        if (string.IsNullOrEmpty(parameters[0].ToString()))
        {
            DateTimeOffset empty = DateTimeOffset.MinValue;
            return (double)empty.ToUnixTimeMilliseconds();
        }

        // DateTimeOffset.Parse assumes the local time zone offset when the text carries none, and
        // throws FormatException on unparseable text.
        DateTimeOffset converted = DateTimeOffset.Parse(parameters[0].ToString());
        // The long is returned as a double to match the Number values the other built-ins return;
        // for example, one second after the Unix epoch in UTC gives 1000.0.
        return (double)converted.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Given the name of a data collection and the name of a property in that collection, set a temporary override
    /// for the value of that property. This is only effective during the execution of the rule that calls this function.
    /// </summary>
    [Name("OVERRIDE_BOOL")]
    [ReturnType(ResolutionType.Action)]
    [Parameter("dataCollection", ResolutionType.String, "The name of the data collection for which to override a property.")]
    [Parameter("propertyName", ResolutionType.String, "The name of the property to override.")]
    [Parameter("temporaryValue", ResolutionType.Boolean, "The temporary value to use as an override in the data collection.")]
    [Category(FunctionCategory.Miscellaneous)]
    [RequiresInstanceDetails]
    [Description("Override the value of an instance property. The override only lasts for the duration of the execution of the current rule.")]
    public static object OverrideBool(params object[] parameters)
    {
        // Boolean overrides are stored as ModelPropertyType.Boolean; everything else is shared
        // through OverrideValue.
        return OverrideValue(ModelPropertyType.Boolean, parameters);
    }

    /// <summary>
    /// Given the name of a data collection and the name of a property in that collection, set a temporary override
    /// for the value of that property. This is only effective during the execution of the rule that calls this function.
    /// </summary>
    [Name("OVERRIDE_NUMBER")]
    [ReturnType(ResolutionType.Action)]
    [Parameter("dataCollection", ResolutionType.String, "The name of the data collection for which to override a property.")]
    [Parameter("propertyName", ResolutionType.String, "The name of the property to override.")]
    [Parameter("temporaryValue", ResolutionType.Number, "The temporary value to use as an override in the data collection.")]
    [Category(FunctionCategory.Miscellaneous)]
    [RequiresInstanceDetails]
    [Description("Override the value of an instance property. The override only lasts for the duration of the execution of the current rule.")]
    public static object OverrideNumber(params object[] parameters)
    {
        // Rule numbers are stored as ModelPropertyType.Number, the same numeric type the math
        // built-ins return.
        return OverrideValue(ModelPropertyType.Number, parameters);
    }

    /// <summary>
    /// Given the name of a data collection and the name of a property in that collection, set a temporary override
    /// for the value of that property. This is only effective during the execution of the rule that calls this function.
    /// </summary>
    [Name("OVERRIDE_STRING")]
    [ReturnType(ResolutionType.Action)]
    [Parameter("dataCollection", ResolutionType.String, "The name of the data collection for which to override a property.")]
    [Parameter("propertyName", ResolutionType.String, "The name of the property to override.")]
    [Parameter("temporaryValue", ResolutionType.String, "The temporary value to use as an override in the data collection.")]
    [Category(FunctionCategory.Miscellaneous)]
    [RequiresInstanceDetails]
    [Description("Override the value of an instance property. The override only lasts for the duration of the execution of the current rule.")]
    public static object OverrideString(params object[] parameters)
    {
        return OverrideValue(ModelPropertyType.String, parameters);
    }

    /// <summary>
    /// Given the name of a data collection and the name of a property in that collection, set a temporary override
    /// for the value of that property. This is only effective during the execution of the rule that calls this function.
    /// </summary>
    [Name("OVERRIDE_DATE")]
    [ReturnType(ResolutionType.Action)]
    [Parameter("dataCollection", ResolutionType.String, "The name of the data collection for which to override a property.")]
    [Parameter("propertyName", ResolutionType.String, "The name of the property to override.")]
    [Parameter("temporaryValue", ResolutionType.DateTimeString, "The temporary value to use as an override in the data collection.")]
    [Category(FunctionCategory.Miscellaneous)]
    [RequiresInstanceDetails]
    [Description("Override the value of an instance property. The override only lasts for the duration of the execution of the current rule.")]
    public static object OverrideDate(params object[] parameters)
    {
        return OverrideValue(ModelPropertyType.DateTimeString, parameters);
    }

    private static object OverrideValue(ModelPropertyType type, params object[] parameters)
    {
        int numberOfParameters = 3;

        // Three rule arguments plus the leading context descriptor means exactly four entries are
        // required; the message reports only the three the rule author writes.
        if (parameters.Length != numberOfParameters + _numberOfDTVariables)
        {
            throw new ArgumentException($"The function takes {numberOfParameters} parameters");
        }

        ContextDescriptor context = parameters[0] as ContextDescriptor;

        if (context == null)
        {
            throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
        }

        // Make sure the schemas are loaded from the semantic model.
        new ModelPropertyCollection() { Properties = context.DigitalTwinInstance.InstanceProperties };
        // These results are discarded; only the reads themselves matter, and they run before the
        // override dictionary is touched.
        _ = context.IncomingProperties;
        _ = context.DigitalTwinInstance.DataCollectionDefinitions;
        // Both names are taken as text and are not checked against the collection definitions
        // here, so an unknown collection or property name is stored like any other.
        string propertyCollectionName = parameters[1].ToString();
        string propertyName = parameters[2].ToString();

        // Check and see if an override dictionary already exists for the target collection, if it doesn't,
        // create a new dictionary for the override and add a dictionary for the value.
        if (!context.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(propertyCollectionName))
        {
            // The inner dictionary is created only the first time a collection is overridden, so
            // overrides already stored for other properties of that collection are kept.
            context.DigitalTwinInstance.InstancePropertyOverrides.Add(propertyCollectionName, new Dictionary<string, ModelPropertyObject>());
        }

        var rawValue = parameters[3];
        // The indexer assignment replaces any earlier override of the same property in that
        // collection, so when a rule overrides it twice, the last call wins.
        context.DigitalTwinInstance.InstancePropertyOverrides[propertyCollectionName][propertyName] = ModelPropertyObject.CreateNewPropertyObject(type, rawValue);
        // The call always returns true once the override is stored; every failure path throws
        // before reaching this point.
        return true;
    }
}

using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser;

/// <summary>
/// Defines the schema for the model parser. Includes the list of operators, actions and keywords.
/// </summary>
public class SchemaDefinition
{
    /// <summary>
    /// Gets or sets the language version.
    /// </summary>
    public string? LanguageVersion { get; set; }

    /// <summary>
    /// Gets or sets the list of supported comparison operators.
    /// </summary>
    public List<string>? ComparisonOperators { get; set; }

    /// <summary>
    /// Gets or sets the list of supported arithmetic operators.
    /// </summary>
    public List<string>? ArithmeticOperators { get; set; }

    /// <summary>
    /// Gets or sets the list of supported actions.
    /// </summary>
    public List<string>? Actions { get; set; }

    /// <summary>
    /// Gets or sets the list of supported keywords.
    /// </summary>
    public List<string>? Keywords { get; set; }

    /// <summary>
    /// Gets or sets the built-in properties (instance and incoming message properties).
    /// </summary>
    public BuiltInProperties? BuiltInProperties { get; set; }
}

/// <summary>
/// Container for built-in model properties exposed to the DSL.
/// </summary>
public class BuiltInProperties
{
    /// <summary>
    /// Gets or sets the built-in instance properties.
    /// </summary>
    [JsonProperty(PropertyName = "instance")]
    [DataMember(Name = "instance")]
    public List<ModelPropertyDefinition>? InstanceProperties { get; set; }

    /// <summary>
    /// Gets or sets the built-in incoming message properties.
    /// </summary>
    [JsonProperty(PropertyName = "incoming")]
    [DataMember(Name = "incoming")]
    public List<ModelPropertyDefinition>? IncomingProperties { get; set; }
}

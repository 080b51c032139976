using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Aldator.AzureDigitalTwins.PersistenceProvider;

/// <summary>
/// Specifies the source from which a parsed DTDL model was loaded.
/// </summary>
public enum ModelDefinitionSource
{
    /// <summary>The source was not specified.</summary>
    Unspecified,
    /// <summary>The DTDL was loaded from a raw JSON file.</summary>
    ModelJson,
    /// <summary>The DTDL was loaded from a compressed ZIP archive.</summary>
    ModelZip,
    /// <summary>The DTDL was supplied via a command-line parameter.</summary>
    CommandLineParameter,
    /// <summary>The DTDL was named in a file of command-line parameters.</summary>
    CommandLineParamsFile
}

/// <summary>
/// Represents the category of a DTDL metamodel element.
/// </summary>
public enum ADTMetamodelClass
{
    /// <summary>An <c>Interface</c> element.</summary>
    Interface = 0,
    /// <summary>A <c>Telemetry</c> content element.</summary>
    Telemetry = 1,
    /// <summary>A <c>Property</c> content element.</summary>
    Property = 2,
    /// <summary>A <c>Command</c> content element.</summary>
    Command = 3,
    /// <summary>A <c>Relationship</c> content element.</summary>
    Relationship = 4,
    /// <summary>A <c>Component</c> content element.</summary>
    Component = 5
}

/// <summary>
/// Specifies the schema used by DTDL enum value entries.
/// </summary>
public enum EnumValueSchema
{
    /// <summary>Enum values are integers.</summary>
    [Display(Name = "integer")]
    integer = 1,
    /// <summary>Enum values are strings.</summary>
    [Display(Name = "string")]
    @string = 2
}

/// <summary>
/// Enumerates the primitive scalar and object schemas supported by DTDL.
/// </summary>
public enum Schema
{
    /// <summary>An unknown schema.</summary>
    [Display(Name = "unknown")]
    Unknown = 0,
    /// <summary>
    /// <reference cref="System.String"/> schema.
    /// </summary>
    [Display(Name = "string")]
    String = 1,
    /// <summary>
    /// <reference cref="System.Boolean"/> schema.
    /// </summary>
    [Display(Name = "boolean")]
    Boolean = 2,
    /// <summary>
    /// <reference cref="System.Int32"/> schema.
    /// </summary>
    [Display(Name = "integer")]
    Integer = 3,
    /// <summary>
    /// <reference cref="System.Int64"/> schema.
    /// </summary>
    [Display(Name = "long")]
    Long = 4,
    /// <summary>
    /// <reference cref="System.Single"/> schema.
    /// </summary>
    [Display(Name = "float")]
    Float = 5,
    /// <summary>
    /// <reference cref="System.Double"/> schema.
    /// </summary>
    [Display(Name = "double")]
    Double = 6,
    /// <summary>
    /// Date (RFC 3339 full-date: 2006-01-02) schema.
    /// </summary>
    [Display(Name = "date")]
    Date = 7,
    /// <summary>
    /// Time (RFC 3339 partial-time: 15:04:05) schema.
    /// </summary>
    [Display(Name = "time")]
    Time = 8,
    /// <summary>
    /// DateTime (RFC 3339 date-time: 2006-01-02T15:04:05Z08:00) schema.
    /// </summary>
    [Display(Name = "dateTime")]
    DateTime = 9,
    /// <summary>
    /// Duration (ISO 8601 duration: PnDTnHnMn.nS) schema.
    /// </summary>
    [Display(Name = "duration")]
    Duration = 10,
    /// <summary>
    /// Array schema. Must contain an object with “elementSchema” and an optional “displayName”,
    /// “description” and “comment” field. “elementSchema” must be a schema object.
    /// </summary>
    [Display(Name = "array")]
    Array = 11,
    /// <summary>
    /// Enum schema. Must contain an object with “enumValues” and an optional “displayName”,
    /// “description” and “comment” field. “enumValues” must be an array, where each element must contain
    /// “name” (must be a string), “enumValue” (must be either string or integer), and optional “displayName”,
    /// “description” and “comment” fields.
    /// </summary>
    [Display(Name = "enum")]
    Enum = 12,
    /// <summary>
    /// Map schema. Must contain an object with “mapKey” and “mapValue” and an optional “displayName”,
    /// “description” and “comment” fields. “mapKey” and “mapValue” must be an object with
    /// “schema” and optional “name”.
    /// </summary>
    [Display(Name = "map")]
    Map = 13,
    /// <summary>
    /// Object schema. Must contain an object with fields such as an optional “displayName”,
    /// “description” and “comment”, and “fields” field listing properties.
    /// </summary>
    [Display(Name = "object")]
    Object = 14
}

using System.Collections.Generic;
using System.ComponentModel;
using Azure.DigitalTwins.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    /// <summary>
    /// Common fields among items in &quot;Contents&quot; array
    /// </summary>
    public abstract class CommonItem
    {
        /// <summary>
        /// Property name
        /// </summary>
        [JsonProperty("name")]
        public string Name{get;set;}

        [JsonProperty("schema")]
        public object Schema{get;set;}

        /// <summary>
        /// @Type
        /// </summary>
        public abstract string Type { get; set; }
    }

    /// <summary>
    /// Property Item
    /// </summary>
    public class PropertyItem: CommonItem
    {
        [JsonProperty("@type")]
        public override string Type {get;set;} = "Property";

        /// <summary>
        /// Property writeable
        /// </summary>
        [JsonProperty("writable")]
        public bool Writable {get;set;} = true;
    }

    /// <summary>
    /// Telemetry Item
    /// </summary>
    public class TelemetryItem: CommonItem
    {
        [JsonProperty("@type")]
        public override string Type {get;set;} = "Telemetry";
    }

    /// <summary>
    /// Component Item
    /// </summary>
    public class ComponentItem: CommonItem
    {
        [JsonProperty("@type")]
        public override string Type {get;set;} = "Component";
    }

    /// <summary>
    /// Common fields for complex per chart at: https://github.com/Azure/opendigitaltwins-dtdl/blob/master/DTDL/v2/dtdlv2.md#complex-schemas
    /// </summary>
    public abstract class ComplexCommonSchema
    {
        [JsonProperty("@type")]
        public abstract string Type{get;set;}

        [JsonProperty("@id")]
        public string Id {get;set;}

        [JsonIgnore]
        public abstract Schema SchemaType { get; set; }
    }

    /// <summary>
    /// DTDL for Array Schema
    /// </summary>
    public class ArraySchema: ComplexCommonSchema
    {
        [JsonProperty("@type")]
        public override string Type {get;set;} = "Array";

        /// <summary>
        /// Type of the element
        /// </summary>
        [JsonProperty("elementSchema")]
        [JsonConverter(typeof(StringEnumConverter), typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
        public Schema ElementSchema {get;set;}

        [JsonIgnore]
        public override Schema SchemaType {get;set;} = Schema.Array;
    }

    /// <summary>
    /// A common base class for enumerator in Enum Schema
    /// </summary>
    public class EnumValueCommon
    {
        /// <summary>
        /// Identifier of a value
        /// </summary>
        [JsonProperty("name")]
        public string Name {get;set;}

        /// <summary>
        /// Display name
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName {get;set;}
    }

    /// <summary>
    /// Enum value of int type
    /// </summary>
    public class EnumValueInt: EnumValueCommon
    {
        /// <summary>
        /// Value of an enum item
        /// </summary>
        [JsonProperty("enumValue")]
        public int EnumValue {get;set;}
    }

    /// <summary>
    /// Emum Value of string type
    /// </summary>
    public class EnumValueString: EnumValueCommon
    {
        /// <summary>
        /// Value of an enum item
        /// </summary>
        [JsonProperty("enumValue")]
        public string EnumValue {get;set;}
    }

    /// <summary>
    /// Enum Schema
    /// </summary>
    public class EnumSchema: ComplexCommonSchema
    {
        [JsonProperty("@type")]
        public override string Type {get;set;} = "Enum";

        /// <summary>
        /// Value schema, int or string
        /// </summary>
        [JsonProperty("valueSchema")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EnumValueSchema ValueSchema {get;set;}

        /// <summary>
        /// int or string enumerator
        /// </summary>
        [JsonProperty("enumValues")]
        public List<EnumValueCommon> EnumValues {get;set;}

        [JsonIgnore]
        public override Schema SchemaType {get;set;} = Schema.Enum;
    }

    /// <summary>
    /// MapKey
    /// </summary>
    public class MapKey
    {
        /// <summary>
        /// Ex: Index
        /// </summary>
        [JsonProperty("name")]
        public string Name {get;set;} = "Index";

        /// <summary>
        /// Ex: string
        /// </summary>
        [JsonProperty("schema")]
        public object Schema {get;set;} = "string";
    }

    /// <summary>
    /// Map Value
    /// </summary>
    public class MapValue
    {
        /// <summary>
        /// Ex: MapValue
        /// </summary>
        [JsonProperty("name")]
        public string Name{get;set;}

        /// <summary>
        /// Ex: Integer, "dtmi:com:example:device:MapComponent;1"
        /// </summary>
        [JsonProperty("schema")]
        public object Schema{get;set;}
    }

    /// <summary>
    /// Map Schema
    /// </summary>
    public class MapSchema: ComplexCommonSchema
    {
        [JsonProperty("@type")]
        public override string Type {get;set;} = "Map";

        /// <summary>
        /// Map Key string
        /// </summary>
        [JsonProperty("mapKey")]
        public MapKey MapKey {get;set;}

        /// <summary>
        /// Map Value, Ex: MapValue, Integer, "dtmi:com:example:device:MapComponent;1"
        /// </summary>
        [JsonProperty("mapValue")]
        public MapValue MapValue {get;set;}

        [JsonIgnore]
        public override Schema SchemaType {get;set;} = Schema.Map;
    }

    /// <summary>
    /// Object field
    /// </summary>
    public class ObjectField
    {
        /// <summary>
        /// Name of field
        /// </summary>
        [JsonProperty("name")]
        public string Name {get;set;}

        /// <summary>
        /// Semantic or instance type of the field
        /// </summary>
        [JsonProperty("schema")]
        public object Schema {get;set;}
    }

    /// <summary>
    /// Object Schema
    /// </summary>
    public class ObjectSchema: ComplexCommonSchema
    {
        [JsonProperty("@type")]
        public override string Type {get;set;} = "Object";

        /// <summary>
        /// Fields for the object
        /// </summary>
        [JsonProperty("fields")]
        public List<ObjectField> Fields {get;set;}

        [JsonIgnore]
        public override Schema SchemaType {get;set;} = Schema.Object;
    }

    /// <summary>
    /// Common prototypes for Digital Twin Model.
    /// </summary>
    public class AzureDTModelPrototype
    {
        /// <summary>
        /// Ex: dtmi:com:example:LightBulb;1
        /// </summary>
        [JsonProperty("@id")]
        public string Id{get;set;}

        /// <summary>
        /// Display Name in Azure Digital Resource
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName{get;set;}

        /// <summary>
        /// @type should be "Interface"
        /// </summary>
        [JsonProperty("@type")]
        public string Type {get;set;} = "Interface";

        /// <summary>
        /// "dtmi:dtdl:context;2"
        /// </summary>
        [JsonProperty("@context")]
        public string Context {get;set;} = "dtmi:dtdl:context;2";

        /// <summary>
        /// Contents for the model
        /// </summary>
        [JsonProperty("contents")]
        public List<CommonItem> Contents {get;set;}

        /// <summary>
        /// Complxe schemas
        /// </summary>
        [JsonProperty("schemas")]
        public List<ComplexCommonSchema> Schemas {get;set;}
    }
}

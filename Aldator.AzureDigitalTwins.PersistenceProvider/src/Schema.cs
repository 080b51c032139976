/*
 * Primitive and complex value schemas a model property can take, each tagged through Display with
 * its lower-case schema name.
 */
using System.ComponentModel.DataAnnotations;


namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    /// <summary>
    /// Note the new explicit support in version 2 for 64-bit long and 32-bit float types.
    /// https://github.com/Azure/opendigitaltwins-dtdl/blob/master/DTDL/v2/DTDL.v2.md#schemas
    /// </summary>
    public enum Schema
    {
        /// <summary>
        /// Unknown is zero, so a default or unset Schema reads as Unknown rather than as a real
        /// schema.
        /// </summary>
        [Display(Name = "unknown")]
        Unknown = 0,
        [Display(Name = "string")]
        String = 1,
        [Display(Name = "boolean")]
        Boolean = 2,
        [Display(Name = "integer")]
        Integer = 3,
        [Display(Name = "long")]
        Long = 4,
        [Display(Name = "float")]
        Float = 5,
        [Display(Name = "double")]
        Double = 6,
        [Display(Name = "date")]
        Date = 7,
        [Display(Name = "time")]
        Time = 8,
        [Display(Name = "dateTime")]
        DateTime = 9,
        [Display(Name = "duration")]
        Duration = 10,
        /// <summary>
        /// Array, Enum, Map and Object are the complex schemas; the lower values are primitive.
        /// </summary>
        [Display(Name = "array")]
        Array = 11,
        [Display(Name = "enum")]
        Enum = 12,
        [Display(Name = "map")]
        Map = 13,
        [Display(Name = "object")]
        Object = 14
    }
}

/*
 * Property value types. Each Display name gives the type's text name, so Number shows as "double"
 * and DateTimeString as "dateTime".
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System.ComponentModel.DataAnnotations;

    public enum ModelPropertyType
    {
        [Display(Name = "notdefined")]
        NotDefined,

        [Display(Name = "double")]
        Number,

        [Display(Name = "string")]
        String,

        [Display(Name = "boolean")]
        Boolean,

        [Display(Name = "dateTime")]
        DateTimeString
    }
}

/*
 * Value types an enum schema may use, with their lower-case schema spellings as Display names.
 */
using System.ComponentModel.DataAnnotations;

namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    public enum EnumValueSchema
    {
        [Display(Name = "integer")]
        integer = 1,
        [Display(Name = "string")]
        @string = 2,
    }
}

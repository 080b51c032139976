/*
 * Base class for widget payloads. Both widget DTOs inherit their required "name" and "chartType"
 * data members from it.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Aldator.Modules.WebService.Api.Models
{
    [DataContract]
    public abstract class WidgetDataDTO
    {
        [Required]
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [Required]
        [DataMember(Name = "chartType")]
        public string ChartType { get; set; }
    }
}

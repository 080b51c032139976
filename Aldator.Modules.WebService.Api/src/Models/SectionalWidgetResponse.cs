/*
 * Shapes a widget payload whose "data" is an ordered list of group-to-value pairs. Unlike a
 * dictionary, this list allows repeated group names.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Aldator.Modules.WebService.Api.Models
{
    [DataContract]
    public class SectionalWidgetDataDTO : WidgetDataDTO
    {
        [Required]
        [DataMember(Name = "data")]
        public SectionalData Data { get; set; }
    }

    public class SectionalData : List<KeyValuePair<string, decimal>>
    {
        public void Add(string group, decimal value)
        {
            base.Add(new KeyValuePair<string, decimal>(group, value));
        }
    }
}

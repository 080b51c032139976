/*
 * Shapes a widget payload whose "data" is a collection of named series, each mapping string labels
 * to decimal values. PanelData keeps the series in insertion order and also indexes them by Name.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Aldator.Modules.WebService.Api.Models
{
    [DataContract]
    public class TimeSeriesWidgetDataDTO : WidgetDataDTO
    {
        [Required]
        [DataMember(Name = "data")]
        public PanelData Data { get; set; }
    }

    public class PanelData : KeyedCollection<string, TimeSeries>
    {
        /// <summary>
        /// Adding a null series throws here. Adding two series with the same Name throws, because
        /// KeyedCollection requires unique keys.
        /// </summary>
        protected override string GetKeyForItem(TimeSeries item)
        {
            if (item == null)
                throw new System.ArgumentNullException("item");

            return item.Name;
        }
    }

    [DataContract]
    public class TimeSeries
    {
        [Required]
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [Required]
        [DataMember(Name = "data")]
        public Dictionary<string, decimal> Data { get; set; }
    }
}

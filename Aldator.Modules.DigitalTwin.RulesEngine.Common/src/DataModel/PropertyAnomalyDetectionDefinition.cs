/*
 * Serializable spike and trend anomaly detection settings for a single property, with the same
 * spike and trend fields as DataCollectionAnomalyDetectionDefinition but none of its
 * machine-learning fields. Each kind of detection has its own enabled flag, severity and event
 * list name.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System;

    [Serializable]
    public class PropertyAnomalyDetectionDefinition
    {
        public string PropertyName { get; set; }
        public string SpikeSeverity { get; set; }
        public string SpikeEventListName { get; set; }
        public bool SpikeDetectionEnabled { get; set; }
        public bool TrendDetectionEnabled { get; set; }
        public string TrendSeverity { get; set; }
        public string TrendEventListName { get; set; }
        public double TrendDetectionThreshold { get; set; }
        public int TrendDetectionTimeFrameInSeconds { get; set; }
        public double TrendThrottlingFrequency { get; set; }

        public int Size { get; set; }
    }
}

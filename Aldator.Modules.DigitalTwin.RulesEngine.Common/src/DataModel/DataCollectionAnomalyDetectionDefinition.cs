/*
 * Serializable anomaly detection settings for one named data collection. Spike and trend detection
 * each have their own switch, severity and event list name, and trend detection adds threshold,
 * time frame and throttling values. Further fields hold the automated machine-learning settings,
 * including the referenced algorithm name.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System;
    using System.Collections.Generic;
    using Aldator.Modules.Common;

    [Serializable]
    public class DataCollectionAnomalyDetectionDefinition
    {
        public string DataCollectionName { get; set; }
        public string PropertyNames { get; set; }
        public string SpikeSeverity { get; set; }
        public string SpikeEventListName { get; set; }
        public bool SpikeDetectionEnabled { get; set; }
        public bool TrendDetectionEnabled { get; set; }
        public string TrendSeverity { get; set; }
        public string TrendEventListName { get; set; }
        public double TrendDetectionThreshold { get; set; }
        public int TrendDetectionTimeFrameInSeconds { get; set; }
        public double TrendThrottlingFrequency { get; set; }
        public string DataSourceField { get; set; }

        public int Size { get; set; }

        public bool IsAutomated { get; set; }
        public string MachineLearningAlgorithmReferenceName { get; set; }
        public string Severity { get; set; }
        public string EventListName { get; set; }
        public int IntervalInSeconds { get; set; }

        /// <summary>
        /// Starts as an empty list, so a definition built in code can be filled without a null
        /// check.
        /// </summary>
        public List<MachineLearningAnomalyDetectionPropertyInfo> MachineLearningAnomalyDetectionPropertyInfos { get; set; } = new List<MachineLearningAnomalyDetectionPropertyInfo>();
    }
}

/*
 * Holds one reported anomaly: property, anomaly type, timestamp, numeric value and readable text,
 * as filled in by AnomalyDetector.
 */
using System;

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common
{
    #pragma warning disable CS8618

    public class AnomalyDetails {
        public string PropertyName { get; set; } = string.Empty;
        public float Value { get; set; }
        public AnomalyType Type { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public string Details { get; set; } = string.Empty;
    }
}

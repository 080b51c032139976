namespace Aldator.Modules.DigitalTwin.RulesEngine.Common
{
    public enum AnomalyType
    {
        /// <summary>
        /// Spike anomalies occur when suddenly a value is at variance, and causes a spike in the instance's telemetry signal.
        /// </summary>
        Spike = 0,

        /// <summary>
        ///  A telemetry signal breaks from a previous pattern either because a previous trend breaks,
        ///  seasonality changes, or average value, variance or cyclical behavior change.
        /// </summary>
        ChangePoint = 1,

        /// <summary>
        /// Data Collection Outliers
        /// </summary>
        DataCollection = 2
    }
}

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common
{
    using System.Collections.Generic;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

    /// <summary>
    /// Process-wide settings of the rules engine, set by the host that runs the rule-based model
    /// (the rules-engine worker sets the grid mode, connection string and model name; a tool that
    /// hands the model definition in directly leaves the development mode).
    /// </summary>
    public static class RulesEngineEnvironmentStatics
    {
        public static RulesEngineHostEnvironment HostEnvironment { get; set; } = RulesEngineHostEnvironment.DevEnvironment;

        public static RuleBasedModelDefinition RulesEngineModelDefinition { get; set; }

        public static string ConnectionStringToCache { get; set; } = string.Empty;

        public static string ModelName { get; set; } = string.Empty;

        /// <summary>
        /// Names of the data collections whose anomalies this process publishes on a timer.
        /// </summary>
        public static HashSet<string> DataCollectionAnomalyDetectionModelNames { get; set; } = new HashSet<string>();
    }
}

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    /// <summary>
    /// Instance properties every rule-based twin has (see RuleBasedDigitalTwinModel.Init).
    /// </summary>
    public static class BuiltInPropertyNames
    {
        public const string InstanceId = "Id";
        public const string ModelName = "Model";
    }
}

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    /// <summary>
    /// An event list of a rule-based model: the events added with ADD_EVENT carry the properties
    /// of the named data collection and are kept as long as the retention policy allows.
    /// </summary>
    public class EventListDefinition
    {
        public string Name { get; set; } = string.Empty;

        public string DataCollectionName { get; set; } = string.Empty;

        public EventListRetentionPolicy RetentionPolicy { get; set; } = new EventListRetentionPolicy();
    }

    public class EventListRetentionPolicy
    {
        public int MaxCount { get; set; } = int.MaxValue;

        public double ExpirationInDays { get; set; } = 3650;
    }
}

using System;

namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    /// <summary>
    /// Property names and Property Types
    /// </summary>
    public class RulesBasedModelPropertyInfo
    {
        public string Name { get; set; }
        public Type PropertyType { get; set; }
    }
}

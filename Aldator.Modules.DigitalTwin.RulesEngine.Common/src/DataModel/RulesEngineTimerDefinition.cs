/*
 * Defines a named timer: its TimerType, its interval in seconds, whether it starts automatically,
 * and its rules, which start as an empty list.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System.Collections.Generic;
    using Aldator.Modules.DigitalTwin.Abstractions;

    public class RulesEngineTimerDefinition
    {
        public string Name { get; set; } = string.Empty;

        public TimerType TimerType { get; set; }

        public int IntervalInSeconds { get; set; }

        public bool AutoStart { get; set; }

        public List<ModelRule> Rules { get; set; } = new List<ModelRule>();
    }
}

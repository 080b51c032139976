/*
 * Holds an ordered list of parsed rules and a cursor over it, and reports completion once the
 * cursor reaches the list's end.
 */
using System.Collections.Generic;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    public class RuleTracker
    {
        public int CurrentIndex { get; set; }
        public List<ParsedRule> Rules { get; set; } = new List<ParsedRule>();
        public bool IsDoneWithRules => CurrentIndex >= Rules.Count;
        /// <summary>
        /// With three rules, index 3 means done and a null rule.
        /// </summary>
        public ParsedRule? CurrentRule => IsDoneWithRules ? null : Rules[CurrentIndex];
    }
}

/*
 * One named rule, with its source text and its RuleType.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public class ModelRule
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public RuleType Type { get; set; }
    }
}

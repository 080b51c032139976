namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    using System.Collections.Generic;

    /// <summary>
    /// Class to hold result status from rule execution.
    /// </summary>
    public class RuleExecutionResult
    {
        public RuleExecutionStatus Status { get; set; }
        public List<string> Messages { get; set; } =  new List<string>();
        public string RuleName { get; set; } = string.Empty;
    }
}

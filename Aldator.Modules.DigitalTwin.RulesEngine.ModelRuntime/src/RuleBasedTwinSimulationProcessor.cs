namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    using Aldator.Modules.DigitalTwin.Abstractions;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common;
    using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
    using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines a class to be used for stepping through Simulation Mode for a given instance.
    /// </summary>
    /// <remarks>
    /// This class is used when debugging rules and single-stepping through execution.
    /// </remarks>
    public class RuleBasedTwinSimulationProcessor  : SimulationProcessor<RuleBasedDigitalTwinModel>
    {
        private RuleTracker _ruleTracker;

        public override ProcessingResult OnInitSimulation(InitSimulationContext context, RuleBasedDigitalTwinModel digitalTwin, DateTimeOffset startTime)
        {
            return ProcessingResult.NoUpdate;
        }

        public override async Task<ProcessingResult> ProcessModelAsync(ProcessingContext<RuleBasedDigitalTwinModel> context, RuleBasedDigitalTwinModel digitalTwin, DateTimeOffset currentTime)
        {          
            var instance = digitalTwin;
            if (instance != null)
            {
                var definition = instance.ModelDefinition;
                if (definition.SimulationRules != null && definition.SimulationRules.Count > 0)
                {
                    // Process rules
                    foreach (var modelRule in definition.SimulationRules)
                    {
                        var rule = ParserStatics.Parse(modelRule, definition, RuleType.Simulation);
                        var result = await RuleExecution.ExecuteRuleAsync(rule, instance, context, null);

                        // Simulation mode is not interested in providing immediate asynchronous update outcomes in the messages, 
                        // focused more on output for forensics after a simulation runs purely in memory. Immediate outcome actions can be simulated in a test script  
                        // but do not require real-time feedback from the system the way production execution does.

                        if (result.Status == RuleExecutionStatus.ActionFailed || result.Status == RuleExecutionStatus.ConditionNotEvaluated)
                        {
                            result.Messages.Insert(0, $"Execution of rule {rule.Name} failed while running Simulation.");
                            await context.LogMessageAsync(LogSeverity.Error, string.Join(" ", result.Messages));
                            return ProcessingResult.NoUpdate;                            
                        }
                    }                   
                    return ProcessingResult.Success;
                }
            }
            return ProcessingResult.NoUpdate;
        }
        /// <summary>
        /// Executes one rule in the simulation sequence for the given twin instance.
        /// </summary>
        /// <remarks>
        /// Each call to this API evaluates one rule. On the first call after instance selection (with reset = true), the list of rules is tracked internally and iterated on each call. The first item of the result is true once all rules have been run.
        /// </remarks>
        public async Task<(bool, int, RuleExecutionResult)> ExecuteNextRuleAsync(RuleBasedDigitalTwinModel digitalTwin, ProcessingContext<RuleBasedDigitalTwinModel> context, bool reset = false)
        {
            if (digitalTwin == null)
            {
                throw new ArgumentNullException("An instance must be selected in order to run a timer.");
            }

            // If we already have rules, and we want to reset (and update rules during design), we need to clear the current set of rules. 
            if (reset)
            {
                // Prepare a set of active rules
                _ruleTracker = new RuleTracker();
                _ruleTracker.Rules = digitalTwin.ModelDefinition.SimulationRules.Select(r => ParserStatics.Parse(r, digitalTwin.ModelDefinition, RuleType.Simulation)).ToList();
                _ruleTracker.CurrentIndex = 0;                
            }

            RuleExecutionResult details = null;
            var rule = _ruleTracker.CurrentRule;

            if (rule != null)
            {
                details = await RuleExecution.ExecuteRuleAsync(rule, digitalTwin, context, null);

                _ruleTracker.CurrentIndex++;
            }            

            return (_ruleTracker.IsDoneWithRules, _ruleTracker.CurrentIndex, details);
        }
    }   
}

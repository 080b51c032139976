/*
 * Runs parsed rules against a rule-based digital twin. ExecuteRuleAsync resolves a rule's
 * condition and, only when the condition resolves to true or is absent, resolves and runs the
 * rule's actions in order. It reports failures as a status and messages rather than letting them
 * escape. Timer actions go through ExecuteDslActionAsync, which registers
 * ExecuteAllTimerRulesAtOnceAsync as the timer's callback; that callback re-parses the timer's
 * rules and feeds each back into ExecuteRuleAsync with no incoming message. The methods are static
 * and share state only through the twin instance and the processing context passed in.
 */
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    public class RuleExecution
    {
        /// <summary>
        /// Executes the rule's condition described in the DSL model. If the condition passes, executes the action.
        /// </summary>
        /// <remarks>
        /// The rule is executed in the following order:
        /// - Check if the conditions are met.
        /// - Execute the action if any.
        /// </remarks>
        /// <param name="rule">The rule to be executed. Conditions and Actions are inside the ParsedRule object.</param>
        /// <returns>The result of the rule's execution.</returns>
        public static async Task<RuleExecutionResult> ExecuteRuleAsync(ParsedRule rule, RuleBasedDigitalTwinModel digitalTwin, ProcessingContext<RuleBasedDigitalTwinModel> context, RuleBasedTwinMessage? incomingMessage)
        {
            // The result starts as success and is only downgraded on a failure path, so a rule
            // with no condition and no actions reports RuleExecutionCompletedSuccessfully.
            RuleExecutionResult status = new RuleExecutionResult();
            status.RuleName = rule.Name;
            status.Status = RuleExecutionStatus.RuleExecutionCompletedSuccessfully; //Assume success unless otherwise set.

            // Overrides are replaced by an empty map on every call, so nothing left in them by an
            // earlier execution on this twin carries into this rule's condition or actions.
            digitalTwin.InstancePropertyOverrides = new Dictionary<string, Dictionary<string, ModelPropertyObject>>();
            // With no incoming message, as on timer ticks, Properties is set to null rather than
            // to an empty collection.
            ModelPropertyCollection incomingMessageProperties = new ModelPropertyCollection()
            {
                Properties = incomingMessage?.Properties
            };

            #region Evaluate the rule's condition.
            // A rule without a condition skips evaluation and goes straight to its actions.
            if (rule.Condition != null)
            {
                Resolution expressionResolution;
                try
                {
                    expressionResolution = await rule.Condition.ResolveExpressionAsync(ResolutionDepth.ToValue, new ContextDescriptor()
                    {
                        DigitalTwinInstance = digitalTwin,
                        ProcessingContext = context,
                        IncomingProperties = incomingMessageProperties
                    });
                }
                catch (Exception err)
                {
                    // Exceptions from the resolver are folded into a failed Resolution, so they
                    // take the ConditionNotEvaluated path below instead of escaping to the caller.
                    expressionResolution = new Resolution();
                    expressionResolution.ResolutionCompletedSuccessfully = false;
                    expressionResolution.ErrorMessages.Add("Exception thrown when evaluating condition: " + err.Message);
                }

                // There are three outcomes: resolved and false gives ConditionNotMet, unresolved
                // gives ConditionNotEvaluated, and resolved and true falls through to the actions.
                // Any error messages are copied even when resolution succeeded.
                if (expressionResolution.ResolutionCompletedSuccessfully && !expressionResolution.BoolResolution)
                {
                    status.Status = RuleExecutionStatus.ConditionNotMet;
                    if (expressionResolution.ErrorMessages.Count > 0)
                    {
                        status.Messages.AddRange(expressionResolution.ErrorMessages);
                    }
                    return status;
                }
                else if (!expressionResolution.ResolutionCompletedSuccessfully)
                {
                    status.Status = RuleExecutionStatus.ConditionNotEvaluated;
                    status.Messages.Add("The condition could not be fully evaluated because of internal errors.");
                    if (expressionResolution.ErrorMessages.Count > 0)
                    {
                        status.Messages.AddRange(expressionResolution.ErrorMessages);
                    }
                    return status;
                }
            }
            #endregion

            #region Execute actions
            //Execute any other action that is part of the rule.

            if (rule.Actions != null && rule.Actions.Count > 0)
            {
                // Actions run in list order, and the first failure returns at once, so later
                // actions in the same rule are not run.
                foreach (var action in rule.Actions)
                {
                    // An action carrying a DslAction kind must be a function expression; its
                    // resolved ActionResolution is handed to ExecuteDslActionAsync. Any other
                    // expression type for such an action throws and is reported as ActionFailed.
                    if (action.Action != DslAction.None)
                    {
                        RuleExecutionResult res;
                        try
                        {
                            if (action.ExpressionType == ExpressionType.Function)
                            {
                                var resolution = await action.ResolveExpressionAsync(ResolutionDepth.ToValue,
                                    new ContextDescriptor()
                                    {
                                        DigitalTwinInstance = digitalTwin,
                                        ProcessingContext = context,
                                        IncomingProperties = incomingMessageProperties
                                    });
                                if (resolution.ResolutionCompletedSuccessfully)
                                {
                                    res = await ExecuteDslActionAsync(context, digitalTwin, rule.Name, action.Action, resolution.ActionResolution);
                                }
                                else
                                {
                                    throw new Exception(String.Join(", ", resolution.ErrorMessages));
                                }
                            }
                            else
                            {
                                throw new Exception("This is not supported anymore, please use the functions for SendToSource, SendToTwin, LogMessage");
                            }
                        }
                        catch (Exception err)
                        {
                            // This catch covers a failed resolution, the unsupported-expression
                            // exception and the ArgumentException that ExecuteDslActionAsync
                            // throws for unknown kinds, turning each into a logged ActionFailed
                            // result.
                            status.Status = RuleExecutionStatus.ActionFailed;
                            status.Messages.Add($"In rule '{rule.Name}', action {action.Action} failed.");
                            status.Messages.Add(err.Message);
                            await context.LogMessageAsync(LogSeverity.Error, string.Join(" ", status.Messages));
                            return status;
                        }

                        // ExecuteDslActionAsync can also report failure without throwing, so its
                        // status is checked separately.
                        if (res.Status == RuleExecutionStatus.ActionFailed)
                        {
                            status.Status = RuleExecutionStatus.ActionFailed;
                            status.Messages.Add($"In rule '{rule.Name}', action {action.Action} failed.");
                            status.Messages.AddRange(res.Messages);
                            await context.LogMessageAsync(LogSeverity.Error, string.Join(" ", status.Messages));
                            return status;
                        }
                    }
                    else if ((action.ExpressionType == ExpressionType.Action && action.OperatorType == OperatorType.Assignment) ||
                        action.ExpressionType == ExpressionType.Function)
                    {
                        // Actions with DslAction.None that are assignments or functions are
                        // resolved here and their value is discarded. Other None actions are
                        // skipped without any message.
                        Resolution resolution;
                        try
                        {
                            resolution = await action.ResolveExpressionAsync(ResolutionDepth.ToValue, new ContextDescriptor()
                            {
                                DigitalTwinInstance = digitalTwin,
                                ProcessingContext = context,
                                IncomingProperties = incomingMessageProperties
                            });
                        }
                        catch (Exception err)
                        {
                            resolution = new Resolution();
                            resolution.ResolutionCompletedSuccessfully = false;
                            resolution.ErrorMessages.Add(err.Message);
                        }
                        if (!resolution.ResolutionCompletedSuccessfully)
                        {
                            status.Status = RuleExecutionStatus.ActionFailed;
                            status.Messages.Add($"{status.RuleName}: Failed to resolve the action.");
                            if (resolution.ErrorMessages.Count > 0)
                            {
                                status.Messages.AddRange(resolution.ErrorMessages);
                            }
                            await context.LogMessageAsync(LogSeverity.Error, string.Join(" ", status.Messages));
                            return status;
                        }
                    }
                }
            }
            #endregion

            // This point is reached when the condition passed or was absent and every action
            // either succeeded or was skipped.
            return status;
        }
        /// <summary>
        /// Maps a resolved DSL action to a call on the context. A StartTimer or StopTimer whose
        /// resolution is not a string, or that names no timer in the model's TimerDefinitions, does
        /// nothing and still returns success.
        /// </summary>
        public static async Task<RuleExecutionResult> ExecuteDslActionAsync(ProcessingContext<RuleBasedDigitalTwinModel> context, RuleBasedDigitalTwinModel digitalTwin, string currentRuleName, DslAction action, object actionResolution)
        {
            RuleExecutionResult result = new RuleExecutionResult();
            result.RuleName = currentRuleName;
            result.Status = RuleExecutionStatus.RuleExecutionCompletedSuccessfully; //Assume success unless otherwise set.

            switch (action)
            {
                case DslAction.None:
                    result.Status = RuleExecutionStatus.ActionFailed;
                    result.Messages.Add($"The type of action was not defined.");
                    return result;

                case DslAction.StartTimer:
                    var timerNameToStart = actionResolution as string;
                    if (timerNameToStart != null)
                    {
                        // FirstOrDefault takes the first definition with this name, so for a
                        // duplicated name the earlier definition's interval and type are used.
                        var timerToStart = digitalTwin.ModelDefinition.TimerDefinitions.FirstOrDefault(t => t.Name == timerNameToStart);
                        if (timerToStart != null)
                        {
                            // IntervalInSeconds becomes the timer period; for example, 30 gives a
                            // 30-second TimeSpan. ExecuteAllTimerRulesAtOnceAsync is passed as the
                            // callback for this timer.
                            await context.StartTimerAsync(timerNameToStart, TimeSpan.FromSeconds(timerToStart.IntervalInSeconds), timerToStart.TimerType, ExecuteAllTimerRulesAtOnceAsync);
                        }
                    }
                    break;

                case DslAction.StopTimer:

                    var timerNameToStop = actionResolution as string;
                    if (timerNameToStop != null)
                    {
                        var timerToStop = digitalTwin.ModelDefinition.TimerDefinitions.FirstOrDefault(t => t.Name == timerNameToStop);
                        if (timerToStop != null)
                        {
                            await context.StopTimerAsync(timerNameToStop);
                        }
                    }
                    break;

                default:
                    // Unknown kinds throw rather than returning ActionFailed; ExecuteRuleAsync
                    // catches the exception and reports ActionFailed.
                    throw new ArgumentException($"Rule: '{currentRuleName}' - The action type {action} is not supported at this time.");
            }

            return result;
        }



        /// <summary>
        /// Runs the named timer's rules in order and returns Success only if none ends in
        /// ActionFailed or ConditionNotEvaluated; ConditionNotMet does not stop the loop. A twin
        /// that is not a RuleBasedDigitalTwinModel, or a timer name absent from its model, also
        /// yields RetryLater.
        /// </summary>
        public static async Task<ProcessingResult> ExecuteAllTimerRulesAtOnceAsync(string timerName,
            DigitalTwinBase<RuleBasedDigitalTwinModel> instance,
            ProcessingContext<RuleBasedDigitalTwinModel> context)
        {
            //Execute each of the rules for the timer.
            if (instance is RuleBasedDigitalTwinModel digitalTwin)
            {

                RuleBasedModelDefinition model = digitalTwin.ModelDefinition;

                RulesEngineTimerDefinition? timer = model.TimerDefinitions.FirstOrDefault(t => t.Name == timerName);
                if (timer != null)
                {
                    foreach (var rule in timer.Rules)
                    {

                        // Each rule is parsed again, with RuleType.Timer, on every invocation of
                        // this callback.
                        var parsedRule = ParserStatics.Parse(rule, model, RuleType.Timer);

                        // Timer rules get no incoming message, so their incoming properties are
                        // null.
                        var ruleExecutionResult = await ExecuteRuleAsync(parsedRule, digitalTwin, context, null);
                        if (ruleExecutionResult.Status == RuleExecutionStatus.ActionFailed ||
                            ruleExecutionResult.Status == RuleExecutionStatus.ConditionNotEvaluated)
                        {
                            ruleExecutionResult.Messages.Insert(0, $"Execution of rule {parsedRule.Name} failed while running timer {timer.Name}.");
                            // The first failing rule ends this invocation, so the timer's later
                            // rules are not run this time.
                            return ProcessingResult.RetryLater;
                        }
                    }
                    return ProcessingResult.Success;
                }
            }

            return ProcessingResult.RetryLater;
        }
    }
}

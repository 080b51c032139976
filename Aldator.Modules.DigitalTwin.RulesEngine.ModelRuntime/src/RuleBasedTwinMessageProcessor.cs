/*
 * Runs a model's rules against messages for one rule-based digital twin and detects anomalies in
 * the values. On first use the processor takes the model definition from the twin and parses its
 * message rules. It starts the model's auto-start timers once per twin. For each message it checks
 * every property value against the type the model declares, runs every message rule in model
 * order, and then records data points. It then runs spike, trend-change and data-collection
 * anomaly detection, sending alerts and, where configured, adding event-list entries. Step-by-step
 * entry points run message rules or timer rules one at a time, tracking their position in instance
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    /// <summary>
    /// Each instance keeps state across calls: the parsed rules and two stepping cursors. Once
    /// _modelDefinition is set, every later twin passed in reuses the same parsed rules, whatever
    /// its own ModelDefinition holds.
    /// </summary>
    public class RuleBasedTwinMessageProcessor : MessageProcessor<RuleBasedDigitalTwinModel>
    {
        /// <summary>
        /// Null until InitProcessorIfNecessaryAsync copies it from the first twin it sees; a
        /// non-null value is what marks the processor as initialized.
        /// </summary>
        private RuleBasedModelDefinition _modelDefinition;
        private MessagePropertiesDefinition _messageDefinition;
        /// <summary>
        /// Message rules parsed from the model, in model order. The list starts empty, so
        /// _rules.Count is 0 until initialization runs.
        /// </summary>
        private List<ParsedRule> _rules = new List<ParsedRule>();
        /// <summary>
        /// Cursor over the current timer's rules for ExecuteNextTimerRuleAsync; it is replaced with
        /// a new tracker whenever reset is true.
        /// </summary>
        private RuleTracker _timerTracker = new RuleTracker();
        /// <summary>
        /// Name of the most recently executed rule, set in ExecuteRuleAsync and included in the
        /// invalid-model exception text.
        /// </summary>
        private string _currentRuleName = "";
        /// <summary>
        /// A value of -1 means no message-rule stepping is in progress; 0 to Count-1 is the next
        /// rule to run. For example, with 3 rules it reaches 3 after three successful steps, then
        /// data points are processed and it returns to -1.
        /// </summary>
        private int _currentRuleIndex = -1;

        /// <summary>
        /// The rules engine processor will attempt to read the model from AldaTor StateServer; this will likely only work if this
        /// processor is running as part of a grid processing pool.
        /// </summary>
        public RuleBasedTwinMessageProcessor()
        {
            // The loaded definition goes into the static RulesEngineModelDefinition, which every
            // processor in the process shares, not into this instance's fields.
            switch (RulesEngineEnvironmentStatics.HostEnvironment)
            {
                // Here the cache holds typed RuleBasedModelDefinition values, so the value that is
                // read is stored directly.
                case RulesEngineHostEnvironment.AldatorClientInvocationGrid:
                {
                    // Open the grid connection
                    var gridConnection = Aldator.Client.GridConnection.Connect(RulesEngineEnvironmentStatics.ConnectionStringToCache);

                    // Open a cache to hold the model definitions.
                    var modelCache = new Aldator.Client.CacheBuilder<string, RuleBasedModelDefinition>(Constants.RulesEngineModelDefinitionsNamespace, gridConnection)
                        .SetSerialization(DefaultModuleSerialization.Serialize<RuleBasedModelDefinition>, DefaultModuleSerialization.Deserialize<RuleBasedModelDefinition>)
                        .Build();

                    // Read the model from the model cache.
                    var result = modelCache.Read(RulesEngineEnvironmentStatics.ModelName);
                    // Any result other than Retrieved aborts construction with an exception, so
                    // the processor is never created without a model in these environments.
                    if (result.Result == Aldator.Client.ServerResult.Retrieved)
                    {
                        // Save the rules engine model definition locally
                        RulesEngineEnvironmentStatics.RulesEngineModelDefinition = result.Value;
                    }
                    else
                    {
                        throw new Exception($"Unexpected result reading rules engine model definition '{RulesEngineEnvironmentStatics.ModelName}' from AldaTor service: {result.Result}");
                    }

                    break;
                }
                // Here the cache holds plain objects; the value is expected to be a string
                // containing the serialized definition, which is deserialized a second time below.
                case RulesEngineHostEnvironment.NamedCacheInvocationGrid:
                {
                    // Open the grid connection
                    var gridConnection = Aldator.Client.GridConnection.Connect(RulesEngineEnvironmentStatics.ConnectionStringToCache);

                    // Open a cache to hold the model definitions.
                    var modelCache = new Aldator.Client.CacheBuilder<string, object>(Constants.RulesEngineModelDefinitionsNamespace, gridConnection)
                        .SetSerialization(DefaultModuleSerialization.Serialize<object>, DefaultModuleSerialization.Deserialize<object>)
                        .Build();

                    // Read the model from the model cache.
                    var result = modelCache.Read(RulesEngineEnvironmentStatics.ModelName);
                    if (result.Result == Aldator.Client.ServerResult.Retrieved)
                    {
                        // Save the rules engine model definition locally
                        RulesEngineEnvironmentStatics.RulesEngineModelDefinition = DefaultModuleSerialization.Deserialize<RuleBasedModelDefinition>(result.Value as string);
                    }
                    else
                    {
                        throw new Exception($"Unexpected result reading rules engine model definition '{RulesEngineEnvironmentStatics.ModelName}' from AldaTor service: {result.Result}");
                    }

                    break;
                }
                // Nothing is loaded here; a caller in this environment is expected to use the
                // constructor that takes a model.
                case RulesEngineHostEnvironment.DevEnvironment:
                {
                    // The model definition should be provided separately via the constructor with an argument.
                    break;
                }
                // Any other enum value makes construction fail.
                default:
                    throw new NotSupportedException("Unknown rules engine hosting environment.");
            }
        }

        /// <summary>
        /// Stores the given model in the shared static, replacing whatever an earlier processor put
        /// there. This instance still takes its own _modelDefinition from the twin on first
        /// processing.
        /// </summary>
        public RuleBasedTwinMessageProcessor(RuleBasedModelDefinition model)
        {
            RulesEngineEnvironmentStatics.RulesEngineModelDefinition = model;
        }

        /// <summary>
        /// Handles one message in this order: initialize, auto-start timers once, deserialize the
        /// JSON, fill a missing timestamp, then (unless it is an initialization message) validate,
        /// run all rules and process data points. Exceptions from initialization or deserialization
        /// propagate to the caller.
        /// </summary>
        public override async Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<RuleBasedDigitalTwinModel> context,
                                                                         RuleBasedDigitalTwinModel digitalTwin, byte[] messageBytes)
        {
            // Captured before any await, so a message without a timestamp is stamped with its
            // arrival time rather than a time after the rules ran.
            var receptionTime = context.GetCurrentTime();
            var result = ProcessingResult.Success;

            // Must run before anything reads _rules; the first call parses the rules and throws if
            // the model is missing or any rule is invalid.
            await InitProcessorIfNecessaryAsync(digitalTwin, context);

            int numInvalidMessages = 0;

            // First, start any timers if the model requests it.
            if (digitalTwin.ModelDefinition.TimerDefinitions.Count > 0 &&
                digitalTwin.AutoTimersHaveStarted == false)
            {
                // A deferred query, evaluated again by both Count() and the foreach.
                var timersToAutoStart = digitalTwin.ModelDefinition.TimerDefinitions.Where(t => t.AutoStart);
                if (timersToAutoStart.Count() > 0)
                {
                    foreach (var timer in timersToAutoStart)
                    {
                        // Each timer calls RuleExecution.ExecuteAllTimerRulesAtOnceAsync when it
                        // fires; an IntervalInSeconds of 30 gives a 30-second TimeSpan.
                        await context.StartTimerAsync(timer.Name, TimeSpan.FromSeconds(timer.IntervalInSeconds),
                                                      timer.TimerType, RuleExecution.ExecuteAllTimerRulesAtOnceAsync);
                    }
                }

                // Stored on the twin and set even when no timer has AutoStart, so later messages
                // for this twin skip the check.
                digitalTwin.AutoTimersHaveStarted = true;
            }

            // Now parse the message for evaluation
            var incomingMessage = JsonConvert.DeserializeObject<RuleBasedTwinMessage>(Encoding.UTF8.GetString(messageBytes));
            // MinValue is the default of an unset DateTimeOffset, so a message that carries no
            // timestamp takes the reception time.
            if (incomingMessage.OriginationTimestamp == DateTimeOffset.MinValue)
            {
                incomingMessage.OriginationTimestamp = receptionTime;
            }

            // Initialization messages skip validation, rules and data capture, but they have
            // already triggered initialization and timer start above.
            if (!incomingMessage.IsInitializationMessage())
            {
                var parsedMessage = await ParseMessageAsync(context, incomingMessage);
                // A null result means a property failed type validation and was already logged; in
                // that case no rules run and no data points are captured.
                if (parsedMessage != null)
                {
                    // Rules run in model order on the validated message; their individual results
                    // are discarded here, unlike in the step-by-step methods.
                    foreach (var rule in _rules)
                    {
                        await ExecuteRuleAsync(rule, digitalTwin, context, parsedMessage);
                    }

                    // Data points are captured only after every rule has run for this message.
                    await ProcessDataPointsAsync(context, digitalTwin, parsedMessage);
                }
                else
                {
                    numInvalidMessages++;
                }
            }

            return result;
        }

        /// <summary>
        /// Records the message's values on the twin, then makes two anomaly passes. An anomaly is
        /// acted on only when the twin has a detection definition keyed by its PropertyName. Spikes
        /// and trend changes each have their own severity and event list; data-collection anomalies
        /// use the trained model definition's settings.
        /// </summary>
        private async Task ProcessDataPointsAsync(ProcessingContext<RuleBasedDigitalTwinModel> context,
                                                  RuleBasedDigitalTwinModel digitalTwin,
                                                  RuleBasedTwinMessage message)
        {
            // First, process the data points based on the arrival of a message
            digitalTwin.CaptureDataPoints(context.GetCurrentTime(), message);

            // Now detect different kinds of anomalies using single values

            var anomalies = await DetectAnomaliesForSinglePropertiesAsync(digitalTwin, context);
            if (anomalies.Count() > 0)
            {
                foreach (var anomaly in anomalies)
                {
                    // Anomalies for properties without a detection definition are ignored.
                    if (digitalTwin.PropertyAnomalyDetectionDefinitions.ContainsKey(anomaly.PropertyName))
                    {
                        var anomalyDetectionDefinition = digitalTwin.PropertyAnomalyDetectionDefinitions[anomaly.PropertyName];

                        // Single-property anomalies of any type other than Spike or ChangePoint
                        // fall through both branches and are ignored.
                        if (anomaly.Type == AnomalyType.Spike)
                        {
                            await SendAnomalyAlertAsync(context, digitalTwin, anomaly, anomalyDetectionDefinition.SpikeSeverity);

                            // An empty event list name means the anomaly only produces an alert.
                            if (!string.IsNullOrEmpty(anomalyDetectionDefinition.SpikeEventListName))
                            {
                                await AddAnomalyEventToCollectionAsync(context, digitalTwin, anomalyDetectionDefinition.SpikeEventListName);
                            }
                        }
                        else if (anomaly.Type == AnomalyType.ChangePoint)
                        {
                            await SendAnomalyAlertAsync(context, digitalTwin, anomaly, anomalyDetectionDefinition.TrendSeverity);

                            if (!string.IsNullOrEmpty(anomalyDetectionDefinition.TrendEventListName))
                            {
                                await AddAnomalyEventToCollectionAsync(context, digitalTwin, anomalyDetectionDefinition.TrendEventListName);
                            }
                        }
                    }
                }
            }

            // Detect anomalies on data collections using multi-dimensional values
            anomalies = digitalTwin.DetectAnomaliesForDataCollections(message, context);
            // In this pass PropertyName holds the data collection name that keys
            // DataCollectionAnomalyDetectionDefinitions.
            if (anomalies.Count() > 0)
            {
                foreach (var anomaly in anomalies)
                {
                    if (digitalTwin.DataCollectionAnomalyDetectionDefinitions.ContainsKey(anomaly.PropertyName))
                    {
                        var trainedModelDefinition = digitalTwin.DataCollectionAnomalyDetectionDefinitions[anomaly.PropertyName];

                        await SendAnomalyAlertAsync(context, digitalTwin, anomaly, trainedModelDefinition.Severity);

                        if (!string.IsNullOrEmpty(trainedModelDefinition.EventListName))
                        {
                            await AddAnomalyEventToCollectionAsync(context, digitalTwin, trainedModelDefinition.EventListName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the alert text from the anomaly type. Any type other than Spike or ChangePoint is
        /// worded as a data-collection anomaly, with Details used as the message (empty if null).
        /// </summary>
        private static async Task SendAnomalyAlertAsync(ProcessingContext<RuleBasedDigitalTwinModel> context, RuleBasedDigitalTwinModel digitalTwin,
                                             AnomalyDetails anomaly, string severity)
        {
            AlertMessage alert;

            if (anomaly.Type == AnomalyType.Spike)
            {
                alert = new AlertMessage()
                {
                    Message = $"Possible spike detected for property '{anomaly.PropertyName}' with value '{anomaly.Value}': {anomaly.Details}",
                    Severity = severity,
                    Title = $"In instance '{digitalTwin.Id}' of the '{digitalTwin.Model}' model: possible spike detected for property '{anomaly.PropertyName}'"
                };
            }
            else if (anomaly.Type == AnomalyType.ChangePoint)
            {
                alert = new AlertMessage()
                {
                    Message = "A change in trend was detected for property '" + anomaly.PropertyName + "': " + anomaly.Details,
                    Severity = severity,
                    Title = $"In instance '{digitalTwin.Id}' of the '{digitalTwin.Model}' model: possible trend change detected for property '{anomaly.PropertyName}'"
                };
            }
            else
            {
                alert = new AlertMessage()
                {
                    Message = anomaly.Details ?? "",
                    Severity = severity,
                    Title = $"Anomaly detected in instance '{digitalTwin.Id}' of the '{digitalTwin.Model}' model for data collection '{anomaly.PropertyName}'"
                };
            }

            // A send failure is logged as a warning and swallowed, so the caller goes on to the
            // event-list step for the same anomaly.
            try
            {
                // Send an alert to notify behavior mismatch
                await context.SendAlertAsync(alert);
            }
            catch (Exception)
            {
                // An exception will be thrown if the severity attribute is configured incorrectly, or the alert provider configuration
                // is not set. Instead of failing, we log the error so the customer is aware of the situation.
                await context.LogMessageAsync(LogSeverity.Warning,
                        $"An automated anomaly detection alert for instance '{digitalTwin.Id}' of the '{digitalTwin.Model}' model failed to be " +
                        "sent. Please make sure the configuration of the alert provider is correct and that the severity is properly set.");
            }
        }

        /// <summary>
        /// Adds an event by running the DSL function ADD_EVENT through a hand-built expression,
        /// passing two string literals: the event list name and the current time.
        /// </summary>
        private static async Task AddAnomalyEventToCollectionAsync(ProcessingContext<RuleBasedDigitalTwinModel> context,
                                                                   RuleBasedDigitalTwinModel digitalTwin,
                                                                   string eventListName)
        {
            var functionManager = new FunctionManager();
            var function = functionManager.GetFunction("ADD_EVENT");
            // If no function is found under ADD_EVENT, nothing is added and nothing is logged.
            if (function != null)
            {
                var eventListParam = new Expression()
                {
                    SimpleOperand = new DslOperand()
                    {
                        LiteralValue = eventListName,
                        Type = DslSupportedType.StringLiteral
                    },
                    ResolutionType = ResolutionType.String,
                    ExpressionType = ExpressionType.Literal
                };

                // The timestamp is passed as a string made by DateTimeOffset.ToString(), so its
                // format follows the current culture.
                var timestampParam = new Expression()
                {
                    ResolutionType = ResolutionType.String,
                    SimpleOperand = new DslOperand()
                    {
                        LiteralValue = context.GetCurrentTime().ToString(),
                        Type = DslSupportedType.StringLiteral
                    },
                    ExpressionType = ExpressionType.Literal
                };

                // The call is wrapped as a Boolean-resolving function expression with the list
                // name first and the timestamp second.
                var functionExpression = new Expression()
                {
                    ExpressionType = ExpressionType.Function,
                    ResolutionType = ResolutionType.Boolean,
                    Function = function,
                    FunctionParameters = new List<Expression>() { eventListParam, timestampParam }
                };

                // The context descriptor gives the function access to the twin instance and the
                // processing context it needs to store the event.
                var result = await functionExpression.ResolveExpressionAsync(ResolutionDepth.ToValue,
                    new ContextDescriptor() { DigitalTwinInstance = digitalTwin, ProcessingContext = context });

                // A failed resolution is logged with all error messages joined by ';' and is not
                // thrown.
                if (!result.ResolutionCompletedSuccessfully)
                {
                    await context.LogMessageAsync(LogSeverity.Warning,
                        "An automated anomaly detection event could not be added to the event list: " + string.Join(";", result.ErrorMessages));
                }
            }
        }

        /// <summary>
        /// Merges spike results (the values of the returned dictionary) and trend change points
        /// into one list; either source may be null or empty.
        /// </summary>
        private async Task<IEnumerable<AnomalyDetails>> DetectAnomaliesForSinglePropertiesAsync(RuleBasedDigitalTwinModel digitalTwin, ProcessingContext<RuleBasedDigitalTwinModel> context)
        {
            List<AnomalyDetails> anomalies = new List<AnomalyDetails>();
            var anomaliesDetectedFromEsd = await digitalTwin.CheckForDataSpikes(context);
            if (anomaliesDetectedFromEsd != null && anomaliesDetectedFromEsd.Count > 0)
            {
                anomalies.AddRange(anomaliesDetectedFromEsd.Values);
            }

            // Check for trend breaks
            digitalTwin.CheckForTrendChanges();
            // Change points are read only after CheckForTrendChanges has been run on the twin.
            var trendChanges = digitalTwin.GetChangePoints();
            if (trendChanges != null && trendChanges.Count > 0)
            {
                anomalies.AddRange(trendChanges);
            }

            return anomalies;
        }

        /// <summary>
        /// Builds a new message from the model definition, then copies in values for the properties
        /// the incoming message contains, checking each value's format against the model type.
        /// Incoming properties that the model does not define are dropped. Any failure is logged at
        /// Information level and turned into a null result.
        /// </summary>
        private async Task<RuleBasedTwinMessage> ParseMessageAsync(ProcessingContext<RuleBasedDigitalTwinModel> context, RuleBasedTwinMessage message)
        {
            try
            {
                // Because the result is built from the model definition, its Properties are
                // iterated below as the set of properties to check.
                var parsedMessage = new RuleBasedTwinMessage(_modelDefinition, context.GetCurrentTime(), true);

                foreach (var property in parsedMessage.Properties)
                {
                    // This is very basic verification, but most of it is automatic given that the mapping above ensures
                    // the message type is supported, and C# complies with the type in the message
                    if (message.Properties.ContainsKey(property.Key))
                    {
                        // The raw value is a string; the checks below only test whether it can be
                        // parsed.
                        var propValue = message.Properties[property.Key].Value;
                        switch (property.Value.Type)
                        {
                            case ModelPropertyType.String:
                                property.Value.Value = message.Properties[property.Key].Value;
                                break;
                            // The value must parse as a double under current culture rules, e.g.
                            // "12.5" passes and "abc" throws; the original string is what gets
                            // stored.
                            case ModelPropertyType.Number:
                                {
                                    if (!double.TryParse(propValue, out _))
                                    {
                                        throw new Exception($"Could not parse the value for {property.Key}. Expected a {property.Value.Type} value and received '{propValue}'");
                                    }
                                    break;
                                }
                            // bool.TryParse accepts "true" or "false" in any letter case, but not
                            // "1" or "0".
                            case ModelPropertyType.Boolean:
                                {
                                    if (!bool.TryParse(propValue, out _))
                                    {
                                        throw new Exception($"Could not parse the value for {property.Key}. Expected a {property.Value.Type} value and received '{propValue}'");
                                    }
                                    break;
                                }
                            // The value must parse as a DateTimeOffset; as with the other types,
                            // the parsed result is discarded.
                            case ModelPropertyType.DateTimeString:
                                {
                                    if (!DateTimeOffset.TryParse(propValue, out _))
                                    {
                                        throw new Exception($"Could not parse the value for {property.Key}. Expected a {property.Value.Type} value and received '{propValue}'");
                                    }
                                    break;
                                }
                        }

                        // After validation the original string is copied; types not listed in the
                        // switch are copied without any check.
                        property.Value.Value = message.Properties[property.Key].Value;
                    }
                }

                return parsedMessage;
            }
            catch (Exception e)
            {
                // The exception is reduced to a log entry; ProcessMessageAsync treats the null
                // return as an invalid message.
                await context.LogMessageAsync(LogSeverity.Information, "Failed to parse a property from a message: " + e.Message);

                return null;
            }
        }

        /// <summary>
        /// Initializes first so _rules.Count is known, then calls ExecuteNextMessageRuleAsync
        /// exactly _rules.Count times. Because a step ending in ActionFailed or
        /// ConditionNotEvaluated does not advance the cursor, the same rule runs again on the next
        /// call, so the list can repeat one rule and not reach later ones. Stepping begins from
        /// wherever _currentRuleIndex already stands.
        /// </summary>
        public async Task<List<RuleExecutionResult>> ExecuteAllMessageRulesAtOnceAsync(ProcessingContext<RuleBasedDigitalTwinModel> context,
                                                                                       RuleBasedDigitalTwinModel digitalTwin,
                                                                                       RuleBasedTwinMessage message)
        {
            List<RuleExecutionResult> results = new List<RuleExecutionResult>();

            await InitProcessorIfNecessaryAsync(digitalTwin, context);
            for (int i = 0; i < _rules.Count; i++)
            {
                results.Add((await ExecuteNextMessageRuleAsync(context, digitalTwin, message)).nextResult);
            }

            return results;
        }

        /// <summary>
        /// Returns the message-rule cursor to -1 so the next step starts at the first rule; the
        /// timer tracker is untouched.
        /// </summary>
        public void ResetDebugStatus()
        {
            _currentRuleIndex = -1;
        }

        /// <summary>
        /// Returns true if all rules have been evaluated for this message; false if there are more to evaluate.
        /// Also returns the index of the evaluated rule, and the status.
        /// </summary>
        public async Task<(bool allRulesEvaluated, int nextRuleIndex, RuleExecutionResult nextResult)> ExecuteNextMessageRuleAsync(ProcessingContext<RuleBasedDigitalTwinModel> context,
                                                                                                                                 RuleBasedDigitalTwinModel digitalTwin,
                                                                                                                                 RuleBasedTwinMessage newMessage)
        {
            // True only if the cursor already stands at or past the end. In that case nothing
            // runs: the cursor goes back to -1, and the recheck below then yields false with a
            // null result.
            bool doneWithRules = _currentRuleIndex >= _rules.Count;
            RuleExecutionResult result = null;

            if (!doneWithRules)
            {
                await InitProcessorIfNecessaryAsync(digitalTwin, context);
                // A cursor of -1 means a fresh pass, so it starts at the first rule.
                if (_currentRuleIndex == -1)
                {
                    _currentRuleIndex = 0;
                }

                if (_currentRuleIndex < _rules.Count)
                {
                    var rule = _rules[_currentRuleIndex];
                    result = await ExecuteRuleAsync(rule, digitalTwin, context, newMessage);
                    // The cursor advances only for other statuses; after ActionFailed or
                    // ConditionNotEvaluated it stays put, so the next call retries the same rule.
                    if (result.Status != RuleExecutionStatus.ActionFailed &&
                        result.Status != RuleExecutionStatus.ConditionNotEvaluated)
                    {
                        _currentRuleIndex++;
                    }
                }
            }
            else
            {
                _currentRuleIndex = -1;
            }

            // For example, with 2 rules and the cursor at 1, a successful step moves it to 2,
            // which is at least 2, so data points are processed and the cursor returns to -1. With
            // no rules at all, every call lands here directly.
            doneWithRules = _currentRuleIndex >= _rules.Count;
            if (doneWithRules)
            {
                // When all the message rules are done, process the message's data points, which includes
                // the anomaly detection logic
                await ProcessDataPointsAsync(context, digitalTwin, newMessage);

                // Reset this in case someone wants to call the message's rules again
                _currentRuleIndex = -1;
            }

            // nextRuleIndex is the cursor after this step: the next rule to run, or -1 once the
            // pass has finished.
            return (allRulesEvaluated: doneWithRules, nextRuleIndex: _currentRuleIndex, nextResult: result);
        }

        /// <summary>
        /// Initialization happens only while _modelDefinition is null. If the twin has no
        /// definition it throws and leaves the processor uninitialized, so the next call tries
        /// again.
        /// </summary>
        private async Task InitProcessorIfNecessaryAsync(RuleBasedDigitalTwinModel digitalTwin, ProcessingContext<RuleBasedDigitalTwinModel> context)
        {
            if (_modelDefinition == null)
            {
                _modelDefinition = digitalTwin.ModelDefinition;
                if (_modelDefinition != null)
                {
                    _messageDefinition = _modelDefinition.MessagePropertiesDefinition;
                    _rules = await InitRulesFromModelAsync(_modelDefinition, context);
                }
                else
                {
                    throw new Exception("The model definition for " + digitalTwin.Model + " could not be retrieved successfully.");
                }
            }
        }

        /// <summary>
        /// Records the rule name before running it, so the name stays set even if execution throws.
        /// </summary>
        private async Task<RuleExecutionResult> ExecuteRuleAsync(ParsedRule rule, RuleBasedDigitalTwinModel digitalTwin,
                                                                 ProcessingContext<RuleBasedDigitalTwinModel> context,
                                                                 RuleBasedTwinMessage incomingMessage)
        {
            _currentRuleName = rule.Name;
            return await RuleExecution.ExecuteRuleAsync(rule, digitalTwin, context, incomingMessage);
        }

        /// <summary>
        /// Steps through one timer's rules, one rule per call. With reset set, the named timer's
        /// rules are parsed again from the twin's model, and not taken from the cached _rules. Each
        /// rule runs with a null message, and the index advances whatever the result status, unlike
        /// message-rule stepping.
        /// </summary>
        public async Task<(bool allRulesEvaluated, int nextRuleIndex, RuleExecutionResult nextResult)> ExecuteNextTimerRuleAsync(string timerName,
                                                                                                                                 DigitalTwinBase<RuleBasedDigitalTwinModel> instance,
                                                                                                                                 ProcessingContext<RuleBasedDigitalTwinModel> context,
                                                                                                                                 bool reset = false)
        {
            // 'as' gives null both for a null instance and for any other DigitalTwinBase type, and
            // both are rejected.
            var digitalTwin = instance as RuleBasedDigitalTwinModel;
            if (digitalTwin == null)
            {
                throw new ArgumentNullException("An instance must be selected in order to run a timer.");
            }

            // The timer rules cannot really be processed in batch since it is possible that the timer delay is short and more
            // will occur immediately. So we keep track here
            if (reset)
            {
                _timerTracker = new RuleTracker();

                // If no timer has that name, the new tracker is left without rules assigned, so no
                // rule runs.
                var timerDefinition = digitalTwin.ModelDefinition.TimerDefinitions.FirstOrDefault(t => t.Name == timerName);
                if (timerDefinition != null)
                {
                    // Parse errors here are not caught and propagate to the caller.
                    _timerTracker.Rules = timerDefinition.Rules.Select(r => ParserStatics.Parse(r, digitalTwin.ModelDefinition, RuleType.Timer)).ToList();
                }

                _timerTracker.CurrentIndex = 0;
            }

            RuleExecutionResult result = null;

            // CurrentRule is null when there are no rules or all have run; then nothing executes
            // and the result stays null.
            var rule = _timerTracker.CurrentRule;
            if (rule != null)
            {
                result = await ExecuteRuleAsync(rule, digitalTwin, context, null);
                _timerTracker.CurrentIndex++;
            }

            return (allRulesEvaluated: _timerTracker.IsDoneWithRules, nextRuleIndex: _timerTracker.CurrentIndex, nextResult: result);
        }

        /// <summary>
        /// Parses every message rule, logging each failure and adding it to one combined error
        /// text. If any rule fails, a single exception listing all errors is thrown, so a model
        /// with an invalid message rule never initializes. Rules that parse keep their model order.
        /// </summary>
        private async Task<List<ParsedRule>> InitRulesFromModelAsync(RuleBasedModelDefinition modelDefinition, ProcessingContext<RuleBasedDigitalTwinModel> context)
        {
            if (modelDefinition != null)
            {
                // The actual rules should be cached with the rest of the model; no need to access a ModelDefinition cache     
                int parsedRulesCount = 0;
                StringBuilder allErrors = new StringBuilder();
                allErrors.AppendLine("The model contains one or more invalid rules");
                List<ParsedRule> parsedRules = new List<ParsedRule>();

                foreach (var rule in modelDefinition.MessageRules)
                {
                    try
                    {
                        parsedRules.Add(ParserStatics.Parse(rule, modelDefinition, RuleType.MessageRule));
                        parsedRulesCount++;
                    }
                    catch (ParsingException ex)
                    {
                        // Parsing errors carry the rule name and position, which both the log
                        // entry and the combined text include.
                        await context.LogMessageAsync(LogSeverity.Error, $"The model contains invalid rules: {ex.RuleName}({ex.Message} at position {ex.Position}");
                        allErrors.AppendLine($"Rule '{ex.RuleName}' at position {ex.Position}: {ex.Message}");
                        continue;
                    }
                    catch (Exception e)
                    {
                        await context.LogMessageAsync(LogSeverity.Error, "The model contains invalid rules: " + e.Message);
                        allErrors.AppendLine(e.Message);
                        continue;
                    }
                }

                // For example, 5 rules with 1 failure gives 4, which is not 5, so initialization
                // throws.
                if (parsedRulesCount != modelDefinition.MessageRules.Count)
                {
                    throw new Exception($"Rule: '{_currentRuleName}' - Model definition for '{modelDefinition.ModelName}' is invalid: {allErrors.ToString()}");
                }

                return parsedRules;
            }
            else
            {
                // The throw propagates through InitProcessorIfNecessaryAsync to whichever entry
                // point triggered initialization.
                throw new Exception("The model definition for this model could not be retrieved successfully");
            }
        }
    }
}

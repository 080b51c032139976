namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelRuntime
{
    public enum RuleExecutionStatus
    {
        /// <summary>
        /// The rule's condition cannot be met according to the rule's definition
        /// </summary>
        ConditionNotMet,

        /// <summary>
        /// The rule's condition could not be evaluated for internal errors.
        /// </summary>
        ConditionNotEvaluated,

        /// <summary>
        /// The rule's condition was met, but the action could not be carried out.
        /// </summary>
        ActionFailed,

        /// <summary>
        /// The rule was correctly evaluated, and the action was carried out succesfully.
        /// </summary>
        RuleExecutionCompletedSuccessfully,

        /// <summary>
        /// The rule has been issued, but it is pending a response.
        /// </summary>
        WaitingForResult,

        /// <summary>
        /// The rule has not been run yet.
        /// </summary>
        NotYetRun
    }
}

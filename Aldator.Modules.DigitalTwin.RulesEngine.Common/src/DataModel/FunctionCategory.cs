/*
 * Groups rule-language functions by purpose, and RulesEngineFunction.Category holds one of these
 * values. Each member carries a CategoryDescription whose Value is a readable summary of the
 * category, and reflection can read it back.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum FunctionCategory
    {
        /// <summary>
        /// Members take the implicit values 0 to 9 in declaration order, so inserting or reordering
        /// members changes the number of any category already stored as an integer.
        /// </summary>
        [CategoryDescription("The tool offers the following functions to help with mathematical operations.")]
        Math,

        [CategoryDescription("Functions to help with string manipulations (e.g. retrieve the length, replace characters, match with regular expressions, etc.).")]
        Strings,

        [CategoryDescription("Event collections are managed through a few functions grouped in this category. This includes adding to a collection, but also retrieving averages, max, min values, etc.")]
        Events,

        [CategoryDescription("Alerts are messages sent by digital twins to monitoring services such as Splunk On-Call, Slack or PagerDuty to alert of an event requiring attention.")]
        Alerts,

        [CategoryDescription("Azure Digital Twins allow Real-Time Digital Twins to be preserved in some form of external storage. Functions in this category allow you to access and edit properties stored in Azure Digital Twins.")]
        AzureDigitalTwin,

        /// <summary>
        /// Pairs with RuleType.Timer and with RulesEngineTimerDefinition, whose Rules list holds a
        /// timer's rules.
        /// </summary>
        [CategoryDescription("Message rules are executed when a new message arrives. Timers are sets of rules that are instead executed at an interval, independently from messages.")]
        Timers,

        /// <summary>
        /// Pairs with RuleType.Simulation and with the SimulationRules list of
        /// RuleBasedModelDefinition.
        /// </summary>
        [CategoryDescription("All functions can be used in simulation, but some functions are specific to simulation and are only available in simulation rules.")]
        Simulation,

        [CategoryDescription("Miscellaneous or general purpose functions.")]
        Miscellaneous,

        [CategoryDescription("Functions allowing storage and access of properties across instances or models.")]
        SharedData,

        [CategoryDescription("Functions to log messages or send messages to data sources or other twins.")]
        Messages
    }
}

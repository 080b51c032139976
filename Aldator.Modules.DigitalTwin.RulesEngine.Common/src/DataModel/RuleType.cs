/*
 * When a rule runs: on an incoming message, on a timer, or in simulation.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum RuleType
    {
        MessageRule,
        Timer,
        Simulation,
    }
}

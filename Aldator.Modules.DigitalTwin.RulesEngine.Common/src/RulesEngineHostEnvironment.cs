/*
 * Environments that can host the rules engine.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common
{
    public enum RulesEngineHostEnvironment
    {
        NamedCacheInvocationGrid,
        AldatorClientInvocationGrid,
        DevEnvironment
    }
}

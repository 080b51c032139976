/*
 * Actions a rule function can perform, held in RulesEngineFunction.Action; None is the first and
 * default value.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum DslAction
    {
        None,
        SendToSource,
        SendToTwin,
        LogMessage,
        SendAlert,
        StartTimer,
        StopTimer,
        EmitTelemetry,
        PutSharedData,
        GetSharedData,
        RemoveSharedData,
        ClearSharedData
    }
}

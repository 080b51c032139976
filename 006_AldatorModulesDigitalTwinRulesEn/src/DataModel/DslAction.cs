namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public enum DslAction
    {
        Undefined,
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

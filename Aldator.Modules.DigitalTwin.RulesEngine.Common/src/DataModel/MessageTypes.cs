namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    /// <summary>
    /// Names of message kinds in the rule language ("Incoming.Name" refers to a property of the
    /// message being processed) and of the message actions listed in the language schema.
    /// </summary>
    public static class MessageTypes
    {
        public const string Incoming = "Incoming";
        public const string SendToSource = "SendToSource";
        public const string LogMessage = "LogMessage";
        public const string SendToTwin = "SendToTwin";
    }
}

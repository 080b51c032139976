namespace Aldator.Modules.WebService.DataLayer.EfClasses
{
    /// <summary>Kind of an AI assistant notification (AiNotification.Type).</summary>
    public enum AiMessageType { Info, Anomaly, Warning, Error }
}

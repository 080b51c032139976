namespace Aldator.Modules.Abstractions;

/// <summary>
/// Base of the services an alert is sent to (PagerDuty, Slack, Splunk On-Call).
/// </summary>
public abstract class AlertProvider
{
    public abstract Task SendAlertAsync(string title, string severity, string message,
        Dictionary<string, string>? optionalInstanceProperties);
}

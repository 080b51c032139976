namespace Aldator.Modules.Common.AlertProviderDefinitions;

/// <summary>Settings of a PagerDuty alert provider. <see cref="Url"/> is the Events API endpoint; when empty the provider uses PagerDuty's own.</summary>
public class PagerDutyAlertProviderDefinition
{
    public string IntegrationKey { get; set; } = string.Empty;

    public string? Url { get; set; }
}

/// <summary>Settings of a Slack alert provider: the incoming-webhook URL.</summary>
public class SlackAlertProviderDefinition
{
    public string Url { get; set; } = string.Empty;
}

/// <summary>Settings of a Splunk On-Call alert provider: the REST endpoint and the routing key appended to it.</summary>
public class SplunkAlertProviderDefinition
{
    public string Url { get; set; } = string.Empty;

    public string? RoutingKey { get; set; }
}

using System.ComponentModel;

namespace Aldator.Modules.Common.AlertProviderDefinitions;

/// <summary>Settings of a PagerDuty alert provider. <see cref="Url"/> is the Events API endpoint; when empty the provider uses PagerDuty's own.</summary>
public class PagerDutyAlertProviderDefinition
{
    [Description("The integration (routing) key of the PagerDuty service.")]
    public string IntegrationKey { get; set; } = string.Empty;

    [Description("The URL the alerts are posted to.")]
    public string? Url { get; set; }
}

/// <summary>Settings of a Slack alert provider: the incoming-webhook URL.</summary>
public class SlackAlertProviderDefinition
{
    [Description("The URL the alerts are posted to.")]
    public string Url { get; set; } = string.Empty;
}

/// <summary>Settings of a Splunk On-Call alert provider: the REST endpoint and the routing key appended to it.</summary>
public class SplunkAlertProviderDefinition
{
    [Description("The URL the alerts are posted to.")]
    public string Url { get; set; } = string.Empty;

    [Description("The routing key, appended to the URL.")]
    public string? RoutingKey { get; set; }
}

/// <summary>The alert provider types that a module can be given, and the settings of each.</summary>
public static class AlertProviderStatics
{
    private static readonly Dictionary<string, Type> _definitions = new(StringComparer.OrdinalIgnoreCase)
    {
        ["PagerDuty"] = typeof(PagerDutyAlertProviderDefinition),
        ["Slack"] = typeof(SlackAlertProviderDefinition),
        ["Splunk On-Call"] = typeof(SplunkAlertProviderDefinition),
    };

    public static IEnumerable<string> GetAvailableProviders() => _definitions.Keys;

    public static bool IsAlertProvider(string providerType) => _definitions.ContainsKey(providerType ?? string.Empty);

    public static IEnumerable<ProviderParameter> GetProviderParameters(string providerType) =>
        ProviderParameter.Describe(_definitions[providerType]);

    public static Type GetProviderDefinitionType(string providerType) => _definitions[providerType];
}

using Aldator.Modules.Common.PersistenceProviderDefinitions;

namespace Aldator.Modules.Common.AlertProviderDefinitions;

/// <summary>The alert providers: one for each *AlertProviderDefinition class.</summary>
public static class AlertProviderStatics
{
    private const string Suffix = "AlertProviderDefinition";
    private static IEnumerable<Type> Definitions => ProviderDefinitionReader.Definitions(typeof(AlertProviderStatics).Namespace!, Suffix);

    public static IEnumerable<string> GetAvailableProviders() => Definitions.Select(t => ProviderDefinitionReader.ProviderName(t, Suffix));

    public static bool IsAlertProvider(string name) => GetAvailableProviders().Contains(name, StringComparer.OrdinalIgnoreCase);

    public static IEnumerable<ProviderParameter> GetProviderParameters(string name) =>
        ProviderDefinitionReader.Parameters(Definitions.Single(t => string.Equals(ProviderDefinitionReader.ProviderName(t, Suffix), name, StringComparison.OrdinalIgnoreCase)));
}

using System.Reflection;

namespace Aldator.Modules.Common.PersistenceProviderDefinitions;

/// <summary>One setting of a provider definition, as a connection form shows it.</summary>
public class ProviderParameter
{
    public string Name { get; set; } = string.Empty;
    public string Type { get; set; } = "text";
    public bool Required { get; set; }
    public string Description { get; set; } = string.Empty;
}

/// <summary>Names and settings of the provider definitions of one kind, read from the definition classes.</summary>
public static class ProviderDefinitionReader
{
    public static IEnumerable<Type> Definitions(string @namespace, string suffix) =>
        typeof(ProviderDefinitionReader).Assembly.GetTypes()
            .Where(t => t.Namespace == @namespace && !t.IsAbstract && t.Name.EndsWith(suffix, StringComparison.Ordinal));

    public static string ProviderName(Type definition, string suffix) => definition.Name.Substring(0, definition.Name.Length - suffix.Length);

    public static IEnumerable<ProviderParameter> Parameters(Type definition) =>
        definition.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).Select(p => new ProviderParameter {
            Name = p.Name,
            Type = p.PropertyType == typeof(bool) ? "checkbox" : p.PropertyType == typeof(int) ? "number" : "text",
            Required = p.PropertyType == typeof(string) && new NullabilityInfoContext().Create(p).WriteState == NullabilityState.NotNull,
            Description = p.Name
        }).ToList();
}

/// <summary>The persistence providers: one for each *PersistenceProviderDefinition class.</summary>
public static class PersistenceProviderStatics
{
    private const string Suffix = "PersistenceProviderDefinition";
    private static IEnumerable<Type> Definitions => ProviderDefinitionReader.Definitions(typeof(PersistenceProviderStatics).Namespace!, Suffix);

    public static IEnumerable<string> GetAvailableProviders() => Definitions.Select(t => ProviderDefinitionReader.ProviderName(t, Suffix));

    public static bool IsPersistenceProvider(string name) => GetAvailableProviders().Contains(name, StringComparer.OrdinalIgnoreCase);

    public static IEnumerable<ProviderParameter> GetProviderParameters(string name) =>
        ProviderDefinitionReader.Parameters(Definitions.Single(t => string.Equals(ProviderDefinitionReader.ProviderName(t, Suffix), name, StringComparison.OrdinalIgnoreCase)));
}

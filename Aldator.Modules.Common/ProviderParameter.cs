using System.ComponentModel;
using System.Reflection;
using System.Text.Json;

namespace Aldator.Modules.Common;

/// <summary>One setting of a provider definition as the web service shows it: its JSON name, type, whether it must be given, and what it is.</summary>
public class ProviderParameter
{
    public string Name { get; set; } = string.Empty;

    public string Type { get; set; } = string.Empty;

    public bool Required { get; set; }

    public string Description { get; set; } = string.Empty;

    /// <summary>The settings of a definition class: text settings (strings and URLs) without a nullable mark must be given; flags, numbers, choices and nullable ones may be left out.</summary>
    internal static IEnumerable<ProviderParameter> Describe(Type definition)
    {
        var nullability = new NullabilityInfoContext();
        return definition.GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p =>
        {
            var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            return new ProviderParameter
            {
                Name = JsonNamingPolicy.CamelCase.ConvertName(p.Name),
                Type = type.IsEnum ? "enum" : type == typeof(bool) ? "bool" : type == typeof(int) ? "int" : "string",
                Required = !p.PropertyType.IsValueType && nullability.Create(p).WriteState == NullabilityState.NotNull,
                Description = p.GetCustomAttribute<DescriptionAttribute>()?.Description ?? string.Empty
            };
        }).ToList();
    }
}

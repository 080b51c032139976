using System.Collections.Concurrent;
using System.Text.Json;
using Aldator.Client;
using Aldator.Client.QuerySupport;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfCode;

namespace Aldator.Modules.WebService.ServiceLayer.Grid
{
    /// <summary>
    /// The data grid of a deployment, reached through the connection string the deployment keeps,
    /// one connection per connection string.
    /// </summary>
    internal static class DeploymentGrid
    {
        private static readonly ConcurrentDictionary<string, GridConnection> _connections = new();

        /// <summary>The grid connection of the deployment the key names, if the user may reach it.</summary>
        internal static GridConnection Connect(DataContext context, string userId, ExternalDeploymentKey key) =>
            Connect(context.GetDeployment(userId, key));

        internal static GridConnection Connect(DataLayer.EfClasses.Deployment deployment)
        {
            string connectionString = deployment.AldatorConnectionString
                ?? throw new InvalidOperationException($"Deployment {deployment.Name} has no data grid connection string.");
            return _connections.GetOrAdd(connectionString, GridConnection.Connect);
        }

        /// <summary>A grid namespace of the web service's own objects, stored as camel-case JSON under their names.</summary>
        internal static Cache<string, T> NamedObjects<T>(GridConnection conn, string cacheName) =>
            new CacheBuilder<string, T>(cacheName, conn)
                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<T>)
                .Build();

        /// <summary>The property names and types a deployed module published for its objects, or null.</summary>
        internal static Dictionary<string, string>? GetModuleProperties(GridConnection conn, string moduleName)
        {
            var response = SydavanObjectPropertyInfo.GetCache(conn).Read(moduleName);
            return response.Result == ServerResult.Retrieved ? response.Value : null;
        }

        /// <summary>Reads every object of a module's namespace (the module's name) as JSON, by key.</summary>
        internal static IEnumerable<(string Key, JsonElement Value)> ReadModuleObjects(GridConnection conn, string moduleName)
        {
            var cache = new CacheBuilder<string, JsonElement>(moduleName, conn)
                .SetSerialization(DefaultModuleSerialization.Serialize, DefaultModuleSerialization.Deserialize<JsonElement>)
                .Build();
            foreach (string key in cache.QueryObjects().SelectKeys(cache).ToList())
            {
                var response = cache.Read(key);
                if (response.Result == ServerResult.Retrieved)
                {
                    yield return (key, response.Value);
                }
            }
        }

        /// <summary>A JSON value as a plain value: a number as decimal, text, true/false, or null.</summary>
        internal static object? ToPlainValue(JsonElement value) => value.ValueKind switch
        {
            JsonValueKind.Number => value.TryGetDecimal(out decimal d) ? d : (decimal)value.GetDouble(),
            JsonValueKind.String => value.GetString(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Null or JsonValueKind.Undefined => null,
            _ => value.GetRawText()
        };

        /// <summary>The object's property of that name (case-insensitive), if it has one.</summary>
        internal static bool TryGetProperty(JsonElement obj, string name, out JsonElement value)
        {
            if (obj.ValueKind == JsonValueKind.Object)
            {
                foreach (var property in obj.EnumerateObject())
                {
                    if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        value = property.Value;
                        return true;
                    }
                }
            }
            value = default;
            return false;
        }
    }
}

/*
 * Stores a name, kind and runtime record in the grid's stats metadata cache. The record is keyed
 * by its name and serialized as camel-case JSON, so a later call with the same name replaces the
 * earlier record.
 */
using Aldator.Client;

namespace Aldator.Modules.Common;

/// <summary>Registers something deployed to the grid (a model, a module) for the statistics views: its name, kind and runtime.</summary>
public class StatsMetadata
{
    public StatsMetadata(string name, string kind, string runtime)
    {
        Name = name;
        Kind = kind;
        Runtime = runtime;
    }

    public string Name { get; set; }

    public string Kind { get; set; }

    public string Runtime { get; set; }

    public static async Task AddStatsMetadataAsync(GridConnection conn, StatsMetadata metadata)
    {
        // A new cache handle is built on every call, and nothing is kept between calls.
        var cache = new CacheBuilder<string, StatsMetadata>(Constants.StatsMetadataNamespace, conn)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<StatsMetadata>)
            .Build();
        var result = await cache.AddOrUpdateAsync(metadata.Name, metadata).ConfigureAwait(false);
        // Any server result other than Added or Updated is turned into an exception that names the
        // entry.
        if (result.Result != ServerResult.Added && result.Result != ServerResult.Updated)
        {
            throw new InvalidOperationException($"The stats metadata of '{metadata.Name}' could not be stored: {result.Result}");
        }
    }
}

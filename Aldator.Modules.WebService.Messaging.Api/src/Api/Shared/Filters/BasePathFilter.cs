/*
 * Swagger document filter that strips the configured prefix from path keys, so '/api/items' with
 * BasePath '/api' is listed as '/items'.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldator.Modules.WebService.Api.Shared.Filters;

/// <summary>
/// Add BasePath to operations.
/// </summary>
public class BasePathFilter : IDocumentFilter
{
    /// <inheritdoc />
    public BasePathFilter(string basePath)
    {
        BasePath = basePath;
    }

    /// <summary>API basepath.</summary>
    public string BasePath { get; }

    /// <inheritdoc />
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        // The matches are copied to a list first because the loop removes and re-adds entries in
        // swaggerDoc.Paths, which cannot change while it is being enumerated.
        var paths = swaggerDoc.Paths.Where(p => p.Key.StartsWith(BasePath, System.StringComparison.InvariantCulture)).ToList();
        foreach (var path in paths)
        {
            if (path.Key.StartsWith(BasePath, System.StringComparison.InvariantCulture))
            {
                // The '^' anchor limits the removal to the start of the key.
                var key = Regex.Replace(path.Key, "^" + BasePath, string.Empty);
                swaggerDoc.Paths.Remove(path.Key);
                swaggerDoc.Paths.Add(key, path.Value);
            }
        }
    }
}

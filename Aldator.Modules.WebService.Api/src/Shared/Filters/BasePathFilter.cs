using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Text.RegularExpressions;

namespace Aldator.Modules.WebService.Api.Shared.Filters
{
    public class BasePathFilter : IDocumentFilter
    {
        public BasePathFilter(string basePath)
        {
            BasePath = basePath;
        }

        /// <summary>
        /// Get the api url base path defined
        /// </summary>
        public string BasePath { get; }

        /// <summary>
        /// Updates the Swagger document to remove the <see cref="BasePath"/>
        /// from all paths defined within, preserving any subsequent inner paths
        /// </summary>
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            var previousPaths = swaggerDoc.Paths
                .Where(p => p.Key.StartsWith(BasePath, StringComparison.InvariantCulture))
                .ToList();
            foreach (var path in previousPaths)
            {
                if (path.Key.StartsWith(BasePath, StringComparison.InvariantCulture))
                {
                    var key = Regex.Replace(path.Key, "^" + BasePath, string.Empty);
                    swaggerDoc.Paths.Remove(path.Key);
                    swaggerDoc.Paths.Add(key, path.Value);
                }
            }
        }
    }
}

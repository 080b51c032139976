/*
 * Copies data-annotation validation from controller action parameters into the generated OpenAPI
 * operation. Swagger generation calls Apply once per operation. For each described parameter it
 * finds the OpenAPI parameter with the same name and reads the parameter's attributes as recorded
 * metadata, without constructing them. It then writes the required flag, regex pattern, length
 * limits and numeric range onto that parameter and its schema. Limits from later attribute checks
 * overwrite earlier ones.
 */
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace Aldator.Modules.WebService.Api.Shared.Filters
{
    public class GeneratePathParamsValidationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            IList<ApiParameterDescription> parameters = context.ApiDescription.ParameterDescriptions;

            foreach (ApiParameterDescription par in parameters)
            {
                // SingleOrDefault throws InvalidOperationException if two operation parameters
                // share a name. Described parameters with no matching OpenAPI parameter are
                // skipped.
                OpenApiParameter? param = operation.Parameters.OfType<OpenApiParameter>().SingleOrDefault(p => p.Name == par.Name);

                if (param == null)
                    continue;

                OpenApiSchema? schema = param.Schema as OpenApiSchema;
                // A missing schema is replaced before the controller-descriptor check, so even a
                // parameter skipped below leaves with an empty schema attached.
                if (schema == null)
                {
                    schema = new OpenApiSchema();
                    param.Schema = schema;
                }

                if (par.ParameterDescriptor is not ControllerParameterDescriptor pd)
                    continue;

                // CustomAttributeData exposes constructor and named arguments as compiled, so no
                // attribute instance is created and no attribute code runs.
                IEnumerable<CustomAttributeData>? attributes = pd.ParameterInfo.CustomAttributes;
                if (attributes == null || !attributes.Any())
                    continue;

                if (attributes.Any(a => a.AttributeType == typeof(RequiredAttribute)))
                {
                    param.Required = true;
                }

                // Flags are tested, not equality alone, so a nullable string typed String|Null
                // still counts as string-like.
                bool isStringLike = schema.Type.HasValue &&
                                    (schema.Type.Value == JsonSchemaType.String ||
                                     (schema.Type.Value.HasFlag(JsonSchemaType.String)));

                var regexAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(RegularExpressionAttribute));
                if (regexAttr != null && isStringLike && regexAttr.ConstructorArguments.Count > 0)
                {
                    var pattern = regexAttr.ConstructorArguments[0].Value as string;
                    if (pattern != null)
                        schema.Pattern = pattern;
                }

                // Both values start null and are written to the schema even when still null,
                // clearing any limits the generator had set.
                int? minLength = null;
                int? maxLength = null;

                var stringLenAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(StringLengthAttribute));
                if (stringLenAttr != null)
                {
                    // StringLengthAttribute takes the maximum length as constructor argument and MinimumLength as named argument
                    if (stringLenAttr.ConstructorArguments.Count > 0)
                    {
                        var maxArg = stringLenAttr.ConstructorArguments[0].Value;
                        if (maxArg is int maxInt) maxLength = maxInt;
                    }

                    // If no MinimumLength was given, SingleOrDefault returns a default argument
                    // whose TypedValue.Value is null, so minLength stays null.
                    var namedMin = stringLenAttr.NamedArguments.SingleOrDefault(na => na.MemberName == "MinimumLength");
                    if (namedMin.TypedValue.Value is int minInt) minLength = minInt;
                }

                // MinLength and MaxLength are read after StringLength and override it. For
                // example, [StringLength(10, MinimumLength = 2)] with [MaxLength(8)] gives min 2
                // and max 8.
                var minLenAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(MinLengthAttribute));
                if (minLenAttr != null && minLenAttr.ConstructorArguments.Count > 0 && minLenAttr.ConstructorArguments[0].Value is int mlen)
                    minLength = mlen;

                var maxLenAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(MaxLengthAttribute));
                if (maxLenAttr != null && maxLenAttr.ConstructorArguments.Count > 0 && maxLenAttr.ConstructorArguments[0].Value is int xlen)
                    maxLength = xlen;

                if (isStringLike)
                {
                    schema.MinLength = minLength;
                    schema.MaxLength = maxLength;
                }

                // Numeric Range
                CustomAttributeData? rangeAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(RangeAttribute));
                if (rangeAttr != null && rangeAttr.ConstructorArguments.Count >= 2)
                {
                    // The last two constructor arguments are always the bounds. For Range(1, 5)
                    // the offset is 0. For Range(typeof(decimal), "0.5", "9.5") the offset is 1,
                    // skipping the Type argument.
                    var offset = rangeAttr.ConstructorArguments.Count - 2;
                    var minObj = rangeAttr.ConstructorArguments[offset].Value;
                    var maxObj = rangeAttr.ConstructorArguments[offset + 1].Value;

                    // Invariant culture keeps a bound of 0.5 as "0.5" on every host locale. Range
                    // is applied whatever the schema type.
                    if (minObj != null) schema.Minimum = Convert.ToString(minObj, CultureInfo.InvariantCulture);
                    if (maxObj != null) schema.Maximum = Convert.ToString(maxObj, CultureInfo.InvariantCulture);
                }
            }
        }

    }
}

/*
 * A Swagger operation filter that removes parameters bound by a FromClaim attribute from the
 * generated operation, so values filled from token claims do not appear as request inputs.
 */
using Aldator.Modules.WebService.Api.Attributes;
using Swashbuckle.AspNetCore.SwaggerGen;
using Microsoft.OpenApi;

namespace Aldator.Modules.WebService.Api.Filters;

public class SwaggerExcludeClaimsFilter : IOperationFilter
{
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        foreach (var parameter in context.MethodInfo.GetParameters())
        {
            var claimAttributes = parameter.CustomAttributes.Where(a => a.AttributeType == typeof(FromClaimAttribute));
            foreach (var claimAttribute in claimAttributes)
            {
                if (claimAttribute.ConstructorArguments.Count >= 1)
                {
                    string? realParameterName = claimAttribute.ConstructorArguments[0].Value as string;
                    // The match uses the claim name passed as the attribute's first constructor
                    // argument, not the C# parameter name.
                    IOpenApiParameter? parameterToRemove = operation.Parameters!.SingleOrDefault(p => p.Name == realParameterName);
                    if (parameterToRemove is not null)
                    {
                        operation.Parameters.Remove(parameterToRemove);
                        // The break stops checking further FromClaim attributes on this parameter
                        // once one removal has happened.
                        break;
                    }
                }
            }
        }

    }
}

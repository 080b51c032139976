/*
 * A Swashbuckle operation filter that copies data-annotation constraints from controller action
 * parameters onto the matching OpenAPI parameters, so the generated document shows required flags,
 * regex patterns, string lengths and numeric ranges. For each API parameter it finds the operation
 * parameter of the same name and makes sure that parameter has a concrete schema. It then reads
 * the attributes from reflection metadata, as constructor and named arguments, without creating
 * attribute instances. Pattern and length rules land only on string-typed schemas; Range applies
 * whatever the type.
 */
using System;
using System.Linq;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Aldator.Modules.WebService.Api.Shared.Filters;

/// <summary>
/// Validate parameters.
/// </summary>
public class GeneratePathParamsValidationFilter : IOperationFilter
{
    /// <inheritdoc/>
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        var parameters = context.ApiDescription.ParameterDescriptions;
        foreach (var par in parameters)
        {
            // SingleOrDefault throws if the operation lists two parameters with the same name; API
            // parameters with no matching operation parameter are skipped.
            var operationParameter = operation.Parameters.OfType<OpenApiParameter>().SingleOrDefault(p => p.Name == par.Name);
            if (operationParameter is null)
            {
                continue;
            }

            // A schema that is missing or not a concrete OpenApiSchema is replaced by a fresh
            // empty one whose Type is unset, so the string-only rules below won't apply to it.
            if (operationParameter.Schema is not OpenApiSchema schema)
            {
                schema = new OpenApiSchema();
                operationParameter.Schema = schema;
            }

            // Only controller actions carry ParameterInfo; other parameters keep just the schema
            // set above.
            if (par.ParameterDescriptor is not ControllerParameterDescriptor cpd)
            {
                continue;
            }

            var attributes = cpd.ParameterInfo.CustomAttributes;
            if (attributes is null || !attributes.Any())
            {
                continue;
            }

            // Required is only ever turned on here, never cleared.
            if (attributes.Any(a => a.AttributeType == typeof(System.ComponentModel.DataAnnotations.RequiredAttribute)))
            {
                operationParameter.Required = true;
            }

            // JsonSchemaType is a flags enum, so a nullable string (String | Null) also counts as
            // a string.
            var isStringType = schema.Type == JsonSchemaType.String || schema.Type?.HasFlag(JsonSchemaType.String) == true;

            // Apply pattern from [RegularExpression]
            var regexAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(System.ComponentModel.DataAnnotations.RegularExpressionAttribute));
            if (regexAttr != null && isStringType && regexAttr.ConstructorArguments.Count > 0)
            {
                var pattern = regexAttr.ConstructorArguments[0].Value as string;
                if (pattern != null)
                {
                    schema.Pattern = pattern;
                }
            }

            // Apply MinLength/MaxLength from [StringLength] and [MinLength]/[MaxLength] (only for strings)
            int? minLength = null;
            int? maxLength = null;

            var stringLengthAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(System.ComponentModel.DataAnnotations.StringLengthAttribute));
            if (stringLengthAttr != null)
            {
                // StringLength's single constructor argument is the maximum; MinimumLength is a
                // named property, so it comes from NamedArguments.
                if (stringLengthAttr.ConstructorArguments.Count > 0 && stringLengthAttr.ConstructorArguments[0].Value is int max)
                {
                    maxLength = max;
                }

                // When MinimumLength isn't set, this yields a default named argument whose value
                // is null, so the int match fails and minLength stays null.
                var minLengthNamed = stringLengthAttr.NamedArguments.SingleOrDefault(na => na.MemberName == "MinimumLength");
                if (minLengthNamed.TypedValue.Value is int min)
                {
                    minLength = min;
                }
            }

            var minLengthAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(System.ComponentModel.DataAnnotations.MinLengthAttribute));
            // Read after StringLength, so [MinLength] or [MaxLength] overrides the matching
            // StringLength value; e.g. [StringLength(50)] with [MaxLength(20)] gives maxLength 20.
            if (minLengthAttr != null && minLengthAttr.ConstructorArguments.Count > 0 && minLengthAttr.ConstructorArguments[0].Value is int mn)
            {
                minLength = mn;
            }

            var maxLengthAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(System.ComponentModel.DataAnnotations.MaxLengthAttribute));
            if (maxLengthAttr != null && maxLengthAttr.ConstructorArguments.Count > 0 && maxLengthAttr.ConstructorArguments[0].Value is int mx)
            {
                maxLength = mx;
            }

            // Both limits are written even when null, so a string schema loses any earlier
            // MinLength or MaxLength that no attribute here supplies.
            if (isStringType)
            {
                schema.MinLength = minLength;
                schema.MaxLength = maxLength;
            }

            // Apply Minimum/Maximum from [Range]
            var rangeAttr = attributes.FirstOrDefault(a => a.AttributeType == typeof(System.ComponentModel.DataAnnotations.RangeAttribute));
            if (rangeAttr != null && rangeAttr.ConstructorArguments.Count >= 2)
            {
                // The offset picks the last two arguments, so the (Type, string, string)
                // constructor works as well as the two-argument ones; for [Range(typeof(decimal),
                // "0.5", "9.5")] the offset is 1 and min and max are the two strings.
                var offset = rangeAttr.ConstructorArguments.Count - 2;
                var min = rangeAttr.ConstructorArguments[offset].Value;
                var max = rangeAttr.ConstructorArguments[offset + 1].Value;
                if (min != null)
                {
                    // Minimum and Maximum are strings in this OpenAPI model; invariant culture
                    // keeps a double such as 0.5 from being written as 0,5 under a comma-decimal
                    // culture.
                    schema.Minimum = Convert.ToString(min, System.Globalization.CultureInfo.InvariantCulture);
                }

                if (max != null)
                {
                    schema.Maximum = Convert.ToString(max, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }
}

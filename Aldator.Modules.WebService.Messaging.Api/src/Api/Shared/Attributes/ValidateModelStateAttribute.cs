/*
 * Action filter that checks data-annotation validation attributes placed on controller action
 * parameters and turns any ModelState error into a 400 Bad Request. OnActionExecuting walks the
 * parameters of the resolved controller method, looks up each bound argument and passes it to
 * ValidateAttributes, which records each failure under the parameter's name.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Aldator.Modules.WebService.Api.Shared.Attributes;

/// <summary>
/// Validates the model state
/// </summary>
public class ValidateModelStateAttribute : ActionFilterAttribute
{
    /// <inheritdoc />
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        if (context.ActionDescriptor is ControllerActionDescriptor cDesc)
        {
            var methodParams = cDesc.MethodInfo.GetParameters();
            foreach (var p in methodParams)
            {
                object? args = null;
                // A parameter with no bound argument is validated as null, so [Required] on a
                // missing 'id' fails and adds an error keyed 'id'.
                if (context.ActionArguments.ContainsKey(p.Name!))
                {
                    args = context.ActionArguments[p.Name!];
                }

                ValidateAttributes(p, args, context.ModelState);
            }
        }

        // ModelState can also hold binding errors recorded before this filter, so any error sets
        // the result, and a set result keeps the action from running.
        if (!context.ModelState.IsValid)
        {
            context.Result = new BadRequestObjectResult(context.ModelState);
        }
    }

    private void ValidateAttributes(ParameterInfo parameter, object? args, ModelStateDictionary modelState)
    {
        foreach (var attributeData in parameter.CustomAttributes)
        {
            var attribute = parameter.GetCustomAttribute(attributeData.AttributeType);
            if (attribute is ValidationAttribute validationAttr)
            {
                bool isValid = validationAttr.IsValid(args);
                if (!isValid)
                {
                    modelState.AddModelError(parameter.Name!, validationAttr.FormatErrorMessage(parameter.Name!));
                }
            }
        }
    }
}

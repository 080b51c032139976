/*
 * Before an action runs, checks each parameter of the controller method against the validation
 * attributes declared on that parameter and records any failures in ModelState. If ModelState is
 * invalid for any reason, including errors that model binding added earlier, the action is
 * short-circuited with a 400 response that carries ModelState.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Aldator.Modules.WebService.Api.Shared.Attributes
{
    public class ValidateModelStateAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.ActionDescriptor is ControllerActionDescriptor descriptor)
            {
                foreach (ParameterInfo parameter in descriptor.MethodInfo.GetParameters())
                {
                    object? args = null;
                    // A parameter absent from ActionArguments is validated as null, so a
                    // [Required] attribute on it fails.
                    if (context.ActionArguments.ContainsKey(parameter.Name!))
                    {
                        args = context.ActionArguments[parameter.Name!];
                    }

                    ValidateAttributes(parameter, args, context.ModelState);
                }
            }

            // This check runs even for non-controller actions, so binding errors alone also
            // produce the 400 result.
            if (!context.ModelState.IsValid)
            {
                context.Result = new BadRequestObjectResult(context.ModelState);
            }
        }

        private void ValidateAttributes(ParameterInfo parameter, object? args, ModelStateDictionary modelState)
        {
            foreach (CustomAttributeData attributeData in parameter.CustomAttributes)
            {
                // Each attribute type is resolved back to its instance, and only
                // ValidationAttribute subclasses are checked.
                Attribute? attribute = parameter.GetCustomAttribute(attributeData.AttributeType);

                if (attribute is ValidationAttribute validationAttribute)
                {
                    bool isValid = validationAttribute.IsValid(args);
                    if (!isValid)
                    {
                        modelState.AddModelError(parameter.Name!, validationAttribute.FormatErrorMessage(parameter.Name!));
                    }
                }
            }
        }
    }
}

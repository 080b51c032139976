using System;
using System.Linq;

using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Account;

using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;


namespace Aldator.Modules.WebService.Api.Attributes
{

   /// <summary>
   /// Filter factory that ensures that extant users are still are shown to be 'Activated' within our account tables on each API method request.
   /// Users for whom this is invalid will be 'soft locked out' of their account and must contact support.
   /// </summary>
   /// <remarks>
   /// 6/19/25; we are using account services here and not systems settings services to determine if a user is locked out because even
   /// soft locked users are presumed to be administrators and should not have access to the system settings.
   /// </remarks>
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
   public class RequireActiveUserAttribute : Attribute, IFilterFactory
   {
      /// <inheritdoc/>
      public bool IsReusable => false;

      public IFilterMetadata CreateInstance(IServiceProvider serviceProvider)
      {
         IAccountService? accountService = serviceProvider.GetService(typeof(IAccountService)) as IAccountService;
         return new RequireActiveUserActionFilterAttribute(accountService);
      }
   }



   public class RequireActiveUserActionFilterAttribute : ActionFilterAttribute
   {
      private readonly IAccountService _accountService;

      public RequireActiveUserActionFilterAttribute(IAccountService accountService)
      {
         _accountService = accountService;
      }


      public override void OnActionExecuting(ActionExecutingContext context)
      {
         string? emailAddress = context?.HttpContext?.User?.Claims?.FirstOrDefault(claim => claim.Type == "emails")?.Value;
         if (string.IsNullOrWhiteSpace(emailAddress))
         {
            context!.Result = new ForbidResult();
            return;
         }

         try
         {
            if (!_accountService.IsActive(emailAddress))
            {
               context!.Result = new UnauthorizedObjectResult($"Your account is not yet active; please contact {SLHelper.SupportDestination} for assistance.");
            }
         }
         catch (InvalidOperationException)
         {
            // Something bad changed with the claim and now it does not map to an account.
            context!.Result = new ForbidResult();
         }
         catch (Exception)
         {
            context!.Result = new ForbidResult();
         }
      }
   }
}

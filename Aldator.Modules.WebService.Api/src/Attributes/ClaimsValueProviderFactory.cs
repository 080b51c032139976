#nullable enable

using System;
using System.Threading.Tasks;

using Aldator.Modules.WebService.Api.Services;

using Microsoft.AspNetCore.Mvc.ModelBinding;


namespace Aldator.Modules.WebService.Api.Attributes
{
   public class ClaimsValueProviderFactory : IValueProviderFactory
   {
      private readonly IUserResolverService _userService;

      /// <summary>
      /// Ctor; note that this requires that the <see cref="StaticHttpContextAccessor"/> is added to the services collection
      /// in the application builder.
      /// </summary>
      public ClaimsValueProviderFactory()
      {
         _userService = new UserResolverService(StaticHttpContextAccessor.Instance);
      }


      public Task CreateValueProviderAsync(ValueProviderFactoryContext context)
      {
         if (context == null)
            throw new ArgumentNullException(nameof(context));

         context.ValueProviders.Add(new ClaimsValueProvider(ClaimsBindingSource.BindingSource, _userService.User));
         return Task.CompletedTask;
      }
   }
}

using Microsoft.AspNetCore.Mvc;

namespace Aldator.Modules.WebService.Api.Attributes
{
   public static class ClaimsValueProviderExtensions
   {
      /// <summary>
      /// Extension to the MvcOptions class that provides support for binding via FromClaim attributes.
      /// </summary>
      /// <remarks>
      /// Note that this requires that the <see cref="StaticHttpContextAccessor"/> is added to the services collection
      /// in the application builder.
      /// </remarks>
      public static void AddClaimsValueProvider(this MvcOptions options)
      {
         options.ValueProviderFactories.Add(new ClaimsValueProviderFactory());
      }

   }
}

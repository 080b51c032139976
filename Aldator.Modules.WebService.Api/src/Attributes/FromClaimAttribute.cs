using System;

using Microsoft.AspNetCore.Mvc.ModelBinding;


namespace Aldator.Modules.WebService.Api.Attributes
{
   /// <summary>
   /// An attribute that specifies that a parameter appears to come from at least one claim.
   /// </summary>
   [AttributeUsage(AttributeTargets.Parameter)]
   public class FromClaimAttribute : Attribute, IBindingSourceMetadata, IModelNameProvider
   {
      /// <summary>
      /// Ctor.
      /// </summary>
      public FromClaimAttribute(string claimType)
      {
         Name = claimType;
      }


      /// <summary>
      /// The name of the claim to look for.
      /// </summary>
      public string? Name { get; }


      public BindingSource BindingSource
      {
         get { return ClaimsBindingSource.BindingSource; }
      }
   }
}

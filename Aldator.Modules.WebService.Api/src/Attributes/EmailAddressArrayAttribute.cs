using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Aldator.Modules.WebService.Api.Attributes
{
   /// <summary>
   /// An attribute that validates an array of email addresses.  Will skip any null elements in the array.  A null array is ignored.
   /// If zero length it is considered invalid.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
   public class EmailAddressArrayAttribute : ValidationAttribute
   {
      /// <inheritdoc/>
      protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
      {
         if (value is null)
         {
            return ValidationResult.Success!;
         }
         if (value is IEnumerable<string> emailArray)
         {
            if (!emailArray.Any())
            {
               return new ValidationResult("No email addresses provided.");
            }

            EmailAddressAttribute emailAttribute = new EmailAddressAttribute();
            IEnumerable<string> badEmails = emailArray.Where(email => !emailAttribute.IsValid(email));

            if (badEmails.Any())
            {
               return new ValidationResult("At least one element is not valid email address.", badEmails);
            }
            return ValidationResult.Success!;
         }
         return base.IsValid(value, validationContext);
      }
   }
}

using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Encodings.Web;

using Aldator.Modules.WebService.ServiceLayer.Account;

using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;


namespace Aldator.Modules.WebService.Api
{
   internal static class DevAuthenticationDefaults
   {
      public const string AuthenticationScheme = "Dev Scheme";
   }
}

/*
 * Registers an authentication scheme that signs every request in as one configured ClaimsIdentity,
 * with no credential check. AddDevAuth registers DevAuthenticationHandler under the scheme name in
 * DevAuthenticationDefaults and passes the caller's delegate through to configure DevOptions. On
 * each authenticate call, the handler wraps DevOptions.Identity in a new ClaimsPrincipal and
 * returns a ticket for that principal.
 */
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

   /// <summary>Options of the development scheme: the identity every request is signed in as.</summary>
   public class DevOptions : AuthenticationSchemeOptions
   {
      /// <summary>
      /// Must be assigned in the configureOptions delegate, because the handler passes it to the
      /// ClaimsPrincipal constructor on every request.
      /// </summary>
      public ClaimsIdentity Identity { get; set; }
   }

   /// <summary>Signs every request in as the configured development identity. NOT FOR PRODUCTION USE.</summary>
   internal class DevAuthenticationHandler : AuthenticationHandler<DevOptions>
   {
      public DevAuthenticationHandler(IOptionsMonitor<DevOptions> options, ILoggerFactory logger, UrlEncoder encoder)
         : base(options, logger, encoder) { }

      /// <summary>
      /// Never fails or returns NoResult, so every request handled by this scheme is authenticated.
      /// </summary>
      protected override Task<AuthenticateResult> HandleAuthenticateAsync() =>
         Task.FromResult(AuthenticateResult.Success(
            new AuthenticationTicket(new ClaimsPrincipal(Options.Identity), Scheme.Name)));
   }

   public static class DevAuthenticationExtensions
   {
      public static AuthenticationBuilder AddDevAuth(this AuthenticationBuilder builder, Action<DevOptions> configureOptions) =>
         builder.AddScheme<DevOptions, DevAuthenticationHandler>(DevAuthenticationDefaults.AuthenticationScheme, configureOptions);
   }
}

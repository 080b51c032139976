/*
 * Binds OAuth token-endpoint form fields by their snake_case names. Every field is nullable, so
 * which fields are present depends on the grant type and has to be checked by whoever consumes the
 * request.
 */
using Microsoft.AspNetCore.Mvc;

namespace Aldator.Modules.WebService.Api.Models
{
	public class TokenRequest
    {
        [FromForm(Name = "grant_type")]
        public string? GrantType { get; set; }

        [FromForm(Name = "client_id")]
        public string? ClientId { get; set; }

        [FromForm(Name = "code")]
        public string? Code { get; set; }

        [FromForm(Name = "redirect_uri")]
        public string? RedirectUri { get; set; }

        [FromForm(Name = "code_verifier")]
        public string? CodeVerifier { get; set; }

        [FromForm(Name = "refresh_token")]
        public string? RefreshToken { get; set; }

        [FromForm(Name = "scope")]
        public string? Scope { get; set; }
    }
}

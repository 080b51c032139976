using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;

namespace Aldator.Modules.WebService.Api.Authorizations
{
    /// <summary>Proof Key for Code Exchange (RFC 7636): checks of the challenge and of the verifier against it.</summary>
    public static class PkceHelper
    {
        /// <summary>Whether the value has 43 to 128 characters of the unreserved set (which holds base64url).</summary>
        public static bool IsValidCodeChallenge(string value) =>
            value != null && value.Length >= 43 && value.Length <= 128 &&
            value.All(c => char.IsAsciiLetterOrDigit(c) || c == '-' || c == '.' || c == '_' || c == '~');

        /// <summary>Whether the verifier answers the challenge: base64url(SHA-256(verifier)) for S256, the verifier itself for plain.</summary>
        public static bool Validate(string? verifier, string challenge, string? method)
        {
            if (string.IsNullOrEmpty(verifier) || !IsValidCodeChallenge(verifier)) return false;
            var expected = string.Equals(method, "S256", StringComparison.OrdinalIgnoreCase)
                ? WebEncoders.Base64UrlEncode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)))
                : verifier;
            return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(challenge));
        }
    }
}

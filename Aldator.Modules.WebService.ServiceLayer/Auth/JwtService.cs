/*
 * Builds the claims of the identity provider's session cookie, issues signed access and ID tokens,
 * and validates ID tokens against the same key and issuer. Both token kinds go through Write,
 * which signs with the RSA key from IRsaKeyService and stamps the configured issuer. They differ
 * in claims and audience: access tokens use the configured audience and ID tokens use the client
 * id. Each token lives AccessTokenLifetimeSec from the moment it is written.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;

namespace Aldator.Modules.WebService.ServiceLayer.Auth
{
    public interface IJwtService
    {
        List<Claim> CreateClaimsForOPSessionCookie(string userId, string userName, IList<string> roles, string sid, DateTime authTimeUtc);
        (string token, int expiresSec) GenerateAccessToken(string userId, string userName, IEnumerable<string> roles, string[] scopes, string sid, DateTime authTimeUtc, string? clientId);
        string GenerateIdToken(string userId, string? clientId, string userName, string? sid, DateTime authTime, string? nonce);
        ClaimsPrincipal ValidateIdToken(string idToken);
    }

    /// <summary>
    /// Issues the built-in identity provider's tokens, RS256-signed with <see cref="IRsaKeyService.Key"/>, with the
    /// issuer Security:Authentication:ValidIssuer and, for access tokens, the audience Security:Authentication:Audience.
    /// Access tokens carry the user in "sub" and "emails", which the API's controllers read.
    /// </summary>
    public class JwtService : IJwtService
    {
        /// <summary>
        /// One hour, also used for ID tokens, and returned with the access token as its expires-in
        /// value.
        /// </summary>
        private const int AccessTokenLifetimeSec = 3600;
        private readonly IRsaKeyService _keys;
        private readonly string? _issuer;
        private readonly string? _audience;
        /// <summary>
        /// With inbound mapping off, names such as "sub" and "sid" keep the form they were written
        /// in when a token is validated.
        /// </summary>
        private readonly JwtSecurityTokenHandler _handler = new() { MapInboundClaims = false };

        public JwtService(IRsaKeyService keys, IConfiguration configuration)
        {
            _keys = keys;
            _issuer = configuration["Security:Authentication:ValidIssuer"];
            _audience = configuration["Security:Authentication:Audience"];
        }

        public List<Claim> CreateClaimsForOPSessionCookie(string userId, string userName, IList<string> roles, string sid, DateTime authTimeUtc)
        {
            var claims = new List<Claim> {
                new("sub", userId),
                new("name", userName),
                new("sid", sid),
                new("auth_time", AuthTime(authTimeUtc), ClaimValueTypes.Integer64)
            };
            // One "role" claim per role, so an empty list adds none.
            claims.AddRange(roles.Select(r => new Claim("role", r)));
            return claims;
        }

        public (string token, int expiresSec) GenerateAccessToken(string userId, string userName, IEnumerable<string> roles, string[] scopes, string sid, DateTime authTimeUtc, string? clientId)
        {
            // "emails" carries the same userId as "sub". Scopes are joined with spaces, so
            // ["openid", "api"] becomes "openid api", and a null sid becomes an empty claim.
            var claims = new List<Claim> {
                new("sub", userId),
                new("emails", userId),
                new("name", userName),
                new("sid", sid ?? string.Empty),
                new("auth_time", AuthTime(authTimeUtc), ClaimValueTypes.Integer64),
                new("scope", string.Join(' ', scopes))
            };
            // client_id is added only when one is given.
            if (!string.IsNullOrEmpty(clientId)) claims.Add(new Claim("client_id", clientId));
            claims.AddRange(roles.Select(r => new Claim("role", r)));
            return (Write(claims, _audience, AccessTokenLifetimeSec), AccessTokenLifetimeSec);
        }

        public string GenerateIdToken(string userId, string? clientId, string userName, string? sid, DateTime authTime, string? nonce)
        {
            var claims = new List<Claim> {
                new("sub", userId),
                new("name", userName),
                new("auth_time", AuthTime(authTime), ClaimValueTypes.Integer64)
            };
            // sid and nonce are left out when empty, so the token carries no empty claims for
            // them.
            if (!string.IsNullOrEmpty(sid)) claims.Add(new Claim("sid", sid));
            if (!string.IsNullOrEmpty(nonce)) claims.Add(new Claim("nonce", nonce));
            // The client id is the audience, so the ID token is addressed to the client it was
            // requested for.
            return Write(claims, clientId, AccessTokenLifetimeSec);
        }

        /// <summary>
        /// Checks the signature against the same key, the issuer, and the lifetime with one minute
        /// of skew, but not the audience, so ID tokens issued to any client pass.
        /// </summary>
        public ClaimsPrincipal ValidateIdToken(string idToken) =>
            _handler.ValidateToken(idToken, new TokenValidationParameters {
                ValidateIssuer = true,
                ValidIssuer = _issuer,
                ValidateAudience = false,
                ValidateLifetime = true,
                IssuerSigningKey = _keys.Key,
                ClockSkew = TimeSpan.FromMinutes(1)
            }, out _);

        private string Write(IEnumerable<Claim> claims, string? audience, int lifetimeSec)
        {
            var now = DateTime.UtcNow;
            // Valid from now and expiring lifetimeSec later.
            var token = new JwtSecurityToken(_issuer, audience, claims, now, now.AddSeconds(lifetimeSec),
                new SigningCredentials(_keys.Key, SecurityAlgorithms.RsaSha256));
            return _handler.WriteToken(token);
        }

        /// <summary>
        /// The value is taken as UTC whatever its Kind, without conversion, and written as Unix
        /// seconds; for example, 1970-01-01 00:01:00 gives "60".
        /// </summary>
        private static string AuthTime(DateTime utc) =>
            new DateTimeOffset(DateTime.SpecifyKind(utc, DateTimeKind.Utc)).ToUnixTimeSeconds().ToString();
    }
}

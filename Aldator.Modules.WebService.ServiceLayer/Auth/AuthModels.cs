using Microsoft.Extensions.Configuration;

namespace Aldator.Modules.WebService.ServiceLayer.Auth
{
    /// <summary>What an authorization code stands for until the client exchanges it at /auth/token.</summary>
    public class AuthorizationCode
    {
        public string UserId { get; set; } = null!;
        public string? ClientId { get; set; }
        public string Scope { get; set; } = string.Empty;
        public string? CodeChallenge { get; set; }
        public string? CodeChallengeMethod { get; set; }
        public string? RedirectUri { get; set; }
        public string? Nonce { get; set; }
        public string? SessionId { get; set; }
        public DateTime AuthTimeUtc { get; set; } = DateTime.UtcNow;
    }

    /// <summary>The parameters of an /auth/authorize request, kept by its state until the login form is posted.</summary>
    public class AuthorizationRequest
    {
        public string? ClientId { get; set; }
        public string? RedirectUri { get; set; }
        public string? Scope { get; set; }
        public string? State { get; set; }
        public string? CodeChallenge { get; set; }
        public string? CodeChallengeMethod { get; set; }
        public string? Nonce { get; set; }
    }

    /// <summary>A client application registered with the built-in identity provider (configuration section IdentityClients).</summary>
    public class IdentityClient
    {
        public string ClientId { get; set; } = string.Empty;
        public bool RequirePkce { get; set; }
        public bool RequireS256 { get; set; }
        public string? InternalLoginFormUri { get; set; }
        public int? AbsoluteRefreshTokenLifetime { get; set; }
        public IEnumerable<string> RedirectUris { get; set; } = new List<string>();
        public IEnumerable<string> PostLogoutRedirectUris { get; set; } = new List<string>();
    }

    /// <summary>A signed-in session at this identity provider.</summary>
    public class OpSession
    {
        public string SessionId { get; set; } = null!;
        public string UserId { get; set; } = null!;
        public DateTime AuthTimeUtc { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public HashSet<string> FrontLogoutUris { get; set; } = new HashSet<string>();
    }

    /// <summary>The two ports of the web service: the Active Caching console (AC) and the Digital Twin console (DT).</summary>
    public static class AppSSLPorts
    {
        public static int ACPort { get; private set; }
        public static int DTPort { get; private set; }

        /// <summary>Reads AppSSLPorts:ACPort and AppSSLPorts:DTPort.</summary>
        public static void Initialize(IConfiguration configuration)
        {
            ACPort = configuration.GetValue("AppSSLPorts:ACPort", 7001);
            DTPort = configuration.GetValue("AppSSLPorts:DTPort", 7002);
        }
    }
}

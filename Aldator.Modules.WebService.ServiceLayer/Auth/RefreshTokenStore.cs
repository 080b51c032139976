using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Aldator.Modules.WebService.ServiceLayer.Auth
{
    public interface IRefreshTokenStore
    {
        Task<RefreshToken> GenerateRefreshTokenAsync(string userId, string? userName, string? clientId, IEnumerable<string> roles, string[] scopes, string? sid, DateTime authTimeUtc);
        Task<RefreshToken?> ValidateAndGetIfNotRevokedAsync(string? token);
        Task<(bool ok, RefreshToken newRt, string err)> RotateAsync(string? token, string userId, string? clientId);
        Task RevokeAsync(string token);
        Task RevokeAllForSidAsync(string sid, string reason);
        Task RevokeAllForUserClientAsync(string userId, string? clientId);
    }

    /// <summary>Lifetimes of refresh tokens.</summary>
    public class RefreshTokenLifetimes
    {
        /// <summary>How long a refresh token lives unless it is used and rotated.</summary>
        public TimeSpan SlidingLifetimeSec { get; set; } = TimeSpan.FromHours(12);

        /// <summary>How long a chain of rotated tokens lives at most, unless the client sets its own.</summary>
        public TimeSpan AbsoluteLifetimeSec { get; set; } = TimeSpan.FromDays(1);
    }

    /// <summary>
    /// Refresh tokens in the identity database. Each use rotates the token; using a token that was already
    /// rotated or revoked revokes every token of its session.
    /// </summary>
    public class RefreshTokenStore : IRefreshTokenStore
    {
        public static RefreshTokenLifetimes RTOptions { get; } = new RefreshTokenLifetimes();

        private readonly AldatorIdentityDbContext _db;
        private readonly IIdentityClients _clients;

        public RefreshTokenStore(AldatorIdentityDbContext db, IIdentityClients clients)
        {
            _db = db;
            _clients = clients;
        }

        public async Task<RefreshToken> GenerateRefreshTokenAsync(string userId, string? userName, string? clientId, IEnumerable<string> roles, string[] scopes, string? sid, DateTime authTimeUtc)
        {
            var now = DateTime.UtcNow;
            var clientLifetime = clientId == null ? null : _clients.Get(clientId)?.AbsoluteRefreshTokenLifetime;
            var absolute = now + (clientLifetime > 0 ? TimeSpan.FromSeconds(clientLifetime.Value) : RTOptions.AbsoluteLifetimeSec);
            var rt = new RefreshToken {
                Token = NewToken(), UserId = userId, UserName = userName, ClientId = clientId, SessionId = sid,
                Roles = roles.ToArray(), Scopes = scopes, AuthTimeUtc = authTimeUtc, CreatedAtUtc = now,
                AbsoluteExpiresAtUtc = absolute, ExpiresAtUtc = Min(now + RTOptions.SlidingLifetimeSec, absolute)
            };
            _db.RefreshTokens.Add(rt);
            await _db.SaveChangesAsync();
            return rt;
        }

        public async Task<RefreshToken?> ValidateAndGetIfNotRevokedAsync(string? token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            var rt = await _db.RefreshTokens.SingleOrDefaultAsync(t => t.Token == token);
            return rt != null && rt.RevokedAtUtc == null && rt.ExpiresAtUtc > DateTime.UtcNow ? rt : null;
        }

        public async Task<(bool ok, RefreshToken newRt, string err)> RotateAsync(string? token, string userId, string? clientId)
        {
            var old = await _db.RefreshTokens.SingleOrDefaultAsync(t => t.Token == token);
            if (old == null || old.UserId != userId || old.ClientId != clientId) return (false, null!, "invalid_grant");
            if (old.RevokedAtUtc != null) {
                // a used or revoked token came back: the whole session's tokens are no longer trusted
                if (old.SessionId != null) await RevokeAllForSidAsync(old.SessionId, "reuse");
                return (false, null!, "invalid_grant");
            }
            var now = DateTime.UtcNow;
            if (old.ExpiresAtUtc <= now || old.AbsoluteExpiresAtUtc <= now) return (false, null!, "invalid_grant");

            var rt = new RefreshToken {
                Token = NewToken(), UserId = old.UserId, UserName = old.UserName, ClientId = old.ClientId,
                SessionId = old.SessionId, Roles = old.Roles, Scopes = old.Scopes, AuthTimeUtc = old.AuthTimeUtc,
                CreatedAtUtc = now, AbsoluteExpiresAtUtc = old.AbsoluteExpiresAtUtc,
                ExpiresAtUtc = Min(now + RTOptions.SlidingLifetimeSec, old.AbsoluteExpiresAtUtc)
            };
            old.RevokedAtUtc = now;
            old.RevokedReason = "rotated";
            old.ReplacedByToken = rt.Token;
            _db.RefreshTokens.Add(rt);
            await _db.SaveChangesAsync();
            return (true, rt, string.Empty);
        }

        public Task RevokeAsync(string token) => Revoke(_db.RefreshTokens.Where(t => t.Token == token), "revoked");

        public Task RevokeAllForSidAsync(string sid, string reason) => Revoke(_db.RefreshTokens.Where(t => t.SessionId == sid), reason);

        public Task RevokeAllForUserClientAsync(string userId, string? clientId) =>
            Revoke(_db.RefreshTokens.Where(t => t.UserId == userId && t.ClientId == clientId), "user");

        private async Task Revoke(IQueryable<RefreshToken> tokens, string reason)
        {
            var now = DateTime.UtcNow;
            foreach (var rt in await tokens.Where(t => t.RevokedAtUtc == null).ToListAsync()) {
                rt.RevokedAtUtc = now;
                rt.RevokedReason = reason;
            }
            await _db.SaveChangesAsync();
        }

        private static DateTime Min(DateTime a, DateTime b) => a < b ? a : b;

        private static string NewToken() =>
            Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    /// <summary>When and what the refresh-token cleanup removes (configuration section RefreshTokenCleanupOptions).</summary>
    public class RefreshTokenCleanupOptions
    {
        [Required] public TimeSpan Interval { get; set; } = TimeSpan.FromHours(1);
        [Required] public TimeSpan KeepExpiredFor { get; set; } = TimeSpan.FromDays(1);
        [Required] public TimeSpan KeepRevokedFor { get; set; } = TimeSpan.FromDays(1);
    }

    /// <summary>Deletes refresh tokens that expired or were revoked longer ago than the options keep them.</summary>
    public class RefreshTokenCleanupService : BackgroundService
    {
        private readonly IServiceScopeFactory _scopes;
        private readonly RefreshTokenCleanupOptions _options;
        private readonly ILogger<RefreshTokenCleanupService> _logger;

        public RefreshTokenCleanupService(IServiceScopeFactory scopes, IOptions<RefreshTokenCleanupOptions> options, ILogger<RefreshTokenCleanupService> logger)
        {
            _scopes = scopes;
            _options = options.Value;
            _logger = logger;
        }

        public async Task<int> CleanupAsync(CancellationToken ct = default)
        {
            using var scope = _scopes.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<AldatorIdentityDbContext>();
            var now = DateTime.UtcNow;
            var expiredBefore = now - _options.KeepExpiredFor;
            var revokedBefore = now - _options.KeepRevokedFor;
            return await db.RefreshTokens
                .Where(t => t.ExpiresAtUtc < expiredBefore || (t.RevokedAtUtc != null && t.RevokedAtUtc < revokedBefore))
                .ExecuteDeleteAsync(ct);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested) {
                try {
                    var removed = await CleanupAsync(stoppingToken);
                    if (removed > 0) _logger.LogInformation("Removed {Count} expired or revoked refresh tokens.", removed);
                }
                catch (Exception ex) when (ex is not OperationCanceledException) {
                    _logger.LogWarning(ex, "Refresh token cleanup failed.");
                }
                try { await Task.Delay(_options.Interval, stoppingToken); }
                catch (OperationCanceledException) { break; }
            }
        }
    }
}

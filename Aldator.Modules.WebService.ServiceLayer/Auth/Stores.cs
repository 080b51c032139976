/*
 * In-memory stores for the identity provider's short-lived state: authorization codes with a
 * five-minute expiry, pending authorization requests in the memory cache under an "authreq:"
 * prefix, clients bound once from configuration, and sign-in sessions. Codes and sessions sit in
 * concurrent dictionaries. Expired codes are dropped when looked up, and expired sessions only
 * when removed. All of this state lives in the process, so a restart loses it.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

namespace Aldator.Modules.WebService.ServiceLayer.Auth
{
    public interface IAuthorizationCodeStore
    {
        void Save(string code, AuthorizationCode authorizationCode);
        AuthorizationCode? Get(string code);
        void Remove(string code);
    }

    /// <summary>Authorization codes in memory; a code is good for five minutes.</summary>
    public class AuthorizationCodeStore : IAuthorizationCodeStore
    {
        private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(5);
        private readonly ConcurrentDictionary<string, (AuthorizationCode Code, DateTime ExpiresAtUtc)> _codes = new();

        /// <summary>
        /// Saving an existing code overwrites it and restarts its five minutes.
        /// </summary>
        public void Save(string code, AuthorizationCode authorizationCode) =>
            _codes[code] = (authorizationCode, DateTime.UtcNow + Lifetime);

        /// <summary>
        /// A valid code stays in place, so one-time use depends on a separate Remove call. An
        /// expired code is removed and reported as absent.
        /// </summary>
        public AuthorizationCode? Get(string code)
        {
            if (code == null || !_codes.TryGetValue(code, out var entry)) return null;
            if (entry.ExpiresAtUtc > DateTime.UtcNow) return entry.Code;
            _codes.TryRemove(code, out _);
            return null;
        }

        public void Remove(string code) => _codes.TryRemove(code, out _);
    }

    public interface IAuthRequestStore
    {
        Task SaveAsBase64StringAsync(string state, string base64);
        Task<string?> GetAsBase64StringAsync(string state);
    }

    /// <summary>Pending authorization requests by their state, in the memory cache for ten minutes.</summary>
    public class AuthRequestStore : IAuthRequestStore
    {
        private readonly IMemoryCache _cache;
        public AuthRequestStore(IMemoryCache cache) { _cache = cache; }

        public Task SaveAsBase64StringAsync(string state, string base64)
        {
            // The ten minutes run from saving and are not extended by reads.
            _cache.Set("authreq:" + state, base64, TimeSpan.FromMinutes(10));
            return Task.CompletedTask;
        }

        public Task<string?> GetAsBase64StringAsync(string state) =>
            Task.FromResult(_cache.TryGetValue("authreq:" + state, out string? value) ? value : null);
    }

    public interface IIdentityClients
    {
        IdentityClient? Get(string clientId);
        IEnumerable<IdentityClient> GetAll();
    }

    /// <summary>The clients of configuration section IdentityClients.</summary>
    public class InMemoryClientStore : IIdentityClients
    {
        private readonly List<IdentityClient> _clients;
        public InMemoryClientStore(IConfiguration configuration)
        {
            // A missing section yields an empty list, so every Get returns null.
            _clients = configuration.GetSection("IdentityClients").Get<List<IdentityClient>>() ?? new List<IdentityClient>();
        }

        /// <summary>
        /// Client ids are matched case-sensitively, and with duplicate ids the first configured
        /// client wins.
        /// </summary>
        public IdentityClient? Get(string clientId) =>
            _clients.FirstOrDefault(c => string.Equals(c.ClientId, clientId, StringComparison.Ordinal));

        public IEnumerable<IdentityClient> GetAll() => _clients;
    }

    public interface IOpSessionStore
    {
        Task AddOrUpdateSessionAsync(string sid, string userId, DateTime authTime, TimeSpan lifetime, string? frontLogoutUri = null);
        Task<OpSession?> GetSessionAsync(string sid);
        Task RemoveSessionAsync(string sid);
        Task RevokeSessionsAsync(string userId);
    }

    /// <summary>Signed-in sessions in memory, server-wide.</summary>
    public class OpSessionStore : IOpSessionStore
    {
        private readonly ConcurrentDictionary<string, OpSession> _sessions = new();

        public Task AddOrUpdateSessionAsync(string sid, string userId, DateTime authTime, TimeSpan lifetime, string? frontLogoutUri = null)
        {
            // GetOrAdd may create the session; the lock then makes concurrent calls for one sid
            // apply their field updates one call at a time. A later call replaces the user and
            // times but adds to the front-channel logout URIs. With authTime T and an eight-hour
            // lifetime, the session expires at T+8h.
            var session = _sessions.GetOrAdd(sid, _ => new OpSession { SessionId = sid, UserId = userId });
            lock (session) {
                session.UserId = userId;
                session.AuthTimeUtc = authTime;
                session.ExpiresAtUtc = authTime + lifetime;
                if (!string.IsNullOrEmpty(frontLogoutUri)) session.FrontLogoutUris.Add(frontLogoutUri);
            }
            return Task.CompletedTask;
        }

        public Task<OpSession?> GetSessionAsync(string sid)
        {
            // An expired session reads as absent but stays in the dictionary until removed.
            if (_sessions.TryGetValue(sid, out var session) && session.ExpiresAtUtc > DateTime.UtcNow)
                return Task.FromResult<OpSession?>(session);
            return Task.FromResult<OpSession?>(null);
        }

        public Task RemoveSessionAsync(string sid)
        {
            _sessions.TryRemove(sid, out _);
            return Task.CompletedTask;
        }

        public Task RevokeSessionsAsync(string userId)
        {
            // The matches are copied to a list before removal, so the dictionary is not changed
            // while the query enumerates it.
            foreach (var pair in _sessions.Where(p => p.Value.UserId == userId).ToList())
                _sessions.TryRemove(pair.Key, out _);
            return Task.CompletedTask;
        }
    }
}

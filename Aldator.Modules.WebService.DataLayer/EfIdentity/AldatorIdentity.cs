/*
 * Defines the Entity Framework Core identity store: the standard ASP.NET Core Identity tables for
 * AldatorUser, plus two more tables for sessions and refresh tokens. OnModelCreating runs the base
 * Identity mapping first. It then gives each extra entity a string primary key, and gives refresh
 * tokens indexes for lookup by session and by user with client.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.DataLayer.EfIdentity
{
    /// <summary>A user of the built-in identity provider.</summary>
    public class AldatorUser : IdentityUser
    {
        /// <summary>
        /// Extra column on the Identity users table; it is false for any user created without
        /// setting it.
        /// </summary>
        public bool IsEnabled { get; set; }
    }

    /// <summary>A stored sign-in session of a user, keyed by the user's id.</summary>
    public class Session
    {
        public string Key { get; set; } = null!;
    }

    /// <summary>A refresh token issued by the built-in identity provider.</summary>
    public class RefreshToken
    {
        public string Token { get; set; } = null!;
        public string UserId { get; set; } = null!;
        public string? UserName { get; set; }
        public string? ClientId { get; set; }
        public string? SessionId { get; set; }
        public string[] Roles { get; set; } = Array.Empty<string>();
        public string[] Scopes { get; set; } = Array.Empty<string>();
        public DateTime AuthTimeUtc { get; set; }
        public DateTime CreatedAtUtc { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public DateTime AbsoluteExpiresAtUtc { get; set; }
        public DateTime? RevokedAtUtc { get; set; }
        public string? RevokedReason { get; set; }
        public string? ReplacedByToken { get; set; }
    }

    /// <summary>The identity database: users and roles, sessions and refresh tokens.</summary>
    public class AldatorIdentityDbContext : IdentityDbContext<AldatorUser>
    {
        public AldatorIdentityDbContext(DbContextOptions<AldatorIdentityDbContext> options) : base(options) { }

        /// <summary>
        /// Each access returns Set&lt;T&gt;() rather than a stored DbSet, which works because both
        /// entity types are configured in OnModelCreating.
        /// </summary>
        public DbSet<Session> Sessions => Set<Session>();
        public DbSet<RefreshToken> RefreshTokens => Set<RefreshToken>();

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // The base call must run first: it maps the Identity tables that the rest of this
            // model sits beside.
            base.OnModelCreating(builder);
            builder.Entity<Session>().HasKey(s => s.Key);
            builder.Entity<RefreshToken>(b => {
                // The token string itself is the primary key, so the same token can't be stored
                // twice.
                b.HasKey(t => t.Token);
                b.HasIndex(t => t.SessionId);
                // With UserId first, this index serves lookups by UserId alone as well as by
                // UserId with ClientId.
                b.HasIndex(t => new { t.UserId, t.ClientId });
            });
        }
    }
}

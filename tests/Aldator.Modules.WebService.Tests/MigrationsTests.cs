/*
 * Checks the migration sets for both providers against the data context and the identity context.
 * The SQLite tests apply the migrations to an in-memory database held open by one connection. They
 * write rows through one context and read them back through a second, so the data really comes
 * from the tables the migrations made. The SQL Server checks only count the migrations and compare
 * the model with the migrations assembly, and they query no database.
 */
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

public class MigrationsTests
{
    [Fact]
    public void Sqlite_migrations_create_the_schema_the_DataContext_uses()
    {
        // An in-memory SQLite database lasts only while this connection stays open, so both
        // contexts below share it by using the same connection object.
        using var conn = new SqliteConnection("Data Source=:memory:");
        conn.Open();
        var options = new DbContextOptionsBuilder<DataContext>()
            .UseSqlite(conn, b => b.MigrationsAssembly("SqliteMigrations")).Options;
        using (var ctx = new DataContext(options)) {
            // This is the number of migrations in the SQLite assembly; a new migration means
            // raising it here and in the SQL Server test.
            Assert.Equal(7, ctx.Database.GetMigrations().Count());
            ctx.Database.Migrate();   // throws on pending model changes
            Assert.Empty(ctx.Database.GetPendingMigrations());
            var org = new Organization { OrgName = "o", ExternalId = "x" };
            org.Deployments.Add(new Deployment { Name = "d", ExternalId = "y" });
            ctx.Organizations.Add(org);
            ctx.SaveChanges();
            // Single holds because the database is new. The deployment's key is known only after
            // the first SaveChanges, so the key and settings rows are saved in a second round.
            var dep = ctx.Deployments.Single();
            ctx.ApiKeys.Add(new ApiKey { DeploymentId = dep.DeploymentId, KeyValue = "k" });
            ctx.UiSettings.Add(new UiSettings { DeploymentId = dep.DeploymentId });
            ctx.SaveChanges();
        }
        // A fresh context tracks nothing, so the two includes must load the key and the settings
        // from the tables.
        using (var ctx = new DataContext(options)) {
            var dep = ctx.Deployments.Include(d => d.ApiKeys).Include(d => d.UiSettings).Single();
            Assert.Equal("k", dep.ApiKeys.Single().KeyValue);
            Assert.NotNull(dep.UiSettings);
        }
    }

    [Fact]
    public void SqlServer_migrations_match_the_DataContext_model()
    {
        var options = new DbContextOptionsBuilder<DataContext>()
            .UseSqlServer("Server=unused", b => b.MigrationsAssembly("SqlServerMigrations")).Options;
        using var ctx = new DataContext(options);
        Assert.Equal(7, ctx.Database.GetMigrations().Count());
        Assert.False(ctx.Database.HasPendingModelChanges());
    }

    [Fact]
    public void Identity_migrations_create_the_identity_schema_and_match_its_model()
    {
        using var conn = new SqliteConnection("Data Source=:memory:");
        conn.Open();
        using (var ctx = new AldatorIdentityDbContext(new DbContextOptionsBuilder<AldatorIdentityDbContext>()
            .UseSqlite(conn, b => b.MigrationsAssembly("IdentityService.SqliteMigrations")).Options)) {
            ctx.Database.Migrate();
            ctx.Sessions.Add(new Session { Key = "u1" });
            ctx.RefreshTokens.Add(new RefreshToken { Token = "t", UserId = "u1", Scopes = new[] { "api.read" } });
            ctx.SaveChanges();
            // AsNoTracking makes the token come back from the database, so the Scopes array is
            // read through its column mapping and not from the tracked instance.
            Assert.Equal("api.read", ctx.RefreshTokens.AsNoTracking().Single().Scopes.Single());
        }
        using var sql = new AldatorIdentityDbContext(new DbContextOptionsBuilder<AldatorIdentityDbContext>()
            .UseSqlServer("Server=unused", b => b.MigrationsAssembly("IdentityService.SqlServerMigrations")).Options);
        Assert.False(sql.Database.HasPendingModelChanges());
    }
}

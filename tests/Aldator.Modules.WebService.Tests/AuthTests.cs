/*
 * Tests the web service's own sign-in server and token handling through the shared fixture. This
 * covers password login, the authorization-code flow with PKCE, refresh-token rotation, revocation
 * and logout, the signing key published in discovery and JWKS, and the certificate check on the
 * JWT bearer backchannel. One test builds a SaaS-configured copy of the factory for the Swagger
 * page, and another checks the console fallback page. A second class checks that the hosted
 * cleanup service deletes stale refresh tokens from the identity database. The authorization-code
 * test relies on one client keeping its session cookie from login to logout, so its steps must run
 * in the order written.
 */
using System.Net;
using System.Net.Security;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.WebUtilities;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

[Collection("web service")]
public class AuthTests
{
    private readonly WebServiceFixture _ws;
    public AuthTests(WebServiceFixture ws) { _ws = ws; }

    [Fact]
    public async Task Password_login_gives_tokens_that_open_the_account_and_a_wrong_password_is_refused()
    {
        var (client, tokens) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        // SignIn returns a client that already carries the access token, plus the token response
        // whose type and refresh token are checked here.
        Assert.Equal("Bearer", tokens.GetProperty("token_type").GetString());
        Assert.False(string.IsNullOrEmpty(tokens.GetProperty("refresh_token").GetString()));
        var account = await client.GetFromJsonAsync<JsonElement>("/api/v1/Account");
        Assert.Equal(WebServiceFixture.Admin, account.GetProperty("name").GetString());
        Assert.Equal("Approved", account.GetProperty("status").GetString());

        var wrong = await _ws.Client().PostAsJsonAsync("/auth/loginpwd", new { Username = WebServiceFixture.Admin, Password = "not-it" });
        // A wrong password for a known user gives 401 with a message, whereas an unknown user name
        // gives 400.
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        Assert.Contains("Invalid username or password.", await wrong.Content.ReadAsStringAsync());
        var unknown = await _ws.Client().PostAsJsonAsync("/auth/loginpwd", new { Username = "nobody@x.net", Password = "x" });
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);

        var anonymous = await _ws.Client().GetAsync("/api/v1/Account");
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
    }

    [Fact]
    public async Task Authorization_code_flow_with_PKCE_then_refresh_revoke_and_logout()
    {
        var client = _ws.Client();
        // The verifier is 32 random bytes in base64url, 43 characters. The challenge is the
        // base64url SHA-256 of its ASCII text, matching code_challenge_method=S256.
        var verifier = WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32));
        var challenge = WebEncoders.Base64UrlEncode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        const string redirect = "https://localhost:7001/";
        // With no session yet, authorize answers with the login form, which posts to /auth/login.
        var form = await client.GetAsync("/auth/authorize?client_id=ACService&redirect_uri=" + Uri.EscapeDataString(redirect) +
            "&response_type=code&scope=openid%20api.read&state=st1&code_challenge=" + challenge + "&code_challenge_method=S256&nonce=n1");
        Assert.Equal(HttpStatusCode.OK, form.StatusCode);
        Assert.Contains("action=\"/auth/login\"", await form.Content.ReadAsStringAsync());

        // The same request without a code challenge is refused, so PKCE is required for this
        // client.
        var noPkce = await client.GetAsync("/auth/authorize?client_id=ACService&redirect_uri=" + Uri.EscapeDataString(redirect) + "&response_type=code&scope=openid&state=st0");
        Assert.Equal(HttpStatusCode.BadRequest, noPkce.StatusCode);

        // Logging in sets the session cookie on this client and redirects back with the code and
        // the state in the URL fragment.
        var login = await client.PostAsync("/auth/login", new FormUrlEncodedContent(new Dictionary<string, string> {
            ["Username"] = WebServiceFixture.Admin, ["Password"] = WebServiceFixture.AdminPassword, ["State"] = "st1", ["RedirectUri"] = redirect }));
        Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
        var location = login.Headers.Location!.ToString();
        Assert.StartsWith(redirect + "#code=", location);
        Assert.EndsWith("&state=st1", location);
        var code = location.Substring((redirect + "#code=").Length).Split('&')[0];
        var foreign = await client.GetAsync("/auth/authorize?client_id=ACService&redirect_uri=" + Uri.EscapeDataString("https://elsewhere.example/") +
            "&response_type=code&scope=openid&state=st3&code_challenge=" + challenge + "&code_challenge_method=S256&nonce=n3");
        Assert.Equal(HttpStatusCode.BadRequest, foreign.StatusCode);   // signed in, but the target is not the client's: no code

        // Builds the token request for the single code from the login, varying only the verifier.
        Dictionary<string, string> Exchange(string codeVerifier) => new() {
            ["grant_type"] = "authorization_code", ["client_id"] = "ACService", ["code"] = code,
            ["redirect_uri"] = redirect, ["code_verifier"] = codeVerifier };
        // A random verifier fails PKCE. The code survives this failure, since the right verifier
        // succeeds with it next.
        var bad = await client.PostAsync("/auth/token", new FormUrlEncodedContent(Exchange(WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32)))));
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.Contains("PKCE validation failed.", await bad.Content.ReadAsStringAsync());

        var token = await client.PostAsync("/auth/token", new FormUrlEncodedContent(Exchange(verifier)));
        Assert.Equal(HttpStatusCode.OK, token.StatusCode);
        var tokens = await token.Content.ReadFromJsonAsync<JsonElement>();
        // The id token is validated with the service's own IJwtService and carries the nonce from
        // the first authorize request.
        var principal = _ws.Factory.Services.GetRequiredService<IJwtService>()
            .ValidateIdToken(tokens.GetProperty("id_token").GetString()!);
        Assert.Equal("n1", principal.FindFirst("nonce")!.Value);
        // A second exchange of the same code is refused, so codes are single use.
        var reused = await client.PostAsync("/auth/token", new FormUrlEncodedContent(Exchange(verifier)));
        Assert.Equal(HttpStatusCode.BadRequest, reused.StatusCode);

        var refresh1 = tokens.GetProperty("refresh_token").GetString()!;
        // Refreshing rotates the token: a new refresh token comes back with an access token naming
        // the administrator, and the spent one is refused afterwards.
        var refreshed = await client.PostAsync("/auth/token", new FormUrlEncodedContent(new Dictionary<string, string> {
            ["grant_type"] = "refresh_token", ["refresh_token"] = refresh1 }));
        Assert.Equal(HttpStatusCode.OK, refreshed.StatusCode);
        var refreshedTokens = await refreshed.Content.ReadFromJsonAsync<JsonElement>();
        var refresh2 = refreshedTokens.GetProperty("refresh_token").GetString()!;
        Assert.Equal(WebServiceFixture.Admin, new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler()
            .ReadJwtToken(refreshedTokens.GetProperty("access_token").GetString()).Claims.Single(c => c.Type == "name").Value);
        Assert.NotEqual(refresh1, refresh2);
        var again = await client.PostAsync("/auth/token", new FormUrlEncodedContent(new Dictionary<string, string> {
            ["grant_type"] = "refresh_token", ["refresh_token"] = refresh1 }));
        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);

        // After revocation, the newest refresh token cannot be used either.
        var revoke = await client.PostAsync("/auth/revoke", new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = refresh2 }));
        Assert.Equal(HttpStatusCode.OK, revoke.StatusCode);
        var afterRevoke = await client.PostAsync("/auth/token", new FormUrlEncodedContent(new Dictionary<string, string> {
            ["grant_type"] = "refresh_token", ["refresh_token"] = refresh2 }));
        Assert.Equal(HttpStatusCode.BadRequest, afterRevoke.StatusCode);

        // Logout redirects to the given post-logout address.
        var logout = await client.GetAsync("/auth/logout?post_logout_redirect_uri=" + Uri.EscapeDataString(redirect));
        Assert.Equal(HttpStatusCode.Redirect, logout.StatusCode);
        Assert.Equal(redirect, logout.Headers.Location!.ToString());
        var formAgain = await client.GetAsync("/auth/authorize?client_id=ACService&redirect_uri=" + Uri.EscapeDataString(redirect) +
            "&response_type=code&scope=openid&state=st2&code_challenge=" + challenge + "&code_challenge_method=S256&nonce=n2");
        Assert.Equal(HttpStatusCode.OK, formAgain.StatusCode);   // the session cookie is gone: the form again, no code
    }

    [Fact]
    public void The_authority_metadata_is_fetched_over_a_trusted_certificate_only()
    {
        // Reads the named "Bearer" JWT options and the certificate callback on their backchannel
        // handler.
        var options = _ws.Factory.Services.GetRequiredService<IOptionsMonitor<JwtBearerOptions>>().Get("Bearer");
        var check = ((HttpClientHandler)options.BackchannelHttpHandler!).ServerCertificateCustomValidationCallback!;
        // Given the fixture's signing certificate with a chain error, the callback returns false.
        Assert.False(check(new HttpRequestMessage(), _ws.SigningCertificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
    }

    [Fact]
    public async Task The_SaaS_Swagger_page_links_to_the_sign_in()
    {
        // WithWebHostBuilder makes a separate factory with SaaS settings layered over the
        // fixture's own; the using disposes it after the test.
        using var saas = _ws.Factory.WithWebHostBuilder(builder => builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(
            new Dictionary<string, string?> { ["DeploymentType"] = "SaaS", ["Security:Authentication:Policy"] = "B2C_1_signin" })));
        var client = saas.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") });
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/swagger/v1/swagger.json")).StatusCode);
        // The Swagger page's sign-in link carries the client's base address as redirect_uri.
        Assert.Contains("&redirect_uri=https://localhost&", await client.GetStringAsync("/swagger/index.html"));
    }

    [Fact]
    public async Task The_console_page_is_served_for_paths_outside_the_API()
    {
        // A path outside the API returns the console's HTML page with 200 instead of 404.
        var page = await _ws.Client().GetAsync("/dashboard");
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        Assert.Contains("AldaTor Active Caching", await page.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Discovery_and_JWKS_describe_the_signing_key()
    {
        var client = _ws.Client();
        var discovery = await client.GetFromJsonAsync<JsonElement>("/auth/.well-known/openid-configuration");
        Assert.Equal("https://localhost/auth", discovery.GetProperty("issuer").GetString());
        Assert.Equal("https://localhost/auth/.well-known/jwks.json", discovery.GetProperty("jwks_uri").GetString());
        var jwks = await client.GetFromJsonAsync<JsonElement>("/auth/.well-known/jwks.json");
        var key = jwks.GetProperty("keys")[0];
        // The published n and x5t are compared with the fixture's signing certificate: n must be
        // the base64url RSA modulus, and x5t the base64url certificate hash.
        var rsa = _ws.SigningCertificate.GetRSAPublicKey()!.ExportParameters(false);
        Assert.Equal(WebEncoders.Base64UrlEncode(rsa.Modulus!), key.GetProperty("n").GetString());
        Assert.Equal(WebEncoders.Base64UrlEncode(_ws.SigningCertificate.GetCertHash()), key.GetProperty("x5t").GetString());
    }
}

[Collection("web service")]
public class RefreshTokenCleanupTests
{
    private readonly WebServiceFixture _ws;
    public RefreshTokenCleanupTests(WebServiceFixture ws) { _ws = ws; }

    [Fact]
    public async Task Cleanup_removes_tokens_expired_or_revoked_longer_ago_than_kept_and_leaves_live_ones()
    {
        // The identity DbContext is scoped, so it is resolved from a scope that lives for the
        // whole test.
        using var scope = _ws.Factory.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<Aldator.Modules.WebService.DataLayer.EfIdentity.AldatorIdentityDbContext>();
        var now = DateTime.UtcNow;
        // Every token uses UserId "cleanup", so the final query sees only these four in the shared
        // database. ExpiresAtUtc and AbsoluteExpiresAtUtc get the same value.
        Aldator.Modules.WebService.DataLayer.EfIdentity.RefreshToken Token(string t, DateTime expires, DateTime? revoked) =>
            new() { Token = t, UserId = "cleanup", ExpiresAtUtc = expires, AbsoluteExpiresAtUtc = expires, RevokedAtUtc = revoked };
        // One token expired three days ago, and one was revoked three days ago though valid until
        // tomorrow. One expired five minutes ago, and one is live for another hour.
        db.RefreshTokens.AddRange(Token("old-expired", now.AddDays(-3), null), Token("old-revoked", now.AddDays(1), now.AddDays(-3)),
            Token("just-expired", now.AddMinutes(-5), null), Token("live", now.AddHours(1), null));
        await db.SaveChangesAsync();

        // The cleanup service is picked out of the registered hosted services; Single also checks
        // that it is registered exactly once.
        var cleanup = scope.ServiceProvider.GetServices<Microsoft.Extensions.Hosting.IHostedService>().OfType<RefreshTokenCleanupService>().Single();
        // Two tokens are removed, the ones expired or revoked three days ago. So the kept period
        // lies between five minutes and three days, and the just-expired token stays.
        Assert.Equal(2, await cleanup.CleanupAsync());
        // Drops the entities tracked since the insert, so the query returns what the database
        // holds after cleanup.
        db.ChangeTracker.Clear();
        // Sorted so that the comparison does not depend on the database's row order.
        Assert.Equal(new[] { "just-expired", "live" }, db.RefreshTokens.Where(t => t.UserId == "cleanup").Select(t => t.Token).OrderBy(t => t).ToArray());
    }
}

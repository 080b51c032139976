/*
 * Tests sign-up of users who arrive with a token from an outside identity provider. Each request
 * carries a JWT made here and signed with the fixture's certificate. The test checks the created
 * account, the e-mail to the administrator, the organization role, and the refusal of a disabled
 * user.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

/// <summary>Users that an outside identity provider signs up arrive with "newUser" and "status" claims.</summary>
[Collection("web service")]
public class RegistrationTests
{
    private readonly WebServiceFixture _ws;
    public RegistrationTests(WebServiceFixture ws) { _ws = ws; }

    private HttpClient ClientWithToken(string user, string status)
    {
        // The issuer equals the fixture's ValidIssuer setting and the key is the private half of
        // the fixture's signing certificate, so the service can validate the token; it is valid
        // from now for five minutes.
        var token = new JwtSecurityToken("https://localhost/auth", "ACService",
            new[] { new Claim("sub", user), new Claim("emails", user), new Claim("name", "Erin"), new Claim("newUser", "true"), new Claim("status", status) },
            DateTime.UtcNow, DateTime.UtcNow.AddMinutes(5),
            new SigningCredentials(new RsaSecurityKey(_ws.SigningCertificate.GetRSAPrivateKey()), SecurityAlgorithms.RsaSha256));
        var client = _ws.Client();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", new JwtSecurityTokenHandler().WriteToken(token));
        return client;
    }

    [Fact]
    public async Task A_new_user_is_registered_into_the_on_premises_organization_and_the_administrator_is_told()
    {
        // Every test in the collection shares the SMTP server, so the count is taken as a baseline
        // rather than assumed to be zero.
        var before = _ws.Smtp.ReceivedEmailCount;
        var account = await ClientWithToken("erin@example.net", "enabled").GetFromJsonAsync<JsonElement>("/api/v1/Account");
        Assert.Equal("erin@example.net", account.GetProperty("name").GetString());
        Assert.Equal("Active", account.GetProperty("status").GetString());
        Assert.Equal(before + 1, _ws.Smtp.ReceivedEmailCount);
        Assert.Equal("Active Caching: New User Registration", _ws.Smtp.ReceivedEmail.Last().Subject);

        // The same user, asked for organizations, must hold the Administrator role in the first
        // organization returned.
        var orgs = await ClientWithToken("erin@example.net", "enabled").GetFromJsonAsync<JsonElement>("/api/v1/Organization");
        Assert.Equal("Administrator", orgs[0].GetProperty("membershipRole").GetString());

        // A token whose status claim is disabled must be refused with 403 instead of being
        // registered.
        var disabled = await ClientWithToken("frank@example.net", "disabled").GetAsync("/api/v1/Account");
        Assert.Equal(HttpStatusCode.Forbidden, disabled.StatusCode);
    }
}

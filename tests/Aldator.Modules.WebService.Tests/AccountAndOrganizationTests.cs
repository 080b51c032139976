/*
 * Tests the organization membership and account endpoints through the shared web service fixture.
 * Each test signs in as the seeded administrator or as users created during the test. Every test
 * uses its own user names, because the database is shared across the collection and outlives each
 * test. Members are made either through the members endpoint or directly through the identity
 * UserManager, and the two paths lead to different account results.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Aldator.Modules.WebService.DataLayer.EfIdentity;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

/// <summary>
/// Classes in the same xUnit collection share one WebServiceFixture and do not run in parallel with
/// each other.
/// </summary>
[Collection("web service")]
public class AccountAndOrganizationTests
{
    private readonly WebServiceFixture _ws;
    public AccountAndOrganizationTests(WebServiceFixture ws) { _ws = ws; }

    /// <summary>
    /// Creates only an identity sign-in, enabled and with a confirmed email, with no account or
    /// membership in the service. UserManager is a scoped service, hence the scope.
    /// </summary>
    private async Task AddIdentityUser(string name, string password)
    {
        using var scope = _ws.Factory.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<AldatorUser>>();
        Assert.True((await users.CreateAsync(new AldatorUser { UserName = name, Email = name, EmailConfirmed = true, IsEnabled = true }, password)).Succeeded);
    }

    [Fact]
    public async Task Members_are_added_listed_given_a_reset_code_changed_and_removed()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        // AdminDeployment yields the external id of the administrator's organization, which every
        // route below uses.
        var (org, _) = await _ws.AdminDeployment(admin);

        // Adding a member with a password creates a user who can sign in straight away with that
        // password.
        var added = await admin.PostAsJsonAsync($"/api/v1/Organization/{org}/members", new { UserId = "bob@example.net", Password = "Bob#Pass1" });
        Assert.Equal(HttpStatusCode.NoContent, added.StatusCode);
        var members = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}/members");
        Assert.Contains(members.EnumerateArray(), m => m.GetProperty("userName").GetString() == "bob@example.net");

        var (bob, _) = await _ws.SignIn("bob@example.net", "Bob#Pass1");
        Assert.Equal("Approved", (await bob.GetFromJsonAsync<JsonElement>("/api/v1/Account")).GetProperty("status").GetString());
        // An approved member who is not an administrator of the organization gets 401 when asking
        // for another member's details.
        Assert.Equal(HttpStatusCode.Unauthorized, (await bob.GetAsync($"/api/v1/Organization/{org}/members/{WebServiceFixture.Admin}")).StatusCode);

        var member = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}/members/bob@example.net");
        // The member details carry a reset code (rpCode), which an anonymous client exchanges for
        // a new password. The sign-in that follows proves the change.
        var reset = await _ws.Client().PostAsJsonAsync("/auth/resetpassword",
            new { UserId = "bob@example.net", Code = member.GetProperty("rpCode").GetString(), Password = "Bob#Pass2" });
        Assert.Equal(HttpStatusCode.OK, reset.StatusCode);
        await _ws.SignIn("bob@example.net", "Bob#Pass2");

        // Changing the role also sends the display name; the read-back then confirms the stored
        // role.
        var role = await admin.PutAsJsonAsync($"/api/v1/Organization/{org}/members/bob@example.net", new { DisplayName = "Bob", MembershipRole = "Administrator" });
        Assert.Equal(HttpStatusCode.NoContent, role.StatusCode);
        member = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}/members/bob@example.net");
        Assert.Equal("Administrator", member.GetProperty("membershipRole").GetString());

        // HttpClient.DeleteAsync cannot carry a body, so the list of user ids to remove goes in a
        // hand-built DELETE request.
        var remove = await admin.SendAsync(new HttpRequestMessage(HttpMethod.Delete, $"/api/v1/Organization/{org}/members") {
            Content = JsonContent.Create(new[] { "bob@example.net" }) });
        Assert.Equal(HttpStatusCode.NoContent, remove.StatusCode);
        var gone = await _ws.Client().PostAsJsonAsync("/auth/loginpwd", new { Username = "bob@example.net", Password = "Bob#Pass2" });
        // After removal the user cannot sign in. The status is 400, the same as for an unknown
        // user in AuthTests, not the 401 given for a wrong password.
        Assert.Equal(HttpStatusCode.BadRequest, gone.StatusCode);
    }

    [Fact]
    public async Task An_invitation_is_accepted_by_its_user_and_a_wrong_code_is_refused()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, _) = await _ws.AdminDeployment(admin);
        // Inviting takes a JSON array of user ids. The invited user's sign-in is created only
        // afterwards, yet the invitation still shows up on their account.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync($"/api/v1/Organization/{org}/members", new[] { "carol@example.net" })).StatusCode);
        await AddIdentityUser("carol@example.net", "Carol#Pass1");

        var (carol, _) = await _ws.SignIn("carol@example.net", "Carol#Pass1");
        var account = await carol.GetFromJsonAsync<JsonElement>("/api/v1/Account");
        var code = account.GetProperty("pendingOrgInvitations")[0].GetString();
        var wrong = await carol.PutAsJsonAsync("/api/v1/Account/invitations", new { InvitationCode = "no-such-code", Action = "Accept" });
        // An unknown code is refused with 400 before the real code is accepted with 202.
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        var accept = await carol.PutAsJsonAsync("/api/v1/Account/invitations", new { InvitationCode = code, Action = "Accept" });
        Assert.Equal(HttpStatusCode.Accepted, accept.StatusCode);

        var orgs = await carol.GetFromJsonAsync<JsonElement>("/api/v1/Organization");
        // The user then belongs to exactly one organization, the inviting one, marked Accepted.
        var membership = orgs.EnumerateArray().Single();
        Assert.Equal(org, membership.GetProperty("organizationExternalId").GetString());
        Assert.Equal("Accepted", membership.GetProperty("invitationStatus").GetString());
        var again = await carol.PutAsJsonAsync("/api/v1/Account/invitations", new { InvitationCode = code, Action = "Decline" });
        // An invitation that has already been accepted cannot be declined.
        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
    }

    [Fact]
    public async Task Change_password_takes_the_old_one_and_a_wrong_old_password_is_refused()
    {
        await AddIdentityUser("dan@example.net", "Dan#Pass1");
        var (dan, _) = await _ws.SignIn("dan@example.net", "Dan#Pass1");
        var wrong = await dan.PutAsJsonAsync("/api/v1/Account/changepassword", new { OldPassword = "nope", NewPassword = "Dan#Pass2" });
        // A wrong old password gives 400, while signing in with the old password after the change
        // gives 401.
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        var changed = await dan.PutAsJsonAsync("/api/v1/Account/changepassword", new { OldPassword = "Dan#Pass1", NewPassword = "Dan#Pass2" });
        Assert.Equal(HttpStatusCode.OK, changed.StatusCode);
        var old = await _ws.Client().PostAsJsonAsync("/auth/loginpwd", new { Username = "dan@example.net", Password = "Dan#Pass1" });
        Assert.Equal(HttpStatusCode.Unauthorized, old.StatusCode);
        await _ws.SignIn("dan@example.net", "Dan#Pass2");
        // dan has a sign-in but no account in the service, and the built-in provider makes none: 404
        Assert.Equal(HttpStatusCode.NotFound, (await dan.GetAsync("/api/v1/Account")).StatusCode);
    }

    [Fact]
    public async Task The_organization_is_shown_and_renamed_by_its_owner_and_a_second_one_is_refused()
    {
        var (admin, _) = await _ws.SignIn(WebServiceFixture.Admin, WebServiceFixture.AdminPassword);
        var (org, _) = await _ws.AdminDeployment(admin);
        // The new name is sent as a bare JSON string, hence the quotes inside the content.
        var rename = await admin.PutAsync($"/api/v1/Organization/{org}", new StringContent("\"Renamed Organization\"", Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.NoContent, rename.StatusCode);
        var details = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}");
        Assert.Equal("Renamed Organization", details.GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/v1/Organization/no-such-org")).StatusCode);
        var second = await admin.PostAsJsonAsync("/api/v1/Organization", new { OrganizationName = "Another" });
        // The administrator already owns an organization, so creating a second one is refused with
        // 400.
        Assert.Equal(HttpStatusCode.BadRequest, second.StatusCode);
        // The external keys are written and then read back from the same organization.
        var keys = await admin.PutAsJsonAsync($"/api/v1/Organization/{org}/externalApiKeys", new { EsriKey = "esri-1" });
        Assert.Equal(HttpStatusCode.NoContent, keys.StatusCode);
        Assert.Equal("esri-1", (await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}/externalApiKeys")).GetProperty("esriKey").GetString());
    }
}

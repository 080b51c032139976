/*
 * Hosts the web service on ASP.NET Core's test server for the whole "web service" collection. The
 * run gets its own SQLite files, signing certificate, SMTP server, grid server and LLM chat
 * server. The constructor writes the certificate first, because the in-memory settings point the
 * service at that file. It then starts the host, seeds the on-premises administrator and requires
 * the store check to report Loaded before any test runs. Dispose stops the host before the servers
 * it talks to, then removes the folder.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Aldator.Modules.WebService.Api;
using Aldator.Modules.WebService.ServiceLayer.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Aldator.Modules.WebService.Tests;

/// <summary>
/// The web service (Aldator.Modules.WebService.Api) on ASP.NET Core's test host with SQLite databases in a temporary folder, a signing
/// certificate made for the run, and the grid stand-in. Requests arrive as on the AC console's port.
/// </summary>
public sealed class WebServiceFixture : IDisposable
{
    public const string Admin = "admin@localhost.net";
    public const string AdminPassword = "Admin#Pass1";
    public readonly StateServer.Server Grid = StateServer.Server.Start(0);
    public readonly netDumbster.smtp.SimpleSmtpServer Smtp = 
        netDumbster.smtp.Configuration.Configure().WithAddress(System.Net.IPAddress.Loopback).WithRandomPort().Build();
    public readonly LlmChat.Server Llm = LlmChat.Server.Start(0);
    public readonly string Folder = Directory.CreateTempSubdirectory("websvc").FullName;
    public readonly WebApplicationFactory<Program> Factory;
    public readonly X509Certificate2 SigningCertificate;

    public WebServiceFixture()
    {
        using (var rsa = RSA.Create(2048)) {
            var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // The certificate is valid from a day ago, so a clock slightly behind cannot make it
            // not yet valid, until ten days ahead; the PFX password must match the Password
            // setting below.
            SigningCertificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(10));
            File.WriteAllBytes(Path.Combine(Folder, "signing.pfx"), SigningCertificate.Export(X509ContentType.Pfx, "pw"));
        }
        // The grid port and the SMTP port used here come from the servers started in the field
        // initializers, which run before this constructor body.
        var settings = new Dictionary<string, string?> {
            ["DatabaseType"] = "sqlite",
            ["DeploymentType"] = "OnPrem",
            ["ConnectionStrings:sqlite"] = $"Data Source={Path.Combine(Folder, "ws.db")}",
            ["ConnectionStrings:IdentityDBConnection"] = $"Data Source={Path.Combine(Folder, "identity.db")}",
            ["Security:Authentication:SigningCertificate:Path"] = Path.Combine(Folder, "signing.pfx"),
            ["Security:Authentication:SigningCertificate:Password"] = "pw",
            ["Security:Authentication:ValidIssuer"] = "https://localhost/auth",
            ["Security:Authentication:OnPremAdminPassword"] = AdminPassword,
            ["Security:Authentication:DefaultAldatorConnectionString"] = $"bootstrapGateways=127.0.0.1:{Grid.Port}",
            ["EmailNotifier:SmtpHost"] = "127.0.0.1",
            ["EmailNotifier:SmtpPort"] = Smtp.Configuration.Port.ToString(),
            ["EmailNotifier:From"] = "webservice@localhost.net",
            ["EmailNotifier:To"] = Admin,
            ["AiAssistant:ChatCompletionsUrl"] = Llm.Url,
        };
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => {
            builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(settings));
            builder.ConfigureServices(services => services.AddTransient<IStartupFilter, AcPortFilter>());
        });
        // Reading Server builds and starts the host, so the seeding and the service lookups below
        // see the configured app.
        _ = Factory.Server;
        Program.SeedOnPremAdmin(Factory.Services);
        var checker = Factory.Services.GetRequiredService<Aldator.Modules.WebService.ServiceLayer.StoreChecker.IStoreCheckerService>();
        // This blocks on the check; unless the store loads, the fixture fails to build and every
        // test in the collection fails with it.
        Assert.Equal(Aldator.Modules.WebService.ServiceLayer.StoreChecker.StoreStatusResult.Loaded, checker.CheckAsync().Result);
    }

    /// <summary>
    /// Redirects come back to the test as 3xx responses instead of being followed.
    /// </summary>
    public HttpClient Client() =>
        Factory.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost"), AllowAutoRedirect = false });

    /// <summary>A client signed in with the password login; its cookie and bearer token are set.</summary>
    public async Task<(HttpClient Client, JsonElement Tokens)> SignIn(string user, string password)
    {
        var client = Client();
        var response = await client.PostAsJsonAsync("/auth/loginpwd", new { Username = user, Password = password });
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        var tokens = await response.Content.ReadFromJsonAsync<JsonElement>();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokens.GetProperty("access_token").GetString());
        return (client, tokens);
    }

    public async Task<(string Org, string Deployment)> AdminDeployment(HttpClient admin)
    {
        // Takes the first organization and its first deployment; First throws if the signed-in
        // user has neither.
        var orgs = await admin.GetFromJsonAsync<JsonElement>("/api/v1/Organization");
        var org = orgs.EnumerateArray().First().GetProperty("organizationExternalId").GetString()!;
        var deployments = await admin.GetFromJsonAsync<JsonElement>($"/api/v1/Organization/{org}/Deployments");
        return (org, deployments.EnumerateArray().First().GetProperty("externalId").GetString()!);
    }

    public void Dispose()
    {
        // The host is disposed first, so nothing in it still uses the grid, SMTP or LLM servers
        // when they close.
        Factory.Dispose();
        Grid.Dispose();
        Smtp.Dispose();
        Llm.Dispose();
        // Only an IOException from the delete is ignored; any other exception still propagates out
        // of Dispose.
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }

    /// <summary>The test host has no sockets: requests are given the AC console's port, as Kestrel would.</summary>
    private sealed class AcPortFilter : IStartupFilter
    {
        /// <summary>
        /// The middleware is added before next(app), so it runs ahead of the rest of the pipeline
        /// and every later component sees the AC console's port.
        /// </summary>
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app => {
            app.Use((context, nextMiddleware) => {
                context.Connection.LocalPort = AppSSLPorts.ACPort;
                return nextMiddleware(context);
            });
            next(app);
        };
    }
}

/// <summary>
/// Every test class marked with this collection shares one WebServiceFixture, created before the
/// first of them and disposed after the last; xUnit does not run those classes in parallel with
/// each other.
/// </summary>
[CollectionDefinition("web service")]
public class WebServiceCollection : ICollectionFixture<WebServiceFixture> { }

// Stand-in for the Azure AD (Entra ID) sign-in service (login.microsoftonline.com), which can't be had
// here: a small HTTPS server on 127.0.0.1 that answers the instance discovery and OpenID metadata of a
// tenant and hands a bearer token to any application that asks with its client id and secret
// (client credentials). It checks nothing else: sign-in is not rebuilt. Its self-signed certificate is
// written as PEM for the clients to trust.
// Usage: AzureAd <port> <cert.pem>
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace AzureAd;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 5444;
        var certPath = args.Length > 1 ? args[1] : "azuread.pem";
        var (app, cert) = Start(port);
        File.WriteAllText(certPath, cert.ExportCertificatePem());
        Console.WriteLine($"Azure AD stand-in listening on https://127.0.0.1:{port}/");
        app.WaitForShutdown();
    }

    /// <summary>Starts the service on a loopback port (0: any free one) with a new self-signed certificate.</summary>
    public static (WebApplication App, X509Certificate2 Certificate) Start(int port)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddIpAddress(IPAddress.Loopback);
        san.AddDnsName("localhost");
        request.CertificateExtensions.Add(san.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        var cert = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);

        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, o => o.UseHttps(cert)));
        var app = builder.Build();
        app.Run(HandleAsync);
        app.Start();
        return (app, cert);
    }

    private static async Task HandleAsync(HttpContext context)
    {
        var request = context.Request;
        string host = request.Host.ToString();
        string path = request.Path.Value ?? "/";
        string[] segments = path.Trim('/').Split('/');
        object? answer = null;

        if (path.EndsWith("/discovery/instance", StringComparison.OrdinalIgnoreCase))
        {
            answer = new Dictionary<string, object>
            {
                ["tenant_discovery_endpoint"] = $"https://{host}/common/v2.0/.well-known/openid-configuration",
                ["api-version"] = "1.1",
                ["metadata"] = new[] { new Dictionary<string, object> { ["preferred_network"] = host, ["preferred_cache"] = host, ["aliases"] = new[] { host } } }
            };
        }
        else if (path.EndsWith("/.well-known/openid-configuration", StringComparison.OrdinalIgnoreCase))
        {
            string tenant = segments[0];
            answer = new Dictionary<string, object>
            {
                ["issuer"] = $"https://{host}/{tenant}/v2.0",
                ["authorization_endpoint"] = $"https://{host}/{tenant}/oauth2/v2.0/authorize",
                ["token_endpoint"] = $"https://{host}/{tenant}/oauth2/v2.0/token",
            };
        }
        else if (path.EndsWith("/oauth2/v2.0/token", StringComparison.OrdinalIgnoreCase) && HttpMethods.IsPost(request.Method))
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
            {
                context.Response.StatusCode = 400;
                answer = new Dictionary<string, object> { ["error"] = "invalid_request", ["error_description"] = "A client id and secret are needed (client credentials)." };
            }
            else
            {
                answer = new Dictionary<string, object>
                {
                    ["token_type"] = "Bearer", ["expires_in"] = 3600, ["ext_expires_in"] = 3600,
                    ["access_token"] = $"{segments[0]}.{form["client_id"]}.{Guid.NewGuid():N}"
                };
            }
        }

        if (answer == null)
        {
            context.Response.StatusCode = 404;
            return;
        }
        context.Response.ContentType = "application/json";
        await context.Response.WriteAsync(JsonSerializer.Serialize(answer));
    }
}

// Stand-in for Azure Resource Manager (management.azure.com), which can't be had here: a small HTTPS
// server on 127.0.0.1 that keeps the resources it is asked to create (resource groups, networks,
// security groups, scale sets and their instances, deployments), lists and deletes them, runs the
// scale-set actions (restart, extension rolling upgrade, cancel) and deploys a template's resources
// (parameters(), concat(), string(), resourceGroup() expressions). It answers one subscription and a small catalogue of
// locations and VM sizes. Sign-in (Entra ID) is not rebuilt: it answers any tenant's discovery documents
// and hands any client a token. Its self-signed certificate is written as PEM for the clients to trust.
// Usage: AzureArm <port> <cert.pem> [artifacts folder, served under /artifacts/]
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace AzureArm
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5443;
            var certPath = args.Length > 1 ? args[1] : "azurearm.pem";
            var artifacts = args.Length > 2 ? args[2] : null;

            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddIpAddress(IPAddress.Loopback);
            san.AddDnsName("localhost");
            request.CertificateExtensions.Add(san.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            var cert = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
            File.WriteAllText(certPath, cert.ExportCertificatePem());

            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, o => o.UseHttps(cert)));
            var app = builder.Build();
            var arm = new ArmStore(artifacts);
            app.Run(arm.HandleAsync);
            app.Start();
            Console.WriteLine($"ARM stand-in listening on https://127.0.0.1:{port}/");
            app.WaitForShutdown();
        }
    }
}

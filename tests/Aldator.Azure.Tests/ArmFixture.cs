using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Aldator.Azure;

namespace Aldator.Azure.Tests
{
    // Starts the ARM stand-in (stubs/AzureArm) on a free loopback port, trusts its certificate and
    // points the Azure settings at it. Also linked into SydavanAzureAdapter.Tests.
    public sealed class ArmFixture : IDisposable
    {
        public const string Subscription = "00000000-0000-0000-0000-000000000001";
        private readonly Process process;

        public ArmFixture()
        {
            var root = Path.GetDirectoryName(typeof(ArmFixture).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "Aldator.slnx"))) root = Path.GetDirectoryName(root);
            // Binding to port 0 makes the OS choose a free port. The listener is stopped so the
            // child process can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var pem = PemPath = Path.Combine(Path.GetTempPath(), $"azurearm-{port}.pem");
            process = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(root, "stubs/AzureArm/bin/Debug/net10.0/AzureArm.dll")}\" {port} \"{pem}\" \"{Path.Combine(root, "stubs/AzureStoreTemplate")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // This blocks until the child writes a line, so the PEM file is read only after that.
            // The line's text is ignored.
            process.StandardOutput.ReadLine();
            var pemText = File.ReadAllText(pem);
            // This strips the PEM armour and decodes the base64 body. FromBase64String skips the
            // line breaks inside it.
            var certificate = new X509Certificate2(Convert.FromBase64String(
                pemText.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Trim()));
            // The callback applies to every WebClient and HttpWebRequest in the process. It
            // accepts only the certificate whose SHA-1 hex hash equals this one's thumbprint.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) =>
                cert != null && cert.GetCertHashString() == certificate.Thumbprint;
            Endpoint = $"https://127.0.0.1:{port}/";
            Environment.SetEnvironmentVariable(ArmClientHandler.ArmEndpointSetting, Endpoint);
            Environment.SetEnvironmentVariable("ALDATOR_AZURE_UPGRADE_SCRIPT_URL", Endpoint + "artifacts/ConfigureScaleSetInstance.ps1");
        }

        public string Endpoint { get; }

        public string PemPath { get; }

        /// <summary>
        /// A fixed token valid for one hour against the fixture's subscription.
        /// </summary>
        public ArmClientHandler Handler() => new ArmClientHandler("token", DateTimeOffset.UtcNow.AddHours(1), Subscription);

        public string Get(string path)
        {
            using (var web = new WebClient())
            {
                return web.DownloadString(Endpoint + path.TrimStart('/'));
            }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, so that
            // case is ignored.
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}

/*
 * Finds the repository root, launches the GoogleApis service as a dotnet child process on a free
 * loopback port, and waits for its first output line. It then points the token, storage, secret
 * manager and deployment URLs at that port through environment variables, and it also creates
 * throwaway service account credentials.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Aldator.GoogleCloud;

namespace Aldator.GoogleCloud.Tests
{
    // Starts the Google APIs stand-in (stubs/GoogleApis) on a free loopback port and points the settings at it.
    public sealed class GoogleApisFixture : IDisposable
    {
        private readonly Process process;

        public GoogleApisFixture()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Aldator.slnx"))) root = Path.GetDirectoryName(root);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(root, "stubs/GoogleApis/bin/Debug/net10.0/GoogleApis.dll")}\" {port} \"{Path.Combine(root, "stubs/GoogleDeploymentFiles")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Reading one line blocks until the service prints its first output, which is taken as
            // the sign that it is listening.
            process.StandardOutput.ReadLine();
            var url = $"http://127.0.0.1:{port}";
            Environment.SetEnvironmentVariable("ALDATOR_GCP_TOKEN_URL", url + "/token");
            Environment.SetEnvironmentVariable("GOOGLE_STORAGE_URL", url + "/storage/v1/");
            Environment.SetEnvironmentVariable("ALDATOR_GCP_SECRETMANAGER_URL", url);
            Environment.SetEnvironmentVariable("ALDATOR_GCP_DEPLOYMENTS_URL", url + "/files/googleCloud");
        }

        public static GoogleServiceAccountCredentials Credentials(string project)
        {
            // Each call creates a new 2048-bit RSA key and exports it as PKCS#8 PEM, with the
            // client email built from the project id.
            using var key = RSA.Create(2048);
            return new GoogleServiceAccountCredentials
            {
                Type = "service_account",
                ProjectId = project,
                ClientEmail = $"console@{project}.iam.gserviceaccount.com",
                PrivateKey = key.ExportPkcs8PrivateKeyPem(),
            };
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException if the process has already exited; that case
            // is ignored.
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace AwsEc2.Tests
{
    // Starts moto_server on a free loopback port, points the AWS SDK (and the CloudFormation stand-in)
    // at it through AWS_ENDPOINT_URL, and puts the store template into its S3.
    public sealed class MotoFixture : IDisposable
    {
        private readonly Process process;

        public MotoFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("moto_server", $"-H 127.0.0.1 -p {Port}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Endpoint = $"http://127.0.0.1:{Port}";
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", Endpoint);
            using var http = new HttpClient();
            for (var i = 0; ; i++)
            {
                try
                {
                    http.PutAsync($"{Endpoint}/templates", new StringContent("")).Result.EnsureSuccessStatusCode();
                    break;
                }
                catch when (i < 100)
                {
                    Thread.Sleep(200);
                }
            }
            var template = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store.yaml"));
            http.PutAsync($"{Endpoint}/templates/store.yaml", new StringContent(template)).Result.EnsureSuccessStatusCode();
            TemplateUrl = $"http://localhost:{Port}/templates/store.yaml";
        }

        public int Port { get; }

        public string Endpoint { get; }

        public string TemplateUrl { get; }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}

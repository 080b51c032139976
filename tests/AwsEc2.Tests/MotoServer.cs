/*
 * Finds a free loopback port, starts moto_server on it with its output drained, and blocks until
 * the server answers or about thirty seconds have passed.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace AwsEc2.Tests
{
    // Starts moto_server (the AWS stand-in) on a free loopback port and waits until it answers.
    // Shared by the AWS test projects (linked).
    public sealed class MotoServer : IDisposable
    {
        private readonly Process process;

        public MotoServer()
        {
            // Port 0 asks the operating system for a free port; the listener stops at once so
            // moto_server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("moto_server", $"-H 127.0.0.1 -p {Port}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            })!;
            // Redirected output is read and discarded so the child process never blocks on a full
            // pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Endpoint = $"http://127.0.0.1:{Port}";
            using (var http = new HttpClient())
            {
                // The filter catches failures for i = 0 to 149, each followed by a 200 ms sleep,
                // about 30 s in all; a failure at i = 150 escapes the constructor.
                for (var i = 0; ; i++)
                {
                    try
                    {
                        http.GetAsync(Endpoint + "/moto-api/").Result.EnsureSuccessStatusCode();
                        break;
                    }
                    catch when (i < 150)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        public int Port { get; }

        public string Endpoint { get; }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited; that case
            // is ignored.
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}

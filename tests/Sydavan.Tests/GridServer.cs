/*
 * Starts one StateServer process for the whole test run and publishes its address in environment
 * variables for clients created afterwards. EnsureStarted reads a Lazy value, so the first caller
 * runs Start and every later caller reuses the same process. Start walks up from the test
 * assembly's folder to the one holding Aldator.slnx and runs the built StateServer.dll. It then
 * waits for the server's first output line and takes the address from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sydavan.Tests
{
    /// <summary>
    /// Starts one StateServer stand-in for the test run on a free port of 127.0.0.1, and points the
    /// managed client (SYDAVAN_SERVER) and the native management library (SVCCLI_SERVER_PORT) at it.
    /// </summary>
    internal static class GridServer
    {
        /// <summary>
        /// The Lazy uses its default thread-safe mode, so tests that start in parallel still launch
        /// only one server.
        /// </summary>
        private static readonly Lazy<Process> s_server = new Lazy<Process>(Start);

        public static void EnsureStarted()
        {
            // Reading Value is what runs Start; the local variable is not used afterwards.
            var p = s_server.Value;
        }

        private static Process Start()
        {
            string dir = Path.GetDirectoryName(typeof(GridServer).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "Aldator.slnx"))) dir = Path.GetDirectoryName(dir);
            string dll = Path.Combine(dir, "stubs/StateServer/bin/Debug/net10.0/StateServer.dll");
            var p = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Kill may throw if the server has already exited, so that exception is swallowed at
            // shutdown.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { p.Kill(); } catch (Exception) { } };
            string first = null;
            var started = new ManualResetEventSlim();
            p.OutputDataReceived += (s, e) =>
            {
                // Only the first non-null line is kept; a null Data value marks the end of the
                // stream.
                if (first != null || e.Data == null) return;
                first = e.Data;
                started.Set();
            };
            p.BeginOutputReadLine();
            if (!started.Wait(TimeSpan.FromSeconds(30))) throw new InvalidOperationException("The StateServer did not start.");
            string address = first.Substring(first.LastIndexOf(' ') + 1);
            Environment.SetEnvironmentVariable("SYDAVAN_SERVER", address);
            Environment.SetEnvironmentVariable("SVCCLI_SERVER_PORT", address.Substring(address.LastIndexOf(':') + 1));
            return p;
        }
    }
}

/*
 * Starts the grid server as a child dotnet process and gives a connection string for it. The
 * constructor walks up from the test assembly's folder to the one holding Aldator.slnx and runs
 * StateServer.dll with the argument 0. It reads the port from the text after the last colon of the
 * server's first output line. Dispose kills the process and releases it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Aldator.Browser.Tests
{
    /// <summary>The grid stand-in (stubs/StateServer, net10) run as a process on a free loopback port.</summary>
    public sealed class GridServer : IDisposable
    {
        readonly Process _process;
        public int Port { get; }
        public string ConnectionString => "bootstrapGateways=127.0.0.1:" + Port;

        public GridServer()
        {
            string dir = Path.GetDirectoryName(typeof(GridServer).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "Aldator.slnx"))) dir = Path.GetDirectoryName(dir);
            string dll = Path.Combine(dir, "stubs", "StateServer", "bin", "Debug", "net10.0", "StateServer.dll");
            var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true };
            _process = Process.Start(psi);
            // Blocks until the server writes its first line. Null means its output ended before
            // that.
            string line = _process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("StateServer did not start");
            Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited. That case
            // is ignored.
            try { _process.Kill(); } catch (InvalidOperationException) { }
            _process.Dispose();
        }
    }
}

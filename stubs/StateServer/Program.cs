// Stand-in for the in-memory data grid server: a console program on 127.0.0.1.
// Usage: dotnet StateServer.dll [port (default 721; 0 = any free port)] [--bootstrapper path/IgBootstrapper.dll]
using System;
using System.IO;
using System.Threading;

namespace StateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = GridWire.Wire.DefaultPort;
            string bootstrapper = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--bootstrapper" && i + 1 < args.Length) bootstrapper = args[++i];
                else if (!int.TryParse(args[i], out port) || port < 0 || port > 65535)
                {
                    Console.Error.WriteLine("Usage: StateServer [port] [--bootstrapper path/IgBootstrapper.dll]");
                    return 2;
                }
            }
            bootstrapper ??= Path.Combine(AppContext.BaseDirectory, "IgBootstrapper.dll");

            using var server = Server.Start(port, bootstrapper);
            // The first line tells a test or script which port was bound.
            Console.WriteLine($"StateServer listening on 127.0.0.1:{server.Port}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
            return 0;
        }
    }
}

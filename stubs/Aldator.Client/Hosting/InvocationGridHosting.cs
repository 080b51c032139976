// Stand-in for the data grid's invocation-grid worker hosting: the hosted service that joins a worker
// program to its invocation grid, the startup hook it calls, the grid's signals, and the debug helper
// that attaches a worker started by hand.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using GridWire;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Aldator.InvocationGrid.Hosting
{
    /// <summary>The worker program's own setup, run once the worker has joined its invocation grid.</summary>
    public interface IInvocationGridStartup
    {
        void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName);
    }

    public sealed class RunSimulationEventArgs : EventArgs
    {
        public uint SimulationFlags { get; }
        public ulong SimulationTime { get; }
        public uint SimulationIterationSizeMS { get; }

        public RunSimulationEventArgs(uint simulationFlags, ulong simulationTime, uint simulationIterationSizeMS)
        {
            SimulationFlags = simulationFlags;
            SimulationTime = simulationTime;
            SimulationIterationSizeMS = simulationIterationSizeMS;
        }
    }

    /// <summary>Signals the grid sends to the workers of this process's invocation grid.</summary>
    public static class InvocationGridSignals
    {
        public static event EventHandler<RunSimulationEventArgs> RunSimulation;
        public static event EventHandler RekeySimulation;
        public static event EventHandler StartRecording;
        public static event EventHandler StopRecording;

        /// <summary>Raises the named signal; a RunSimulation payload is "flags time iterationMs".</summary>
        internal static void Raise(string name, string payload)
        {
            switch (name)
            {
                case nameof(RunSimulation):
                    string[] p = payload.Split(' ');
                    RunSimulation?.Invoke(null, new RunSimulationEventArgs(uint.Parse(p[0], CultureInfo.InvariantCulture),
                        ulong.Parse(p[1], CultureInfo.InvariantCulture), uint.Parse(p[2], CultureInfo.InvariantCulture)));
                    break;
                case nameof(RekeySimulation): RekeySimulation?.Invoke(null, EventArgs.Empty); break;
                case nameof(StartRecording): StartRecording?.Invoke(null, EventArgs.Empty); break;
                case nameof(StopRecording): StopRecording?.Invoke(null, EventArgs.Empty); break;
                default: throw new NotSupportedException("Unknown invocation grid signal " + name);
            }
        }
    }

    /// <summary>
    /// Joins the worker program to the invocation grid that started it (SYDAVAN_IG_ID, set by the IG
    /// bootstrapper, or the attach of <see cref="DebugHelper"/>) and runs the program's startup.
    /// </summary>
    public sealed class InvocationGridService : IHostedService
    {
        readonly GridConnection _conn;
        readonly IInvocationGridStartup _startup;
        readonly ILogger _logger;

        public InvocationGridService(GridConnection gridConnection, IInvocationGridStartup startup, ILogger<InvocationGridService> logger)
        {
            _conn = gridConnection;
            _startup = startup;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            string envId = Environment.GetEnvironmentVariable("SYDAVAN_IG_ID");
            uint igId;
            if (!string.IsNullOrEmpty(envId)) igId = uint.Parse(envId, CultureInfo.InvariantCulture);
            else if (DebugHelper.Attached != null) igId = await DebugHelper.Attached.Task.ConfigureAwait(false);
            else throw new InvalidOperationException("This worker was not started by an invocation grid (SYDAVAN_IG_ID is not set).");

            var ig = InvocationGridManager.RetrieveInvocationGridObject(_conn, igId);
            _conn.Events.Subscribe("SIGNAL", igId, null, a =>
            {
                InvocationGridSignals.Raise(Wire.Text(a[0]), Wire.Text(a[1]));
                return Task.FromResult(new[] { "OK" });
            });
            _logger.LogInformation("Starting invocation grid worker '{IgName}' ({IgId}).", ig.Name, igId);
            _startup.Configure(_conn, _logger, ig.StartupParameters, ig.Name);
            _conn.Call("IG_JOIN", igId.ToString(), System.Diagnostics.Process.GetCurrentProcess().Id.ToString(), _conn.Events.ListenerId);
        }

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

    /// <summary>Runs a worker started by hand (a debugger) as an invocation grid's attached worker.</summary>
    public static class DebugHelper
    {
        internal static TaskCompletionSource<uint> Attached;

        /// <summary>
        /// Deploys the invocation grid as AttachRunningWorker on <paramref name="port"/> and waits there for
        /// the IG bootstrapper's attach (length 1, IG id, server port; big-endian), which lets
        /// <see cref="InvocationGridService"/> join the grid.
        /// </summary>
        public static void StartIG(string igName, byte[] startupParam, int port, string connectionString)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Attached = new TaskCompletionSource<uint>(TaskCreationOptions.RunContinuationsAsynchronously);
            Task.Run(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        byte[] buf = new byte[10];
                        for (int read = 0; read < buf.Length;)
                        {
                            int n = stream.Read(buf, read, buf.Length - read);
                            if (n == 0) throw new System.IO.IOException("The attach connection closed early.");
                            read += n;
                        }
                        uint igId = (uint)(buf[4] << 24 | buf[5] << 16 | buf[6] << 8 | buf[7]);
                        int serverPort = buf[8] << 8 | buf[9];
                        Environment.SetEnvironmentVariable("SYDAVAN_IG_ID", igId.ToString(CultureInfo.InvariantCulture));
                        Environment.SetEnvironmentVariable("SYDAVAN_SERVER_PORT", serverPort.ToString(CultureInfo.InvariantCulture));
                        Attached.TrySetResult(igId);
                    }
                }
                catch (Exception e) { Attached.TrySetException(e); }
                finally { listener.Stop(); }
            });

            var conn = GridConnection.Connect(connectionString);
            conn.Call("IG_DEPLOY", igName.ToInvocationGridId().ToString(), Wire.B64(igName),
                ((int)IgDeploymentType.AttachRunningWorker).ToString(), Wire.B64(port.ToString(CultureInfo.InvariantCulture)),
                "-", "-", Wire.B64(startupParam), "-", "0");
        }
    }
}

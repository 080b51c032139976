// Stand-in for the data grid client SDK's connection: parses the connection string, keeps a pool of
// request connections and one event channel to the StateServer stand-in (stubs/StateServer).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using GridWire;
using Microsoft.Extensions.Logging;

namespace Aldator.Client
{
    /// <summary>
    /// Connect reads the last "bootstrapGateways" entry of the connection string, takes only its
    /// first gateway and any port after the last colon, lets a numeric SYDAVAN_SERVER_PORT switch
    /// to that loopback port, and sends PING before returning. Call and CallAsync borrow a pooled
    /// socket or open one, retry once on a new socket when a pooled one throws IOException, and put
    /// the socket back in the pool. An ERR reply becomes AldatorException, and any other failure
    /// disposes the socket and becomes AldatorServiceUnavailableException. The event channel is
    /// created once, on first use, under a lock.
    /// </summary>
    public sealed class GridConnection
    {
        static ILoggerFactory _loggerFactory;
        readonly ConcurrentBag<WireConnection> _pool = new ConcurrentBag<WireConnection>();
        readonly object _eventsLock = new object();
        EventChannel _events;

        public string ConnectionString { get; }
        internal string Host { get; }
        internal int Port { get; }

        /// <summary>This host's address as the grid sees it.</summary>
        public IPAddress LocalHostIp => IPAddress.Loopback;

        GridConnection(string connectionString, string host, int port)
        {
            ConnectionString = connectionString;
            Host = host;
            Port = port;
        }

        /// <summary>
        /// Connects to the grid named by "bootstrapGateways=host[:port][,...]". A worker that the grid
        /// started (SYDAVAN_SERVER_PORT set by the IG bootstrapper) connects to its local server port.
        /// </summary>
        public static GridConnection Connect(string connectionString)
        {
            string host = "127.0.0.1";
            int port = Wire.DefaultPort;
            foreach (string part in (connectionString ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0 || !part.Substring(0, eq).Trim().Equals("bootstrapGateways", StringComparison.OrdinalIgnoreCase))
                    continue;
                string gateway = part.Substring(eq + 1).Split(',')[0].Trim();
                int colon = gateway.LastIndexOf(':');
                if (colon > 0) { port = int.Parse(gateway.Substring(colon + 1)); gateway = gateway.Substring(0, colon); }
                if (gateway.Length > 0) host = gateway;
            }
            string workerPort = Environment.GetEnvironmentVariable("SYDAVAN_SERVER_PORT");
            if (!string.IsNullOrEmpty(workerPort) && int.TryParse(workerPort, out int p)) { host = "127.0.0.1"; port = p; }
            var conn = new GridConnection(connectionString, host, port);
            conn.Call("PING");
            return conn;
        }

        public static Task<GridConnection> ConnectAsync(string connectionString) => Task.Run(() => Connect(connectionString));

        public static void SetLoggerFactory(ILoggerFactory loggerFactory) => _loggerFactory = loggerFactory;

        /// <summary>Runs the named invoke-once handler of an invocation grid on its workers.</summary>
        public InvokeResponse InvokeOnce(string invocationGridName, string handlerName, byte[] payload, TimeSpan timeout)
        {
            string[] r = Call("INVOKE_ONCE", GridDeployment.InvocationGridExtensions.ToInvocationGridId(invocationGridName).ToString(),
                Wire.B64(handlerName), Wire.B64(payload), ((long)timeout.TotalMilliseconds).ToString());
            return InvokeResponse.From(r);
        }

        /// <summary>The partitions this host holds (all of them: the stand-in is one host).</summary>
        public BitArray GetLocalPartitionMap() => new BitArray(Wire.PartitionCount, true);

        /// <summary>The gateways of the grid and when they were read.</summary>
        public (IList<IPAddress> Gateways, DateTimeOffset Timestamp) GetActiveGateways()
        {
            var gateways = new List<IPAddress>();
            string[] r = Call("HOSTS");
            for (int i = 1; i < r.Length; i++) gateways.Add(IPAddress.Parse(Wire.Text(r[i])));
            return (gateways, DateTimeOffset.UtcNow);
        }

        internal string[] Call(params string[] tokens)
        {
            WireConnection c = null;
            try
            {
                bool pooled = _pool.TryTake(out c);
                if (!pooled) c = new WireConnection(Host, Port);
                string[] reply;
                try { reply = c.Call(tokens); }
                catch (IOException) when (pooled)
                {
                    // The server closed the pooled socket (it restarted): the call goes on a new one.
                    c.Dispose();
                    c = new WireConnection(Host, Port);
                    reply = c.Call(tokens);
                }
                _pool.Add(c);
                return CheckError(reply);
            }
            catch (Exception e) when (!(e is AldatorException))
            {
                c?.Dispose();
                throw new AldatorServiceUnavailableException("The grid service at " + Host + ":" + Port + " cannot be reached.", e);
            }
        }

        internal async Task<string[]> CallAsync(params string[] tokens)
        {
            WireConnection c = null;
            try
            {
                bool pooled = _pool.TryTake(out c);
                if (!pooled) c = new WireConnection(Host, Port);
                string[] reply;
                try { reply = await c.CallAsync(tokens).ConfigureAwait(false); }
                catch (IOException) when (pooled)
                {
                    c.Dispose();
                    c = new WireConnection(Host, Port);
                    reply = await c.CallAsync(tokens).ConfigureAwait(false);
                }
                _pool.Add(c);
                return CheckError(reply);
            }
            catch (Exception e) when (!(e is AldatorException))
            {
                c?.Dispose();
                throw new AldatorServiceUnavailableException("The grid service at " + Host + ":" + Port + " cannot be reached.", e);
            }
        }

        static string[] CheckError(string[] reply)
        {
            if (reply.Length > 0 && reply[0] == "ERR")
                throw new AldatorException(reply.Length > 1 ? Wire.Text(reply[1]) : "The grid service refused the request.");
            return reply;
        }

        internal EventChannel Events
        {
            get
            {
                lock (_eventsLock)
                    return _events ?? (_events = new EventChannel(this));
            }
        }

        internal static ILogger CreateLogger(string category) =>
            _loggerFactory?.CreateLogger(category) ?? (ILogger)Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
    }
}

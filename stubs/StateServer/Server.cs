// Stand-in for the in-memory data grid server: the TCP listener, one session per connection and the
// command dispatch. A command is any static method marked [Command("NAME")] in this assembly, so new
// commands go in their own files (see PROTOCOL.md, "Adding commands").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GridWire;

namespace StateServer
{
    /// <summary>Marks a static method <c>string M(Session s, string[] args)</c> or <c>Task&lt;string&gt; M(Session s, string[] args)</c> as the handler of a command.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandAttribute : Attribute
    {
        public string Name { get; }
        public CommandAttribute(string name) { Name = name; }
    }

    /// <summary>A reply that refuses the request: the session answers "ERR &lt;base64 message&gt;".</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    public sealed partial class Server : IDisposable
    {
        static readonly Dictionary<string, Func<Session, string[], Task<string>>> Commands = LoadCommands();

        readonly TcpListener _listener;
        readonly CancellationTokenSource _stop = new();

        public int Port { get; }
        public Grid Grid { get; }
        /// <summary>The IG bootstrapper program the server runs when an invocation grid is deployed.</summary>
        public string BootstrapperPath { get; }

        Server(int port, string bootstrapperPath)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            BootstrapperPath = bootstrapperPath;
            Grid = new Grid(this);
        }

        /// <summary>Starts a server on 127.0.0.1 (port 0: any free port, see <see cref="Port"/>).</summary>
        public static Server Start(int port, string bootstrapperPath = null)
        {
            var server = new Server(port, bootstrapperPath);
            _ = server.AcceptLoopAsync();
            server.Grid.StartTimers(server._stop.Token);
            return server;
        }

        async Task AcceptLoopAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
                catch (Exception) { return; }
                client.NoDelay = true;
                _ = new Session(this, client).RunAsync();
            }
        }

        internal static async Task<string> DispatchAsync(Session session, string line)
        {
            string[] t = Wire.Split(line);
            if (t.Length == 0) return Wire.Join("ERR", Wire.B64("Empty request."));
            if (!Commands.TryGetValue(t[0], out var handler)) return Wire.Join("ERR", Wire.B64("Unknown command " + t[0]));
            try
            {
                return await handler(session, t.Skip(1).ToArray());
            }
            catch (CommandException e) { return Wire.Join("ERR", Wire.B64(e.Message)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException || e is ArgumentException)
            {
                return Wire.Join("ERR", Wire.B64($"Malformed {t[0]} request: {e.Message}"));
            }
        }

        static Dictionary<string, Func<Session, string[], Task<string>>> LoadCommands()
        {
            var map = new Dictionary<string, Func<Session, string[], Task<string>>>(StringComparer.Ordinal);
            foreach (var m in typeof(Server).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                foreach (var a in m.GetCustomAttributes<CommandAttribute>())
                {
                    if (map.ContainsKey(a.Name)) throw new InvalidOperationException("Two handlers for command " + a.Name);
                    if (m.ReturnType == typeof(string))
                    {
                        var f = m.CreateDelegate<Func<Session, string[], string>>();
                        map[a.Name] = (s, args) => Task.FromResult(f(s, args));
                    }
                    else map[a.Name] = m.CreateDelegate<Func<Session, string[], Task<string>>>();
                }
            return map;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
            Grid.StopWorkers();
        }
    }

    /// <summary>
    /// One client connection. Requests are answered in order; a connection that sent LISTEN also
    /// receives "EVT" lines and answers them with "ACK" lines (see PROTOCOL.md).
    /// </summary>
    public sealed partial class Session
    {
        readonly TcpClient _client;
        readonly StreamWriter _writer;
        readonly ConcurrentDictionary<long, TaskCompletionSource<string[]>> _pendingEvents = new();
        static long _nextEventId;

        public Server Server { get; }
        public Grid Grid => Server.Grid;
        /// <summary>Set once the connection sent LISTEN: the listener id its subscriptions use.</summary>
        public string ListenerId { get; internal set; }
        /// <summary>The client's process id, as LISTEN gave it.</summary>
        public int ProcessId { get; internal set; }
        public bool Closed { get; private set; }

        internal Session(Server server, TcpClient client)
        {
            Server = server;
            _client = client;
            _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
        }

        internal async Task RunAsync()
        {
            try
            {
                using var reader = new StreamReader(_client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    if (line.StartsWith("ACK ", StringComparison.Ordinal))
                    {
                        string[] t = Wire.Split(line);
                        if (_pendingEvents.TryRemove(long.Parse(t[1]), out var done)) done.TrySetResult(t.Skip(2).ToArray());
                        continue;
                    }
                    if (ListenerId != null)
                    {
                        // A listener's requests must not hold up its ACKs: answer them as they finish.
                        _ = Task.Run(async () => Send(await Server.DispatchAsync(this, line)));
                        continue;
                    }
                    Send(await Server.DispatchAsync(this, line));
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                Closed = true;
                foreach (var p in _pendingEvents.Values) p.TrySetResult(new[] { "UnhandledExceptionInCallback", Wire.B64("The worker disconnected.") });
                Grid.RemoveListener(this);
                _client.Dispose();
            }
        }

        void Send(string line)
        {
            lock (_writer) _writer.WriteLine(line);
        }

        /// <summary>Sends "EVT id kind target name args..." to this listener and waits for its ACK (reply tokens).</summary>
        public async Task<string[]> SendEventAsync(string kind, string target, string name, string[] args, TimeSpan timeout)
        {
            long id = Interlocked.Increment(ref _nextEventId);
            var done = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pendingEvents[id] = done;
            try
            {
                Send(Wire.Join(new[] { "EVT", id.ToString(), kind, target, name ?? "-" }.Concat(args).ToArray()));
            }
            catch (Exception)
            {
                _pendingEvents.TryRemove(id, out _);
                return new[] { "UnhandledExceptionInCallback", Wire.B64("The worker disconnected.") };
            }
            var finished = await Task.WhenAny(done.Task, Task.Delay(timeout));
            if (finished != done.Task)
            {
                _pendingEvents.TryRemove(id, out _);
                return new[] { "Timeout" };
            }
            return done.Task.Result;
        }
    }
}

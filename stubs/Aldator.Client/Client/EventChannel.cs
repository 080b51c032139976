// Stand-in for the data grid client SDK's event connection: the server pushes posted events,
// invokes, backing-store and expiration events for the namespaces and invocation grids this
// process subscribed to, and the handlers' answers go back on the same connection.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using GridWire;

namespace Aldator.Client
{
    internal sealed class EventChannel
    {
        readonly GridConnection _conn;
        readonly WireConnection _channel;
        readonly ConcurrentDictionary<string, Func<string[], Task<string[]>>> _handlers =
            new ConcurrentDictionary<string, Func<string[], Task<string[]>>>();
        public string ListenerId { get; }

        public EventChannel(GridConnection conn)
        {
            _conn = conn;
            _channel = new WireConnection(conn.Host, conn.Port);
            string[] r = _channel.Call("LISTEN", System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            ListenerId = r[1];
            new Thread(ReadLoop) { IsBackground = true, Name = "grid events" }.Start();
        }

        /// <summary>Handles events of one kind for one namespace (app id) or invocation grid (IG id), optionally one name.</summary>
        public void Subscribe(string kind, uint id, string name, Func<string[], Task<string[]>> handler)
        {
            _handlers[Key(kind, id.ToString(), Wire.B64(name))] = handler;
            _conn.Call("SUBSCRIBE", ListenerId, kind, id.ToString(), Wire.B64(name));
        }

        static string Key(string kind, string id, string name) => kind + " " + id + " " + name;

        void ReadLoop()
        {
            try
            {
                string line;
                while ((line = _channel.ReadLine()) != null)
                {
                    // EVT <eventId> <kind> <id> <name> args...
                    string[] t = Wire.Split(line);
                    if (t.Length < 5 || t[0] != "EVT") continue;
                    string eventId = t[1];
                    _handlers.TryGetValue(Key(t[2], t[3], t[4]), out var handler);
                    if (handler == null) _handlers.TryGetValue(Key(t[2], t[3], "-"), out handler);
                    string[] args = new string[t.Length - 5];
                    Array.Copy(t, 5, args, 0, args.Length);
                    Task.Run(async () =>
                    {
                        string[] reply;
                        try
                        {
                            reply = handler == null ? new[] { "UnhandledExceptionInCallback", Wire.B64("No handler is registered.") } : await handler(args).ConfigureAwait(false);
                        }
                        catch (Exception e)
                        {
                            reply = new[] { "UnhandledExceptionInCallback", Wire.B64(e.ToString()) };
                        }
                        _channel.Send("ACK " + eventId + " " + Wire.Join(reply));
                    });
                }
            }
            catch (Exception) { /* the connection closed: the process is ending */ }
        }
    }
}

// Stand-in for the in-memory data grid server: event routing. A worker process opens a listener
// connection (LISTEN), subscribes it to a namespace's or invocation grid's events (SUBSCRIBE), and the
// server hands posted events, single-object invokes and invoke-once calls to it (see PROTOCOL.md).
using System;
using System.Linq;
using System.Threading.Tasks;
using GridWire;

namespace StateServer.Commands
{
    internal static class EventCommands
    {
        /// <summary>LISTEN pid → OK listenerId; the connection then also carries EVT/ACK lines.</summary>
        [Command("LISTEN")]
        static string Listen(Session s, string[] a)
        {
            s.ProcessId = a.Length > 0 ? int.Parse(a[0]) : 0;
            s.ListenerId = s.Grid.AddListener(s);
            return Wire.Join("OK", s.ListenerId);
        }

        /// <summary>SUBSCRIBE listenerId kind id name(-: all) → OK. Kinds: POST SMI STORE ERASE EXPIRE (app id), INVOKE_ONCE SIGNAL (IG id).</summary>
        [Command("SUBSCRIBE")]
        static string Subscribe(Session s, string[] a)
        {
            Session listener;
            lock (s.Grid.Sync) listener = ListenerById(s.Grid, a[0]);
            if (listener == null) throw new CommandException("No listener " + a[0]);
            s.Grid.Subscribe(listener, a[1], a[2], a[3]);
            return "OK";
        }

        static Session ListenerById(Grid g, string id) =>
            g.Listeners.TryGetValue(id, out var l) ? l : null;

        static bool IsStarting(Grid g, string igId)
        {
            lock (g.Sync) return g.InvocationGrids.TryGetValue(uint.Parse(igId), out var ig) && ig.WorkerPids.Count == 0;
        }

        static TimeSpan Ms(string token) => long.TryParse(token, out long ms) && ms > 0 ? TimeSpan.FromMilliseconds(ms) : Grid.HandlerWait;

        /// <summary>POST appId key info payload timeoutMs → Delivered | UnhandledExceptionInCallback error | Timeout. With no worker listening, the REST connector's namespace keeps what is posted to it.</summary>
        [Command("POST")]
        static async Task<string> Post(Session s, string[] a)
        {
            var l = s.Grid.FindListener("POST", a[0]);
            if (l == null && a[0] == RestConnectorAnswers.AppId) return RestConnectorAnswers.Keep(s.Grid, Wire.Text(a[2]), Wire.Bytes(a[3]));
            if (l == null) return Wire.Join("UnhandledExceptionInCallback", Wire.B64("No posted-event handler is registered for namespace " + a[0] + "."));
            return Wire.Join(await l.SendEventAsync("POST", a[0], null, new[] { a[1], a[2], a[3] }, Ms(a[4])));
        }

        /// <summary>SMI appId key operationId payload timeoutMs → InvokeCompleted result | UnhandledExceptionInCallback error | Timeout</summary>
        [Command("SMI")]
        static async Task<string> SingleObjectInvoke(Session s, string[] a)
        {
            var l = s.Grid.FindListener("SMI", a[0]);
            if (l == null) return Wire.Join("UnhandledExceptionInCallback", Wire.B64("No single-object invoke handler is registered for namespace " + a[0] + "."));
            return Wire.Join(await l.SendEventAsync("SMI", a[0], null, new[] { a[1], a[2], a[3] }, Ms(a[4])));
        }

        /// <summary>INVOKE_ONCE igId handlerName payload timeoutMs → InvokeCompleted result | UnhandledExceptionInCallback error | Timeout</summary>
        [Command("INVOKE_ONCE")]
        static async Task<string> InvokeOnce(Session s, string[] a)
        {
            var l = s.Grid.FindListener("INVOKE_ONCE", a[0], a[1]);
            // An IG that is deployed and whose worker has not joined yet is still starting: wait for its handler.
            for (var until = DateTime.UtcNow + Ms(a[3]); l == null && DateTime.UtcNow < until && IsStarting(s.Grid, a[0]); l = s.Grid.FindListener("INVOKE_ONCE", a[0], a[1]))
                await Task.Delay(50);
            if (l == null) return Wire.Join("UnhandledExceptionInCallback", Wire.B64($"No worker of invocation grid {a[0]} handles '{Wire.Text(a[1])}'."));
            return Wire.Join(await l.SendEventAsync("INVOKE_ONCE", a[0], a[1], new[] { a[2] }, Ms(a[3])));
        }
    }
}

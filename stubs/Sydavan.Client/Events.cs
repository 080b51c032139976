// Stand-in for the grid's older managed client (Sydavan.Client): expiry events. The client keeps
// one connection on which the StateServer stand-in pushes the expiry of objects in applications
// registered for events; the handlers' choice (remove or renew) goes back to the store.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Sydavan.Client
{
    public enum StateServerEventCode
    {
        ObjectTimeout = 1,
        DependencyExpired = 2,
        LowMemoryObjectRemoved = 3,
    }

    public enum ObjectDisposition
    {
        /// <summary>Remove the object.</summary>
        Preempt = 0,
        /// <summary>Keep the object and start its timeout again.</summary>
        PreemptAndRenew = 1,
    }

    public delegate void ObjectExpiredEventHandler(object sender, ObjectExpiredEventArgs e);

    public class ObjectExpiredEventArgs : EventArgs
    {
        internal ObjectExpiredEventArgs(DataAccessor dataAccessor, uint appId, StateServerKey key, StateServerEventCode code)
        {
            DataAccessor = dataAccessor;
            AppId = appId;
            Key = key;
            EventCode = code;
            ObjectDisposition = ObjectDisposition.Preempt;
        }

        public DataAccessor DataAccessor { get; private set; }
        public uint AppId { get; private set; }
        public StateServerKey Key { get; private set; }
        public StateServerEventCode EventCode { get; private set; }
        public ObjectDisposition ObjectDisposition { get; set; }
    }

    /// <summary>The listener connection that receives the expiry events of the registered applications.</summary>
    internal static class EventListener
    {
        private static readonly object s_lock = new object();
        private static readonly HashSet<uint> s_apps = new HashSet<uint>();
        private static GridWire.WireConnection s_conn;
        private static string s_listenerId;

        internal static void Register(uint appId)
        {
            lock (s_lock)
            {
                if (s_listenerId == null) Start();
                if (s_apps.Add(appId)) Wire.CallOk("SUBSCRIBE", s_listenerId, "EXPIRE", appId.ToString(), "-");
            }
        }

        private static void Start()
        {
            var conn = Wire.Open();
            string[] r = conn.Call("LISTEN", System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            if (r[0] != "OK") throw StateServerException.For(Wire.Status(r), Wire.Message(r));
            s_conn = conn;
            s_listenerId = r[1];
            new Thread(Run) { IsBackground = true, Name = "Sydavan event listener" }.Start();
        }

        private static void Run()
        {
            try { Listen(); }
            catch (Exception) { } // the connection closed
        }

        private static void Listen()
        {
            string line;
            while ((line = s_conn.ReadLine()) != null)
            {
                // EVT <id> EXPIRE <appId> - <key> <reason>
                string[] f = GridWire.Wire.Split(line);
                if (f.Length < 7 || f[0] != "EVT" || f[2] != "EXPIRE") continue;
                ObjectDisposition disposition = ObjectDisposition.Preempt;
                try
                {
                    uint appId = uint.Parse(f[3]);
                    var key = new StateServerKey(appId, Wire.Bytes(f[5]), null);
                    key.GetKeyString(); // while the object is still there
                    disposition = DataAccessor.RaiseExpired(appId, key, StateServerEventCode.ObjectTimeout);
                }
                catch (Exception)
                {
                    // A failing handler leaves the default: the object is removed.
                }
                s_conn.Send(GridWire.Wire.Join("ACK", f[1], disposition == ObjectDisposition.PreemptAndRenew ? "LeaveAlone" : "Remove"));
            }
        }
    }
}

namespace Sydavan.Client
{
    /// <summary>The expiry of an ASP.NET session: its ID and its contents, unpacked when first read.</summary>
    public class SessionExpiredEventArgs : EventArgs
    {
        private readonly Func<object> _load;
        private object _dictionary;

        public SessionExpiredEventArgs(string sessionId, Func<object> loadSessionDictionary)
        {
            SessionId = sessionId;
            _load = loadSessionDictionary;
        }

        public string SessionId { get; private set; }

        /// <summary>The session's data as the session-state provider deserializes it.</summary>
        public object SessionDictionary
        {
            get { return _dictionary ?? (_dictionary = _load()); }
        }
    }
}

// Stand-in for the grid's older managed client (Sydavan.Client): the connection pool to the
// StateServer stand-in (stubs/StateServer/PROTOCOL.md). The server address comes from the
// SYDAVAN_SERVER environment variable ("host:port"), by default this machine on the grid's port.
using System;
using System.Collections.Generic;
using GridWire;

namespace Sydavan.Client
{
    internal static class Wire
    {
        private static readonly Stack<WireConnection> s_idle = new Stack<WireConnection>();
        private static int s_max = 8;

        internal static int MaxConnections
        {
            get { return s_max; }
            set { s_max = Math.Max(1, value); }
        }

        internal static WireConnection Open()
        {
            string setting = Environment.GetEnvironmentVariable("SYDAVAN_SERVER");
            string host = "127.0.0.1";
            int port = GridWire.Wire.DefaultPort;
            if (!string.IsNullOrEmpty(setting))
            {
                int colon = setting.LastIndexOf(':');
                host = colon < 0 ? setting : setting.Substring(0, colon);
                if (colon >= 0) port = int.Parse(setting.Substring(colon + 1));
            }
            try
            {
                return new WireConnection(host, port);
            }
            catch (Exception e)
            {
                throw new LocalServiceUnavailableException("The store at " + host + ":" + port + " cannot be reached.", e);
            }
        }

        /// <summary>Sends one request and returns the reply's tokens: "OK ...", "ERR code message", or "ERR message" for a refused request.</summary>
        internal static string[] Call(params string[] tokens)
        {
            WireConnection conn = null;
            lock (s_idle) if (s_idle.Count > 0) conn = s_idle.Pop();
            if (conn == null) conn = Open();
            string[] reply;
            try
            {
                reply = conn.Call(tokens);
            }
            catch (Exception e)
            {
                conn.Dispose();
                throw new LocalServiceUnavailableException("The connection to the store was lost.", e);
            }
            lock (s_idle)
            {
                if (s_idle.Count < s_max) s_idle.Push(conn);
                else conn.Dispose();
            }
            return reply;
        }

        /// <summary>As Call, throwing the matching StateServerException for an error reply.</summary>
        internal static string[] CallOk(params string[] tokens)
        {
            string[] r = Call(tokens);
            if (r.Length == 0 || r[0] != "OK") throw StateServerException.For(Status(r), Message(r));
            return r;
        }

        internal static StateServerResult Status(string[] reply)
        {
            int code;
            return reply.Length > 1 && int.TryParse(reply[1], out code) ? (StateServerResult)code : StateServerResult.OperationFailed;
        }

        internal static string Message(string[] reply)
        {
            if (reply.Length > 2) return GridWire.Wire.Text(reply[2]);
            return reply.Length == 2 ? GridWire.Wire.Text(reply[1]) : "The store gave no reply.";
        }

        internal static string B64(string value) { return GridWire.Wire.B64(value); }
        internal static string B64(byte[] value) { return GridWire.Wire.B64(value); }
        internal static byte[] Bytes(string token) { return GridWire.Wire.Bytes(token); }
        internal static string Text(string token) { return GridWire.Wire.Text(token); }
    }
}

// Stand-in for the grid's older managed client (Sydavan.Client): the key/value accessor through
// which event notifications are polled. A request (an event header and one entry a registration)
// goes to the StateServer stand-in under a partition's request key; the reply holds the events
// recorded since the request's reply ID.
using System;

namespace Sydavan.Client
{
    public class CMapKVAccessor
    {
        /// <summary>The reply leaves events for a further request.</summary>
        internal const int EventListIncomplete = 8;

        private readonly StateServerKey _key;

        public CMapKVAccessor(StateServerKey key)
        {
            _key = key;
        }

        public static uint ConvertAppNameToAppId(string appName)
        {
            return ApplicationNamespace.LookupAppId(appName);
        }

        /// <summary>Sends an event request; Bytes holds the reply, resFlags its flags (8: more to come).</summary>
        public ReadResult GetEventNotifications(byte[] request, int length, int flags, ref int resFlags)
        {
            var req = new byte[length];
            Array.Copy(request, req, length);
            string[] r = Wire.Call("SYD.EVNOTIF", _key.AppId.ToString(), _key.Wire64, Wire.B64(req), flags.ToString());
            var result = new ReadResult();
            if (r[0] != "OK")
            {
                result.Status = Wire.Status(r);
                if (result.Status != StateServerResult.KeyNotFound) throw StateServerException.For(result.Status, Wire.Message(r));
                return result;
            }
            result.Bytes = Wire.Bytes(r[1]);
            resFlags = int.Parse(r[2]);
            result.IsStale = r[3] == "1";
            return result;
        }
    }
}

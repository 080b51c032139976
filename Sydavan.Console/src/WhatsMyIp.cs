/*
 * Fetches an address from a fixed web endpoint, parses the response body as an IPAddress and
 * caches it in a static field. IPAddress.None marks "not yet retrieved". Any failure is swallowed
 * and leaves the field at None, so the next call tries the request again.
 */
using System;
using System.Net;
using System.Text;

namespace Sydavan.Console
{
    public static class WhatsMyIp
    {
        /// <summary>
        ///     Retrieve IP address from network
        /// </summary>
        public static IPAddress Retrieve()
        {
            // A cached address is returned without any network access.
            if (_myIp != IPAddress.None)
                return _myIp;

            HttpWebResponse response = null;
            System.IO.Stream responseStream = null;
            System.IO.StreamReader readerStream = null;
            try {
                var myObjRequest = (HttpWebRequest)WebRequest.Create(_whatsMyIpUrl);
                // The timeout is in milliseconds, so the request waits 4 seconds at most.
                myObjRequest.Timeout = 4000;
                response = (HttpWebResponse)myObjRequest.GetResponse();
                responseStream = response.GetResponseStream();
                readerStream = new System.IO.StreamReader(responseStream, Encoding.UTF8);
                // Parse throws on a body that is not a bare address. The exception is caught below
                // and the cache stays None.
                _myIp = IPAddress.Parse(readerStream.ReadToEnd());
            }
            catch
                     // ReSharper disable once EmptyGeneralCatchClause
            {
                // ignore
            }
            finally {
                // Each object is closed only if it was created before a failure.
                response?.Close();
                responseStream?.Close();
                readerStream?.Close();
            }

            return _myIp;
        }

        private const string _whatsMyIpUrl = "http://203.0.113.10/ip1148668628432.php";
        private static IPAddress _myIp = IPAddress.None;
    }
}

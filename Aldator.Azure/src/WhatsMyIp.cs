/*
 * Looks up the machine's public IP address by fetching a plain-text address from a configurable
 * URL. The first successful result is cached for the life of the process.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Aldator.Azure
{
    public static class WhatsMyIp
    {
        // Setting ALDATOR_WHATSMYIP_URL; the published address when unset.
        private static readonly string _whatsMyIpUrl = Environment.GetEnvironmentVariable("ALDATOR_WHATSMYIP_URL") ?? "http://203.0.113.10/whatsmyip.php";
        /// <summary>
        /// IPAddress.None means that no address has been retrieved yet. A failed lookup leaves this
        /// value in place, so the next call tries again.
        /// </summary>
        private static IPAddress _myIp = IPAddress.None;

        public static IPAddress Retrieve()
        {
            if (_myIp != IPAddress.None)
                return _myIp;

            HttpWebResponse httpResponse = null;
            Stream stream = null;
            StreamReader myStreamReader = null;

            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(_whatsMyIpUrl);

                // The timeout is in milliseconds, so this allows four seconds.
                httpRequest.Timeout = 4000;   // Ensure code doesn't hang
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();

                stream = httpResponse.GetResponseStream();
                myStreamReader = new System.IO.StreamReader(stream, Encoding.UTF8);
                // The whole body must parse as an address. A body that is anything else throws a
                // FormatException, and the catch then returns IPAddress.None.
                _myIp = IPAddress.Parse(myStreamReader.ReadToEnd());
            }
            catch (Exception) { }
            finally
            {
                httpResponse?.Close();
                stream?.Close();
                myStreamReader?.Close();
            }
            return _myIp;
        }
    }
}

using System;
using System.Net;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// A Remote Client object that wraps a client descriptor.
    /// </summary>
    public class RemoteClient
    {
        internal RemoteClient()
        {
            _remoteClientIP = IPAddress.Any;
            _connectionCount = 0;
        }

        /// <summary>
        /// Constructs a RemoteClient object
        /// </summary>
        internal RemoteClient(RemoteClientDescription descriptor)
        {
            _remoteClientIP = Utility.IPAddressFromUInt(descriptor.mgti_wrapper.ip);
            _connectionCount = (int)descriptor.mgti_wrapper.nconn;
        }

        /// <summary>
        /// Updates the client from a new descriptor
        /// </summary>
        /// <param name="newDescriptor">RemoteClientDescription structure</param>
        /// <returns>true if updated, false otherwise</returns>
        internal bool Update(RemoteClientDescription newDescriptor)
        {
            bool updated = false;
            IPAddress ipAddress = Utility.IPAddressFromUInt(newDescriptor.mgti_wrapper.ip);
            int newConnectionCount = (int)newDescriptor.mgti_wrapper.nconn;

            if ((_connectionCount != newConnectionCount) || !_remoteClientIP.Equals(ipAddress))
            {
                updated = true;
            }
            _connectionCount = newConnectionCount;
            _remoteClientIP = ipAddress;

            return updated;
        }

        /// <summary>
        /// IP address of the remote client
        /// </summary>
        public IPAddress RemoteClientIP
        {
            get { return _remoteClientIP; }
        }

        /// <summary>
        /// Number of connection a remote client has
        /// </summary>
        public int ConnectionCount
        {
            get { return _connectionCount; }
        }

        /// <summary>IP address of the remote client</summary>
        private IPAddress _remoteClientIP;

        /// <summary>Number of connections of the remote client</summary>
        private int _connectionCount;
    }
}

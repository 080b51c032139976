using System;
using System.Collections;
using System.Net;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
    /// <summary>Represents a read-only collection of hosts.</summary>
    public class HostCollection : IHostCollection
    {
        /// <summary>Event signaled when a host is added to the collection</summary>
        public event HostChangedEventHandler HostAdded;

        /// <summary>Event signaled when a host is removed from the collection</summary>
        public event HostChangedEventHandler HostRemoved;

        /// <summary>Helper method to update the collection with new information.</summary>
        /// <param name="hosts">An array of host structures from GetHostList.</param>
        /// <remarks>This method correctly fires added and removed events.</remarks>
        private void Refresh(HostDescription[] hosts)
        {
            lock (_refreshLock)
            {
                // Refresh the items
                for (int i = 0; i < hosts.Length; i++)
                {
                    IHost existingHost = this[hosts[i].mgti_wrapper.host_id];
                    if (existingHost == null)
                        Add(new Host(ref hosts[i]));
                    else
                        ((Host)existingHost).SetStatus((HostStatus)hosts[i].mgti_wrapper.status);
                }

                // Remove hosts that are no longer reported
                IHost[] current;
                lock (this) current = (IHost[])_hostList.ToArray(typeof(IHost));
                for (int i = current.Length - 1; i >= 0; i--)
                {
                    IHost existingHost = current[i];
                    bool contains = false;
                    for (int j = 0; j < hosts.Length; j++)
                    {
                        if (((Host)existingHost).HostID == hosts[j].mgti_wrapper.host_id)
                        {
                            contains = true;
                            break;
                        }
                    }
                    if (!contains)
                        Remove(existingHost);
                }
            }
        }

        /// <summary>
        /// Constructs a HostCollection
        /// </summary>
        protected internal HostCollection()
        {
            HostAdded = null;
            HostRemoved = null;
            _hostList = new ArrayList();
            _hostMap = new Hashtable();
        }

        /// <summary>
        /// Add a host to the collection
        /// </summary>
        /// <param name="host">Host to add</param>
        protected internal void Add(IHost host)
        {
            lock (this)
            {
                _hostMap.Add(host.Address, host);
                _hostList.Add(host);
            }

            // Notify any registered event handlers
            Utility.FireEvent(HostAdded, host);
        }

        /// <summary>
        /// Remove a host from the collection
        /// </summary>
        /// <param name="host">Host to remove</param>
        protected internal void Remove(IHost host)
        {
            lock (this)
            {
                _hostList.Remove(host);
                _hostMap.Remove(host.Address);
            }

            // Notify any registered event handlers
            Utility.FireEvent(HostRemoved, host);
            if (typeof(Host).IsAssignableFrom(host.GetType()))
                ((Host)host).UnsubscribeAllEventHandlers();
        }

        /// <summary>
        /// Search for a host with the specified uint
        /// </summary>
        /// <param name="hostId">HostId to search for</param>
        /// <returns>IHost object, if found; otherwise null</returns> 
        protected internal IHost this[uint hostId]
        {
            get { return this[Host.IPAddressFromUInt(hostId)]; }
        }

        /// <summary>
        /// Determine if the specified host is in the list.
        /// </summary>
        /// <param name="hostId">HostId to search for</param>
        /// <returns>true if a host with the key is present; otherwise false.</returns>
        protected internal bool Contains(uint hostId)
        {
            return Contains(Host.IPAddressFromUInt(hostId));
        }


        /// <summary>
        /// Returns an IEnumerator for a HostCollection
        /// </summary>
        /// <returns>An IEnumerator for HostCollection</returns>
        public IEnumerator GetEnumerator()
        {
            lock (this) return ((IHost[])_hostList.ToArray(typeof(IHost))).GetEnumerator();
        }

        /// <summary>
        /// Copies contents of the HostCollection to a specified array at a 
        /// specified starting index
        /// </summary>
        /// <param name="array">An array to copy HostCollection to</param>
        /// <param name="index">Index of array we start copying at</param>
        public void CopyTo(Array array, int index)
        {
            lock (this) _hostList.CopyTo(array, index);
        }

        /// <summary>
        /// Gets the number of Host objects in HostCollection
        /// </summary>
        public int Count { get { return _hostList.Count; } }

        /// <summary>
        /// Object to synchronize access to the HostCollection
        /// </summary>
        public object SyncRoot { get { return this; } }

        /// <summary>
        /// Indicates whether the HostCollection is thread safe
        /// </summary>
        public bool IsSynchronized { get { return true; } }

        /// <summary>
        /// Search for a host with the specified IPAddress
        /// </summary>
        /// <param name="ipAddress">IP Address to search for</param>
        /// <returns>IHost object, if found; otherwise null</returns> 
        public IHost this[IPAddress ipAddress]
        {
            get
            {
                lock (this) return (IHost)_hostMap[ipAddress];
            }
        }

        /// <summary>
        /// Search for a host with the specified integer index
        /// </summary>
        /// <param name="index">Integer index to search for</param>
        /// <returns>IHost object</returns> 
        public IHost this[int index]
        {
            get
            {
                lock (this) return (IHost)_hostList[index];
            }
        }

        /// <summary>
        /// Determine if the specified host is in the list.
        /// </summary>
        /// <param name="ipAddress">IPAddress to search for</param>
        /// <returns>true if a host with the key is present; otherwise false.</returns>
        public bool Contains(IPAddress ipAddress)
        {
            lock (this) return _hostMap.Contains(ipAddress);
        }

        /// <summary>
        /// Update the contents of the collection, including firing events for hosts
        /// that have been added or deleted.
        /// </summary>
        /// <remarks>
        /// This method blocks until the operation completes
        /// </remarks>
        public void Refresh()
        {
            EndRefresh(BeginRefresh(null, null));
        }

        /// <summary>
        /// Asynchronously update the contents of the collection.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous operation
        /// </returns>
        /// <remarks>
        /// The EndInvoke method is used in the callback to complete this method call.
        /// </remarks>
        /// <exception cref="ManagementException">Command could not be invoked.</exception>
        public IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginGetHostList(callback, asyncState);
        }

        /// <summary>
        /// Wait for completion of an asynchronous Refresh operation.
        /// </summary>
        /// <param name="asyncResult">
        /// Handle to the asynchronous operation (as returned from BeginRefresh)
        /// </param>
        /// <exception cref="HostNotFoundException">Host could not be found.</exception>
        /// <exception cref="PeerQuerySendException">Error sending query to peer hosts.</exception>
        /// <exception cref="TooManyPeersException">Too many peers in host configuration.</exception>
        public void EndRefresh(IAsyncResult asyncResult)
        {
            Refresh(ManagementServices.Instance.EndGetHostList(asyncResult));
        }

        /// <summary>An ArrayList containing IHost objects</summary>
        private ArrayList _hostList;

        /// <summary>A Hashtable with IP addresses as keys, IHost objects as values</summary>
        private Hashtable _hostMap;

        /// <summary>Serializes refreshes of the collection</summary>
        private readonly object _refreshLock = new object();
    }
}

using System;
using System.Net;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// A collection that contains Remote Client objects
    /// </summary>
    public class RemoteClientCollection : KeyedCollection<IPAddress, RemoteClient>
    {
        /// <summary>
        /// Event signaled when the remote client list changes
        /// </summary>
        public event RemoteClientListChangedEventHandler RemoteClientListChanged;
        /// <summary>
        /// Default constructor for RemoteClientCollection
        /// </summary>
        public RemoteClientCollection()
        {
        }

        /// <summary>
        /// Refreshes the collection, firing any changed events
        /// </summary>
        private void Refresh(RemoteClientDescription[] remoteClientDescriptions)
        {
            List<IPAddress> ipAddresses = new List<IPAddress>(remoteClientDescriptions.Length);
            bool updated = false;

            //
            // Update and create RemoteClient objects as needed
            //
            for (int i = 0; i < remoteClientDescriptions.Length; i++)
            {
                IPAddress ipAddress = Utility.IPAddressFromUInt(remoteClientDescriptions[i].mgti_wrapper.ip);
                ipAddresses.Add(ipAddress);
                if (Contains(ipAddress))
                {
                    if (this[ipAddress].Update(remoteClientDescriptions[i]))
                        updated = true;
                }
                else
                {
                    Items.Add(new RemoteClient(remoteClientDescriptions[i]));
                    updated = true;
                }
            }

            //
            // Remove any list items that are no longer in the list
            //
            for (int i = this.Count - 1; i >= 0; i--)
            {
                RemoteClient remClient = this[i];
                if (!ipAddresses.Contains(remClient.RemoteClientIP))
                {
                    Items.RemoveAt(i);
                    updated = true;
                }
            }

            //
            // Fire the event if anything has changed
            //
            if (updated)
                Utility.FireEvent(RemoteClientListChanged, new EventArgs());
        }

        /// <summary>
        /// Updates the contents of the collection, including firing events for 
        /// Remote clients that have been added or deleted.
        /// </summary>
        /// <remarks>
        /// This method blocks until the operation completes
        /// </remarks>
        public virtual void Refresh()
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
            return ManagementServices.Instance.BeginGetRemoteClientList(
                callback, asyncState);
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
            Refresh(ManagementServices.Instance.EndGetRemoteClientList(asyncResult));
        }

        /// <summary>
        /// Retrieves the IP address from the RemoteClient object
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override IPAddress GetKeyForItem(RemoteClient item)
        {
            return item.RemoteClientIP;
        }

    }
}

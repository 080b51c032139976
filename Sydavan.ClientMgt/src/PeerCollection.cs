using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// A collection of peer IP addresses.
    /// </summary>
    /// <remarks>
    /// This collection filters the additions to allow only elements that will pass
    /// the native management DLL validation.
    /// </remarks>
    public class PeerCollection : Collection<IPAddress>
    {
        /// <summary>
        /// Initializes a PeerCollection from the values in list.
        /// </summary>
        /// <param name="list">
        /// The list of peers. May be empty
        /// </param>
        public PeerCollection(IList<IPAddress> list)
            : base(list)
        {
        }

        /// <summary>
        /// Add an IP address to the collection.
        /// </summary>
        /// <param name="index">The index to insert the IP address into the collection.</param>
        /// <param name="item">The item to store.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The collection is full, or we are trying to insert at index >= collection size.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The value of item is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// item is already contained in the collection.
        /// </exception>
        protected override void InsertItem(int index, IPAddress item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (Count >= mgt_info_Literals.MGTI_DEF_MAX_PEERS || index > mgt_info_Literals.MGTI_DEF_MAX_PEERS - 1)
                throw new ArgumentOutOfRangeException("index",
                    string.Format(StringResources.ERR_TOO_MANY_PEERS, mgt_info_Literals.MGTI_DEF_MAX_PEERS));

            for (int i = 0; i < this.Count; i++)
            {
                if (ipComparer.Compare(this[i], item) == 0)
                    throw new ArgumentException(StringResources.ERR_VAL_DUP_PEER_IP);
            }
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Sets the item at a given index to the specified value.
        /// </summary>
        /// <param name="index">The index to set.</param>
        /// <param name="item">The item to store.</param>
        /// <exception cref="ArgumentOutOfRangeException">The index is not vaild.</exception>
        /// <exception cref="ArgumentException">item is already contained in the collection.</exception>
        /// <exception cref="ArgumentNullException">The value of item is null.</exception>
        protected override void SetItem(int index, IPAddress item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            for (int i = 0; i < Count; i++)
            {
                if ((i != index) && (ipComparer.Compare(this[i], item) == 0))
                    throw new ArgumentException(StringResources.ERR_VAL_DUP_PEER_IP);
            }
            base.SetItem(index, item);
        }

        /// <summary>
        /// A comparer to detect duplicate peer IP addresses
        /// </summary>
        static private IPComparer ipComparer = new IPComparer();
    }
}

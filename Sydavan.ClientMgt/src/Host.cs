using System;
using System.Net;
using System.Collections.Generic;

using Sydavan.ClientMgt.PInvoke;


namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Encapsulates a GCE Host and provides methods to access host information available through the ME.
	/// </summary>
	public class Host : IComparable, IHost
	{
		private uint _hostId;
		private IPAddress _ipAddress;
		private HostStatus _status;
		private bool _isLocal;
		private bool _isReadOnly;
		private MGTI_HOST_INFO hostInfo;
		private Host clonedFrom;
		private List<IPAddress> _peerColl;

		/// <summary>
		/// A Host object is created from a HostDescription object resulting from the MGTI_HOST_STAT struct, 
		/// falling back to MGTI_HOST_INFO where necessary
		/// </summary>
		/// <param name="hostDescription">The description of the host.</param>
		internal Host(ref HostDescription hostDescription)
		{
            HostStatusChanged = null;
            HostStatisticsChanged = null;
            HostParametersChanged = null;

            _hostId = hostDescription.mgti_wrapper.host_id;
			_ipAddress = IPAddressFromUInt(_hostId);
			_status = (HostStatus)hostDescription.mgti_wrapper.status;
			_isLocal = hostDescription.mgti_wrapper.is_local;
			_isReadOnly = true;
            clonedFrom = null;

            // build a mgt_host_info here out of the MGTI_HOST_STAT we've just received
            hostInfo = new MGTI_HOST_INFO() { 
                status = hostDescription.mgti_wrapper.status,
				host_id = hostDescription.mgti_wrapper.host_id, 
				is_local = hostDescription.mgti_wrapper.is_local
			};
		}

        /// <summary>
		/// The HostStatusChanged event is fired when the host's status changes between active and inactive, or
		/// when the server joins or leaves the set of servers that constitute a peer group.
		/// </summary>
		public event HostChangedEventHandler HostStatusChanged;

		/// <summary>
		/// The HostStatisticsChanged event is
		/// fired when one or more of the statistics for a host changes (at the next Refresh).
		/// </summary>
		public event HostChangedEventHandler HostStatisticsChanged;

		/// <summary>
		/// The HostParametersChanged event is fired when 
		/// one or more of the host properties have changed as a result of calling Refresh, 
		/// EndUpdate, or Sync.

		/// </summary>
		public event HostChangedEventHandler HostParametersChanged;

		// this is the setter for management wrapper internal use.  No error checking, and no updating
		// of the peer list is done here.
		private void Refresh(MGTI_HOST_INFO newHostInfo)
		{
			MGTI_HOST_INFO oldHostInfo;

			// lock the host object so we can consisently update this and 
			// others threads.
			lock (this)
			{
				oldHostInfo = hostInfo;
				hostInfo = newHostInfo;
				_status = (HostStatus)newHostInfo.status;
			}

			if (oldHostInfo.status != newHostInfo.status)
				Utility.FireEvent(HostStatusChanged, this);

			if ((oldHostInfo.cur_nobj != newHostInfo.cur_nobj) 
				|| (oldHostInfo.cur_objmem != newHostInfo.cur_objmem)
				|| (oldHostInfo.create_rate != newHostInfo.create_rate)
				|| (oldHostInfo.read_rate != newHostInfo.read_rate)
				|| (oldHostInfo.update_rate != newHostInfo.update_rate)
				|| (oldHostInfo.delete_rate != newHostInfo.delete_rate)
				|| (oldHostInfo.event_ip != newHostInfo.event_ip))
				Utility.FireEvent(HostStatisticsChanged, this);

			if ((oldHostInfo.subnet_mask != newHostInfo.subnet_mask) 
				|| (oldHostInfo.net_interface != newHostInfo.net_interface) 
				|| (oldHostInfo.disc_id != newHostInfo.disc_id) 
				|| (oldHostInfo.svr_port != newHostInfo.svr_port) 
				|| (oldHostInfo.int_port != newHostInfo.int_port) 
				|| (oldHostInfo.disc_port != newHostInfo.disc_port) 
				|| (!ULONGArrayCompare(oldHostInfo.licensekey, newHostInfo.licensekey, (int)mgt_info_Literals.MGTI_MAX_LICENSEKEY_LEN))
				|| (oldHostInfo.maintdate != newHostInfo.maintdate)
				|| (oldHostInfo.keydate != newHostInfo.keydate)
				|| (oldHostInfo.lic_major_version != newHostInfo.lic_major_version)
				|| (oldHostInfo.max_licensed_nhosts != newHostInfo.max_licensed_nhosts)
				|| (oldHostInfo.max_store_memory != newHostInfo.max_store_memory)
				|| (oldHostInfo.auto_join != newHostInfo.auto_join)
				|| (oldHostInfo.num_if != newHostInfo.num_if)
				|| (!ULONGArrayCompare(oldHostInfo.host_if_list, newHostInfo.host_if_list, (int) newHostInfo.num_if))
				|| (oldHostInfo.use_multicast != newHostInfo.use_multicast)
				|| (oldHostInfo.num_peers != newHostInfo.num_peers)
				|| (!ULONGArrayCompare(oldHostInfo.peer_ip, newHostInfo.peer_ip, (int) newHostInfo.num_peers))
				|| (oldHostInfo.geos_local_name != newHostInfo.geos_local_name)
				|| (oldHostInfo.accept_ssl != newHostInfo.accept_ssl)
				|| (oldHostInfo.max_licensed_sul != newHostInfo.max_licensed_sul)
				|| (oldHostInfo.lcl_sul != newHostInfo.lcl_sul)
				|| (oldHostInfo.nsul_in_use != newHostInfo.nsul_in_use))
				Utility.FireEvent(HostParametersChanged, this);

			// the current list of peers is invalid now since we are resetting the host info
			_peerColl = null;

			_isLocal = newHostInfo.is_local;
        }

        private static IPComparer ipComparer = new IPComparer();

		private static bool ULONGArrayCompare(uint[] x, uint[] y, int len)
		{
            if ((x == null) || (y == null))
                return false;

			if (x.Length != y.Length)
				return false;

			if (len > x.Length)
				return false;

			for (int i = 0; i < len; i++)
				if (x[i] != y[i])
					return false;

			return true;
        }

        private DateTime ConvertUIntToDate(uint uintDate)
        {
            if (uintDate == mgt_info_Literals.MGTI_HOST_BADDATE)
                throw new ArgumentException(StringResources.ERR_BAD_DATE, "uintDate");

            if (uintDate == mgt_info_Literals.MGTI_HOST_NULLDATE)
                throw new NullDateException(StringResources.ERR_NULL_DATE);

            try
            {
                // convert uIntDate to a real DateTime
                int year = (int)((uintDate >> 12 & 0xF) + mgt_info_Literals.MGTI_BASE_YEAR);
                int month = (int)(uintDate >> 8 & 0xF);
                int day = (int)(uintDate >> 0 & 0xFF);

                return new DateTime(year, month, day);
            }
            catch (Exception)
            {
                throw new ArgumentException(StringResources.ERR_BAD_DATE, "uintDate");
            }
		}

		private void EnsureWritable()
		{
			if (_isReadOnly)
				throw new NotSupportedException(StringResources.ERR_HostNotWritable);
		}

        private void UpdatePeerList(List<IPAddress> peerList, MGTI_HOST_INFO hostInfo)
        {
            if (peerList != null)
            {
                if (peerList.Count > mgt_info_Literals.MGTI_DEF_MAX_PEERS)
                    throw new ArgumentOutOfRangeException("peerList", string.Format(StringResources.ERR_TOO_MANY_PEERS, mgt_info_Literals.MGTI_DEF_MAX_PEERS));

                peerList.Sort(ipComparer);

                uint[] peerIpTemp = new uint[mgt_info_Literals.MGTI_DEF_MAX_PEERS];

                for (int x = 0; x < _peerColl.Count; ++x)
					peerIpTemp[x] = IPAddressToUInt(peerList[x]);

				hostInfo.peer_ip = peerIpTemp;
				hostInfo.num_peers = (uint)peerList.Count;
			}
        }

		internal static uint IPAddressToUInt(IPAddress ipAddress)
		{
			return Utility.IPAddressToUInt(ipAddress);
		}

		internal static IPAddress IPAddressFromUInt(uint ipAddr)
		{
			return Utility.IPAddressFromUInt(ipAddr);
		}

		/// <summary>
		/// Gets the host ID of this host.
		/// </summary>
		internal uint HostID
		{
			get { return _hostId; }
		}

		/// <summary>
		/// Sets the status of this host, firing the HostStatusChanged event if the status changed.
		/// </summary>
		/// <param name="value">The new status.</param>
		internal void SetStatus(HostStatus value)
		{
			HostStatus oldStatus;

			lock (this)
			{
				oldStatus = _status;
				_status = value;
				hostInfo.status = (uint)value;
			}

			if (oldStatus != value)
				Utility.FireEvent(HostStatusChanged, this);
		}

        #region IComparable Members

        /// <summary>
        /// Compares this instance to a specified object and returns an indication of their relative values. 
        /// IP Addresses are sorted by value, and not in the string representation.
        /// </summary>
        /// <param name="obj">The object we are comparing.</param>
        /// <returns>An indication of their relative values.</returns>
        public virtual int CompareTo(object obj)
		{
			Host h = (Host)obj;
			return ipComparer.Compare(this.Address, h.Address);
		}

		#endregion

		/// <summary>
		/// UnsubscribeAllEventHandlers is a helper method to cleanup the event handlers
		/// </summary>
		internal void UnsubscribeAllEventHandlers()
		{
            HostStatusChanged = null;
            HostStatisticsChanged = null;
            HostParametersChanged = null;
		}

#region IHost Members

	/// <summary>
	/// Gets or sets the host's IP address.
	/// </summary>
	public virtual IPAddress Address
	{
		get { return this._ipAddress; }
		set
		{
			EnsureWritable();

			// make sure that the IP Address that the user wants to set is in the available list of this host
			if (!(((ICollection<IPAddress>)Interfaces).Contains(value)))
				throw new ArgumentException(StringResources.ERR_IpAddressNotDefinedForHost); 

			_ipAddress = value;
			_hostId = hostInfo.host_id = IPAddressToUInt(value);
		}
	}

	/// <summary>
	/// Gets a list of IP Address interfaces this host is on.
	/// </summary>
	public virtual IPAddress[] Interfaces
	{
		get
		{
			IPAddress[] addrs = new IPAddress[hostInfo.num_if];

			for (int x = 0; x < hostInfo.num_if; ++x)
				addrs[x] = IPAddressFromUInt(hostInfo.host_if_list[x]);

			Array.Sort<IPAddress>(addrs, ipComparer);
			return addrs;
		}
	}

	/// <summary>
	/// Gets the status of the host.
	/// </summary>
	public virtual HostStatus Status
	{
		get { return _status; }
	}

	/// <summary>
	/// Gets a value indicatiing whether the host is the local host (running in the same process).
	/// </summary>
	public virtual bool IsLocal
	{
		get { return _isLocal; }
	}
	#endregion

	/// <summary>
	/// Gets a string representation for this host.
	/// </summary>
	/// <returns>The host's IP address as a string.</returns>
	public override string ToString()
	{
		return Address.ToString();
	}

	/// <summary>
	/// Determines whether the specified Object is equal to the current Object.
	/// </summary>
	/// <param name="obj">The Object to compare with the current Object.</param>
	/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		if (obj.GetType() != typeof(Host))
			return false;

		Host h = (Host)obj;
		return h.HostID == HostID;
	}

	/// <summary>
	/// Serves as a hash function for a particular type. GetHashCode() is suitable for use in hashing algorithms and data structures like a hash table.
	/// </summary>
	/// <returns>A hash code for the current Object.</returns>
	public override int GetHashCode()
	{
		return (int)HostID;
	}

#region IHost Members

	/// <summary>
	/// Returns an updatable copy of the Host. The return value is a the same type as the source Host.
	/// However, the returned object's properties are free to be changed.  Invoke one of the Update() methods on the
	/// returned object after the properties have been set to the desired values.
	/// </summary>
	/// <returns>An updatable copy of this host.</returns>
	public virtual IHost GetUpdatableCopy()
	{
		HostDescription hostDescription = new HostDescription
		{
			mgti_wrapper = new MGTI_HOST_STAT()
		};

		hostDescription.mgti_wrapper.host_id = this.HostID;
		hostDescription.mgti_wrapper.is_local = this.IsLocal;
		hostDescription.mgti_wrapper.status = (uint)this.Status;


		// This constructor builds a host object whose properties can be set later; the copied
		// host info structure is put into place here.

		Host host = new Host(ref hostDescription)
		{
			hostInfo = new MGTI_HOST_INFO(this.hostInfo),
			_isReadOnly = false,
			clonedFrom = this
		};

		return host;
	}

	/// <summary>
	/// Refreshes the host properties (The properties specified by the HostInfo object) with the values in the SYDAVAN system.
	/// </summary>
	public virtual void Refresh()
	{
		EndRefresh(BeginRefresh(null, null));
	}

	/// <summary>
	/// Refreshes the host properties (The properties specified by the HostInfo object) with the values in the SYDAVAN system.
	/// </summary>
	/// <param name="callback">user provided callback to be made upon completion</param>
	/// <param name="asyncState">user provided state provided in the callback</param>
	/// <returns>IAsyncResult corresponding to this call</returns>
	public virtual IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
	{
		return ManagementServices.Instance.BeginGetHostInfo(HostID, callback, asyncState);
	}

	/// <summary>
	/// Completes the refresh operation.
	/// </summary>
	/// <param name="asyncResult">The IAsyncResult returned from the call to BeginRefresh().</param>
	/// <exception cref="Sydavan.ClientMgt.RemoteHostConnectionException">Thrown when the SYDAVAN management system
	/// cannot access the host.
	/// </exception>
	public virtual void EndRefresh(IAsyncResult asyncResult)
	{
		try
		{
			// get the raw data from the mgt lib call.
			MGTI_HOST_INFO tempHostInfo = ManagementServices.Instance.EndGetHostInfo(asyncResult);
			Refresh(tempHostInfo);
		}
		catch (RemoteHostConnectionException)
		{
			// GCE doesn't automaticaly update the host's status after making changes, so we need to note
			// that this host thinks it can't communicate.
			SetStatus(HostStatus.Unknown);
			throw;
		}
    }

		/// <summary>
		/// Update the host.
		/// </summary>
		public virtual void Update()
		{
			EndUpdate(BeginUpdate(null, null));
		}

        /// <summary>
        /// Update the host.
        /// </summary>
        /// <param name="callback">user provided callback to be made upon completion</param>
        /// <param name="asyncState">user provided state provided in the callback</param>
        /// <returns>IAsyncResult corresponding to this call</returns>
        public virtual IAsyncResult BeginUpdate(AsyncCallback callback, object asyncState)
		{
			MGTI_HOST_INFO tempHostInfo;

			lock (this)
			{
				tempHostInfo = new MGTI_HOST_INFO(this.hostInfo);
			}

            UpdatePeerList(_peerColl, tempHostInfo);

            return ManagementServices.Instance.BeginSetHostInfo(tempHostInfo, callback, asyncState);
		}

		/// <summary>
		/// Completes the Update.
		/// </summary>
		/// <param name="asyncResult">The IAsyncResult returned from the call to Update().</param>
		public virtual void EndUpdate(IAsyncResult asyncResult)
		{
			ManagementServices.Instance.EndSetHostInfo(asyncResult);

            // If this is an update of the 'live' object, and nothing else.
            if (clonedFrom != null)
			{
				// if any of the 'invalidating' pieces of info have changed, the host needs to be restarted
				// by the user.  Let the user know ...
				if ((clonedFrom.hostInfo.host_id != this.hostInfo.host_id) 
					|| (clonedFrom.hostInfo.net_interface != this.hostInfo.net_interface) 
					|| (clonedFrom.hostInfo.subnet_mask != this.hostInfo.subnet_mask) 
					|| (clonedFrom.hostInfo.disc_id != this.hostInfo.disc_id) 
					|| (clonedFrom.hostInfo.svr_port != this.hostInfo.svr_port) 
					|| (clonedFrom.hostInfo.int_port != this.hostInfo.int_port) 
					|| (clonedFrom.hostInfo.disc_port != this.hostInfo.disc_port) 
					|| (clonedFrom.hostInfo.use_multicast != this.hostInfo.use_multicast) 
					|| (clonedFrom.hostInfo.gateway_IP != this.hostInfo.gateway_IP) 
					|| (clonedFrom.hostInfo.ssl_svr_port != this.hostInfo.ssl_svr_port))
				{
					clonedFrom.SetStatus(HostStatus.Unknown);
				}
			}
		}

        #endregion

#region host commands
        /// <summary>
        /// Deletes all objects from the host.  The host remains active and visible, but with no objects.  
        /// The memory for each object deleted is freed as the object is deleted.
        /// </summary>
        public virtual void Start()
        {
            EndStart(BeginStart(null, null));
        }

        /// <summary>
        /// Deletes all objects from the host asynchronously.
        /// The host remains active and visible, but with no objects.  
        /// The memory for each object deleted is freed as the object is deleted.
        /// </summary>
        /// <param name="callback">user provided callback to be made upon completion</param>
        /// <param name="asyncState">user provided state provided in the callback</param>
        /// <returns>IAsyncResult corresponding to this call</returns>
        public virtual IAsyncResult BeginStart(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginDoCommand(HostID, (uint)Commands.HOST_START, callback, asyncState);
        }

        /// <summary>
        /// Completes the Start operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the call to BeginStart().</param>
        public virtual void EndStart(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }
        /// <summary>
        /// Cause the chosen host to stop service, exiting the process completely.
        /// </summary>
        public virtual void Stop()
        {
            EndStop(BeginStop(null, null));
        }

        /// <summary>
        /// Cause the chosen host to stop service, exiting the process completely, asynchronously.
        /// </summary>
        /// <param name="callback">user provided callback to be made upon completion</param>
        /// <param name="asyncState">user provided state provided in the callback</param>
        /// <returns>IAsyncResult corresponding to this call</returns>
        public virtual IAsyncResult BeginStop(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginDoCommand(HostID, (uint)Commands.HOST_STOP, callback, asyncState);
        }

        /// <summary>
        /// Completes the Stop operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the call to BeginStop().</param>
        public virtual void EndStop(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);

			lock (this)
			{
				if (this.Status == HostStatus.Active)
					SetStatus(HostStatus.Leaving);
            }
        }

        /// <summary>
        /// Cause this host to stop service and restart, waiting for the new requested service configuration.
        /// </summary>
        public virtual void RestartService()
        {
            EndRestartService(BeginRestartService(null, null));
        }

        /// <summary>
        /// Cause the chosen host to stop service and restart asynchronously.
        /// </summary>
        /// <param name="callback">user provided callback to be made upon completion</param>
        /// <param name="asyncState">user provided state provided in the callback</param>
        /// <returns>IAsyncResult corresponding to this call</returns>
        public virtual IAsyncResult BeginRestartService(AsyncCallback callback, object asyncState)
        {
            return ManagementServices.Instance.BeginDoCommand(HostID, (uint)Commands.HOST_RESTART, callback, asyncState);
        }

        /// <summary>
        /// Completes the Restart operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the call to BeginRestartService().</param>
        public virtual void EndRestartService(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }

        /// <summary>
        /// Initiates connections from the host to active peers.
        /// </summary>
        public virtual void ConnectToPeers()
        {
            EndConnectToPeers(BeginConnectToPeers(null, null));
        }

        /// <summary>
        /// Initiates connections from the host to active peers.
        /// </summary>
        /// <param name="callback">user provided callback to be made upon completion</param>
        /// <param name="asyncState">user provided state provided in the callback</param>
        /// <returns>IAsyncResult corresponding to this call</returns>
        public virtual IAsyncResult BeginConnectToPeers(AsyncCallback callback, object asyncState)
        {
            if (!IsLocal)
                throw new InvalidOperationException(StringResources.ERR_GROUP_COMMAND_LOCAL_ONLY);

			return ManagementServices.Instance.BeginDoCommand(mgt_info_Literals.MGTI_THIS_HOST, (uint)Commands.HOST_CONN_ONLY, callback, asyncState);
        }

        /// <summary>
        /// Completes an asynchronous Connect To Peers operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the call to BeginConnectToPeers().</param>
        public virtual void EndConnectToPeers(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }

        /// <summary>
        /// Creates the set of configured peers to this host.
        /// </summary>
        public virtual void CreatePeerGroup()
        {
            EndCreatePeerGroup(BeginCreatePeerGroup(null, null));
        }

        /// <summary>
        /// Creates the set of configured peers to this host.
        /// </summary>
        /// <param name="callback">user provided callback to be made upon completion</param>
        /// <param name="asyncState">user provided state provided in the callback</param>
        /// <returns>IAsyncResult corresponding to this call</returns>
        public virtual IAsyncResult BeginCreatePeerGroup(AsyncCallback callback, object asyncState)
        {
            if (!IsLocal)
                throw new InvalidOperationException(StringResources.ERR_GROUP_COMMAND_LOCAL_ONLY);

            return ManagementServices.Instance.BeginDoCommand(mgt_info_Literals.MGTI_THIS_HOST, (uint)Commands.HOST_CREATE_ONLY, callback, asyncState);
        }

        /// <summary>
        /// Completes an asynchronous CreatePeerGroup() operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the call to BeginCreatePeerGroup().</param>
        public virtual void EndCreatePeerGroup(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }

        /// <summary>
        /// Disconnects the host from its peers.
        /// </summary>
        public virtual void DisconnectFromPeers()
        {
            EndDisconnectFromPeers(BeginDisconnectFromPeers(null, null));
        }

        /// <summary>
        /// Disconnects the host from its peers.
        /// </summary>
        /// <param name="callback">user provided callback to be made upon completion</param>
        /// <param name="asyncState">user provided state provided in the callback</param>
        /// <returns>IAsyncResult corresponding to this call</returns>
        public virtual IAsyncResult BeginDisconnectFromPeers(AsyncCallback callback, object asyncState)
        {
            if (!IsLocal)
                throw new InvalidOperationException(StringResources.ERR_GROUP_COMMAND_LOCAL_ONLY);

            return ManagementServices.Instance.BeginDoCommand(mgt_info_Literals.MGTI_THIS_HOST, (uint)Commands.HOST_DISCONNECT, callback, asyncState);
        }

        /// <summary>
        /// Completes an asynchronous DisconnectFromPeers operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult returned from the call to BeginDisconnectFromPeers().</param>
        public virtual void EndDisconnectFromPeers(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndDoCommand(asyncResult);
        }
#endregion

#region host properties
		/// <summary>
		/// Get/set the network interface IP Address used by the hosts.
		/// </summary>
		public virtual IPAddress NetInterface
		{
			get { return IPAddressFromUInt(this.hostInfo.net_interface); }
			set 
			{ 
				EnsureWritable();
				this.hostInfo.net_interface = IPAddressToUInt(value); 
			}
		}

		/// <summary>
		/// Get/set the IP Address that defines the host's network (subnetwork).
		/// </summary>
		public virtual IPAddress SubnetMask
		{
			get { return IPAddressFromUInt(hostInfo.subnet_mask); }
			set 
			{ 
				EnsureWritable(); 
				hostInfo.subnet_mask = IPAddressToUInt(value); 
			}
		}

		/// <summary>
		/// Determines whether a given IP Address is on the same subnet as this host.
		/// </summary>
		/// <param name="addr">The address in question.</param>
		/// <returns>True if on the same subnet, false otherwise.</returns>
		public virtual bool IsSameSubnet(IPAddress addr)
		{
			return (this.hostInfo.net_interface & this.hostInfo.subnet_mask) == (Host.IPAddressToUInt(addr) & hostInfo.subnet_mask);
		}

		/// <summary>
		/// Get the default IP Address based on the subnet mask.  Indicates the lowest host interface 
		/// IP address in the subnet the host is running on.
		/// </summary>
		public virtual IPAddress SubnetDefault
		{
			get
			{
				uint lowest = UInt32.MaxValue;
				uint subnet = this._hostId & hostInfo.subnet_mask;

				for (uint x = 0; x < hostInfo.num_if; ++x)
				{
					if ((hostInfo.host_if_list[x] & hostInfo.subnet_mask) == subnet)
					{
						if (lowest > hostInfo.host_if_list[x])
							lowest = hostInfo.host_if_list[x];
					}
				}

				return IPAddressFromUInt(lowest);
			}
		}

		/// <summary>
		/// Get/set the Multicast IP Address assigned to this host.  This address must be in the range of
		/// 224.0.1.3-224.0.1.40 and 239.255.2.3-239.255.2.40.
		/// </summary>
		public virtual IPAddress MulticastIP
		{
			get { return IPAddressFromUInt(hostInfo.disc_id); }
			set
			{
				EnsureWritable();
				uint inAddr = IPAddressToUInt(value);

                if (inAddr == UInt32.MaxValue)
					throw new ArgumentException("invalid Multicast IP Address", "value");

				this.hostInfo.disc_id = inAddr;
			}
		}

		/// <summary>
		/// Get/set the port that the API and REM-CLI clients will use to connect to this host through.
		/// </summary>
		public virtual uint ServerPort
		{
			get { return hostInfo.svr_port; }
			set 
			{
				EnsureWritable();

				if ((value > 0) && (value <= 65535))
					hostInfo.svr_port = value;
				else
					throw new ArgumentOutOfRangeException(StringResources.ERR_INVALID_PORT);
			}
		}

		/// <summary>
		/// Get/set the port other GCE servers in the peer group will use to communicate with this host (interconnect traffic).
		/// </summary>
		public virtual uint InterconnectPort
		{
			get { return hostInfo.int_port; }
			set 
			{ 
				EnsureWritable();

				if ((value > 0) && (value <= 65535))
					hostInfo.int_port = value;
				else
					throw new ArgumentOutOfRangeException(StringResources.ERR_INVALID_PORT);
			}
		}

		/// <summary>
		/// Describes the connectivity provided to and from this host to permit management clients (including this ME)
		/// to access this host.
		/// </summary>
		public virtual uint ManagementPort
		{
			get { return hostInfo.disc_port; }
			set 
			{ 
				EnsureWritable();
				if ((value > 0) && (value <= 65535))
					hostInfo.disc_port = value;
				else
					throw new ArgumentOutOfRangeException(StringResources.ERR_INVALID_PORT);
			}
		}

		/// <summary>
		/// Get/set the address of the primary network gateway used by the host.
		/// </summary>
		public virtual IPAddress GatewayAddress
		{
			get 
			{
				if (hostInfo.gateway_IP == 0)
					return null;

				return IPAddressFromUInt(hostInfo.gateway_IP); 
			}
			set 
			{ 
				EnsureWritable(); 
			
				if (value == null)
					hostInfo.gateway_IP = 0;
				else
					hostInfo.gateway_IP = IPAddressToUInt(value); 
			}
		}

		/// <summary>
		/// Get/set the port that the API clients will use to make TLS/SSL connections with this host.  
		/// Ports in the private range (i.e. ports greater than 49151) are recommended.
		/// </summary>
		public virtual uint SecureServerPort
		{
			get { return hostInfo.ssl_svr_port; }
			set 
			{ 
				EnsureWritable();
				if ((value >= 0) && (value <= 65535))
					hostInfo.ssl_svr_port = value;
				else
					throw new ArgumentOutOfRangeException(StringResources.ERR_INVALID_PORT);
			}
		}

		/// <summary>
		/// Get/set the port that management software will use to make TLS/SSL connections with this host.  
		/// </summary>
		public virtual uint SecureMgtPort
		{
			get { return hostInfo.ssl_mgt_port; }
			set 
			{ 
				EnsureWritable();

				if ((value >= 0) && (value <= 65535))
					hostInfo.ssl_mgt_port = value;
				else
					throw new ArgumentOutOfRangeException(StringResources.ERR_INVALID_PORT);
			}
		}

		/// <summary>
		/// Get/set the license key associated with this host.
		/// </summary>
		public virtual string LicenseKey
		{
			get { return hostInfo.LicenseKeyString; }
			set 
			{
				EnsureWritable(); 
				if (value.Length >= mgt_info_Literals.MGTI_MAX_LICENSEKEY_STRLEN)
					throw new ArgumentException(StringResources.ERR_INVALID_LICENSE_KEY);
				else
					hostInfo.LicenseKeyString = value; 
			}
		}

		/// <summary>
		/// Get/set the maximum storage (cache) to use on the host in MB.
		/// </summary>
		public virtual uint MaxStoreMemory
		{
			get { return hostInfo.max_store_memory; }
			set 
			{ 
				EnsureWritable();
				if (value <= 0)
					throw new ArgumentOutOfRangeException("value", value, StringResources.ERR_MAX_MEMORY_VALUE);
                 
				hostInfo.max_store_memory = value;
			}
		}

		/// <summary>
		/// Get/set whether the host automatically joins a peer group when it is started, matching the group
		/// specified by the peer settings.
		/// </summary>
		public virtual bool AutoJoin
		{
			get { return hostInfo.auto_join; }
			set 
			{ 
				EnsureWritable(); 
				hostInfo.auto_join = value; 
			}
		}

        #region license properties

        /// <summary>
		/// Get the date when the software maintenance license on this host expires.
		/// </summary>
		public virtual DateTime MaintenanceExpirationDate
		{
			get { return ConvertUIntToDate(hostInfo.maintdate); }
		}

		/// <summary>
		/// Get the date when the software license for this host expires.
		/// </summary>
		public virtual DateTime LicenseExpirationDate
		{
			get { return ConvertUIntToDate(hostInfo.keydate); }
		}

		/// <summary>
		/// Get the version this host has been licensed to use.
		/// </summary>
		public virtual Version LicensedVersion
		{
			get { return new Version((int)hostInfo.lic_major_version, (int)hostInfo.lic_minor_version); }
		}

		/// <summary>
		/// Get the maximum number of hosts allowed to be configured in a peer group.
		/// </summary>
		public virtual uint MaxLicensedHost
		{
			get { return hostInfo.max_licensed_nhosts; }
		}

		/// <summary>
		/// Get the number of remote CLI IP address / port pairs allowed to connect to this host.
		/// </summary>
		public virtual uint MaxLicensedRemCli
		{
			get { return hostInfo.max_remcli; }
		}

		/// <summary>
		/// Get a value indicating whether this host is licensed to act as a GeoServer.
		/// </summary>
		public virtual bool GeoServerLicensed
		{
			get { return hostInfo.lic_geoserver != 0;}
		}

		/// <summary>
		/// Get the GeoServer licensing mode.
		/// </summary>
		public virtual GeoServerLicensing GeoServerLicenseMode
		{
			get { return (GeoServerLicensing)hostInfo.lic_geoserver; }
		}

		/// <summary>
		/// Get a value indicating whether grid computing is enabled on this host.
		/// </summary>
		public virtual bool GridComputingLicensed
		{
			get { return (hostInfo.gce_enabled == 1 || hostInfo.gce_enabled == 2); }
		}

		/// <summary>
		/// Get a value indicating whether stream server is enabled on this host.
		/// </summary>
		public virtual bool StreamServerLicensed
		{
			get { return (hostInfo.gce_enabled == 2); }
		}
        #endregion

        #region host status properties

        /// <summary>
        /// Get the version of GCE software being used on this host.
        /// </summary>
        public virtual Version ServerVersion
		{
            get { return Library.VersionFromULONG(hostInfo.server_ver); }
		}

		/// <summary>
		/// Get the count of objects presently cached on a host.
		/// </summary>
		public virtual uint ObjectCount
		{
			get { return hostInfo.cur_nobj; }
		}

		/// <summary>
		/// Get the storage (in kilobytes) presently used to store objects on this host.
		/// </summary>
		public virtual ulong ObjectMemoryKBytes
		{
			get { return hostInfo.cur_objmem; }
		}

		/// <summary>
		/// Get the storage (in megabytes) presently used to store objects on this host.
		/// 
		/// NOTE: This method is implemented through rounding system.  Use carefully to avoid rounding issues!
		/// </summary>
		public virtual uint ObjectMemoryMegabytes
		{
			get { return (uint)Math.Ceiling(this.ObjectMemoryKBytes / 1024.0); }
		}

		/// <summary>
		/// Get the create request rate from API clients per second.
		/// </summary>
		public virtual uint CreatesPerSecond
		{
			get { return hostInfo.create_rate; }
		}

		/// <summary>
		/// Get the read request rate from API clients per second.
		/// </summary>
		public virtual uint ReadsPerSecond
		{
			get { return hostInfo.read_rate; }
		}

		/// <summary>
		/// Get the update request rate from API clients per second.
		/// </summary>
		public virtual uint UpdatesPerSecond
		{
			get { return hostInfo.update_rate; }
		}

		/// <summary>
		/// Get the delete request rate from API clients per second.
		/// </summary>
		public virtual uint DeletesPerSecond
		{
			get { return hostInfo.delete_rate; }
		}

		/// <summary>
		/// Get a value indicating whether management packs are enabled on this host.
		/// </summary>
		public virtual bool ManagementPackEnabled
		{
			get { return hostInfo.mgtpk_enabled != 0; }
		}

		/// <summary>
		/// Get a value indicating whether API clients are enabled on this host.
		/// </summary>
		public virtual bool ApiUsageEnabled
		{
			get { return hostInfo.sess_svr_only == 0; }
		}

		/// <summary>
		/// Get a value indicating whether the in-memory database server is enabled on this host.
		/// </summary>
		public virtual bool InMemoryDatabaseEnabled
		{
			get { return hostInfo.lic_hserver != 0; }
		}

		#endregion

        #region peer management

        /// <summary>
		/// Get/set the use of multicast peer discovery for the host.
		/// </summary>
		public virtual bool UseMulticast
		{
			get { return hostInfo.use_multicast; }
			set 
			{ 
				EnsureWritable(); 
				hostInfo.use_multicast = value; 
			}
		}

		/// <summary>
		/// Get the IP addresses of the peers to this host.
		/// </summary>
		public virtual PeerCollection PeerIpAddresses
		{
			get 
			{ 
				if (_peerColl == null)
				{
					_peerColl = new List<IPAddress>();

					for (int x = 0; x < hostInfo.num_peers; ++x)
						_peerColl.Add(IPAddressFromUInt(hostInfo.peer_ip[x]));

                    _peerColl.Sort(ipComparer);
				}

				return new PeerCollection(_peerColl); 
			}
		}
        #endregion

        #region GeoServer properties

        /// <summary>
        /// Get/set the name for the local GeoServer proxy on this host.  Setting a value of null (or whitespace; spaces and tabs)
        /// will disable the local GeoServer proxy.
        /// </summary>
        public virtual string LocalStoreName
		{
			get 
			{ 
				string geos_name = hostInfo.geos_local_name;

                if (geos_name == mgt_info_Literals.MGTI_NULL_GEOS_LOCALNM_STR)
                    return null;

                return geos_name;
			}
			set
			{
				EnsureWritable();
                if (value != null && value.Length > mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN)
                    throw new ArgumentException(string.Format("Local store name may not be longer than {0} characters.", mgt_info_Literals.MGTI_DEF_MAX_REM_NAMELEN));

				if (string.IsNullOrWhiteSpace(value))
					hostInfo.geos_local_name = mgt_info_Literals.MGTI_NULL_GEOS_LOCALNM_STR;
				else
					hostInfo.geos_local_name = value;
			}
        }

        #endregion
        #endregion

		/// <summary>
		/// Get the IP address of the Event Handler host.
		/// </summary>
		public virtual IPAddress EventHandlerIP
		{
			get { return IPAddressFromUInt(hostInfo.event_ip); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the host accepts OpenSSL connections.
		/// </summary>
		public virtual bool AcceptSSL
		{
			get { return (this.hostInfo.accept_ssl == 1); }
			set 
			{ 
				EnsureWritable();
				if (value == true)
					this.hostInfo.accept_ssl = 1;
				else
					this.hostInfo.accept_ssl = 0;
			}
		}

		/// <summary>
		/// Gets the number of server unit licenses that are available for the host.
		/// </summary>
		public virtual uint MaxServerUnitLicenses
		{
			get { return this.hostInfo.max_licensed_sul; }
		}

        /// <summary>
		/// Gets the number of  server unit licenses currently in use by the host.
		/// </summary>
		public virtual uint HostUnitLicenses
		{
			get { return this.hostInfo.lcl_sul; }
		}

		/// <summary>
		/// Gets the number of server unit licenses currently in use by the remote object store.
		/// </summary>
		public virtual uint NumServerUnitLicensesInUse
		{
			get { return this.hostInfo.nsul_in_use; }
		}
    }
}

using System;
using System.Net;

using Sydavan.ClientMgt.PInvoke;


namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Encapsulates a single partition on the heat map chart.
	/// </summary>
	public class HeatMapItem
	{
		private IPAddress _hostIP;
		private HeatMapStatus _status;

		/// <summary>
		/// Create an empty heat map item.
		/// </summary>
		internal HeatMapItem()
		{
            _hostIP = IPAddress.Any;
            _status = HeatMapStatus.Null;
        }


		/// <summary>
		/// Updates the HeatMapItem from corresponding native structure.
		/// </summary>
		/// <param name="newDescriptor">The HeatMapDescription to use to update this item.</param>
		/// <returns>True if something has actually changed, false if not.</returns>
		internal bool Update(HeatMapDescription newDescriptor)
		{
			bool bChanged = false;

			HeatMapStatus newStatus = (HeatMapStatus)newDescriptor.mgti_wrapper.status;
			IPAddress newHostIP = Utility.IPAddressFromUInt(newDescriptor.mgti_wrapper.host_id);

			if ((_status != newStatus) || (!_hostIP.Equals(newHostIP)))
				bChanged = true;

			_status = newStatus;
			_hostIP = newHostIP;

			return bChanged;
		}


		/// <summary>
		/// The host ID (normally a CONS group member) that owns this portion of the object hash table.
		/// </summary>
		public IPAddress HostIP
		{
			get { return _hostIP; }
        }

		/// <summary>
		/// Get the status for this heat map item.
		/// </summary>
		public HeatMapStatus Status
		{
			get { return _status; }
        }
    }
}

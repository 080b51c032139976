/*
 * Lists configured remote stores as RemoteStoreParameters, either all of them or those whose name
 * matches StoreName. GetRemoteStoreInfo returns an empty list when there are none, and null only
 * after an exception, which it keeps in _record for ProcessRecord to write.
 */
namespace Sydavan.Powershell.Management
{
	using System;
	using System.Collections.Generic;
	using System.Management.Automation;
	using System.Net;
	using Sydavan.ClientMgt;

	/// <summary>
	/// Get information on a remote store
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "RemoteStoreParameters")]
	public class GetRemoteStoreParametersCommand : Cmdlet
	{
		private ErrorRecord _record;

		[Parameter(Mandatory=false,
			Position=0,
			HelpMessage="Target store's name",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public string StoreName
		{
			get; set;
		}

		internal ErrorRecord GetLastError()
		{
			return _record;
		}

		protected override void ProcessRecord ()
		{
			List<RemoteStoreParameters> rslts = GetRemoteStoreInfo();
			if (rslts != null)
			{
				WriteObject(rslts, true);
			}
			else
			{
				WriteError(_record);
			}
		}

		internal List<RemoteStoreParameters> GetRemoteStoreInfo ()
		{
			try
			{
				IRemoteStoreCollection coll = (new SydavanRoot()).RemoteStores;
				// A null or empty collection returns an empty list, so the cmdlet writes nothing
				// and reports no error.
				if (coll != null && coll.Count > 0)
				{
					List<RemoteStoreParameters> sparams = new List<RemoteStoreParameters>(coll.Count);
					foreach (IRemoteStore store in coll)
					{
						Dictionary<IPAddress, int> gatewayPortMapping;
						if (store.Gateways != null && store.Gateways.Count > 0)
						{
							gatewayPortMapping = new Dictionary<IPAddress, int>(store.Gateways.Count);
							foreach (IGateway gw in store.Gateways)
							{
								// Keyed by gateway address; two gateways with the same address
								// make Add throw, which ends the whole call through the catch
								// below.
								gatewayPortMapping.Add(gw.IPAddress, gw.Port);
							}
						}
						else
						{
							// Stores without gateways still get an empty, non-null mapping.
							gatewayPortMapping = new Dictionary<IPAddress, int>(0);
						}

						if (string.IsNullOrEmpty(StoreName))
						{
							sparams.Add(new RemoteStoreParameters(store.Name, store.ManagementPort, store.AccessMode, store.AutoStart, store.UseSSL, store.Status, store.RequestRate, gatewayPortMapping));
						}
						else
						{
							// The third argument makes the comparison ignore case, so "Store1"
							// matches "STORE1"; more than one store can match.
							if (string.Compare(store.Name, StoreName, true) == 0)
							{
								sparams.Add(new RemoteStoreParameters(store.Name, store.ManagementPort, store.AccessMode, store.AutoStart, store.UseSSL, store.Status, store.RequestRate, gatewayPortMapping));
							}
						}
					}

					return sparams;
				}

				return new List<RemoteStoreParameters>(0);
			}
			catch (Exception ex)
			{
				_record = new ErrorRecord(ex, "", ErrorCategory.InvalidOperation, null);
			}

			return null;
		}
	}
}

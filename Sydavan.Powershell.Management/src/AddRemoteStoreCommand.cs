/*
 * Registers a named remote store with the management service after checking the cmdlet's
 * parameters. ProcessRecord calls ValidateRemoteStore, which stops at the first bad parameter and
 * otherwise hands off to AddRemoteStore. Both report failure by returning false and leaving an
 * ErrorRecord in _record, which ProcessRecord then writes. Success produces no pipeline output.
 */
namespace Sydavan.Powershell.Management
{
	using System;
	using System.Management.Automation;
	using System.Net;
	using Sydavan.ClientMgt;

	[Cmdlet(VerbsCommon.Add, "RemoteStore")]
	public class AddRemoteStoreCommand : Cmdlet
	{
		/// <summary>
		/// Set by whichever check or call failed last and never cleared on success, so GetLastError
		/// can still return an earlier record after a later call succeeds.
		/// </summary>
		private ErrorRecord _record;

		[Parameter(Mandatory=true,
			Position=0,
			HelpMessage="Store Name.",
            ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public string StoreName
		{
			get;
			set;
		}

		[Parameter(Mandatory=true,
			Position=1,
			HelpMessage="Remote Store's Gateway Address",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public IPAddress GatewayAddress
		{
			get;
			set;
		}

		[Parameter(Mandatory=true,
			Position=2,
			HelpMessage="Server Port. Default 721",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public int? ServerPort
		{
			get;
			set;
		}

		[Parameter(Mandatory=true,
			Position=3,
			HelpMessage="Management Port. Default 720",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public int? ManagementPort
		{
			get;
			set;
		}

		[Parameter(Mandatory=false,
			Position=4,
			HelpMessage="Access Mode. Default Push",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public RemoteStoreAccessMode? AccessMode
		{
			get;
			set;
		}

		[Parameter(Mandatory=false,
			Position=5,
			HelpMessage="Use secure. Default False",
			ValueFromPipeline=true,
			ValueFromPipelineByPropertyName=true)]
		public bool? UseSecure
		{
			get;
			set;
		}

		internal ErrorRecord GetLastError()
		{
			return _record;
		}

		protected override void ProcessRecord ()
		{
			if (!ValidateRemoteStore())
			{
				WriteError(_record);
			}
		}

		/// <summary>
		/// Checks run in the order name, gateway, server port, management port, and the first
		/// failure returns false; only when all pass does the result come from AddRemoteStore.
		/// </summary>
		internal bool ValidateRemoteStore ()
		{
			// Validate Parameters.
			if (string.IsNullOrEmpty (StoreName)
				|| // No empty string name allowed.
				StoreName.Length > 79
				|| // Max number of characters allowed for name.
				StoreName.IndexOfAny (new char[]{ ' ', ',', '\t' }) > -1)
			{ // No space or commas allowed in store name.
				// A name must be 1 to 79 characters with no space, comma or tab, so "east-1"
				// passes while "east 1" and "east,1" fail.
				_record = new ErrorRecord (new Exception ("Invalid Store Name."), "", ErrorCategory.InvalidArgument, GatewayAddress);
				return false;
			}
			else
			{
				if (GatewayAddress == null)
				{
					_record = new ErrorRecord (new Exception ("Invalid Gateway Address."), "", ErrorCategory.InvalidArgument, GatewayAddress);
					return false;
				}

				// Port 0-65535.
				if (ServerPort == null || ServerPort.Value < 0 || ServerPort.Value > 65535)
				{
					// Each port must be in 0..65535, and a null value also fails; 70000 or -1 is
					// rejected while 0 is accepted.
					_record = new ErrorRecord (new Exception ("Invalid Server port"), "", ErrorCategory.InvalidArgument, GatewayAddress);
					return false;
				}
				if (ManagementPort == null || ManagementPort.Value < 0 || ManagementPort.Value > 65535)
				{
					_record = new ErrorRecord (new Exception ("Invalid Management Port"), "", ErrorCategory.InvalidArgument, GatewayAddress);
					return false;
				}
			}

			return AddRemoteStore();
		}
	
		internal bool AddRemoteStore ()
		{
			try
			{
				IRemoteStoreCollection remoteStores = (new SydavanRoot()).RemoteStores;
				if (remoteStores != null)
				{
					// Reading .Value here relies on ValidateRemoteStore having already rejected
					// null ports.
					IGateway gateway = new Gateway(GatewayAddress, ServerPort.Value);
					// An unset AccessMode becomes Push and an unset UseSecure becomes false.
					remoteStores.Add(StoreName, ManagementPort.Value, gateway, AccessMode != null? AccessMode.Value: RemoteStoreAccessMode.Push, UseSecure != null && UseSecure.Value);
					return true;
				}
				else
				{
                    // A null remote store collection is reported with a not-licensed message, and
                    // false is returned.
                    _record = new ErrorRecord(new Exception("The client is not licensed for GeoServer."), "", ErrorCategory.InvalidOperation, StoreName);
				}
			}
			catch (Exception ex)
			{
				// Any exception from connecting, building the gateway or adding the store is kept
				// in _record, and false is returned.
				_record = new ErrorRecord(ex, "", ErrorCategory.InvalidOperation, StoreName);
			}

			return false;
		}
	}
}

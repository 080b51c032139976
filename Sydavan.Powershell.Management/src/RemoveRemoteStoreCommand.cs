/*
 * Removes a named remote store through the management service and reports any failure as a
 * PowerShell error. ProcessRecord calls RemoveRemoteStore, which returns false after putting an
 * ErrorRecord in _record, and ProcessRecord then writes that record.
 */
namespace Sydavan.Powershell.Management
{
	using System;
	using System.Collections.Generic;
	using System.Management.Automation;
	using Sydavan.ClientMgt;

	/// <summary>
	/// Remove remote store from a server.
	/// </summary>
	[Cmdlet(VerbsCommon.Remove, "RemoteStore")]
	public class RemoveRemoteStoreCommand : Cmdlet
	{

		/// <summary>
		/// Set only on failure and never cleared, so after a success GetLastError can still return
		/// an earlier error.
		/// </summary>
		private ErrorRecord _record;
		[Parameter(Mandatory=true, 
			Position=0,
			HelpMessage="Store Name.",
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
			if (!RemoveRemoteStore())
			{
                WriteError(_record);
			}
		}

		internal bool RemoveRemoteStore ()
		{
			try
			{
				IRemoteStoreCollection remoteStores = (new SydavanRoot()).RemoteStores;
				if (remoteStores != null)
				{
					remoteStores.Remove(StoreName);
					return true;
				}
			}
			catch(CantCompleteCommandException)
			{
				// The service's exception is replaced with a "no longer exists" message, keeping
				// StoreName as the target object.
				_record = new ErrorRecord(new CantCompleteCommandException("Store no longer exists."), "", ErrorCategory.InvalidOperation, StoreName);
				return false;
			}
			catch(Exception ex)
			{
				_record = new ErrorRecord(ex, "", ErrorCategory.InvalidOperation, StoreName);
				return false;
			}

			// Reached only when RemoteStores is null and nothing threw.
			_record = new ErrorRecord(new CantCompleteCommandException("Could not access store to complete request."), "", ErrorCategory.InvalidOperation, StoreName);
			return false;
		}
	}
}

/*
 * Adds or removes a gateway address and port on one named remote store, or on every store when no
 * name is given, and can refill a named store's gateway list. ProcessRecord calls
 * SetRemoteStoreInfo, which reports success as a bool and stores any exception in _record so it
 * can be written as a PowerShell error.
 */
using System;
using System.Management.Automation;
using Sydavan.ClientMgt;
using System.Net;
using System.Collections.Generic;

namespace Sydavan.Powershell.Management
{
    [Cmdlet(VerbsCommon.Set, "RemoteStoreParameters")]

    public class SetRemoteStoreParametersCommand : Cmdlet
    {
		/// <summary>
		/// Set only in the catch block, so it keeps the last failure even after a later successful
		/// call.
		/// </summary>
		private ErrorRecord _record;
      
        #region Cmdlet Parameters
        [Parameter(Mandatory = false, Position = 0, HelpMessage = "Target store's name",ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public string StoreName { get; set; }

 		[Parameter(Mandatory = false, Position = 1, HelpMessage = "Gateway IP address and server port number to add",ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public KeyValuePair<IPAddress, int>? AddGateway { get; set; }

 		[Parameter(Mandatory = false, Position = 2, HelpMessage = "Gateway IP address and server port number to remove", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public KeyValuePair<IPAddress, int>? RemoveGateway { get; set; }

		[Parameter(Mandatory = false, Position = 3, HelpMessage = "Boolean flag to populate the gateway list", ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public bool Populate { get; set; }

        #endregion

        /// <summary>
        /// Returns null until some call has failed.
        /// </summary>
        internal ErrorRecord GetLastError()
        {
            return _record;
        }

        protected override void ProcessRecord()
        {
            if(!this.SetRemoteStoreInfo())
              WriteError(_record);
        }
        
        internal bool SetRemoteStoreInfo()
        {
            try
            {
			   IRemoteStoreCollection rsc = new SydavanRoot().RemoteStores;
			
   			   // A null or empty collection changes nothing and still counts as success.
   			   if(rsc != null && rsc.Count > 0) 
			   {
           		foreach(IRemoteStore rs in rsc)
           		{
           		    // With StoreName null or empty, every store passes this filter. Otherwise
           		    // names are matched with culture-sensitive CompareTo.
           		    if(!string.IsNullOrEmpty(StoreName) && rs.Name.CompareTo(StoreName) != 0)
           		        continue;
           		    // Populate is ignored when no StoreName is given.
           		    if(!string.IsNullOrEmpty(StoreName) && rs.Name.CompareTo(StoreName) == 0 && Populate == true)
           		    {
           		        rs.Gateways.Populate();
           		    }
					if(AddGateway != null)
					{
						rs.Gateways.Add(AddGateway.Value.Key, AddGateway.Value.Value);
					}
					if(RemoveGateway != null)
					{
						rs.Gateways.Remove(RemoveGateway.Value.Key, RemoveGateway.Value.Value);
					}
           		}
          	  }
            
				return true;
			 }
             catch (Exception ex)
             {
                 // An exception from any store ends the loop, and stores already changed keep
                 // their changes.
                 _record = new ErrorRecord(ex, "", ErrorCategory.InvalidOperation, null);
             }
             return false;
        }
        
    }
}

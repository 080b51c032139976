/*
 * Removes one gateway, identified by IP address and server port, from a named remote store through
 * a native set-gateway call, and records any failure as the work item's exception.
 */
using System;
using System.Net;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
	internal class RemoveRemoteGatewayWorkItem : WorkItem
	{
		private string storeName; 
		private IPAddress ipAddress; 
		private int port;

		public RemoveRemoteGatewayWorkItem(string storeName, IPAddress ipAddress, int port, AsyncCallback callback, object asyncState)
			: base(callback, asyncState)
		{
			this.storeName = storeName;
			this.ipAddress = ipAddress;
			this.port = port;
		}

		public override void DoWork()
		{
			using (MGTI_GATEWAY_DESCR gw = new MGTI_GATEWAY_DESCR())
			{
				gw.status = 1; /* remove gateway */
				gw.gw_IP_addr = Utility.IPAddressToUInt(ipAddress);
				gw.gw_svr_port = (uint) port;
				gw.reserved = 0;

				// A NOT_FOUND result does not say what was missing, so the store itself is looked
				// up next to tell a missing store from a missing gateway.
				MGTI_ERR	 status = (MGTI_ERR)mgt_cli.Climgt_set_gateway_info(storeName, gw, true);
				
				if (status == MGTI_ERR.NOT_FOUND)
				{
					using (MGTI_REM_STORE_INFO remStore = new MGTI_REM_STORE_INFO())
					{
						status = (MGTI_ERR)mgt_cli.Climgt_get_remstore_info(storeName, remStore);
						
						if (status == MGTI_ERR.NOT_FOUND) 
						{
							AsyncResult.Exception = new RemoteStoreNotFoundException("Remote store was not found.");
						} 
						else
						{
							AsyncResult.Exception = new GatewayException("Gateway (IP address/server port pair) was not found.");
						}
					}
				}
				else 
				{
					// Every status other than NOT_FOUND, including success, goes through the
					// inherited TranslateStatus.
					AsyncResult.Exception = TranslateStatus(status);
				}

				AsyncResult.Result = this;
			}
		}
	}
}

/*
 * Sends host information to a native call and translates the returned status together with the
 * host id, which is read from the argument before a new MGTI_HOST_INFO is built from it.
 */
using System;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
	internal class SetHostInfoWorkItem : WorkItem
	{
		private uint _host_id;
		private MGTI_HOST_INFO host_info;
		

		public SetHostInfoWorkItem(MGTI_HOST_INFO host_info, AsyncCallback callback, object asyncState)
			: base(callback, asyncState)
		{
			_host_id = host_info.host_id;
			this.host_info = new MGTI_HOST_INFO(host_info);
		}

		public override void DoWork()
		{
			int status = mgt_cli.Climgt_set_hostinfo(host_info);
			
			AsyncResult.Exception = TranslateStatus(_host_id, status);
		}
	}
}

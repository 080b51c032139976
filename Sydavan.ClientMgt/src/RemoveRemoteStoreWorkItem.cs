/*
 * Removes a named remote store by passing null store info and true to the native set-remote-store
 * call; the translated status becomes the work item's exception, and the item itself becomes its
 * result.
 */
using System;
using Sydavan.ClientMgt.PInvoke;
using System.Diagnostics;

namespace Sydavan.ClientMgt
{
	internal class RemoveRemoteStoreWorkItem : WorkItem
	{
		private string storeName;

		public RemoveRemoteStoreWorkItem(string storeName, AsyncCallback callback, object asyncState)
			: base(callback, asyncState)
		{
			this.storeName = storeName;
		}

		public override void DoWork()
		{
			Debug.WriteLine("RemoveRemoteStoreWorkItem.DoWork calling Climgt_set_remstore_info " + storeName);
			int status = mgt_cli.Climgt_set_remstore_info(storeName, null, true);
			Debug.WriteLine("RemoveRemoteStoreWorkItem.DoWork returned from Climgt_set_remstore_info");
			AsyncResult.Exception = TranslateStatus(status);
			AsyncResult.Result = this;
		}
	}
}

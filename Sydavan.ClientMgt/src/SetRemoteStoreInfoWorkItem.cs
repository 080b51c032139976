/*
 * Writes a remote store's settings and its store access settings in one native call, using MGTI
 * objects built from the arguments when the item is constructed.
 */
using System;
using System.Threading;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
	internal class SetRemoteStoreInfoWorkItem : WorkItem
	{
		private string storeName; 
		private MGTI_REM_STORE_INFO store_info; 
		private MGTI_STORE_ACC_INFO store_acc_info;

		public SetRemoteStoreInfoWorkItem(string storeName, MGTI_REM_STORE_INFO store_info, MGTI_STORE_ACC_INFO store_acc_info, AsyncCallback callback, object asyncState)
			: base(callback, asyncState)
		{
			this.storeName = storeName;
			this.store_info = new MGTI_REM_STORE_INFO(store_info);
			this.store_acc_info = new MGTI_STORE_ACC_INFO(store_acc_info);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Interlocked.Exchange sets the field to null and hands back the old object, so a
				// repeated Dispose finds null and disposes nothing a second time.
				Interlocked.Exchange(ref store_info, null)?.Dispose();
			}

			base.Dispose(disposing);
		}

		public override void DoWork()
		{
			// The translated status becomes the exception, and the item itself becomes the result.
			int status = mgt_cli.Climgt_set_remstore_info_ex(storeName, store_info, store_acc_info, false);
			AsyncResult.Exception = TranslateStatus(status);
			AsyncResult.Result = this;
		}
	}
}

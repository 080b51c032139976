/*
 * Starts a restore by passing the CLIMGT_BR_ARGS built at construction to a native call, and
 * records the translated backup/restore status as the exception.
 */
using System;
using Sydavan.ClientMgt.PInvoke;
using System.Threading;

namespace Sydavan.ClientMgt
{
	internal class StartRestoreWorkItem : WorkItem
	{
		public CLIMGT_BR_ARGS br_args;

		public StartRestoreWorkItem(CLIMGT_BR_ARGS br_args, AsyncCallback callback, object asyncState)
			: base(callback, asyncState)
		{
			this.br_args = new CLIMGT_BR_ARGS(br_args);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				Interlocked.Exchange(ref br_args, null)?.Dispose();
			}

			base.Dispose(disposing);
		}

		public override void DoWork()
		{
			int status = mgt_cli.Climgt_br_start_restore(br_args);
			AsyncResult.Exception = TranslateBackRestStatus(status);
			AsyncResult.Result = this;
		}

		internal override bool IsEquivalentRequest(object workItem)
		{
			// Any two StartRestoreWorkItem instances count as the same request whatever their
			// arguments, and the hash code agrees by using only the type.
			return workItem.GetType() == typeof(StartRestoreWorkItem);
		}

		internal override int GetRequestHashCode()
		{
			return typeof(StartRestoreWorkItem).GetHashCode();
		}
	}
}

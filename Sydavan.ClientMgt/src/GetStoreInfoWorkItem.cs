using System;
using System.Threading;

using Sydavan.ClientMgt.PInvoke;


namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Obtains store information by PInvoking Climgt_get_storinfo().
	/// </summary>
	internal class GetStoreInfoWorkItem : WorkItem
	{
        /// <summary>
        /// StoreInfo that's been read from the store
        /// </summary>
        public MGTI_STOR_INFO store_info;

		/// <summary>
		/// public constructor.
		/// </summary>
		/// <param name="callback">callback from the BeginXXX function. Need to pass it to the base class</param>
		/// <param name="asyncState">asyncState from Begin function. need to pass it to the base class</param>
		public GetStoreInfoWorkItem(AsyncCallback callback, object asyncState) : base(callback, asyncState)
		{
            store_info = new MGTI_STOR_INFO();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MGTI_STOR_INFO old = Interlocked.Exchange(ref store_info, null);
                if (old != null)
                    old.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Calls the effecting method 'Climgt_get_storinfo'
        /// </summary>
        public override void DoWork()
		{
			int rc = mgt_cli.Climgt_get_storinfo(store_info);

			AsyncResult.Exception = TranslateStatus(0, rc);
			AsyncResult.Result = this;
		}

        /// <summary>
        /// IsEquivalentRequest is used to prevent the same request from being made twice, for example
        /// when a user refreshes manually and the timer fires for an auto refresh.  We want this method
        /// to return true for workItems such as this one that are of the same type and are intentended
        /// to get the same kind of data from the SYDAVAN ME.
        /// </summary>
        internal override bool IsEquivalentRequest(object workItem)
        {
            return (workItem.GetType() == typeof(GetStoreInfoWorkItem));
        }

        /// <summary>
        /// Override the default hashcode function, and hash all objects of type GetStoreInfoWorkItem
        /// to the same bin.
        /// </summary>
        internal override int GetRequestHashCode()
        {
            return typeof(GetStoreInfoWorkItem).GetHashCode();
        }
    }
}

using System;

using Sydavan.ClientMgt.PInvoke;


namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Obtains an array of StoreAccessInfo by PInvoking Climgt_create_mgti_store_acc_info_array() and Climgt_get_store_acc_info().
    /// </summary>
    internal class GetStoreAccessInfoWorkItem : WorkItem
    {
        /// <summary>
        /// Array of StoreAccessInfo items that have been read from the store
        /// </summary>
        public StoreAccessDescription[] storeAccessDescription;

        /// <summary>
        /// public constructor.
        /// </summary>
        /// <param name="callback">callback from the BeginXXX function. Need to pass it to the base class</param>
        /// <param name="asyncState">asyncState from Begin function. need to pass it to the base class</param>
        public GetStoreAccessInfoWorkItem(AsyncCallback callback, object asyncState)
            : base(callback, asyncState)
        {
            storeAccessDescription = null;
        }

        /// <summary>
        /// Calls the SYDAVAN management library to fetch the access information for a store.
        /// </summary>
        public override void DoWork()
        {
            using (IArrayAccessor<MGTI_STORE_ACC_INFO> storeAccessInfo = mgt_cli.Climgt_create_mgti_store_acc_info_array(mgt_info_Literals.MGTI_MAX_STORE_ACC_DESCR))
            {
                int status = mgt_cli.Climgt_get_store_acc_info(storeAccessInfo);

                if (status >= 0)
                {
                    storeAccessDescription = new StoreAccessDescription[status];

                    for (int x = 0; x < status; ++x)
                    {
                        storeAccessDescription[x] = new StoreAccessDescription
                        {
                            mgti_wrapper = new MGTI_STORE_ACC_INFO(storeAccessInfo[x])
                        };
                    }

                    AsyncResult.Result = this;
                }
                else
                {
                    if (status == -104)	// MGTIE_BADARGS
                    {
                        AsyncResult.Exception = new ArgumentException("Bad arguments were provided to the SYDAVAN management library while retrieving store access information.");
                    }
                    else 
                    if (status == -114) // MGTIE_FUL
                    {
                        AsyncResult.Exception = new CantCompleteCommandException("The SYDAVAN management library was unable to complete retrieval of store access information.");
                    }
                    else
                    {
                        AsyncResult.Exception = new CantCompleteCommandException("The SYDAVAN management library returned error " + status + " while retrieving store access information.");
                    }
                }
            }
        }

        /// <summary>
        /// IsEquivalentRequest is used to prevent the same request from being made twice, for example
        /// when a user refreshes manually and the timer fires for an auto refresh.  We want this method
        /// to return true for workItems such as this one that are of the same type and are intentended
        /// to get the same kind of data from the SYDAVAN ME.
        /// </summary>
        internal override bool IsEquivalentRequest(object workItem)
        {
            return (workItem.GetType() == typeof(GetStoreAccessInfoWorkItem));
        }

        /// <summary>
        /// Override the default hashcode function, and hash all objects of type GetStoreAccessInfoWorkItem
        /// to the same bin.
        /// </summary>
        internal override int GetRequestHashCode()
        {
            return typeof(GetStoreAccessInfoWorkItem).GetHashCode();
        }
    }
}

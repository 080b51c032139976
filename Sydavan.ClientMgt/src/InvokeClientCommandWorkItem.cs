using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// A work item to invoke a client command on the items in a store. Created by helper methods, not intended for direct use.
    /// </summary>
    internal class InvokeClientCommandWorkItem : WorkItem
    {
        string storeName;
        uint command;

        /// <summary>
        /// Create a work item that invokes a client command on a store
        /// </summary>
        /// <param name="storeName">Store name; null specifies the local store</param>
        /// <param name="command">Command</param>
        /// <param name="callback">
        /// An AsyncCallback delegate that is invoked when the invocation completes.
        /// </param>
        /// <param name="asyncState">
        /// A user-provided object that distinguishes this particular asynchronous 
        /// request from other requests.
        /// </param>
        public InvokeClientCommandWorkItem(string storeName, uint command, 
            System.AsyncCallback callback, object asyncState)
            : base(callback, asyncState)
        {
            if (storeName == null)
                this.storeName = string.Empty;
            else
                this.storeName = storeName;
            this.command = command;
        }

        /// <summary>
        /// Method to DoWork
        /// </summary>
        public override void DoWork()
        {
            int status = mgt_cli.Climgt_cli_cmd(command, storeName);
            AsyncResult.Exception = TranslateStatus(status);
            AsyncResult.Result = this;
        }
    }
}

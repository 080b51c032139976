namespace Sydavan.ClientMgt {

using System;
using PInvoke;

/// <summary>
/// A WorkItem that encapsulates a call to the Climgt_await_host_change client API call.
/// </summary>
internal class WaitForHostChangeWorkItem : WorkItem
{
    private UInt32 _host_id;

    internal override bool IsEquivalentRequest(object workItem) {
        return ((WaitForHostChangeWorkItem) workItem)._host_id == _host_id;
    }

    /// <summary>
    /// Creates a new WaitForHostChangeWorkItem that will invoke the specified callback when it is complete.
    /// </summary>
    /// <param name="host_id">The host being monitored.</param>
    /// <param name="callback">The callback to invoke when the coommand is complete.</param>
    /// <param name="asyncState">Arbitrary data supplied by the caller when they requested the command to run.</param>
    public WaitForHostChangeWorkItem(UInt32 host_id, System.AsyncCallback callback, object asyncState)
        : base(callback, asyncState)
    {
        _host_id = host_id;
    }   // end of constructor


    /// <summary>
    /// Executes the command.
    /// </summary>
    // Called by the regular worker thread.
    public override void DoWork() {
        try {
            int status = mgt_cli.Climgt_await_host_change (_host_id);

            AsyncResult.Exception = TranslateStatus(_host_id,  status);
        } catch (System.Threading.ThreadAbortException)
        {
            // nothing to do
        }
    }   // end of DoWork
}   // end of WaitForHostChangeWorkItem
}   // end of namespace

namespace Sydavan.ClientMgt {

using System;
using PInvoke;

/// <summary>
/// A WorkItem for testing the store performance.
/// </summary>
internal class TestStoreWorkItem : WorkItem
{
    /// <summary>
    /// Creates a new TestStoreWorkItem that will invoke the specified callback when it is complete.
    /// </summary>
    /// <param name="callback">The callback to invoke when the coommand is complete.</param>
    /// <param name="asyncState">Arbitrary data supplied by the caller when they requested the command to run.</param>
    public TestStoreWorkItem(System.AsyncCallback callback, object asyncState)
        : base(callback, asyncState)
    {}   // end of constructor

    /// <summary>
    /// Executes the command.
    /// </summary>
    // Called by the regular worker thread.
    public override void DoWork()
    {
        int status = mgt_cli.Climgt_test_store();

        AsyncResult.Exception = TranslateStatus(0,  status);
    }   // end of DoWork

    /// <summary>
    /// Interprets an SSAPI status code.
    /// </summary>
    /// <param name="host_id">The host involved.</param>
    /// <param name="status">The status code.</param>
    protected override System.Exception TranslateStatus(UInt32 host_id, int status)
    {
        if (status == (int)ReturnCode.SS_ERR) {
            switch ((TestStoreErrorValues)mgt_cli.Climgt_get_last_errval()) {

                case TestStoreErrorValues.ERR_STORE_NOT_ACTIVE:
                    return new CantCompleteCommandException(StringResources.ERR_STORE_NOT_ACTIVE);

                case TestStoreErrorValues.ERR_TEST_FAILED:
                    return new CantCompleteCommandException(StringResources.ERR_TEST_FAILED);

                case TestStoreErrorValues.ERR_TEST_NOT_STARTED:
                    return new CantCompleteCommandException(StringResources.ERR_TEST_NOT_STARTED);

                default:
                    return new System.NotSupportedException(StringResources.ERR_UnexpectedCliMgtReturnCode + status);
            }   // end of switch of commonly-ignored SSAPI status codes
        } else
            return base.TranslateStatus(0, status);   // all other SSAPI status codes are handled normally
    }   // end of TranslateStatus

    #region overrides of WorkItem methods, called from regular worker thread

    internal override bool IsEquivalentRequest(object workItem) {
        return workItem.GetType() == typeof(TestStoreWorkItem);
    }   // end of IsEquivalentRequest

    internal override int GetRequestHashCode() { return typeof(TestStoreWorkItem).GetHashCode(); }

    #endregion overrides of WorkItem methods, called from regular worker thread
}   // end of TestStoreWorkItem
}   // end of namespace

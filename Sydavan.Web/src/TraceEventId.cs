/*
 * Fixed numeric event IDs for the providers' trace output: 100 to 102 mark counter failures, and
 * 110 to 118 mark outcomes of operations on single entries.
 */
namespace Sydavan.Web
{
    /// <summary>
    /// Event IDs of the providers' trace output.
    /// </summary>
    internal enum TraceEventId
    {
        OCPInstPerfCounterFailed = 100,
        OCPInstMissPerfCounterFailed = 101,
        OCPInstAddPerfCounterFailed = 102,
        OCPEntryAlreadyExists = 110,
        OCPEntryPastExpiration = 111,
        OCPEntryAdded = 112,
        OCPEntryNotFound = 113,
        OCPEntrySuccess = 114,
        OCPEntryRemoved = 115,
        OCPEntrySetPastExpiration = 116,
        OCPEntrySetAdd = 117,
        OCPEntrySetOverwrite = 118,
    }
}

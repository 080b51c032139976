/*
 * COM dual interface through which automation clients register hosts and then list VMs, regions
 * and zones on a named host within a timeout. Queries are posted per host and instance, polled
 * with IsQueryCompleted and fetched with GetResult by a string query id. Arrays cross to COM as
 * SafeArrays of IDispatch, so each element is an automation object.
 */
using System;
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("73339C89-969D-4ED2-9A02-C603A82888E2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPrivaVex
    {
        void StopWork();
        void AddHost([MarshalAs(UnmanagedType.IDispatch)] object connectionProperties);
        
        [return:MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        Array EnumVMs(string host, int timeout);
        
        string PostQuery(string host, string instance, string query, int timeout);

        int GetResultsCount();

        void ClearResults();

        bool IsQueryCompleted(string queryID);

        [return:MarshalAs(UnmanagedType.IDispatch)]
        object GetResult(string queryID);
        
        [return:MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        Array EnumRegions(string host, int timeout);
        
        [return:MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
        Array EnumZones(string host, int timeout);
    }
}

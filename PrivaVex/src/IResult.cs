/*
 * Read-only COM dual interface for a query outcome: a success flag, an error message, the query
 * text, its data array and the time taken.
 */
using System;
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("8B3B92FF-7281-4AC2-96FC-635DE3D549F6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IResult
    {
        bool Success { get; }

        string ErrorMessage { get; }

        string Query { get; }

        Array Data { [return: MarshalAs(UnmanagedType.SafeArray)] get; }

        long ActualTimeTaken { get; }
    }
}

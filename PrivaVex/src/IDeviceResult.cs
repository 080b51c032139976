/*
 * Read-only COM dual interface pairing a device name with one numeric parameter value.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("695BBF1C-F48C-45CF-9712-F496ACA30837")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDeviceResult
    {
        string Name { get; }

        double ParamValue { get; }
    }
}

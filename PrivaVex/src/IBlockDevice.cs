/*
 * Read-only COM dual interface describing one disk attached to a virtual machine: its size, type,
 * mode, interface and boot flag.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("512C4856-AD62-4204-B310-3DCF913775AC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBlockDevice
    {
        string Name { get; }

        long Size { get; }

        string Type { get; }

        string Kind { get; }

        string Mode { get; }

        string Interface { get; }

        bool Boot { get; }
    }
}

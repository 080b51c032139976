/*
 * Read-only COM dual interface giving a region's name and description.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("BD2D3ECB-A176-41E5-A69E-31F0A3BA8190")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRegionInfo
    {
        string Name { get; }

        string Description { get; }
    }
}

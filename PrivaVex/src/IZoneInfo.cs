/*
 * Read-only COM dual interface giving a zone's name, description and region.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("26358608-AA82-4FFC-9C82-17765C7260F4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IZoneInfo
    {
        string Name { get; }

        string Description { get; }

        string Region { get; }
    }
}

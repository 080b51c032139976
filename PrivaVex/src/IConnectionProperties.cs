/*
 * Settable COM dual interface holding the settings used to reach one project: name, project id,
 * key file path and zone.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
    [ComVisible(true)]
    [Guid("9868EB4F-5B49-41F0-B9B6-09ADCAB85463")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IConnectionProperties
    {
        string Name { get; set; }
        
        string ProjectId { get; set; }
        
        string KeyFilePath { get; set; }
        
        string Zone { get; set; }
    }
}

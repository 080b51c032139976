using System.Runtime.InteropServices;

namespace PrivaVex
{
  [ComVisible(true)]
  [Guid("1746E5A8-C998-40C3-9596-C2C36390D359")]
  [ClassInterface(ClassInterfaceType.None)]
  public class ZoneInfo:IZoneInfo
  {
    /// <summary>Zone name</summary>
    public string Name { get; set; }

    /// <summary>Zone's description</summary>
    public string Description { get; set; }

    /// <summary>Region that contains the zone</summary>
    public string Region { get; set; }
  }
}

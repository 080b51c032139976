/*
 * Region name and description for COM callers, reachable only through IRegionInfo since no class
 * interface is generated.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
  [ComVisible(true)]
  [Guid("6993E65D-185E-4037-9DEF-6057CDCB4AF0")]
  [ClassInterface(ClassInterfaceType.None)]
  public class RegionInfo : IRegionInfo
  {
    ///<summary>Region name</summary>
    public string Name { get; set; }

    ///<summary>Region description</summary>
    public string Description { get; set; }
  }
}

/*
 * Named numeric value for COM callers, who reach it only through IDeviceResult since no class
 * interface is generated.
 */
using System.Runtime.InteropServices;

namespace PrivaVex
{
  [ComVisible(true)]
  [Guid("173C6374-F179-44B2-BFDA-5643EDF5CED8")]
  [ClassInterface(ClassInterfaceType.None)]
  public class DeviceResult : IDeviceResult
  {
    ///<summary>Parameter's name</summary>
    public string Name { get; set; }

    ///<summary>Parameter's value</summary>
    public double ParamValue { get; set; }
  }
}

using System.Runtime.InteropServices;

namespace PrivaVex
{
  [ComVisible(true)]
  [Guid("D91A7038-E951-4FF3-B05F-39738D863250")]
  [ClassInterface(ClassInterfaceType.None)]
  public class BlockDevice: IBlockDevice
  {
    ///<summary>Device's name</summary>
    public string Name { get; internal set; }

    ///<summary>Size of the device (MBytes)</summary>
    public long Size { get; internal set; }

    ///<summary>Device's type</summary>
    public string Type { get; internal set; }

    ///<summary>Device's kind</summary>
    public string Kind { get; internal set; }

    ///<summary>Device's mode</summary>
    public string Mode { get; internal set; }

    ///<summary>Device's interface</summary>
    public string Interface { get; internal set; }

    ///<summary>Device's boot flag</summary>
    public bool Boot { get; internal set; }
  }
}

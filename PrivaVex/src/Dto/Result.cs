using System;
using System.Runtime.InteropServices;

namespace PrivaVex.Dto
{
  [ComVisible(true)]
  [Guid("1C6D3689-CB70-4BD5-AE71-0F994FD35629")]
  [ClassInterface(ClassInterfaceType.None)]
  public class Result : IResult
  {
    /// <summary>Is query completed successfully or not</summary>
    public bool Success { get; set; }

    /// <summary>Error message</summary>
    public string ErrorMessage { get; set; }

    /// <summary>Query string</summary>
    public string Query { get; set; }

    /// <summary>Query's data</summary>
    public Array Data { get; set; }

    /// <summary>Time taken by the query</summary>
    public long ActualTimeTaken { get; set; }
  }
}

/*
 * Exposes the file descriptor for the compute proto definitions through a read-only static
 * property backed by a private static field.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Google.Cloud.Compute.V1 {

  /// <summary>Holder for reflection information generated from google/cloud/compute/v1/compute.proto</summary>
  public static partial class ComputeReflection {

    #region Descriptor
    /// <summary>
    /// Shared by every caller; as a static reference field it reads null until some code assigns
    /// it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>File descriptor for google/cloud/compute/v1/compute.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the stored reference itself, so all callers see the same descriptor instance.
      get { return descriptor; }
    }
    #endregion
  }

}

#endregion Designer generated code

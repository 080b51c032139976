/*
 * Wraps a native AppDomainID pointer so managed code can compare it, pass it to native calls and
 * free it at most once. Equality is pointer identity. The two conversion helpers return the
 * pointer after checking the disposed flag. Every dispose path, including the finalizer, leads to
 * one Interlocked-guarded delete that then clears the pointer.
 */
using System;
using System.Security;
using System.Threading;

namespace Sydavan.Client {
  #region MAppDomainId
  public unsafe class MAppDomainID : IDisposable, IEquatable<MAppDomainID> {
    int _isDisposed;
    AppDomainID* _appDomainId;

    #region IEquatable<MAppDomainID>
    /// <summary>
    /// Two wrappers are equal only when both hold the same non-null pointer. A disposed instance
    /// has a null pointer, so it compares unequal to everything, even itself.
    /// </summary>
    public virtual bool Equals(MAppDomainID other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      AppDomainID* otherPtr = other._appDomainId;
      if (otherPtr == null) return false;
      AppDomainID* thisPtr = _appDomainId;
      if (thisPtr == null) return false;
      return (thisPtr == otherPtr);
    }

    #endregion

    public bool op_Equality(MAppDomainID other) {
      if (ReferenceEquals(other, null)) {
        return false;
      } else {
        return Equals(other);
      }
    }

    public bool op_Inequality(MAppDomainID other) {
      return (ReferenceEquals(other, null)) || (!Equals(other));
    }

    /// <summary>
    /// A null wrapper maps to a null pointer here, whereas AsNativeReference throws
    /// ArgumentNullException for the same input. Both throw ObjectDisposedException after disposal.
    /// </summary>
    internal static AppDomainID* op_Implicit(MAppDomainID managedAdi) {
      if (object.Equals(managedAdi, null)) return null;
      if (managedAdi._isDisposed != 0)
        throw new ObjectDisposedException("managedAdi");
      return managedAdi._appDomainId;
    }
    internal static AppDomainID* AsNativeReference(MAppDomainID managedAdi) {
      if (object.Equals(managedAdi, null)) throw new ArgumentNullException("managedAdi");
      if (managedAdi._isDisposed != 0)
        throw new ObjectDisposedException("managedAdi");
      return managedAdi._appDomainId;
    }
    void DisposeManaged() {
      // Exchange sets the flag and returns its old value in one atomic step, so only the first of
      // repeated or concurrent dispose calls reaches delete.
      if (Interlocked.Exchange(ref _isDisposed, 1) == 0) {
        uint allocatedSize = 16;
        Sydavan.Client.Module1.delete(_appDomainId, allocatedSize);
        _appDomainId = null;
      }
    }
    void DisposeUnmanaged() {
      if (Interlocked.Exchange(ref _isDisposed, 1) == 0) {
        uint allocatedSize = 16;
        Sydavan.Client.Module1.delete(_appDomainId, allocatedSize);
        _appDomainId = null;
      }
    }

    #region Finalizer
    ~MAppDomainID() {
      Dispose(false);
    }
    #endregion

    #region IDisposable
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        DisposeManaged();
      } else {
        DisposeUnmanaged();
      }
    }

    /// <summary>
    /// Clean up any resources being used. Calls Dispose(true) allowing the abstract
    /// instance to free up as much memory as possible.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
  #endregion
}

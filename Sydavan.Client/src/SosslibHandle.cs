/*
 * Holds a native session handle together with its application-domain identifier, and closes the
 * handle once through any dispose path or the finalizer. The handle is stored as an int so that
 * Interlocked can swap in -1. As a uint, -1 is uint.MaxValue, which marks the handle closed.
 */
using System;
using System.Security;
using System.Threading;

namespace Sydavan.Client {
  #region SosslibHandle
  public unsafe class SosslibHandle : IDisposable {
    int _handle;
    MAppDomainID _appDomainId;
    internal SosslibHandle(uint handle, MAppDomainID appDomainId) {
      // An incoming uint.MaxValue becomes -1, the closed marker, so it never reaches
      // Sosslib_close.
      _handle = (int)handle;
      if (ReferenceEquals(appDomainId, null))
        throw new ArgumentNullException("appDomainId");
      _appDomainId = appDomainId;
    }

    internal uint op_Implicit() {
      return (uint)_handle;
    }
    internal AppDomainID* op_Implicit(AppDomainID* a) {
      if (object.ReferenceEquals(_appDomainId, null))
        throw new InvalidOperationException("SosslibHandle.AppDomainId is null");
      MAppDomainID.op_Implicit(a, _appDomainId);
      return a;
    }


    internal int Close() {
      // Returned when the handle is already closed. With handle 5, the first Close swaps in -1 and
      // returns Sosslib_close(5); a second call sees uint.MaxValue and returns -102.
      int ret = -102;
      uint h = (uint)Interlocked.Exchange(ref _handle, -1);
      if (h != uint.MaxValue) {
        ret = Sydavan.Client.Module1.Sosslib_close(h);
      }
      return ret;
    }
    internal uint AsyncContextId {
      get {
        // After Close this reads uint.MaxValue.
        return (uint)_handle;
      }
    }
    void DisposeManaged() {
      Close();
    }
    void DisposeUnmanaged() {
      Close();
    }

    #region Finalizer
    ~SosslibHandle() {
      Dispose(false);
    }
    #endregion

    #region IDisposable
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        Close();
      } else {
        Close();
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

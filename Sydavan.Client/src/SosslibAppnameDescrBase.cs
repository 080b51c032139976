using System;
using System.Security;

namespace Sydavan.Client {
  #region SosslibAppnameDescrBase
  public unsafe class SosslibAppnameDescrBase : IDisposeTracker, IDisposable {
    /// <summary>
    /// This is called by the public Dispose() and the Dispose(bool) methods, 
    /// regardless of the value passed to Dispose(bool). 
    /// Use this to call Dispose() on any owned, managed objects, but not objects that were passed in.
    /// </summary>
    void DisposeManagedResources() {
      DisposeUnmanagedResources();
    }
    /// <summary>
    /// This is called only by the public Dispose() method.
    /// Use this to noisily clean up resources, and to call Dispose() on any disposable things that were passed IN.
    /// </summary>
    void DisposeUnmanagedResources() {   // * * * * * NOTE * * * * * //
      // "this" may be partially constructed at this point (see the constructors below)
      if (_ownsNativeStruct) {
        if (_nativeStruct != null) {
          Sydavan.Client.Module1.delete((void*)_nativeStruct, 292);
          GC.RemoveMemoryPressure(_allocatedSize);
          _allocatedSize = 0;
        }
      }
      _nativeStruct = null;
    }

    #region Internal fields, properties and methods
    uint _allocatedSize;
    bool _ownsNativeStruct;
    SOSSLIB_APPNAME_DESCR* _nativeStruct;
    IDisposeTracker _host;

    protected SOSSLIB_APPNAME_DESCR* NativeStruct {
      get {
        if (_nativeStruct == null)
          throw new ObjectDisposedException(typeof(SosslibAppnameDescr).Name);
        var host = _host;
        if (host != null && host.IsDisposed)
          throw new ObjectDisposedException(typeof(SosslibAppnameDescr).Name, "Host struct has been disposed");
        return _nativeStruct;
      }
    }

    /// <summary>
    /// Tells us whether this instance "owns" _nativeStruct (and therefore should delete it)
    /// </summary>
    protected bool OwnsNativeStruct {
      get { return _ownsNativeStruct; }
    }
    #endregion

    #region Native handle management (SosslibStruct)

    /// <summary>
    /// Returns true if the handle is invalid
    /// </summary>
    protected bool IsDisposed {
      get {
        return (_nativeStruct == null);
      }
    }

    bool IDisposeTracker.IsDisposed {
      get {
        return IsDisposed;
      }
    }

    /// <summary>
    /// Returns the size of the native struct
    /// </summary>
    protected static int GetNativeStructSize() {
      return 292;
    }

    /// <summary>
    /// Constructor is used when ownsNativeStruct is false/
    /// </summary>
    internal SosslibAppnameDescrBase(IDisposeTracker host, SOSSLIB_APPNAME_DESCR* existingValue) {
      this._nativeStruct = existingValue;
      this._ownsNativeStruct = false;
      _allocatedSize = 0;
      _host = host;
    }
    #endregion

    #region Finalizer
    ~SosslibAppnameDescrBase() {
      Dispose(false);
    }
    #endregion

    #region IDisposable
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        DisposeUnmanagedResources();
      } else {
        DisposeUnmanagedResources();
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

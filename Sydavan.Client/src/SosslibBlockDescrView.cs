/*
 * Presents an inline array of SOSSLIB_BLOCK_DESCR that lives inside another native struct, such as
 * block_list in an extdata descriptor. The view owns no memory, so disposing it releases nothing.
 * Its disposed state mirrors its host's, so its element wrappers stop working once the host is
 * disposed.
 */
using System;
using System.Security;

namespace Sydavan.Client {
  #region SosslibBlockDescrView
  public unsafe class SosslibBlockDescrView : IArrayAccessor<SosslibBlockDescr>, IDisposeTracker {

    SosslibBlockDescr[] _wrappers;
    void DisposeManagedResources() {
    }
    #region Internal fields, properties and methods
    IDisposeTracker _host;
    #endregion

    #region Array access
    int _length;
    SOSSLIB_BLOCK_DESCR* _array;
    #endregion

    #region Host struct management (SosslibStruct)

    /// <summary>
    /// Has the host struct instance been disposed?
    /// </summary>
    protected bool IsDisposed {
      get {
        var host = _host;
        // A view with no host reports itself disposed. The constructor rejects a null host, so in
        // practice this value follows host.IsDisposed.
        return (host == null) || host.IsDisposed;
      }
    }

    bool IDisposeTracker.IsDisposed {
      get {
        return IsDisposed;
      }
    }

    #endregion

    #region Constructors
    internal SosslibBlockDescrView(IDisposeTracker host, SOSSLIB_BLOCK_DESCR* a, int length) {
      if (host == null)
        throw new ArgumentNullException("host");
      if (a == null)
        throw new ArgumentNullException("array");
      _host = host;
      _array = a;
      _length = length;
      // length is not validated; a negative value makes this allocation throw OverflowException.
      _wrappers = new SosslibBlockDescr[length];
    }

    #endregion

    #region IDisposable
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        DisposeManagedResources();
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

    public virtual byte[] AsBytes {
      get; set;
    }
    public virtual SosslibBlockDescr this[int index] {
      get {
        if (_host.IsDisposed)
          throw new ObjectDisposedException(_host.GetType().FullName);
        if (index >= 0 && index < _length) {
          var returnValue = _wrappers[index];
          if (Object.Equals(returnValue, null)) {
            // Elements are 12 bytes apart, so index 1 lies 12 bytes past _array. The new wrapper
            // takes this view as its host.
            returnValue = new SosslibBlockDescr(this, (SOSSLIB_BLOCK_DESCR*)((byte*)_array + (index * 12)));
            _wrappers[index] = returnValue;
          }
          return returnValue;
        } else throw new ArgumentOutOfRangeException();
      }
    }
    public virtual int Length {
      get {
        return _length;
      }
    }
  }
  #endregion
}

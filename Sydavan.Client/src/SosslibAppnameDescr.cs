/*
 * Exposes a 292-byte native SOSSLIB_APPNAME_DESCR as properties and provides an array accessor
 * over a block of them. Each property reads or writes the struct through the base NativeStruct,
 * which throws once the wrapper or its host is disposed. The array class hands out element
 * wrappers that point into its own buffer and use the array as their host. It caches these
 * wrappers per index and frees the buffer only when it owns it.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;


namespace Sydavan.Client
{
    #region SosslibAppnameDescr

    public unsafe class SosslibAppnameDescr : SosslibAppnameDescrBase
    {
        private void Init()
        {
        }

        public SosslibAppnameDescr(byte[] copyFrom) : base(copyFrom)
        {
        }

        public SosslibAppnameDescr(SosslibAppnameDescr copyFrom) : base(copyFrom)
        {
        }

        public SosslibAppnameDescr()
        {
        }

        #region Internal methods

        /// <summary>
        /// Constructor is used when ownsNativeStruct is false/
        /// </summary>
        internal SosslibAppnameDescr(IDisposeTracker host, SOSSLIB_APPNAME_DESCR* existingValue) :
             base(host, existingValue)
        {
        }

        public static int NativeSize
        {
            get { return 292; }
        }

        public static IArrayAccessor<Sydavan.Client.SosslibAppnameDescr> CreateArray(int count)
        {
            return new Sydavan.Client.SosslibAppnameDescrArray(count);
        }

        #endregion
        public string app_name
        {
            get
            {
                // Reads bytes from the fixed app_name buffer up to the first null byte and decodes
                // them as ANSI.
                var ret = Marshal.PtrToStringAnsi(new IntPtr(((SOSSLIB_APPNAME_DESCR*)NativeStruct)->app_name));
                return ret;
            }

            set
            {
                // The string is first copied into an unmanaged ANSI buffer. The finally block
                // frees that buffer whether or not strncpy_s succeeds. The setter leaves
                // app_name_len unchanged.
                var p0Ptr = Marshal.StringToHGlobalAnsi(value);
                try
                {
                    Sydavan.Client.Module1.strncpy_s(((SOSSLIB_APPNAME_DESCR*)NativeStruct)->app_name, 281, (sbyte*)p0Ptr.ToPointer(), uint.MaxValue);
                }
                finally
                {
                    Marshal.FreeHGlobal(p0Ptr);
                }
            }

        }
        public uint app_name_len
        {
            get
            {
                var ret = (((SOSSLIB_APPNAME_DESCR*)NativeStruct)->app_name_len);
                return ret;
            }

            set
            {
                (((SOSSLIB_APPNAME_DESCR*)NativeStruct)->app_name_len) = value;
            }

        }
        public uint app_id
        {
            get
            {
                var ret = (((SOSSLIB_APPNAME_DESCR*)NativeStruct)->app_id);
                return ret;
            }

            set
            {
                (((SOSSLIB_APPNAME_DESCR*)NativeStruct)->app_id) = value;
            }

        }
    }

    #endregion

    #region SosslibAppnameDescrArray


    /// <summary>
    /// The native descriptors lie back to back at a NativeSize-byte stride. _wrappers holds at most
    /// one element wrapper per index. Each wrapper uses this array as its host, so its properties
    /// throw ObjectDisposedException once the array has been disposed.
    /// </summary>
    public unsafe class SosslibAppnameDescrArray : IArrayAccessor<SosslibAppnameDescr>, IDisposeTracker
    {
        /// <summary>
        /// This is called by the public Dispose() and the Dispose(bool) methods, 
        /// regardless of the value passed to Dispose(bool). 
        /// Use this to call Dispose() on any owned, managed objects, but not objects that were passed in.
        /// </summary>
        private SosslibAppnameDescr[] _wrappers;
        private void DisposeManagedResources()
        {
            DisposeUnmanagedResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This is called only by the public Dispose() method.
        /// Use this to noisily clean up resources, and to call Dispose() on any disposable things that were passed IN.
        /// </summary>
        private void DisposeUnmanagedResources()
        {
            // Only an owned buffer is passed to Module1.apf; a borrowed buffer is left to its
            // owner.
            if (_isOwned)
            {
                if (_array != null)
                {
                    Sydavan.Client.Module1.apf (_array);
                }
            }
            // The pointer is cleared in both cases. This makes IsDisposed true and makes later
            // indexer calls throw.
            _array = null;
        }

        #region Native handle management (SosslibStruct)

        /// <summary>
        /// Returns true if the handle is invalid
        /// </summary>
        protected bool IsDisposed
        {
            get
            {
                return _array == null;
            }
        }

        bool IDisposeTracker.IsDisposed
        {
            get
            {
                return IsDisposed;
            }
        }

        #endregion

        #region Finalizer

        ~SosslibAppnameDescrArray()
        {
            Dispose(false);
        }

        #endregion

        #region Cast operators

        /// <summary>
        /// Returns the raw pointer without a disposed check, so it yields null after disposal.
        /// Passing a null array reference throws NullReferenceException.
        /// </summary>
        internal static implicit operator SOSSLIB_APPNAME_DESCR* (SosslibAppnameDescrArray obj)
        {
            return obj._array;
        }



        #endregion

        #region IDisposable
        /// <summary>
        /// Both branches release the buffer; the finalizer path only skips SuppressFinalize. A
        /// second call finds _array null and frees nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeUnmanagedResources();
                GC.SuppressFinalize(this);
            }
            else
            {
                DisposeUnmanagedResources();
            }
        }

        /// <summary>
        /// Clean up any resources being used. Calls Dispose(true) allowing the abstract
        /// instance to free up as much memory as possible.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        public virtual SosslibAppnameDescr this[int index]
        {
            get
            {
                // Disposal is checked before the bounds, so a disposed array throws
                // ObjectDisposedException even for an out-of-range index.
                if (_array == null) throw new ObjectDisposedException("ArrayOfStruct");
                if (index >= 0 && index < _length)
                {
                    var returnValue = _wrappers[index];
                    if (Object.Equals(returnValue, null))
                    {
                        // The element address is the base plus index times 292 bytes; index 3 is
                        // 876 bytes in. Later reads of the same index return the cached wrapper.
                        returnValue = new SosslibAppnameDescr(this, (SOSSLIB_APPNAME_DESCR*)((byte*)_array + (index * 292)));
                        _wrappers[index] = returnValue;
                    }
                    return returnValue;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("index");
                }
            }
        }
        /// <summary>
        /// Plain auto-property: it holds only what is assigned and is not linked to the native
        /// buffer.
        /// </summary>
        public virtual byte[] AsBytes
        {
            get; set;
        }
        public virtual int Length
        {
            get
            {
                return _length;
            }
        }
        #region Private fields


        protected bool _isOwned;
        protected int _length;
        protected SOSSLIB_APPNAME_DESCR* _array;

        #endregion
    }


    #endregion
}

using System;
using System.Security;


namespace Sydavan.Client
{
    #region SydavanKeyList

    public unsafe class SydavanKeyList : SydavanKeyListBase
    {
        private void Init()
        {
        }

        public SydavanKeyList(byte[] copyFrom) : base(copyFrom)
        {
        }

        public SydavanKeyList(SydavanKeyList copyFrom) : base(copyFrom)
        {
        }

        public SydavanKeyList()
        {
        }

        #region Internal methods

        /// <summary>
        /// Constructor is used when ownsNativeStruct is false/
        /// </summary>
        internal SydavanKeyList(IDisposeTracker host, SYDAVAN_KEY_LIST* existingValue) :
             base(host, existingValue)
        {
        }

        public static int NativeSize
        {
            get { return 8; }
        }

        public static IArrayAccessor<Sydavan.Client.SydavanKeyList> CreateArray(int count)
        {
            return new Sydavan.Client.SydavanKeyListArray(count);
        }

        #endregion
        public uint reserved
        {
            get
            {
                var ret = ((SYDAVAN_KEY_LIST*)NativeStruct)->reserved;
                return ret;
            }

            set
            {
                ((SYDAVAN_KEY_LIST*)NativeStruct)->reserved = value;
            }

        }
        public uint num_keys
        {
            get
            {
                var ret = ((SYDAVAN_KEY_LIST*)NativeStruct)->num_keys;
                return ret;
            }

            set
            {
                ((SYDAVAN_KEY_LIST*)NativeStruct)->num_keys = value;
            }

        }
    }

    #endregion

    #region SydavanKeyListArray


    public unsafe class SydavanKeyListArray : IArrayAccessor<SydavanKeyList>, IDisposeTracker
    {
        /// <summary>
        /// This is called by the public Dispose() and the Dispose(bool) methods, 
        /// regardless of the value passed to Dispose(bool). 
        /// Use this to call Dispose() on any owned, managed objects, but not objects that were passed in.
        /// </summary>
        private SydavanKeyList[] _wrappers;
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
            if (_isOwned)
            {
                if (_array != null)
                {
                    Sydavan.Client.Module1.apf (_array);
                }
            }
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

        ~SydavanKeyListArray()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable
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

        public virtual SydavanKeyList this[int index]
        {
            get
            {
                if (_array == null) throw new ObjectDisposedException("ArrayOfStruct");
                if (index >= 0 && index < _length)
                {
                    var returnValue = _wrappers[index];
                    if (Object.Equals(returnValue, null))
                    {
                        returnValue = new SydavanKeyList(this, (SYDAVAN_KEY_LIST*)((byte*)_array + (index * 8)));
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
        protected SYDAVAN_KEY_LIST* _array;

        #endregion
    }


    #endregion
}

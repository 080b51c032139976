using System;
using System.Security;


namespace Sydavan.Client
{
    #region SosslibBlockDescr

    public unsafe class SosslibBlockDescr : SosslibBlockDescrBase
    {
        private void Init()
        {
        }

        public SosslibBlockDescr(byte[] copyFrom) : base(copyFrom)
        {
        }

        public SosslibBlockDescr(SosslibBlockDescr copyFrom) : base(copyFrom)
        {
        }

        public SosslibBlockDescr()
        {
        }

        #region Internal methods

        /// <summary>
        /// Constructor is used when ownsNativeStruct is false/
        /// </summary>
        internal SosslibBlockDescr(IDisposeTracker host, SOSSLIB_BLOCK_DESCR* existingValue) :
             base(host, existingValue)
        {
        }

        public static int NativeSize
        {
            get { return 12; }
        }

        public static IArrayAccessor<Sydavan.Client.SosslibBlockDescr> CreateArray(int count)
        {
            return new Sydavan.Client.SosslibBlockDescrArray(count);
        }

        #endregion
        public void* pdata
        {
            get
            {
                var ret = ((SOSSLIB_BLOCK_DESCR*)NativeStruct)->pdata;
                return ret;
            }

            set
            {
                ((SOSSLIB_BLOCK_DESCR*)NativeStruct)->pdata = value;
            }

        }
        public uint data_len
        {
            get
            {
                var ret = ((SOSSLIB_BLOCK_DESCR*)NativeStruct)->data_len;
                return ret;
            }

            set
            {
                ((SOSSLIB_BLOCK_DESCR*)NativeStruct)->data_len = value;
            }

        }
        public uint data_type
        {
            get
            {
                var ret = ((SOSSLIB_BLOCK_DESCR*)NativeStruct)->data_type;
                return ret;
            }

            set
            {
                ((SOSSLIB_BLOCK_DESCR*)NativeStruct)->data_type = value;
            }

        }
    }

    #endregion

    #region SosslibBlockDescrArray


    public unsafe class SosslibBlockDescrArray : IArrayAccessor<SosslibBlockDescr>, IDisposeTracker
    {
        /// <summary>
        /// This is called by the public Dispose() and the Dispose(bool) methods, 
        /// regardless of the value passed to Dispose(bool). 
        /// Use this to call Dispose() on any owned, managed objects, but not objects that were passed in.
        /// </summary>
        private SosslibBlockDescr[] _wrappers;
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

        ~SosslibBlockDescrArray()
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

        public virtual SosslibBlockDescr this[int index]
        {
            get
            {
                if (_array == null) throw new ObjectDisposedException("ArrayOfStruct");
                if (index >= 0 && index < _length)
                {
                    var returnValue = _wrappers[index];
                    if (Object.Equals(returnValue, null))
                    {
                        returnValue = new SosslibBlockDescr(this, (SOSSLIB_BLOCK_DESCR*)((byte*)_array + (index * 12)));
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
        protected SOSSLIB_BLOCK_DESCR* _array;

        #endregion
    }


    #endregion
}

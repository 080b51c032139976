/*
 * Wraps the 44-byte native SOSSLIB_EXTDATA_DESCR. It exposes the struct's scalar fields, its raw
 * object-data pointer and its embedded block_list, plus an array accessor over consecutive
 * descriptors. Every property goes through the base NativeStruct check, so access after the
 * wrapper or its host is disposed throws ObjectDisposedException. The embedded block list is
 * exposed through a SosslibBlockDescrView whose host is this descriptor. Descriptor arrays hand
 * out cached element wrappers whose host is the array.
 */
using System;
using System.Security;


namespace Sydavan.Client
{
    #region SosslibExtdataDescr

    public unsafe class SosslibExtdataDescr : SosslibExtdataDescrBase
    {
        private void Init()
        {
        }

        public SosslibExtdataDescr(byte[] copyFrom) : base(copyFrom)
        {
        }

        public SosslibExtdataDescr(SosslibExtdataDescr copyFrom) : base(copyFrom)
        {
        }

        public SosslibExtdataDescr()
        {
        }

        #region Internal methods

        /// <summary>
        /// Constructor is used when ownsNativeStruct is false/
        /// </summary>
        internal SosslibExtdataDescr(IDisposeTracker host, SOSSLIB_EXTDATA_DESCR* existingValue) :
             base(host, existingValue)
        {
        }

        public static int NativeSize
        {
            get { return 44; }
        }

        public static IArrayAccessor<Sydavan.Client.SosslibExtdataDescr> CreateArray(int count)
        {
            return new Sydavan.Client.SosslibExtdataDescrArray(count);
        }

        #endregion
        public uint reserved0
        {
            get
            {
                var ret = ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->reserved0;
                return ret;
            }

            set
            {
                ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->reserved0 = value;
            }

        }
        public uint reserved1
        {
            get
            {
                var ret = ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->reserved1;
                return ret;
            }

            set
            {
                ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->reserved1 = value;
            }

        }
        /// <summary>
        /// Only the pointer value is read or written. The memory it addresses is neither copied nor
        /// freed by this wrapper, and obj_data_len does not change with it.
        /// </summary>
        public void* pobj_data
        {
            get
            {
                var ret = ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->pobj_data;
                return ret;
            }

            set
            {
                ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->pobj_data = value;
            }

        }
        public uint obj_data_len
        {
            get
            {
                var ret = ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->obj_data_len;
                return ret;
            }

            set
            {
                ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->obj_data_len = value;
            }

        }
        /// <summary>
        /// Stored as given; block_list below does not read this count.
        /// </summary>
        public uint num_blocks
        {
            get
            {
                var ret = ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->num_blocks;
                return ret;
            }

            set
            {
                ((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->num_blocks = value;
            }

        }
        public IArrayAccessor<SosslibBlockDescr> block_list
        {
            get
            {
                // Each get builds a new view over the address of the block_list field, with the
                // length fixed at 2, so element wrappers are not shared between gets. The view's
                // host is this descriptor, so its elements throw once this descriptor's native
                // pointer is cleared.
                var ret = new Sydavan.Client.SosslibBlockDescrView(this, &((SOSSLIB_EXTDATA_DESCR*)NativeStruct)->block_list, 2);
                return ret;
            }

        }
    }

    #endregion

    #region SosslibExtdataDescrArray


    /// <summary>
    /// A contiguous array of descriptors at a 44-byte stride. A wrapper is created on first access
    /// to each index and then kept in _wrappers.
    /// </summary>
    public unsafe class SosslibExtdataDescrArray : IArrayAccessor<SosslibExtdataDescr>, IDisposeTracker
    {
        /// <summary>
        /// This is called by the public Dispose() and the Dispose(bool) methods, 
        /// regardless of the value passed to Dispose(bool). 
        /// Use this to call Dispose() on any owned, managed objects, but not objects that were passed in.
        /// </summary>
        private SosslibExtdataDescr[] _wrappers;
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
            // Only an owned buffer is freed through Module1.apf.
            if (_isOwned)
            {
                if (_array != null)
                {
                    Sydavan.Client.Module1.apf (_array);
                }
            }
            // Cleared in every case, even when the memory was borrowed, so IsDisposed turns true
            // and the indexer throws.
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

        ~SosslibExtdataDescrArray()
        {
            Dispose(false);
        }

        #endregion



        #region IDisposable
        /// <summary>
        /// Both paths release the buffer; a second call finds _array null and frees nothing.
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

        public virtual SosslibExtdataDescr this[int index]
        {
            get
            {
                // The disposed check runs before the range check.
                if (_array == null) throw new ObjectDisposedException("ArrayOfStruct");
                if (index >= 0 && index < _length)
                {
                    var returnValue = _wrappers[index];
                    if (Object.Equals(returnValue, null))
                    {
                        // Index 2 maps to byte offset 88 from _array.
                        returnValue = new SosslibExtdataDescr(this, (SOSSLIB_EXTDATA_DESCR*)((byte*)_array + (index * 44)));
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
        /// Holds only the value assigned to it; it is not linked to the native buffer.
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


        /// <summary>
        /// _isOwned decides whether disposal frees _array, and _length bounds the indexer.
        /// </summary>
        protected bool _isOwned;
        protected int _length;
        protected SOSSLIB_EXTDATA_DESCR* _array;

        #endregion
    }


    #endregion
}

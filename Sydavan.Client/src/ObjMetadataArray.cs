/*
 * Presents a native block of SYDAVAN_OBJ_METADATA records as an indexed list of SydavanObjMetadata
 * wrappers. The indexer builds each element's wrapper lazily at a 448-byte stride, gives it this
 * array as host, and caches it in _wrappers, so repeated reads of one index return the same
 * object. Element wrappers borrow their memory and fail once the array is disposed. Disposal frees
 * the block only when _isOwned is set.
 */
namespace Sydavan.Client
{
    using System;
    using System.Security.Permissions;

    public partial class ObjMetadataArray : IArrayAccessor<SydavanObjMetadata>, IDisposeTracker
    {
        /// <summary>
        /// When true, disposal passes _array to Module1.apf; otherwise the block belongs elsewhere
        /// and is only forgotten.
        /// </summary>
        private bool _isOwned;

        private int _length;

        private unsafe SYDAVAN_OBJ_METADATA* _array;

        private SydavanObjMetadata[] _wrappers;

        private void InternalDispose()
        {
            this.InternalDispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe void InternalDispose(bool isDisposing)
        {
			if (_isOwned)
			{
				if (_array != null)
				{
					Module1.apf((void*)_array);
				}
			}
			// Nulling the pointer even when it is not owned is what makes IsDisposed true and a
			// repeat Dispose harmless.
			_array = null;
			
        }

        protected unsafe bool IsDisposed { get { return (_array == null); } }

        bool IDisposeTracker.IsDisposed { get { return IsDisposed; } }

        public virtual unsafe SydavanObjMetadata this[int index]
        {
            get
            {
                if (_array == null)
                {
                    throw new ObjectDisposedException("ArrayOfStruct");
                }
                if ((index < 0) || (index >= _length))
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                SydavanObjMetadata ret = _wrappers[index];
                if ((object)ret == null)
                {
                    unsafe
                    {
                        // An element's address is the base plus index × 448, so index 1 starts at
                        // byte offset 448.
                        ret = new SydavanObjMetadata(this, (SYDAVAN_OBJ_METADATA*)((byte*)_array + (index * 448)));
                    }
                    _wrappers[index] = ret;
                }
                return ret;
            }
        }

        public virtual byte[] AsBytes { get; set; }

        public virtual int Length
        {
            get
            {
                return _length;
            }
        }

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                InternalDispose();
            }
            else
            {
                InternalDispose(false);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/*
 * Presents a native block of SOSSLIB_INVOKE_PARAMS records as an indexed list of
 * SosslibInvokeParams wrappers. The indexer builds each element's wrapper on first access, points
 * it into the block at a 168-byte stride, gives it this array as host, and caches it in _wrappers.
 * Because elements check their host, reads through an element throw ObjectDisposedException once
 * the array is disposed. Disposal frees the block only when _isOwned is set, and always nulls
 * _array, which is what IsDisposed tests.
 */
namespace Sydavan.Client
{
    using System;
    using System.Security.Permissions;

    public partial class InvokeParamsArray : IArrayAccessor<SosslibInvokeParams>, IDisposeTracker
    {
        /// <summary>
        /// When true, disposal hands _array to Module1.apf; when false the block belongs elsewhere
        /// and is only forgotten.
        /// </summary>
        private bool _isOwned;

        private int _length;

        private unsafe SOSSLIB_INVOKE_PARAMS* _array;

        private SosslibInvokeParams[] _wrappers;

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
			// Nulling even a borrowed pointer marks the array disposed, and makes a second Dispose
			// do nothing.
			_array = null;
			
        }

        protected unsafe bool IsDisposed { get { return (_array == null); } }

        bool IDisposeTracker.IsDisposed { get { return IsDisposed; } }

        public virtual unsafe SosslibInvokeParams this[int index]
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
                SosslibInvokeParams ret = _wrappers[index];
                if ((object)ret == null)
                {
                    unsafe
                    {
                        // An element's address is the base plus index × 168, so index 2 starts at
                        // byte offset 336.
                        ret = new SosslibInvokeParams(this, (SOSSLIB_INVOKE_PARAMS*)((byte*)_array + (index * 168)));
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

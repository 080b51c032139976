/*
 * Presents a contiguous native block of 40-byte object keys as an indexable collection, handing
 * out one cached SydavanObjKey view per element with the array as host. Disposing the array frees
 * the block only when _isOwned is set and always clears the pointer, after which the indexer
 * throws ObjectDisposedException.
 */
namespace Sydavan.Client {
    using Generic;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;

    public partial class SydavanObjKeyArray : IArrayAccessor<SydavanObjKey>, IDisposeTracker {
        /// <summary>
        /// When false, disposal drops the pointer without freeing the block.
        /// </summary>
        private bool _isOwned;
        private int _length;
        private unsafe SYDAVAN_OBJKEY* _array;
        private SydavanObjKey[] _wrappers;

        private void __MarkOwnedArrayForDeleting() {
            this.__DisposeOwnedArray();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call finds a null pointer and frees nothing.
        /// </summary>
        private unsafe void __DisposeOwnedArray() {
            if (this._isOwned) {
                SYDAVAN_OBJKEY* local1 = this._array;
                if (local1 != null) {
                    Methods.delete_array((void*)local1);
                }
            }
            this._array = null;
        }

        protected unsafe bool IsDisposed {
            get {
                return ((void*) this._array) == null;
            }
        }

        bool IDisposeTracker.IsDisposed {
            get {
                return this.IsDisposed;
            }
        }

        /// <summary>
        /// Returns the raw block pointer with no disposed check; it is null after disposal.
        /// </summary>
        [SpecialName]
        internal unsafe SYDAVAN_OBJKEY* op_Implicit() {
            return this._array;
        }

        public virtual unsafe SydavanObjKey this[int index] {
            get {
                if (this._array == null) {
                    throw new ObjectDisposedException("ArrayOfStruct");
                }
                if ((index < 0) || (index >= this._length)) {
                    throw new ArgumentOutOfRangeException("index");
                }
                SydavanObjKey wrapper = this._wrappers[index];
                // The wrapper is cached after first use, so callers share one instance per index.
                if (object.Equals(wrapper, null)) {
                    // Element i starts i × 40 bytes in, so index 2 begins at offset 80.
                    wrapper = new SydavanObjKey(this, (SYDAVAN_OBJKEY*) ((index * 0x28L) + ((long) this._array)));
                    this._wrappers[index] = wrapper;
                }
                return wrapper;
            }
        }

        public virtual byte[] AsBytes { get; set; }

        public virtual int Length {
            get {
                return this._length;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                this.__DisposeOwnedArray();
                GC.SuppressFinalize(this);
            } else {
                this.__DisposeOwnedArray();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

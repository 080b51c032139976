/*
 * Provides the array and single-struct plumbing for 104-byte native index headers.
 * SydavanIndexHdrArray steps through a contiguous block in 0x68-byte strides and caches one
 * SydavanIndexHdr view per element, each with the array as host. SydavanIndexHdrBase holds one
 * header pointer, owned or borrowed, and checks both itself and its host on every field access. In
 * both classes Dispose frees memory only when it is owned and then clears the pointer, which is
 * the only disposed signal the other members read.
 */
namespace Sydavan.Client {
    using Generic;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;

    public partial class SydavanIndexHdrArray : IArrayAccessor<SydavanIndexHdr>, IDisposeTracker {
        /// <summary>
        /// When false, disposal drops the pointer without freeing the block.
        /// </summary>
        private bool _isOwned;
        private int _length;
        private unsafe SYDAVAN_INDEX_HDR* _array;
        /// <summary>
        /// Per-element wrapper cache, filled on first access to each index.
        /// </summary>
        private SydavanIndexHdr[] _wrappers;

        private void __MarkOwnedArrayForDeleting() {
            this.__DisposeOwnedArray();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The pointer is cleared even for borrowed blocks, so header views built on this array
        /// fail their host check once it is disposed.
        /// </summary>
        private unsafe void __DisposeOwnedArray() {
            if (this._isOwned) {
                SYDAVAN_INDEX_HDR* local1 = this._array;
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

        public virtual unsafe SydavanIndexHdr this[int index] {
            get {
                // Disposal is tested before the range, so a disposed array never reports a range
                // error.
                if (this._array == null) {
                    throw new ObjectDisposedException("ArrayOfStruct");
                }
                if ((index < 0) || (index >= this._length)) {
                    throw new ArgumentOutOfRangeException("index");
                }
                SydavanIndexHdr wrapper = this._wrappers[index];
                if (object.Equals(wrapper, null)) {
                    // Header i starts i × 104 bytes in, so index 1 begins at 104 and index 2 at
                    // 208.
                    wrapper = new SydavanIndexHdr(this, (SYDAVAN_INDEX_HDR*) ((index * 0x68L) + ((long) this._array)));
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

    public partial class SydavanIndexHdrBase : IDisposeTracker, IDisposable {
        private uint _allocatedSize;
        /// <summary>
        /// False for views into an array or parent struct, so disposal never frees a host's memory.
        /// </summary>
        private bool _ownsNativeStruct;
        private unsafe SYDAVAN_INDEX_HDR* _nativeStruct;
        private IDisposeTracker _host;

        private void __MarkNativeStructForDeleting() {
            this.__DisposeNativeStruct();
        }

        /// <summary>
        /// Frees the 104 bytes and removes the recorded memory pressure only when owned, then
        /// resets _allocatedSize; the pointer is nulled in all cases.
        /// </summary>
        private unsafe void __DisposeNativeStruct() {
            if (this._ownsNativeStruct) {
                SYDAVAN_INDEX_HDR* local1 = this._nativeStruct;
                if (local1 != null) {
                    Methods.delete((void*)local1, 104u);
                    GC.RemoveMemoryPressure((long)this._allocatedSize);
                    this._allocatedSize = 0;
                }
            }
            this._nativeStruct = null;
        }

        /// <summary>
        /// Guards every header field accessor; the host test stops a header view from reading an
        /// array or parent after that has been disposed.
        /// </summary>
        protected unsafe SYDAVAN_INDEX_HDR* NativeStruct {
            get {
                if (this._nativeStruct == null) {
                    throw new ObjectDisposedException(typeof(SydavanIndexHdr).Name);
                }
                IDisposeTracker host = this._host;
                if ((host != null) && host.IsDisposed) {
                    throw new ObjectDisposedException(typeof(SydavanIndexHdr).Name, "Host struct has been disposed");
                }
                return this._nativeStruct;
            }
        }

        protected bool OwnsNativeStruct {
            get {
                return this._ownsNativeStruct;
            }
        }

        protected unsafe bool IsDisposed {
            get {
                return ((void*) this._nativeStruct) == null;
            }
        }

        bool IDisposeTracker.IsDisposed {
            get {
                return this.IsDisposed;
            }
        }

        protected static int GetNativeStructSize() {
            return 104;
        }

        /// <summary>
        /// Borrowing constructor: records the host for the disposed check and takes neither
        /// ownership nor an allocation size.
        /// </summary>
        internal unsafe SydavanIndexHdrBase(IDisposeTracker host, SYDAVAN_INDEX_HDR* existingValue) {
            this._nativeStruct = existingValue;
            this._ownsNativeStruct = false;
            this._allocatedSize = 0;
            this._host = host;
        }

        /// <summary>
        /// Gives null for a null wrapper or a disposed one and never throws, unlike NativeStruct.
        /// </summary>
        internal static unsafe SYDAVAN_INDEX_HDR* op_Implicit(SydavanIndexHdrBase p) {
            if (object.Equals(p, null)) {
                return null;
            }
            return p._nativeStruct;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                this.__DisposeNativeStruct();
            } else {
                this.__DisposeNativeStruct();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/*
 * Wraps native 32-byte index-value records for managed code in two forms: an array view that hands
 * out one cached wrapper per element, and a base class that points at a single record it either
 * owns or borrows from a host. Each element wrapper is built with the array as its host, so once
 * the array releases its block, every field access through that element throws. Release goes
 * through Dispose, which frees memory only when the object owns it and always clears the pointer,
 * and that cleared pointer is what IsDisposed and the host checks read.
 */
namespace Sydavan.Client {
    using Generic;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;

    public partial class SydavanIndexValueArray : IArrayAccessor<SydavanIndexValue>, IDisposeTracker {
        /// <summary>
        /// Decides whether disposal frees the native block; when false the block belongs to someone
        /// else and is only forgotten.
        /// </summary>
        private bool _isOwned;
        private int _length;
        /// <summary>
        /// Start of _length contiguous 32-byte records; null once disposed.
        /// </summary>
        private unsafe SYDAVAN_INDEX_VALUE* _array;
        /// <summary>
        /// One lazily created wrapper per element, so repeated indexer calls return the same
        /// instance.
        /// </summary>
        private SydavanIndexValue[] _wrappers;

        private void __MarkOwnedArrayForDeleting() {
            this.__DisposeOwnedArray();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees only owned memory but nulls the pointer in every case, so a second call does
        /// nothing and IsDisposed turns true even for a borrowed array.
        /// </summary>
        private unsafe void __DisposeOwnedArray() {
            if (this._isOwned) {
                SYDAVAN_INDEX_VALUE* local1 = this._array;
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

        public virtual unsafe SydavanIndexValue this[int index] {
            get {
                // Disposal is checked before the range, so a disposed array reports
                // ObjectDisposedException rather than a range error.
                if (this._array == null) {
                    throw new ObjectDisposedException("ArrayOfStruct");
                }
                if ((index < 0) || (index >= this._length)) {
                    throw new ArgumentOutOfRangeException("index");
                }
                SydavanIndexValue wrapper = this._wrappers[index];
                if (object.Equals(wrapper, null)) {
                    // Element address is base plus index times 32, so index 3 starts 96 bytes in;
                    // passing this as host ties the element's usability to the array.
                    wrapper = new SydavanIndexValue(this, (SYDAVAN_INDEX_VALUE*) ((index * 0x20L) + ((long) this._array)));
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

    public partial class SydavanIndexValueBase : IDisposeTracker, IDisposable {
        private uint _allocatedSize;
        /// <summary>
        /// False for views made by the host constructor, so they never free memory that belongs to
        /// their host.
        /// </summary>
        private bool _ownsNativeStruct;
        private unsafe SYDAVAN_INDEX_VALUE* _nativeStruct;
        private IDisposeTracker _host;

        private void __MarkNativeStructForDeleting() {
            this.__DisposeNativeStruct();
        }

        /// <summary>
        /// Frees 32 bytes and removes the pressure recorded in _allocatedSize only for an owned
        /// struct; the pointer is cleared either way, so a repeated call finds null and does
        /// nothing.
        /// </summary>
        private unsafe void __DisposeNativeStruct() {
            if (this._ownsNativeStruct) {
                SYDAVAN_INDEX_VALUE* local1 = this._nativeStruct;
                if (local1 != null) {
                    Methods.delete((void*)local1, 32u);
                    GC.RemoveMemoryPressure((long)this._allocatedSize);
                    this._allocatedSize = 0;
                }
            }
            this._nativeStruct = null;
        }

        /// <summary>
        /// Every field accessor goes through here; it throws if this wrapper or its host has been
        /// disposed, the host check being the only guard a borrowed view has.
        /// </summary>
        protected unsafe SYDAVAN_INDEX_VALUE* NativeStruct {
            get {
                if (this._nativeStruct == null) {
                    throw new ObjectDisposedException(typeof(SydavanIndexValue).Name);
                }
                IDisposeTracker host = this._host;
                if ((host != null) && host.IsDisposed) {
                    throw new ObjectDisposedException(typeof(SydavanIndexValue).Name, "Host struct has been disposed");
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
            return 32;
        }

        /// <summary>
        /// Borrowing constructor: points at memory inside host, takes no ownership and records no
        /// allocation size.
        /// </summary>
        internal unsafe SydavanIndexValueBase(IDisposeTracker host, SYDAVAN_INDEX_VALUE* existingValue) {
            this._nativeStruct = existingValue;
            this._ownsNativeStruct = false;
            this._allocatedSize = 0;
            this._host = host;
        }

        /// <summary>
        /// Gives null both for a null wrapper and for a disposed one and never throws, which lets
        /// lazy accessors rebuild a view in either case.
        /// </summary>
        internal static unsafe SYDAVAN_INDEX_VALUE* op_Implicit(SydavanIndexValueBase p) {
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

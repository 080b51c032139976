/*
 * Holds the pointer to one native 40-byte index-spec struct, either owned by this object or
 * borrowed from a host such as an enclosing array or struct. NativeStruct is the gate that field
 * accessors use: it throws once this object's pointer has been cleared or once the host reports
 * disposed. Dispose frees the memory only when it is owned, then clears the pointer, which is what
 * IsDisposed reads.
 */
namespace Sydavan.Client {
    using Generic;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;

    public partial class SydavanIndexSpecBase : IDisposeTracker, IDisposable {
        private uint _allocatedSize;
        /// <summary>
        /// False for views into a host's memory; governs whether disposal frees anything.
        /// </summary>
        private bool _ownsNativeStruct;
        private unsafe SYDAVAN_INDEX_SPEC* _nativeStruct;
        private IDisposeTracker _host;

        private void __MarkNativeStructForDeleting() {
            this.__DisposeNativeStruct();
        }

        /// <summary>
        /// Freeing is skipped for borrowed memory, but the pointer is nulled in every case, so
        /// later calls see null and do nothing.
        /// </summary>
        private unsafe void __DisposeNativeStruct() {
            if (this._ownsNativeStruct) {
                SYDAVAN_INDEX_SPEC* local1 = this._nativeStruct;
                if (local1 != null) {
                    // The 40 passed here must agree with GetNativeStructSize and
                    // SydavanIndexSpec.NativeSize.
                    Methods.delete((void*)local1, 40u);
                    GC.RemoveMemoryPressure((long)this._allocatedSize);
                    this._allocatedSize = 0;
                }
            }
            this._nativeStruct = null;
        }

        protected unsafe SYDAVAN_INDEX_SPEC* NativeStruct {
            get {
                // Checks this object first, then the host, so a view inside a disposed parent
                // throws with the host message.
                if (this._nativeStruct == null) {
                    throw new ObjectDisposedException(typeof(SydavanIndexSpec).Name);
                }
                IDisposeTracker host = this._host;
                if ((host != null) && host.IsDisposed) {
                    throw new ObjectDisposedException(typeof(SydavanIndexSpec).Name, "Host struct has been disposed");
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
            return 40;
        }

        /// <summary>
        /// Borrowing constructor: records the host for the disposed check and takes neither
        /// ownership nor an allocation size.
        /// </summary>
        internal unsafe SydavanIndexSpecBase(IDisposeTracker host, SYDAVAN_INDEX_SPEC* existingValue) {
            this._nativeStruct = existingValue;
            this._ownsNativeStruct = false;
            this._allocatedSize = 0;
            this._host = host;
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

/*
 * Presents a contiguous unmanaged block of S-sized structs as a read-only, indexed and enumerable
 * set of managed wrappers of type C. Each constructor walks the block once in steps of
 * Marshal.SizeOf<S>() and hands the factory the address of each element, then keeps the resulting
 * wrappers in managedArray. The first constructor allocates and owns the block, while the second
 * wraps a block owned elsewhere. Dispose disposes the wrappers and frees the block only when it is
 * owned; after that every accessor throws ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt.PInvoke
{
    internal class ArrayAccessor<C, S> : Sydavan.ClientMgt.PInvoke.IArrayAccessor<C>, System.IDisposable, System.Collections.Generic.IEnumerable<C>, System.Collections.IEnumerable where C : class, System.IDisposable where S : unmanaged
    {
        private C[] managedArray;
        private IntPtr nativeArray;
        private bool _isDisposed;
        /// <summary>
        /// True only when the first constructor allocated nativeArray; Dispose checks it before
        /// calling FreeHGlobal.
        /// </summary>
        private bool ownsNativeArray;

        public ArrayAccessor(int arrayLength, Func<IntPtr, bool, C> instanceFactory)
        {
            // The size of S is the element stride: with an 8-byte S and arrayLength 3, this
            // allocates 24 bytes and hands the factory base+0, base+8 and base+16.
            var count = Marshal.SizeOf<S>();

            nativeArray = Marshal.AllocHGlobal(count * arrayLength);
            managedArray = new C[arrayLength];
            ownsNativeArray = true;

            var offset = 0;

            for (int i = 0; i < arrayLength; i++)
            {
                // Each wrapper gets a pointer into nativeArray, which Dispose frees, so a wrapper
                // used after that points at released memory.
                managedArray[i] = instanceFactory(nativeArray + offset, false);
                offset += count;
            }
        }

        /// <summary>
        /// Nothing is allocated here, and Dispose will not free interiorNativeArray, so whoever
        /// owns that memory must keep it alive while the wrappers are in use.
        /// </summary>
        public ArrayAccessor(int arrayLength, IntPtr interiorNativeArray, Func<IntPtr, bool, bool, C> instanceFactory)
        {
            var arrayStride = Marshal.SizeOf<S>();
            nativeArray = interiorNativeArray;
            managedArray = new C[arrayLength];
            ownsNativeArray = false;

            var offset = 0;
            for (int i = 0; i < arrayLength; i++)
            {
                managedArray[i] = instanceFactory(interiorNativeArray + offset, false, false);
                offset += arrayStride;
            }
        }

        #region Properties

        private bool IsDisposed
        {
            get { return _isDisposed; }
        }

        public C this[int index]
        {
            // The index is not range-checked here; an out-of-range index throws
            // IndexOutOfRangeException from the array itself.
            get { return (!IsDisposed) ? (managedArray[index]) : throw new ObjectDisposedException("ArrayAccessor.this[]"); }
        }

        public int Length
        {
            get { return (!IsDisposed) ? (managedArray.Length) : throw new ObjectDisposedException("ArrayAccessor.Length"); }
        }

        public IntPtr UnmanagedBuffer
        {
            // Element i lies at this address plus i times Marshal.SizeOf<S>().
            get { return (!IsDisposed) ? (nativeArray) : throw new ObjectDisposedException("ArrayAccessor.UnmanagedBuffer"); }
        }

        #endregion


        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    // Release managed objects.

                    var disposingArray = System.Threading.Interlocked.Exchange(ref this.managedArray, null);

                    // Interlocked.Exchange hands the array to exactly one caller, so two Dispose
                    // calls cannot dispose the wrappers twice.
                    if (disposingArray != null)
                    {
                        foreach (C item in disposingArray)
                        {
                            item.Dispose();
                        }
                    }
                }

                // This runs on both paths. From the finalizer only the native block is freed and
                // the wrappers are left alone, since they may already have been finalized
                // themselves.
                if (ownsNativeArray)
                {
                    // Release unmanaged objects.

                    var disposingUnmanagedBuffer = System.Threading.Interlocked.Exchange(ref this.nativeArray, IntPtr.Zero);
                    if (disposingUnmanagedBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(disposingUnmanagedBuffer);
                    }
                }

                // Set last, so a repeated call finds it true and does nothing.
                _isDisposed = true;
            }
        }

        ~ArrayAccessor()
        {
            Dispose(false);
        }

        // This code added by C# to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public System.Collections.Generic.IEnumerator<C> GetEnumerator()
        {
            // The disposed check happens only when an enumerator is created; an enumerator taken
            // earlier keeps the array it already holds.
            if (IsDisposed)
            {
                throw new ObjectDisposedException("ArrayAccessor");
            }

            return ((System.Collections.Generic.IEnumerable<C>)managedArray).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

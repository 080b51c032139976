using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CppSharp.Runtime;

namespace Sydavan.ClientMgt.PInvoke
{
    internal class StringArrayAccessor : IArrayAccessorEx<string>, IDisposable
    {
        private readonly int arrayLength;
        private readonly int stringElementSize;
        private nint nativeBytes;
        private Func<bool> _isHostDisposed;
        private bool _isDisposed;

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        bool ownsNativeArray = false;
        public StringArrayAccessor(int arrayLength, 
            int stringElementSize,
            nint nativeBytes,
            Func<bool> isHostDisposed)
        {
            this.arrayLength = arrayLength;
            this.stringElementSize = stringElementSize;
            this.nativeBytes = nativeBytes;
            this._isHostDisposed = isHostDisposed;
            this.ownsNativeArray = false;
        }
        #region File_Interface

        #region File_Fields

        // Indexer implementation
        public string this[int index]
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException("StringArrayAccessor");
                if (index < 0 || index >= arrayLength)
                    throw new ArgumentOutOfRangeException("index");
                var _ptr = nativeBytes + index * stringElementSize;
                return MarshalUtil.GetString(Encoding.ASCII, _ptr, stringElementSize);
            }

            set
            {
                if (IsDisposed)
                    throw new ObjectDisposedException("StringArrayAccessor");
                if (index < 0 || index >= arrayLength)
                    throw new ArgumentOutOfRangeException("index");
                var _ptr = nativeBytes + index * stringElementSize;
                MarshalUtil.SetString(Encoding.ASCII, value, _ptr, stringElementSize);
            }
        }

        // Length implementation
        public int Length
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException("StringArrayAccessor");
                return arrayLength;
            }
        }

        // UnmanagedBuffer Implementation
        public nint UnmanagedBuffer
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException("StringArrayAccessor");
                return nativeBytes;
            }
        }

        private bool IsDisposed
        {
            get
            {
                return (_isDisposed || _isHostDisposed());
            }
        }

        #endregion

        #region File_Methods

        // Enumerator implemetation
        public IEnumerator<string> GetEnumerator()
        {
            if (IsDisposed)
                throw new ObjectDisposedException("StringArrayAccessor");

            return Enumerable.Range(0, arrayLength).Select(i => this[i])
                .GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // Implement this method and the Finalizer if the object has either
        // managed or unmanaged resources that need to be explicitly disposed of.
        // The implementation has been optimized such that an object implementing
        // IDisposable properly can be subclassed without burden. If the
        // subclass uses managed resources it should implement this method,
        // if it uses unmanaged resources it should implement the finalizer as
        // well as overriding this method.
        // This implemention is not thread safe and should not be treated as such.
        // You will need to implement any thread safety measures in your
        // specific class implementation.
        protected virtual void Dispose(bool disposing)
        {
            // Support repeated calls to Dispose
            if (!_isDisposed)
            {
                if (ownsNativeArray)
                {
                    IntPtr toBereleased = Interlocked.Exchange(ref nativeBytes, IntPtr.Zero);
                    if (toBereleased != IntPtr.Zero)
                        Marshal.FreeHGlobal(toBereleased);
                }
                _isDisposed = true;
            }
        }

        // Use C# destructor syntax for finalization code.
        ~StringArrayAccessor()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // The code that follows, this statment and its counterpart in
            // the destuctor should not be modified. Place clean up code in the
            // Dispose(bool) method.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}

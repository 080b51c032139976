/*
 * Wraps one 168-byte SOSSLIB_INVOKE_PARAMS native struct and tracks whether it is still usable. A
 * wrapper either owns its struct or borrows it from a host such as an InvokeParamsArray. Disposing
 * an owning wrapper frees the struct and removes its recorded memory pressure; disposing a
 * borrowing wrapper only forgets the pointer. NativeStruct checks this wrapper and then its host
 * on every access, so field reads fail cleanly with ObjectDisposedException instead of touching
 * freed memory.
 */
namespace Sydavan.Client
{
    using System;
    using System.Security.Permissions;

    public partial class NativeStructWrapper : IDisposeTracker, IDisposable
    {
        
        private uint _allocatedSize;

        private bool _ownsNativeStruct;

        private unsafe SOSSLIB_INVOKE_PARAMS* _nativeStruct;

        /// <summary>
        /// The owner of a borrowed struct, or null for a standalone wrapper.
        /// </summary>
        private IDisposeTracker _host;

        private void InternalDispose()
        {
            this.InternalDispose(true);
        }

        private unsafe void InternalDispose(bool isDisposing)
        {
            if (_ownsNativeStruct)
            {
                SOSSLIB_INVOKE_PARAMS* local = _nativeStruct;
                if (local != null)
                {
                    // The 168 passed here matches GetNativeStructSize and the stride
                    // InvokeParamsArray uses.
                    Module1.delete((void*)local, 168u);
                    GC.RemoveMemoryPressure((long)_allocatedSize);
                    _allocatedSize = 0;
                }
            }
            _nativeStruct = null;
        }

        unsafe protected SOSSLIB_INVOKE_PARAMS* NativeStruct 
        { 
            get 
            {
                if (_nativeStruct == null)
                {
                    throw new ObjectDisposedException(typeof(SosslibInvokeParams).Name);
                }
                // The host is checked on each access, not once, because a wrapper taken from an
                // InvokeParamsArray can outlive the array's disposal.
                IDisposeTracker host = _host;
                if (host != null)
                {
                    if (host.IsDisposed)
                    {
                        throw new ObjectDisposedException(typeof(SosslibInvokeParams).Name, "Host struct has been disposed");
                    }
                }
                return _nativeStruct; 
            }
        }

        protected bool OwnsNativeStruct
        {
            get
            {
                return _ownsNativeStruct;
            }
        }


        protected unsafe bool IsDisposed { get { return (_nativeStruct == null); } }

        bool IDisposeTracker.IsDisposed { get { return IsDisposed; } }

        protected static int GetNativeStructSize()
        {
            return 168;
        }

        unsafe internal NativeStructWrapper(IDisposeTracker host, SOSSLIB_INVOKE_PARAMS* existingValue)
        {
            _nativeStruct = existingValue;
            _ownsNativeStruct = false;
            //set the mem info, since this class isn't allocating any memory, but the underlying struct may allocated memory,
            //we want to track this.
            _allocatedSize = 0;
            _host = host;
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

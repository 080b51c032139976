/*
 * Wraps one 448-byte SYDAVAN_OBJ_METADATA native struct and tracks whether it is still usable. A
 * wrapper either owns its struct or borrows it from a host such as an ObjMetadataArray. Disposing
 * an owning wrapper frees the struct and removes the recorded memory pressure. Each field access
 * through NativeStruct checks this wrapper first and then its host, so a borrowed view throws
 * ObjectDisposedException once the host is gone. Disposal can run more than once, because the
 * pointer is nulled after the first run.
 */
namespace Sydavan.Client
{
    using System;
    using System.Security.Permissions;

    public partial class NativeMetadataWrapper : IDisposeTracker, IDisposable
    {
        
        private uint _allocatedSize;

        private bool _ownsNativeStruct;

        private unsafe SYDAVAN_OBJ_METADATA* _nativeStruct;

        /// <summary>
        /// The owner of a borrowed struct. When null, only this wrapper's own state is checked.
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
                SYDAVAN_OBJ_METADATA* local = _nativeStruct;
                if (local != null)
                {
                    // Frees with the same 448-byte size that GetNativeStructSize reports. The
                    // pressure removed is the separate _allocatedSize, which is then zeroed so it
                    // is not removed twice.
                    Module1.delete((void*)local, 448u);
                    GC.RemoveMemoryPressure((long)_allocatedSize);
                    _allocatedSize = 0;
                }
            }
            _nativeStruct = null;
        }

        unsafe protected SYDAVAN_OBJ_METADATA* NativeStruct 
        { 
            get 
            {
                if (_nativeStruct == null)
                {
                    throw new ObjectDisposedException(typeof(SydavanObjMetadata).Name);
                }
                IDisposeTracker host = _host;
                if (host != null)
                {
                    if (host.IsDisposed)
                    {
                        throw new ObjectDisposedException(typeof(SydavanObjMetadata).Name, "Host struct has been disposed");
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
            return 448;
        }

        unsafe internal NativeMetadataWrapper(IDisposeTracker host, SYDAVAN_OBJ_METADATA* existingValue)
        {
            _nativeStruct = existingValue;
            _ownsNativeStruct = false;
            _allocatedSize = 0;
            _host = host;
        }

        /// <summary>
        /// Unlike NativeStruct, this skips the disposed and host checks. It returns null for a null
        /// wrapper and also after disposal.
        /// </summary>
        public static unsafe implicit operator SYDAVAN_OBJ_METADATA*(NativeMetadataWrapper wrapper)
        {
            if (object.Equals(wrapper, null))
            {
                return null;
            }
            return wrapper._nativeStruct;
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

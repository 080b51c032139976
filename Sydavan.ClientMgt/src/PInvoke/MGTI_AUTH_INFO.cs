/*
 * Wraps a single 848-byte MGTI_AUTH_INFO.__Internal block of unmanaged memory in a disposable
 * class, and __Instance holds the block's address. A wrapper owns its block when the public
 * constructors or the struct-value path allocated it. It only views a block that a caller passed
 * in through __CreateInstance(IntPtr) or __GetOrCreateInstance. The static NativeToManagedMap lets
 * __GetOrCreateInstance return one saved wrapper per address. Dispose, called directly or from the
 * finalizer, drops the map entry, frees the block only if it is owned, and zeroes __Instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Collections.Concurrent;

namespace Sydavan.ClientMgt.PInvoke
{
    // Managed wrapper
    public unsafe class MGTI_AUTH_INFO : IDisposable
    {
        /// <summary>
        /// Sequential layout keeps the fields in declared order, so adding, removing or resizing
        /// one shifts every later offset. Size = 848 is what sizeof returns for every allocation
        /// and copy below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 848)]
        public unsafe struct __Internal
        {
            internal uint app_id;

            internal MGTI_AUTH_METHOD auth_method;

            internal uint permissions;

            internal uint timeout_s;

            internal byte list_apps;

            internal byte list_users;

            /// <summary>
            /// Fixed buffers are stored inline in the struct, so their bytes are copied with the
            /// rest whenever the struct is assigned by value.
            /// </summary>
            internal fixed sbyte papp_name[281];

            internal fixed sbyte pprov_path[257];

            internal fixed sbyte puser_name[257];

            internal fixed sbyte penc_cred[32];
        }

        // Pointer to the native class instance
        public IntPtr __Instance { get; protected set; }

        /// <summary>
        /// The pointer constructor leaves this false, so a wrapper over a caller's memory never
        /// frees that memory.
        /// </summary>
        protected bool __ownsNativeInstance;

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_AUTH_INFO>
            NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_AUTH_INFO>();

        internal static MGTI_AUTH_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_AUTH_INFO((MGTI_AUTH_INFO.__Internal*) native, skipVTables);
        }

        /// <summary>
        /// Returns null for a zero address and the saved wrapper if the address is in the map.
        /// Otherwise it returns a new non-owning wrapper, which is stored only when saveInstance is
        /// true.
        /// </summary>
        internal static MGTI_AUTH_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_AUTH_INFO managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static MGTI_AUTH_INFO __CreateInstance(MGTI_AUTH_INFO.__Internal native, bool skipVTables = false)
        {
            return new MGTI_AUTH_INFO(native, skipVTables);
        }

        /// <summary>
        /// Allocates sizeof(__Internal) bytes and copies the value into them; the wrapper that
        /// receives the pointer becomes the block's owner.
        /// </summary>
        private static void* __CopyValue(MGTI_AUTH_INFO.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(MGTI_AUTH_INFO.__Internal));
            *(MGTI_AUTH_INFO.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private MGTI_AUTH_INFO(MGTI_AUTH_INFO.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_AUTH_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_AUTH_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_AUTH_INFO.__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(MGTI_AUTH_INFO.__Internal));
        }

        public MGTI_AUTH_INFO(MGTI_AUTH_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_AUTH_INFO.__Internal));
            __ownsNativeInstance = true;
            *((MGTI_AUTH_INFO.__Internal*) __Instance) = *((MGTI_AUTH_INFO.__Internal*) _0.__Instance);
        }

        public new void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_AUTH_INFO _;
            NativeToManagedMap.TryRemove(__Instance, out _);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            // Clearing the pointer makes a second Dispose, including the finalizer's, return at
            // the check above.
            __Instance = IntPtr.Zero;
        }

        ~MGTI_AUTH_INFO() 
        {
            Dispose(disposing: false);
        }
    }
}

/*
 * Manages one 1136-byte MGTI_REM_STORE_INFO.__Internal block of unmanaged memory through
 * __Instance. When this wrapper allocated the block, it also owns it. Owned blocks come from the
 * public constructors, zero-filled or copied from another wrapper, or from copying a struct value.
 * Borrowed blocks are wrapped through __CreateInstance(IntPtr) or __GetOrCreateInstance, which
 * consult the static NativeToManagedMap. Dispose releases the MGTI_GATEWAY_DESCR items of
 * gateway_list, removes the map entry, frees the block only when it is owned, and zeroes
 * __Instance so repeated calls do nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Collections.Concurrent;

namespace Sydavan.ClientMgt.PInvoke
{
    // Managed wrapper
    public unsafe partial class MGTI_REM_STORE_INFO : IDisposable
    {
        /// <summary>
        /// The 1136 follows from the fields: the 80-byte name, then six uints up to offset 104,
        /// then eight single bytes up to 112, then 1024 bytes of gateway_list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 1136)]
        public unsafe struct __Internal
        {
            internal fixed sbyte name[80];

            internal uint mgt_port;

            internal uint num_gateways;

            internal uint status;

            internal uint request_rate;

            internal uint num_active_gw;

            internal uint reserved;

            internal byte sync_all;

            internal byte auto_start;

            internal byte use_store_access;

            internal byte local_store;

            internal byte access_mode;

            internal byte use_ssl;

            internal byte conn_timeout;

            /// <summary>
            /// Occupies offset 111 as the eighth single byte, so gateway_list starts at 112.
            /// </summary>
            internal byte gateway_listPadding;

            internal fixed byte gateway_list[1024];
        }

        // Pointer to the native class instance
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_REM_STORE_INFO>
            NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_REM_STORE_INFO>();

        internal static MGTI_REM_STORE_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_REM_STORE_INFO((MGTI_REM_STORE_INFO.__Internal*) native, skipVTables);
        }

        /// <summary>
        /// Returns null for IntPtr.Zero and a saved wrapper when one exists. Otherwise it returns a
        /// new non-owning wrapper, which is added to the map only if saveInstance is true.
        /// </summary>
        internal static MGTI_REM_STORE_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_REM_STORE_INFO managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static MGTI_REM_STORE_INFO __CreateInstance(MGTI_REM_STORE_INFO.__Internal native, bool skipVTables = false)
        {
            return new MGTI_REM_STORE_INFO(native, skipVTables);
        }

        private static void* __CopyValue(MGTI_REM_STORE_INFO.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(MGTI_REM_STORE_INFO.__Internal));
            *(MGTI_REM_STORE_INFO.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private MGTI_REM_STORE_INFO(MGTI_REM_STORE_INFO.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// A null pointer leaves __Instance zero, which produces a wrapper that Dispose treats as
        /// already released.
        /// </summary>
        protected MGTI_REM_STORE_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_REM_STORE_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_REM_STORE_INFO.__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(MGTI_REM_STORE_INFO.__Internal));
        }

        /// <summary>
        /// Copies all 1136 bytes of _0's block, gateway_list included, into a new allocation that
        /// this wrapper owns.
        /// </summary>
        public MGTI_REM_STORE_INFO(MGTI_REM_STORE_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_REM_STORE_INFO.__Internal));
            __ownsNativeInstance = true;
            *((MGTI_REM_STORE_INFO.__Internal*) __Instance) = *((MGTI_REM_STORE_INFO.__Internal*) _0.__Instance);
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
            // Disposes each non-null MGTI_GATEWAY_DESCR in gateway_list first, while this block is
            // still allocated.
            foreach (MGTI_GATEWAY_DESCR gateway in gateway_list)
                gateway?.Dispose();
            MGTI_REM_STORE_INFO _;
            NativeToManagedMap.TryRemove(__Instance, out _);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }

        ~MGTI_REM_STORE_INFO() 
        {
            Dispose(disposing: false);
        }
    }
}

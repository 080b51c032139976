/*
 * Manages one 30616-byte MGTI_CLI_INFO.__Internal block in unmanaged memory through __Instance, an
 * ownership flag and a static map from address to wrapper. A block can come from three places: a
 * zero-filled or copied allocation made by the public constructors, a copy of a struct value made
 * through __CreateInstance, or a caller-supplied pointer that is only viewed. The layout ends in
 * two large inline regions. Dispose walks the class's rem_info and store_acc_info members as
 * MGTI_REM_STORE_INFO and MGTI_STORE_ACC_INFO wrappers and disposes them before it releases this
 * block.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Collections.Concurrent;

namespace Sydavan.ClientMgt.PInvoke
{
    // Managed wrapper
    public unsafe partial class MGTI_CLI_INFO : IDisposable
    {
        /// <summary>
        /// The 30616 follows from the fields: two uints reach offset 8 and five bytes reach 13.
        /// Three pad bytes align reserved to 16, and four bytes bring the layout to 24. Then 24 +
        /// 9088 + 21504 = 30616.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 30616)]
        public unsafe struct __Internal
        {
            internal uint update_time;

            internal uint status_time;

            internal byte num_rem_stores;

            internal byte num_store_acc;

            internal byte max_svr_conn;

            internal byte runas_remcli;

            internal byte allow_stale;

            internal uint reserved;

            internal byte br_timeout;

            internal byte max_lcl_retries;

            internal byte max_rem_retries;

            internal byte max_access_time;

            /// <summary>
            /// 9088 bytes is exactly 8 × 1136, the size of MGTI_REM_STORE_INFO.__Internal.
            /// </summary>
            internal fixed byte rem_info[9088];

            internal fixed byte store_acc_info[21504];
        }

        // Pointer to the native class instance
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_CLI_INFO>
            NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_CLI_INFO>();

        internal static MGTI_CLI_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_CLI_INFO((MGTI_CLI_INFO.__Internal*) native, skipVTables);
        }

        internal static MGTI_CLI_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_CLI_INFO managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static MGTI_CLI_INFO __CreateInstance(MGTI_CLI_INFO.__Internal native, bool skipVTables = false)
        {
            return new MGTI_CLI_INFO(native, skipVTables);
        }

        private static void* __CopyValue(MGTI_CLI_INFO.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(MGTI_CLI_INFO.__Internal));
            *(MGTI_CLI_INFO.__Internal*) ret = native;
            return ret.ToPointer();
        }

        /// <summary>
        /// Copies the struct value into a new allocation and then marks it as owned, so Dispose
        /// will free that copy.
        /// </summary>
        private MGTI_CLI_INFO(MGTI_CLI_INFO.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_CLI_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_CLI_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_CLI_INFO.__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(MGTI_CLI_INFO.__Internal));
        }

        /// <summary>
        /// Copies _0's block byte for byte, inline arrays included, into a fresh owned allocation,
        /// so later changes to either block do not affect the other.
        /// </summary>
        public MGTI_CLI_INFO(MGTI_CLI_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_CLI_INFO.__Internal));
            __ownsNativeInstance = true;
            *((MGTI_CLI_INFO.__Internal*) __Instance) = *((MGTI_CLI_INFO.__Internal*) _0.__Instance);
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
            // Child wrappers are disposed while __Instance is still set, and null entries are
            // skipped. Each child frees memory only if it owns its own block.
            foreach (MGTI_REM_STORE_INFO remStore in rem_info)
                remStore?.Dispose();
            foreach (MGTI_STORE_ACC_INFO storeAccess in store_acc_info)
                storeAccess?.Dispose();
            MGTI_CLI_INFO _;
            // Removing the entry stops __GetOrCreateInstance from returning this disposed wrapper
            // for the address.
            NativeToManagedMap.TryRemove(__Instance, out _);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }

        ~MGTI_CLI_INFO() 
        {
            Dispose(disposing: false);
        }
    }
}

/*
 * Manages one 100-byte MGTI_REM_STORE_STATS.__Internal block of unmanaged memory. The block is
 * either allocated here and owned, or borrowed from a caller-supplied address. The public
 * constructors allocate and then zero-fill or copy, and the struct-value path copies into a fresh
 * owned block. Pointer-based creation does not take ownership. The static NativeToManagedMap lets
 * __GetOrCreateInstance reuse a wrapper saved for an address. Dispose, reached directly or from
 * the finalizer, removes the map entry, frees only owned memory and clears __Instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Collections.Concurrent;

namespace Sydavan.ClientMgt.PInvoke
{
    // Managed wrapper
    public unsafe partial class MGTI_REM_STORE_STATS : IDisposable
    {
        /// <summary>
        /// 80 + 4 × 4 + 1 + 1 + 2 = 100, so Size adds no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 100)]
        public unsafe struct __Internal
        {
            internal fixed sbyte name[80];

            internal uint status;

            internal uint request_rate;

            internal uint num_active_gw;

            internal uint qlength;

            internal byte sync_all;

            internal byte access_mode;

            /// <summary>
            /// A two-byte field that ends the layout, covering offsets 98 to 100.
            /// </summary>
            internal ushort reserved1;
        }

        // Pointer to the native class instance
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        /// <summary>
        /// Static and shared by all wrappers of this type, keyed by native address. Entries are
        /// added only by __GetOrCreateInstance with saveInstance true and removed by Dispose.
        /// </summary>
        internal static readonly ConcurrentDictionary<IntPtr, MGTI_REM_STORE_STATS>
            NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_REM_STORE_STATS>();

        internal static MGTI_REM_STORE_STATS __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_REM_STORE_STATS((MGTI_REM_STORE_STATS.__Internal*) native, skipVTables);
        }

        internal static MGTI_REM_STORE_STATS __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_REM_STORE_STATS managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static MGTI_REM_STORE_STATS __CreateInstance(MGTI_REM_STORE_STATS.__Internal native, bool skipVTables = false)
        {
            return new MGTI_REM_STORE_STATS(native, skipVTables);
        }

        private static void* __CopyValue(MGTI_REM_STORE_STATS.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(MGTI_REM_STORE_STATS.__Internal));
            *(MGTI_REM_STORE_STATS.__Internal*) ret = native;
            return ret.ToPointer();
        }

        /// <summary>
        /// The copy made by __CopyValue is marked as owned after the pointer constructor runs, so
        /// Dispose frees it.
        /// </summary>
        private MGTI_REM_STORE_STATS(MGTI_REM_STORE_STATS.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_REM_STORE_STATS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_REM_STORE_STATS()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_REM_STORE_STATS.__Internal));
            __ownsNativeInstance = true;
            // Clears all 100 bytes, because AllocHGlobal does not initialise the memory it
            // returns.
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(MGTI_REM_STORE_STATS.__Internal));
        }

        public MGTI_REM_STORE_STATS(MGTI_REM_STORE_STATS _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_REM_STORE_STATS.__Internal));
            __ownsNativeInstance = true;
            *((MGTI_REM_STORE_STATS.__Internal*) __Instance) = *((MGTI_REM_STORE_STATS.__Internal*) _0.__Instance);
        }

        public new void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// There are no child wrappers to release, only the map entry and, if the block is owned,
        /// the block itself.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_REM_STORE_STATS _;
            NativeToManagedMap.TryRemove(__Instance, out _);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }

        ~MGTI_REM_STORE_STATS() 
        {
            Dispose(disposing: false);
        }
    }
}

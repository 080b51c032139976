/*
 * Manages one 808-byte MGTI_CLI_STATS.__Internal block of unmanaged memory, either allocated and
 * owned here or viewed at a caller's address. The public constructors allocate with AllocHGlobal
 * and then either zero-fill or copy another wrapper's bytes. __CreateInstance(IntPtr) and
 * __GetOrCreateInstance wrap an existing address without owning it. The static map lets repeated
 * lookups of a saved address share one wrapper. Dispose first disposes the MGTI_REM_STORE_STATS
 * items of rem_stats, then removes the map entry, frees the block if it is owned, and zeroes
 * __Instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Collections.Concurrent;

namespace Sydavan.ClientMgt.PInvoke
{
    // Managed wrapper
    public unsafe partial class MGTI_CLI_STATS : IDisposable
    {
        /// <summary>
        /// 4 + 4 + 800 = 808, which matches Size with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 808)]
        public unsafe struct __Internal
        {
            internal uint num_rem_stores;

            internal uint reserved;

            /// <summary>
            /// 800 bytes is exactly 8 × 100, the size of MGTI_REM_STORE_STATS.__Internal.
            /// </summary>
            internal fixed byte rem_stats[800];
        }

        // Pointer to the native class instance
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_CLI_STATS>
            NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_CLI_STATS>();

        internal static MGTI_CLI_STATS __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_CLI_STATS((MGTI_CLI_STATS.__Internal*) native, skipVTables);
        }

        /// <summary>
        /// A zero address yields null and a mapped address yields its saved wrapper. Any other
        /// address gets a new wrapper that does not own the memory and is remembered only when
        /// saveInstance is true.
        /// </summary>
        internal static MGTI_CLI_STATS __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_CLI_STATS managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static MGTI_CLI_STATS __CreateInstance(MGTI_CLI_STATS.__Internal native, bool skipVTables = false)
        {
            return new MGTI_CLI_STATS(native, skipVTables);
        }

        /// <summary>
        /// Allocates sizeof(__Internal) bytes and copies the value in; the caller takes ownership
        /// of the returned block.
        /// </summary>
        private static void* __CopyValue(MGTI_CLI_STATS.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(MGTI_CLI_STATS.__Internal));
            *(MGTI_CLI_STATS.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private MGTI_CLI_STATS(MGTI_CLI_STATS.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_CLI_STATS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        /// <summary>
        /// Zero-fills all 808 bytes so every count and stat starts at zero.
        /// </summary>
        public MGTI_CLI_STATS()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_CLI_STATS.__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(MGTI_CLI_STATS.__Internal));
        }

        public MGTI_CLI_STATS(MGTI_CLI_STATS _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_CLI_STATS.__Internal));
            __ownsNativeInstance = true;
            *((MGTI_CLI_STATS.__Internal*) __Instance) = *((MGTI_CLI_STATS.__Internal*) _0.__Instance);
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
            // Each non-null element of rem_stats is disposed before this block is released.
            foreach (MGTI_REM_STORE_STATS remStats in rem_stats)
                remStats?.Dispose();
            MGTI_CLI_STATS _;
            NativeToManagedMap.TryRemove(__Instance, out _);
            // Memory that came in through a pointer is left to whoever provided it.
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }

        ~MGTI_CLI_STATS() 
        {
            Dispose(disposing: false);
        }
    }
}

/*
 * Wraps a 16-byte native record of four uint fields (nlcl_reads, nlcl_updates, nlcl_creates,
 * nlcl_deletes) in a disposable class. The wrapper either borrows memory at a given address or
 * allocates and owns its own copy. __ownsNativeInstance decides whether Dispose frees the block.
 * NativeToManagedMap lets a saved wrapper be found again by address.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public class MGTI_PERF_INFO : IDisposable
    {
        /// <summary>
        /// Four 4-byte fields at offsets 0, 4, 8 and 12 give exactly 16 bytes, matching Size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        public struct __Internal
        {
            internal uint nlcl_reads;

            internal uint nlcl_updates;

            internal uint nlcl_creates;

            internal uint nlcl_deletes;
        }

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_PERF_INFO> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_PERF_INFO>();

        protected bool __ownsNativeInstance;

        /// <summary>
        /// This is zero when the wrapper was built from a null pointer or has been disposed; any
        /// copy or read through the wrapper needs it to be non-zero.
        /// </summary>
        public IntPtr __Instance { get; protected set; }

        internal static unsafe MGTI_PERF_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_PERF_INFO(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// With saveInstance false the wrapper is not recorded, so a later call for the same
        /// address builds another one.
        /// </summary>
        internal static MGTI_PERF_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_PERF_INFO existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_PERF_INFO created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_PERF_INFO __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_PERF_INFO(native, skipVTables);
        }

        private static unsafe void* __CopyValue(__Internal native)
        {
            IntPtr ret = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)ret = native;
            return ret.ToPointer();
        }

        /// <summary>
        /// Receives the value by copy, so the caller's struct and the new native block are
        /// independent after construction.
        /// </summary>
        private unsafe MGTI_PERF_INFO(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected unsafe MGTI_PERF_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public unsafe MGTI_PERF_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        /// <summary>
        /// The source's 16 bytes are copied with one struct assignment, and the source keeps its
        /// own block and stays valid.
        /// </summary>
        public unsafe MGTI_PERF_INFO(MGTI_PERF_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)_0.__Instance;
        }

        ~MGTI_PERF_INFO()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees only when the block is owned; a borrowing wrapper leaves the native memory to
        /// whoever supplied it.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_PERF_INFO removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

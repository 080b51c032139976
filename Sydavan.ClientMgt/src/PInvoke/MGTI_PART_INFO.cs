/*
 * Exposes an 88-byte native record, including two inline uint arrays, through a disposable class
 * holding its address. The record may be borrowed from native code or copied into a block this
 * class allocates. __ownsNativeInstance tells Dispose and the finalizer whether to free the block.
 * NativeToManagedMap maps addresses to saved wrappers, and disposing a wrapper removes its entry.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public class MGTI_PART_INFO : IDisposable
    {
        /// <summary>
        /// With natural alignment, cur_objmem is a ulong at offset 48 and the six byte fields end
        /// at 66. Two bytes of padding put read_rate at 68, and the last uint ends at 84, which the
        /// struct's 8-byte alignment rounds up to 88.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 88)]
        public unsafe struct __Internal
        {
            internal uint partno;

            internal uint host_id;

            /// <summary>
            /// Three uint slots held inline as 12 bytes; status below is laid out the same way.
            /// </summary>
            internal fixed uint rhost_id[3];

            internal uint master_id;

            internal uint newmst_id;

            internal uint update_id;

            internal fixed uint status[3];

            internal uint cur_nobj;

            internal ulong cur_objmem;

            internal uint nslaves;

            internal byte read_only;

            internal byte ready;

            internal byte busy;

            internal byte read_busy;

            internal byte part_busy;

            internal byte moving;

            internal uint read_rate;

            internal uint update_rate;

            internal uint create_rate;

            internal uint delete_rate;
        }

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_PART_INFO> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_PART_INFO>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        /// <summary>
        /// Gives a borrowing wrapper: __ownsNativeInstance stays false, so Dispose only forgets the
        /// address.
        /// </summary>
        internal static unsafe MGTI_PART_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_PART_INFO(native.ToPointer(), skipVTables);
        }

        internal static MGTI_PART_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_PART_INFO existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_PART_INFO created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_PART_INFO __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_PART_INFO(native, skipVTables);
        }

        /// <summary>
        /// AllocHGlobal throws OutOfMemoryException if it cannot allocate, so no wrapper is built
        /// when the copy fails.
        /// </summary>
        private static unsafe void* __CopyValue(__Internal native)
        {
            IntPtr ret = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)ret = native;
            return ret.ToPointer();
        }

        private unsafe MGTI_PART_INFO(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected unsafe MGTI_PART_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public unsafe MGTI_PART_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        /// <summary>
        /// Copies all 88 bytes, inline arrays included, so the new wrapper owns its copy and no
        /// longer depends on the source.
        /// </summary>
        public unsafe MGTI_PART_INFO(MGTI_PART_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)_0.__Instance;
        }

        ~MGTI_PART_INFO()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The address is needed for both the map removal and the free, so it is zeroed only after
        /// both have run.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_PART_INFO removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

/*
 * Wraps a 652-byte native MGTI_APP_INFO block for interop. __Internal mirrors the native layout,
 * and each wrapper keeps the block's address in __Instance. A wrapper either owns a block it
 * allocated with AllocHGlobal (through the public constructors or the __Internal overload) or
 * borrows a block passed in as a pointer, and it frees only blocks it owns. NativeToManagedMap is
 * shared by all instances, so __GetOrCreateInstance can hand back a wrapper it saved earlier for
 * the same address; Dispose removes that entry.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    public unsafe class MGTI_APP_INFO : IDisposable
    {
        /// <summary>
        /// Size fixes the struct at 652 bytes, which equals the fields exactly (three 4-byte uints
        /// plus 640), so every sizeof(__Internal) allocation below is 652 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 652)]
        public struct __Internal
        {
            internal uint reserved;

            internal uint reserved1;

            internal uint num_stores;

            internal fixed sbyte store_list[640];
        }

        /// <summary>
        /// Keyed by native address, and it holds only wrappers saved with saveInstance true.
        /// </summary>
        internal static readonly ConcurrentDictionary<IntPtr, MGTI_APP_INFO> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_APP_INFO>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        internal static MGTI_APP_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_APP_INFO(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// Worked case: on the first call for address A with saveInstance true, a non-owning
        /// wrapper is built and cached. A second call for A returns that same object. A zero
        /// address yields null.
        /// </summary>
        internal static MGTI_APP_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_APP_INFO existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_APP_INFO created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_APP_INFO __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_APP_INFO(native, skipVTables);
        }

        private static void* __CopyValue(__Internal native)
        {
            IntPtr block = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)block = native;
            return block.ToPointer();
        }

        /// <summary>
        /// The value is copied into a new block before the pointer constructor runs, and ownership
        /// is set afterwards so Dispose frees the copy.
        /// </summary>
        private MGTI_APP_INFO(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_APP_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_APP_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        public MGTI_APP_INFO(MGTI_APP_INFO __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)__0.__Instance;
        }

        ~MGTI_APP_INFO()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The zero check makes repeated calls no-ops, because __Instance is cleared at the end;
        /// borrowed blocks are only unmapped, not freed.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_APP_INFO removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

/*
 * Wraps a 16-byte native record of four uint fields (status, reserved, gw_IP_addr, gw_svr_port) in
 * a disposable class that keeps the record's address in __Instance. A wrapper can borrow an
 * existing block: __CreateInstance from a pointer or __GetOrCreateInstance. It can also allocate
 * its own: the public constructors or __CreateInstance from a value. __ownsNativeInstance records
 * which, and only owned blocks are freed. NativeToManagedMap lets repeated lookups of one address
 * return the same wrapper when it was saved.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class MGTI_GATEWAY_DESCR : IDisposable
    {
        /// <summary>
        /// Size = 16 pins sizeof(__Internal) to the four 4-byte fields laid end to end, and every
        /// allocation below relies on that size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        public struct __Internal
        {
            internal uint status;

            internal uint reserved;

            internal uint gw_IP_addr;

            internal uint gw_svr_port;
        }

        /// <summary>
        /// The map is shared by all instances of this type. Entries appear only when
        /// __GetOrCreateInstance is called with saveInstance true, and Dispose removes them.
        /// </summary>
        internal static readonly ConcurrentDictionary<IntPtr, MGTI_GATEWAY_DESCR> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_GATEWAY_DESCR>();

        /// <summary>
        /// This is false for wrappers that borrow a block, so Dispose clears the pointer without
        /// freeing memory this wrapper did not allocate.
        /// </summary>
        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        internal static unsafe MGTI_GATEWAY_DESCR __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_GATEWAY_DESCR(native.ToPointer(), skipVTables);
        }

        internal static MGTI_GATEWAY_DESCR __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_GATEWAY_DESCR existing;
            // A saved wrapper is returned first, so the same address maps back to one object;
            // unsaved wrappers are never found here.
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_GATEWAY_DESCR created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_GATEWAY_DESCR __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_GATEWAY_DESCR(native, skipVTables);
        }

        private static unsafe void* __CopyValue(__Internal native)
        {
            IntPtr ret = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)ret = native;
            return ret.ToPointer();
        }

        private unsafe MGTI_GATEWAY_DESCR(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected unsafe MGTI_GATEWAY_DESCR(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public unsafe MGTI_GATEWAY_DESCR()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            // AllocHGlobal returns uninitialized memory, so the block is zeroed to give every
            // field the value 0.
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        public unsafe MGTI_GATEWAY_DESCR(MGTI_GATEWAY_DESCR _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)_0.__Instance;
        }

        ~MGTI_GATEWAY_DESCR()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_GATEWAY_DESCR removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

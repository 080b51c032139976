/*
 * Maps a 16-byte native MGTI_HMP_STATUS record into managed code through a pointer held in
 * __Instance. Memory comes either from this class, which allocates and zero-fills or copies it and
 * then frees it on Dispose, or from a caller-supplied address that stays the caller's to free. One
 * static dictionary shared across instances ties native addresses to wrappers.
 * __GetOrCreateInstance reads it and writes to it on request, and Dispose removes the entry, so
 * each address maps to at most one saved wrapper.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    public unsafe partial class MGTI_HMP_STATUS : IDisposable
    {
        /// <summary>
        /// status is one byte, but sequential layout aligns host_id to 4, leaving three padding
        /// bytes; the offsets are 0, 4, 8 and 12, giving the 16 bytes in Size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        public struct __Internal
        {
            internal byte status;

            internal uint host_id;

            internal uint reserved;

            internal uint reserved1;
        }

        /// <summary>
        /// Shared by every instance in the process, and ConcurrentDictionary allows lookups and
        /// removals from multiple threads.
        /// </summary>
        internal static readonly ConcurrentDictionary<IntPtr, MGTI_HMP_STATUS> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_HMP_STATUS>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        internal static MGTI_HMP_STATUS __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_HMP_STATUS(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// Example: a zero pointer returns null, an address already saved returns the stored
        /// wrapper, and any other address gets a new borrowed wrapper.
        /// </summary>
        internal static MGTI_HMP_STATUS __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_HMP_STATUS existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_HMP_STATUS created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_HMP_STATUS __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_HMP_STATUS(native, skipVTables);
        }

        private static void* __CopyValue(__Internal native)
        {
            IntPtr block = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)block = native;
            return block.ToPointer();
        }

        private MGTI_HMP_STATUS(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// A null pointer leaves __Instance at IntPtr.Zero, so the wrapper is inert and Dispose
        /// returns at once; otherwise the address is kept without taking ownership.
        /// </summary>
        protected MGTI_HMP_STATUS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        /// <summary>
        /// The block is owned and zero-filled, so status and host_id read 0 until set.
        /// </summary>
        public MGTI_HMP_STATUS()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        public MGTI_HMP_STATUS(MGTI_HMP_STATUS __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)__0.__Instance;
        }

        ~MGTI_HMP_STATUS()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the disposing and finalizer paths do the same work: unmap, free if owned, then
        /// clear the pointer.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_HMP_STATUS removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

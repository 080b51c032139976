/*
 * Holds a 16-byte native MGTI_DT_STATS record behind a managed handle. The bytes live in unmanaged
 * memory, and __Instance points to them. Constructors that allocate set __ownsNativeInstance, so
 * Dispose or the finalizer frees those bytes; wrappers made from a raw pointer leave the memory
 * alone. A static map from address to wrapper lets native addresses reuse one wrapper when they
 * were registered through __GetOrCreateInstance.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    public unsafe class MGTI_DT_STATS : IDisposable
    {
        /// <summary>
        /// Fields take 4 + 4 + 8 bytes. With reserved before it, tot_bytes lands at offset 8, its
        /// natural alignment, so the total matches Size = 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        public struct __Internal
        {
            internal uint num_objs;

            internal uint reserved;

            internal ulong tot_bytes;
        }

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_DT_STATS> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_DT_STATS>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        internal static MGTI_DT_STATS __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_DT_STATS(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// Lookup comes first, then creation; a wrapper made here does not own the address and is
        /// cached only when saveInstance is true.
        /// </summary>
        internal static MGTI_DT_STATS __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_DT_STATS existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_DT_STATS created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_DT_STATS __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_DT_STATS(native, skipVTables);
        }

        /// <summary>
        /// The struct is passed by value, so the new block is independent of the caller's copy.
        /// </summary>
        private static void* __CopyValue(__Internal native)
        {
            IntPtr block = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)block = native;
            return block.ToPointer();
        }

        private MGTI_DT_STATS(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_DT_STATS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        /// <summary>
        /// AllocHGlobal does not zero memory, so InitBlock clears all 16 bytes; a new instance
        /// starts with num_objs 0 and tot_bytes 0.
        /// </summary>
        public MGTI_DT_STATS()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        public MGTI_DT_STATS(MGTI_DT_STATS __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)__0.__Instance;
        }

        /// <summary>
        /// Runs only if Dispose was never called, and frees owned memory the same way.
        /// </summary>
        ~MGTI_DT_STATS()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The map entry is removed whether or not the block is owned, so a later lookup of the
        /// same address builds a fresh wrapper.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_DT_STATS removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

/*
 * Wraps a 12-byte native record (host_id, is_local, two reserved fields and status) in a
 * disposable class. The wrapper either points at memory supplied from native code or owns a block
 * it allocated, and __ownsNativeInstance decides whether Dispose frees it. Saved wrappers are kept
 * in NativeToManagedMap so the same address maps back to the same object.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class MGTI_HOST_STAT : IDisposable
    {
        /// <summary>
        /// The sizes add up as 4 + 1 + 1 + 2 + 4 = 12. The byte and ushort fields fill offsets 4 to
        /// 7, so status starts at 8 with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 12)]
        public struct __Internal
        {
            internal uint host_id;

            internal byte is_local;

            internal byte reserved_s0;

            internal ushort reserved_s1;

            internal uint status;
        }

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_HOST_STAT> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_HOST_STAT>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        /// <summary>
        /// Wraps the address as is, without copying; the native memory must outlive the wrapper,
        /// which never frees it.
        /// </summary>
        internal static unsafe MGTI_HOST_STAT __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_HOST_STAT(native.ToPointer(), skipVTables);
        }

        internal static MGTI_HOST_STAT __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_HOST_STAT existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_HOST_STAT created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_HOST_STAT __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_HOST_STAT(native, skipVTables);
        }

        private static unsafe void* __CopyValue(__Internal native)
        {
            IntPtr ret = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)ret = native;
            return ret.ToPointer();
        }

        private unsafe MGTI_HOST_STAT(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected unsafe MGTI_HOST_STAT(void* native, bool skipVTables = false)
        {
            // A null pointer leaves __Instance zero, which makes Dispose a no-op for this wrapper.
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public unsafe MGTI_HOST_STAT()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        public unsafe MGTI_HOST_STAT(MGTI_HOST_STAT _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)_0.__Instance;
        }

        /// <summary>
        /// Frees an owned block if Dispose was never called; Dispose() suppresses the finalizer so
        /// this work runs only once.
        /// </summary>
        ~MGTI_HOST_STAT()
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
            MGTI_HOST_STAT removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            // Clearing the address last lets a repeated Dispose return at the zero check.
            __Instance = IntPtr.Zero;
        }
    }
}

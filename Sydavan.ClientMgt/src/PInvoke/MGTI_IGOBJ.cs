/*
 * Backs a managed MGTI_IGOBJ object with a 1416-byte native record whose layout __Internal
 * reproduces. A wrapper can allocate its own zeroed block, copy a struct value or another wrapper
 * into a new block, or point at memory owned elsewhere. Only the first two kinds free their block
 * when disposed. __GetOrCreateInstance consults the static address-to-wrapper map before creating
 * anything and stores the result there only on request; Dispose takes the entry out again.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    public unsafe class MGTI_IGOBJ : IDisposable
    {
        [StructLayout(LayoutKind.Sequential, Size = 1416)]
        public struct __Internal
        {
            internal fixed sbyte name[256];

            internal uint id;

            internal uint flags;

            internal fixed sbyte @params[1024];

            internal fixed sbyte hslib[128];
        }

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_IGOBJ> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_IGOBJ>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        /// <summary>
        /// Performs no map lookup, so calling it twice for the same address yields two wrappers
        /// over one block.
        /// </summary>
        internal static MGTI_IGOBJ __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_IGOBJ(native.ToPointer(), skipVTables);
        }

        internal static MGTI_IGOBJ __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_IGOBJ existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_IGOBJ created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        /// <summary>
        /// The result owns a private copy of native, and later changes to the passed struct do not
        /// reach it.
        /// </summary>
        internal static MGTI_IGOBJ __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_IGOBJ(native, skipVTables);
        }

        private static void* __CopyValue(__Internal native)
        {
            IntPtr block = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)block = native;
            return block.ToPointer();
        }

        private MGTI_IGOBJ(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_IGOBJ(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_IGOBJ()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        /// <summary>
        /// The new block is allocated and owned before the 1416 bytes are copied from __0, which
        /// must be non-null and not yet disposed.
        /// </summary>
        public MGTI_IGOBJ(MGTI_IGOBJ __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)__0.__Instance;
        }

        ~MGTI_IGOBJ()
        {
            Dispose(false);
        }

        /// <summary>
        /// Frees owned memory now and then suppresses the finalizer, which would otherwise call
        /// Dispose(false).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing __Instance last makes later calls return early, so an owned block is freed only
        /// once.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_IGOBJ removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

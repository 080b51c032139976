/*
 * Gives managed code an 820-byte native MGTI_AUTH_LIST record. The block is either allocated and
 * owned by the wrapper, or referenced at an address the wrapper does not own. The __Internal-based
 * factory copies a struct value into owned memory, while the IntPtr-based factory and the lookup
 * only point at existing memory. All instances share one address-to-wrapper map, which the lookup
 * fills when asked and Dispose clears; only owned memory is released.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    public unsafe class MGTI_AUTH_LIST : IDisposable
    {
        /// <summary>
        /// The attribute pins the size at 820 bytes. The three fixed sbyte buffers (281, 257 and
        /// 257 bytes) are stored inline, so assigning the struct copies their contents too.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 820)]
        public struct __Internal
        {
            internal uint app_id;

            internal MGTI_AUTH_METHOD auth_method;

            internal byte is_user;

            internal uint permissions;

            internal uint timeout_s;

            internal uint expire_time;

            internal fixed sbyte papp_name[281];

            internal fixed sbyte pprov_path[257];

            internal fixed sbyte puser_name[257];
        }

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_AUTH_LIST> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_AUTH_LIST>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        /// <summary>
        /// Always builds a new wrapper that neither registers itself in the map nor owns the
        /// memory, so disposing it never frees the native block.
        /// </summary>
        internal static MGTI_AUTH_LIST __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_AUTH_LIST(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// A registered wrapper wins over creating a new one; with saveInstance false, each call
        /// for an unregistered address yields a distinct wrapper.
        /// </summary>
        internal static MGTI_AUTH_LIST __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_AUTH_LIST existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_AUTH_LIST created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_AUTH_LIST __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_AUTH_LIST(native, skipVTables);
        }

        /// <summary>
        /// Allocates exactly sizeof(__Internal) bytes and writes the whole value there; the caller
        /// is responsible for freeing the block.
        /// </summary>
        private static void* __CopyValue(__Internal native)
        {
            IntPtr block = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)block = native;
            return block.ToPointer();
        }

        private MGTI_AUTH_LIST(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_AUTH_LIST(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_AUTH_LIST()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        /// <summary>
        /// Produces an owned byte-for-byte copy of __0's block. __0 must be non-null and
        /// undisposed, because its __Instance is dereferenced directly.
        /// </summary>
        public MGTI_AUTH_LIST(MGTI_AUTH_LIST __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)__0.__Instance;
        }

        ~MGTI_AUTH_LIST()
        {
            Dispose(false);
        }

        /// <summary>
        /// Suppressing finalization after the explicit release keeps the finalizer from running for
        /// this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_AUTH_LIST removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

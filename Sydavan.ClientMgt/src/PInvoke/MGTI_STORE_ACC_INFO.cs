/*
 * Manages one 736-byte MGTI_STORE_ACC_INFO.__Internal block of unmanaged memory with __Instance
 * and an ownership flag. The public constructors and the struct-value path allocate blocks that
 * this wrapper owns and frees. Pointer-based creation through __CreateInstance or
 * __GetOrCreateInstance only views memory held elsewhere, and __GetOrCreateInstance can share a
 * saved wrapper through the static map. The svc_parm property hands out an
 * IArrayAccessorEx<string>. IsInstanceNull reports whether the wrapper currently has a block.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Collections.Concurrent;

namespace Sydavan.ClientMgt.PInvoke
{
    // Managed wrapper
    public unsafe partial class MGTI_STORE_ACC_INFO : IDisposable
    {
        /// <summary>
        /// 4 + 4 + 1 + 1 + 80 + 65 + 65 + 516 = 736, so Size adds no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 736)]
        public unsafe struct __Internal
        {
            internal uint reserved0;

            internal uint reserved1;

            internal byte access_attrib;

            internal byte selected;

            internal fixed sbyte storename[80];

            internal fixed sbyte win_svc[65];

            internal fixed sbyte linux_svc[65];

            /// <summary>
            /// The last and largest inline buffer, 516 bytes, starting at offset 220.
            /// </summary>
            internal fixed sbyte svc_parm[516];
        }

        // Pointer to the native class instance
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        private IArrayAccessorEx<string> _svc_parm_accessor;

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_STORE_ACC_INFO>
            NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_STORE_ACC_INFO>();

        internal static MGTI_STORE_ACC_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_STORE_ACC_INFO((MGTI_STORE_ACC_INFO.__Internal*) native, skipVTables);
        }

        /// <summary>
        /// Returns null for a zero address and returns a mapped wrapper unchanged. Otherwise it
        /// builds a new non-owning wrapper and stores it only when saveInstance is true.
        /// </summary>
        internal static MGTI_STORE_ACC_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_STORE_ACC_INFO managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static MGTI_STORE_ACC_INFO __CreateInstance(MGTI_STORE_ACC_INFO.__Internal native, bool skipVTables = false)
        {
            return new MGTI_STORE_ACC_INFO(native, skipVTables);
        }

        private static void* __CopyValue(MGTI_STORE_ACC_INFO.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(MGTI_STORE_ACC_INFO.__Internal));
            *(MGTI_STORE_ACC_INFO.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private MGTI_STORE_ACC_INFO(MGTI_STORE_ACC_INFO.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_STORE_ACC_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_STORE_ACC_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_STORE_ACC_INFO.__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(MGTI_STORE_ACC_INFO.__Internal));
        }

        /// <summary>
        /// Copies _0's 736 bytes, inline buffers included, into a new block owned by this wrapper,
        /// so the two blocks change independently afterwards.
        /// </summary>
        public MGTI_STORE_ACC_INFO(MGTI_STORE_ACC_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(MGTI_STORE_ACC_INFO.__Internal));
            __ownsNativeInstance = true;
            *((MGTI_STORE_ACC_INFO.__Internal*) __Instance) = *((MGTI_STORE_ACC_INFO.__Internal*) _0.__Instance);
        }

        public new void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the map entry and frees the block only if it is owned. Zeroing __Instance then
        /// makes further calls return at once.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_STORE_ACC_INFO _;
            NativeToManagedMap.TryRemove(__Instance, out _);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }

        ~MGTI_STORE_ACC_INFO() 
        {
            Dispose(disposing: false);
        }

        public IArrayAccessorEx<string> svc_parm
        {
            get
            {
                return svc_parm_Accessor;
            }
        }

        /// <summary>
        /// True after Dispose, or for a wrapper built from a null pointer.
        /// </summary>
        private bool IsInstanceNull()
        {
            return __Instance == IntPtr.Zero;
        }
    }
}

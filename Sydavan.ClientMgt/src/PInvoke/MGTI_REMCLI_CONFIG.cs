/*
 * Wraps an 8-byte native record holding two unsigned fields, ip and nconn, behind the address kept
 * in __Instance. A wrapper either owns its block and frees it on Dispose, or points at memory
 * owned elsewhere when made through __CreateInstance(IntPtr). The public constructors allocate an
 * owned block, and so does copying a struct value. NativeToManagedMap lets __GetOrCreateInstance
 * return the same wrapper for an address it has cached. Dispose removes that entry, so a freed
 * address is not handed back.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt.PInvoke
{
    public unsafe partial class MGTI_REMCLI_CONFIG : IDisposable
    {
        /// <summary>
        /// Size = 8 fixes the layout to the two 4-byte fields in declared order; the Size property
        /// reports this same count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        public struct __Internal
        {
            internal uint ip;

            internal uint nconn;
        }

        #region Property - Size

        public static int Size
        {
            get
            {
                return sizeof(__Internal);
            }
        }
        #endregion

        /// <summary>
        /// Keyed by native address; __GetOrCreateInstance adds entries only when saveInstance is
        /// true.
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, MGTI_REMCLI_CONFIG> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, MGTI_REMCLI_CONFIG>();
        /// <summary>
        /// When true, Dispose releases __Instance with FreeHGlobal.
        /// </summary>
        protected bool __ownsNativeInstance;

        #region Property - __Instance

        public IntPtr __Instance { get; protected set; }


        #endregion

        internal static MGTI_REMCLI_CONFIG __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            // The new wrapper does not own the memory, so disposing it leaves the native block in
            // place.
            return new MGTI_REMCLI_CONFIG((MGTI_REMCLI_CONFIG.__Internal*)native, skipVTables);
        }

        internal static MGTI_REMCLI_CONFIG __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            // A zero address yields null instead of a wrapper.
            if (native == IntPtr.Zero)
                return null;
            MGTI_REMCLI_CONFIG managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
            {
                return managed;
            }
            else
            {
                managed = (MGTI_REMCLI_CONFIG)MGTI_REMCLI_CONFIG.__CreateInstance(native, skipVTables);
                // Without saveInstance, a second call for the same address creates a separate
                // wrapper.
                if (saveInstance)
                    NativeToManagedMap[native] = managed;
            }
            return managed;
        }

        internal static MGTI_REMCLI_CONFIG __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_REMCLI_CONFIG(native, skipVTables);
        }

        /// <summary>
        /// Copies the struct value into a fresh HGlobal block, which the calling constructor then
        /// marks as owned.
        /// </summary>
        private static void* __CopyValue(__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)ret = native;
            return ret.ToPointer();
        }

        private MGTI_REMCLI_CONFIG(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected MGTI_REMCLI_CONFIG(void* native, bool skipVTables = false)
        {
            // A null pointer leaves __Instance zero, so a later Dispose returns at once.
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_REMCLI_CONFIG()
        {
            // AllocHGlobal does not clear memory, so the next line zeroes the block by storing a
            // default struct.
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(MGTI_REMCLI_CONFIG.__Internal*)__Instance = new MGTI_REMCLI_CONFIG.__Internal();
        }

        public MGTI_REMCLI_CONFIG(Sydavan.ClientMgt.PInvoke.MGTI_REMCLI_CONFIG __0)
        {
            // Copies __0's 8 bytes into a new owned block; __0 must still hold a live __Instance,
            // since it is dereferenced.
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(MGTI_REMCLI_CONFIG.__Internal*)__Instance = *(MGTI_REMCLI_CONFIG.__Internal*)__0.__Instance;
        }

        ~MGTI_REMCLI_CONFIG()
        {
            this.Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        public virtual void Dispose(bool disposing)
        {
            // A zero address marks an empty or already disposed wrapper, which makes repeated
            // Dispose calls harmless.
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_REMCLI_CONFIG __dummy;
            // The map entry is removed before the memory is freed, so the map does not hold a
            // wrapper whose block has been released.
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

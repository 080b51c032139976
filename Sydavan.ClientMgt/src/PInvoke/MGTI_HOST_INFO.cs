/*
 * Gives managed code a disposable view of a 2344-byte native record, read and written through the
 * address in __Instance. Some blocks come from native code, and the wrapper only borrows them.
 * Others come from AllocHGlobal in the public constructors and the by-value factory, which set
 * __ownsNativeInstance so Dispose or the finalizer frees them. __GetOrCreateInstance checks
 * NativeToManagedMap first, so a saved wrapper is reused for its address until it is disposed.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class MGTI_HOST_INFO : IDisposable
    {
        /// <summary>
        /// Taken in declared order with natural alignment, the fields end at byte 2340, with
        /// cur_objmem as an 8-byte ulong at offset 1144. Size = 2344 rounds that up to a multiple
        /// of 8 so sizeof matches the native size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 2344)]
        public unsafe struct __Internal
        {
            internal uint host_id;

            internal uint net_interface;

            internal uint subnet_mask;

            internal uint disc_id;

            internal uint int_port;

            internal uint svr_port;

            internal uint disc_port;

            internal uint status;

            internal byte is_local;

            internal byte not_ready;

            internal byte sess_svr_only;

            internal byte accept_ssl;

            internal ushort max_licensed_sul;

            internal ushort max_remcli;

            /// <summary>
            /// Fixed buffers are stored inline, so licensekey takes 32 bytes of the struct itself
            /// rather than holding a pointer.
            /// </summary>
            internal fixed uint licensekey[8];

            internal uint maintdate;

            internal uint keydate;

            internal uint lic_major_version;

            internal ushort lic_minor_version;

            internal ushort build_ver;

            internal byte lic_geoserver;

            internal byte query_index_mode;

            internal byte lic_hserver;

            internal byte auto_npf;

            internal uint gateway_IP;

            internal uint ssl_svr_port;

            internal uint ssl_mgt_port;

            internal uint max_licensed_nhosts;

            internal byte max_replicas;

            internal byte gce_enabled;

            internal byte no_grace_period;

            internal byte net_perf_factor;

            internal uint max_store_memory;

            internal byte auto_join;

            internal byte startup_delay;

            internal byte flags;

            internal byte lcl_sul;

            internal uint num_if;

            /// <summary>
            /// 254 entries of 4 bytes each, held inline as 1016 bytes of the struct.
            /// </summary>
            internal fixed uint host_if_list[254];

            internal uint cur_nobj;

            internal ulong cur_objmem;

            internal uint create_rate;

            internal uint read_rate;

            internal uint update_rate;

            internal uint delete_rate;

            internal uint ntimed_obj;

            internal uint nuntimed_obj;

            internal uint max_timeout;

            internal uint server_ver;

            internal uint max_mem;

            internal uint max_cache;

            internal ushort compat_ver;

            internal byte mgtpk_enabled;

            internal byte lock_timeout;

            internal ushort max_event_tries;

            internal uint factory_param;

            internal byte lru_threshold;

            internal byte repl_threshold;

            internal uint max_client_cache;

            internal uint event_ip;

            internal uint keypair_time;

            internal uint mgt_time;

            internal uint update_time;

            internal byte use_multicast;

            internal byte hash_tbl_factor;

            internal ushort nsul_in_use;

            internal uint num_peers;

            /// <summary>
            /// 1024 bytes inline, followed by the 80-byte geos_local_name, which closes the field
            /// layout at byte 2340.
            /// </summary>
            internal fixed uint peer_ip[256];

            internal fixed sbyte geos_local_name[80];
        }

        internal static readonly ConcurrentDictionary<IntPtr, MGTI_HOST_INFO> NativeToManagedMap = new ConcurrentDictionary<IntPtr, MGTI_HOST_INFO>();

        protected bool __ownsNativeInstance;

        public IntPtr __Instance { get; protected set; }

        internal static unsafe MGTI_HOST_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_HOST_INFO(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// Returns null for a zero address. For example, two calls with the same address and
        /// saveInstance true yield one object, while with saveInstance false each call yields a new
        /// borrowing wrapper.
        /// </summary>
        internal static MGTI_HOST_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_HOST_INFO existing;
            if (NativeToManagedMap.TryGetValue(native, out existing))
                return existing;
            MGTI_HOST_INFO created = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = created;
            return created;
        }

        internal static MGTI_HOST_INFO __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_HOST_INFO(native, skipVTables);
        }

        /// <summary>
        /// Copies the whole 2344-byte value, inline arrays included, into a fresh unmanaged block
        /// that the caller must then own and free.
        /// </summary>
        private static unsafe void* __CopyValue(__Internal native)
        {
            IntPtr ret = Marshal.AllocHGlobal(sizeof(__Internal));
            *(__Internal*)ret = native;
            return ret.ToPointer();
        }

        /// <summary>
        /// Chains to the pointer constructor first, which stores the address, then marks the block
        /// as owned so Dispose frees it.
        /// </summary>
        private unsafe MGTI_HOST_INFO(__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected unsafe MGTI_HOST_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public unsafe MGTI_HOST_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            Unsafe.InitBlock((void*)__Instance, 0, (uint)sizeof(__Internal));
        }

        /// <summary>
        /// Makes a bitwise copy of the source block into a new owned one; the source must still
        /// hold a non-zero __Instance when this runs.
        /// </summary>
        public unsafe MGTI_HOST_INFO(MGTI_HOST_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
            __ownsNativeInstance = true;
            *(__Internal*)__Instance = *(__Internal*)_0.__Instance;
        }

        ~MGTI_HOST_INFO()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The map entry is removed before the free, so a lookup cannot hand back a wrapper whose
        /// block is gone. Zeroing __Instance then makes any later call return early. The finalizer
        /// and Dispose() both take this same path.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_HOST_INFO removed;
            NativeToManagedMap.TryRemove(__Instance, out removed);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

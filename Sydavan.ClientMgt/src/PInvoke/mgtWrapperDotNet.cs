/*
 * Wraps native client-management records in managed classes, each holding the address of an
 * unmanaged block laid out by its nested __Internal struct. A wrapper gets its block in one of
 * three ways: it allocates and zero-fills a new one, it copies a given struct value into a new
 * one, or it adopts an existing native pointer without owning it. __ownsNativeInstance records
 * which way was used. Each class keeps a static map from native address to wrapper, so that
 * lookups of the same address can share one object. Where Dispose(bool) appears, it removes the
 * map entry, frees the block only if the wrapper owns it, and then zeroes __Instance.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    public unsafe partial class CLIMGT_BR_ARGS : IDisposable
    {
        /// <summary>
        /// Size sets the length that sizeof(__Internal) reports, so it sets how many bytes every
        /// AllocHGlobal and raw struct copy in this class moves; it has to equal the native
        /// record's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 56)]
        public struct __Internal
        {
            internal CLIMGT_APP_ID_TYPE app_id_type;

            /// <summary>
            /// Holds only an address to text kept elsewhere, unlike the inline fixed buffers in the
            /// stats and descriptor records, so copying this struct copies the pointer and not the
            /// text.
            /// </summary>
            internal global::System.IntPtr papp_name;

            internal global::System.IntPtr pdir_path;

            internal global::System.IntPtr pfile_id;

            /// <summary>
            /// A byte keeps this flag exactly one byte wide in the sequential layout.
            /// </summary>
            internal byte use_max_file_len;

            internal ulong max_file_len;

            internal byte overwrite;
        }

        /// <summary>
        /// The copy constructor reads this flag on its source to decide whether to reassign
        /// papp_name through the property or leave the copied address as it is.
        /// </summary>
        private bool __papp_name_OwnsNativeMemory;

        private bool __pdir_path_OwnsNativeMemory;

        private bool __pfile_id_OwnsNativeMemory;

        /// <summary>
        /// IntPtr.Zero when the wrapper was built from a null pointer; the struct accessors read
        /// and write through this address.
        /// </summary>
        public global::System.IntPtr __Instance { get; protected set; }

        /// <summary>
        /// True only on the paths that allocate: the public constructors and the struct-value
        /// constructor. Adopting a pointer leaves it false.
        /// </summary>
        protected bool __ownsNativeInstance;

        /// <summary>
        /// One static map shared by every thread and instance, keyed by native address.
        /// __GetOrCreateInstance adds an entry only when saveInstance is true.
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_ARGS> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_ARGS>();

        /// <summary>
        /// Adopts the address without copying it and without taking ownership, so the native block
        /// must outlive the wrapper; skipVTables is passed through unchanged.
        /// </summary>
        internal static CLIMGT_BR_ARGS __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
        {
            return new CLIMGT_BR_ARGS(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// A zero address gives null, and a mapped address gives the cached wrapper. Otherwise the
        /// method builds a new non-owning wrapper and caches it only when saveInstance is true. For
        /// example, two calls for the same address with saveInstance false return two different
        /// objects over the same memory.
        /// </summary>
        internal static CLIMGT_BR_ARGS __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == System.IntPtr.Zero)
                return null;
            CLIMGT_BR_ARGS managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        /// <summary>
        /// Takes the struct by value, unlike the pointer overload, so the result wraps its own copy
        /// and owns it.
        /// </summary>
        internal static CLIMGT_BR_ARGS __CreateInstance(CLIMGT_BR_ARGS.__Internal native, bool skipVTables = false)
        {
            return new CLIMGT_BR_ARGS(native, skipVTables);
        }

        /// <summary>
        /// Allocates exactly sizeof(__Internal) bytes on the unmanaged heap and copies the struct
        /// into them bit for bit; the returned block must later be released with FreeHGlobal.
        /// </summary>
        private static void* __CopyValue(CLIMGT_BR_ARGS.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_ARGS.__Internal));
            *(CLIMGT_BR_ARGS.__Internal*) ret = native;
            return ret.ToPointer();
        }

        /// <summary>
        /// Chains to the pointer constructor with a fresh copy and then marks ownership, because
        /// nothing else refers to that copy.
        /// </summary>
        private CLIMGT_BR_ARGS(CLIMGT_BR_ARGS.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// A null pointer leaves __Instance at zero instead of throwing, so the object exists but
        /// refers to no memory.
        /// </summary>
        protected CLIMGT_BR_ARGS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new global::System.IntPtr(native);
        }

        public CLIMGT_BR_ARGS()
        {
            // AllocHGlobal returns uninitialized memory, so the next statement writes a default
            // __Internal: every pointer field starts at IntPtr.Zero and every flag and count at 0.
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_ARGS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_ARGS.__Internal*) __Instance) = new CLIMGT_BR_ARGS.__Internal();
        }

        /// <summary>
        /// Copies the source's native bytes into a new owned block, so the three pointer fields
        /// first hold the same addresses as the source's. Each pointer whose source flag is set is
        /// then assigned again through its property. Pointers the source does not flag stay as
        /// shared addresses.
        /// </summary>
        public CLIMGT_BR_ARGS(CLIMGT_BR_ARGS __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_ARGS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_ARGS.__Internal*) __Instance) = *((CLIMGT_BR_ARGS.__Internal*) __0.__Instance);
            if (__0.__papp_name_OwnsNativeMemory)
            {
                papp_name = __0.papp_name;
            }
            if (__0.__pdir_path_OwnsNativeMemory)
            {
                pdir_path = __0.pdir_path;
            }
            if (__0.__pfile_id_OwnsNativeMemory)
            {
                pfile_id = __0.pfile_id;
            }
        }

        /// <summary>
        /// Runs Dispose(false) only if Dispose() was never called, because Dispose() suppresses
        /// finalization.
        /// </summary>
        ~CLIMGT_BR_ARGS()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Without this, the finalizer would run Dispose a second time on an object that was
            // already disposed.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Follows the same wrapper pattern as CLIMGT_BR_ARGS over a record with no pointer fields, so
    /// its copy constructor is a plain byte copy.
    /// </summary>
    public unsafe class CLIMGT_BR_ASYNC_RESULTS : IDisposable
    {
        /// <summary>
        /// 8 bytes: is_in_progress at offset 0, is_completed at offset 1, two padding bytes, then
        /// the 4-byte int ret at offset 4, ending at 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        public struct __Internal
        {
            internal byte is_in_progress;

            internal byte is_completed;

            internal int ret;
        }

        public global::System.IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_ASYNC_RESULTS> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_ASYNC_RESULTS>();

        internal static CLIMGT_BR_ASYNC_RESULTS __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
        {
            return new CLIMGT_BR_ASYNC_RESULTS(native.ToPointer(), skipVTables);
        }

        internal static CLIMGT_BR_ASYNC_RESULTS __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == System.IntPtr.Zero)
                return null;
            // Has the same rules as the other lookups: zero gives null, a mapped address gives the
            // cached object, and otherwise a new non-owning wrapper is cached only on request.
            if (NativeToManagedMap.TryGetValue(native, out var managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static CLIMGT_BR_ASYNC_RESULTS __CreateInstance(CLIMGT_BR_ASYNC_RESULTS.__Internal native, bool skipVTables = false)
        {
            return new CLIMGT_BR_ASYNC_RESULTS(native, skipVTables);
        }

        private static void* __CopyValue(CLIMGT_BR_ASYNC_RESULTS.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_ASYNC_RESULTS.__Internal));
            *(CLIMGT_BR_ASYNC_RESULTS.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private CLIMGT_BR_ASYNC_RESULTS(CLIMGT_BR_ASYNC_RESULTS.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected CLIMGT_BR_ASYNC_RESULTS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new global::System.IntPtr(native);
        }

        public CLIMGT_BR_ASYNC_RESULTS()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_ASYNC_RESULTS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_ASYNC_RESULTS.__Internal*) __Instance) = new CLIMGT_BR_ASYNC_RESULTS.__Internal();
        }

        /// <summary>
        /// Both objects then own separate blocks whose contents start out equal, so later writes
        /// through one do not show in the other.
        /// </summary>
        public CLIMGT_BR_ASYNC_RESULTS(CLIMGT_BR_ASYNC_RESULTS __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_ASYNC_RESULTS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_ASYNC_RESULTS.__Internal*) __Instance) = *((CLIMGT_BR_ASYNC_RESULTS.__Internal*) __0.__Instance);
        }

        ~CLIMGT_BR_ASYNC_RESULTS()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            // Zero means the wrapper was already disposed or was built from a null pointer, so
            // repeated Dispose calls return here and do nothing.
            if (__Instance == IntPtr.Zero)
                return;
            CLIMGT_BR_ASYNC_RESULTS __dummy;
            // The entry has to be removed while __Instance still holds the address, because that
            // address is the map key.
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            // An adopted block is not freed here, because whoever supplied the pointer allocated
            // it.
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            // Zeroing the field sends any later call to the early return, so the block is never
            // freed twice.
            __Instance = IntPtr.Zero;
        }
    }

    public unsafe partial class CLIMGT_BR_STATS : IDisposable
    {
        /// <summary>
        /// 384 bytes of counters and settings. dir_path and file_id are inline 128-byte buffers and
        /// not pointers, so a struct copy also carries their text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 384)]
        public struct __Internal
        {
            internal ulong num_files_successful;

            internal ulong num_user_objs_successful;

            internal ulong num_name_objs_successful;

            internal ulong num_depy_objs_successful;

            internal ulong num_user_objs_skipped;

            internal ulong num_name_objs_skipped;

            internal ulong num_depy_objs_skipped;

            internal CLIMGT_BR_STATUS status;

            internal ulong num_files_failed;

            internal ulong num_objs_successful;

            internal ulong num_objs_failed;

            internal ulong num_objs_skipped;

            /// <summary>
            /// The length equals CLIMGT_BR_MAX_DIR_PATH_LEN, and the file_id buffer below equals
            /// CLIMGT_BR_MAX_FILE_ID_LEN.
            /// </summary>
            internal fixed sbyte dir_path[128];

            internal fixed sbyte file_id[128];

            internal byte is_backup;

            internal uint host_id;

            internal uint app_id;

            internal byte use_max_file_len;

            internal ulong max_file_len;

            internal byte overwrite;
        }

        public global::System.IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_STATS> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_STATS>();

        internal static CLIMGT_BR_STATS __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
        {
            return new CLIMGT_BR_STATS(native.ToPointer(), skipVTables);
        }

        internal static CLIMGT_BR_STATS __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == System.IntPtr.Zero)
                return null;
            if (NativeToManagedMap.TryGetValue(native, out var managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static CLIMGT_BR_STATS __CreateInstance(CLIMGT_BR_STATS.__Internal native, bool skipVTables = false)
        {
            return new CLIMGT_BR_STATS(native, skipVTables);
        }

        private static void* __CopyValue(CLIMGT_BR_STATS.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_STATS.__Internal));
            *(CLIMGT_BR_STATS.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private CLIMGT_BR_STATS(CLIMGT_BR_STATS.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected CLIMGT_BR_STATS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new global::System.IntPtr(native);
        }

        public CLIMGT_BR_STATS()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_STATS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_STATS.__Internal*) __Instance) = new CLIMGT_BR_STATS.__Internal();
        }

        /// <summary>
        /// Because both text buffers are inline, this byte copy gives the new object its own copy
        /// of their contents as well.
        /// </summary>
        public CLIMGT_BR_STATS(CLIMGT_BR_STATS __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_STATS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_STATS.__Internal*) __Instance) = *((CLIMGT_BR_STATS.__Internal*) __0.__Instance);
        }

        ~CLIMGT_BR_STATS()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Tears down in the same order as the other wrappers: it removes the map entry, frees the
        /// block if owned, then zeroes the address.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            CLIMGT_BR_STATS __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    public unsafe partial class CLIMGT_BR_POLL_RESULTS : IDisposable
    {
        /// <summary>
        /// Embeds two whole CLIMGT_BR_STATS records by value. The two flag bytes sit at 0 and 1,
        /// padding follows up to 8, in_progress_stats runs from 8 to 391, has_mine_completed sits
        /// at 392, my_return_value at 396, and my_completed_stats runs from 400 to 783, which gives
        /// 784.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 784)]
        public struct __Internal
        {
            internal byte is_operation_in_progress;

            internal byte is_operation_in_progress_mine;

            /// <summary>
            /// Held inline rather than by pointer. Wrapping this field in a CLIMGT_BR_STATS
            /// therefore takes either a copy through the struct-value path or a pointer into this
            /// block, and such a pointer is only usable while this block has not been freed.
            /// </summary>
            internal global::Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATS.__Internal in_progress_stats;

            internal byte has_mine_completed;

            internal int my_return_value;

            internal global::Sydavan.ClientMgt.PInvoke.CLIMGT_BR_STATS.__Internal my_completed_stats;
        }

        public global::System.IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_POLL_RESULTS> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_BR_POLL_RESULTS>();

        internal static CLIMGT_BR_POLL_RESULTS __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
        {
            return new CLIMGT_BR_POLL_RESULTS(native.ToPointer(), skipVTables);
        }

        internal static CLIMGT_BR_POLL_RESULTS __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == System.IntPtr.Zero)
                return null;
            if (NativeToManagedMap.TryGetValue(native, out var managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static CLIMGT_BR_POLL_RESULTS __CreateInstance(CLIMGT_BR_POLL_RESULTS.__Internal native, bool skipVTables = false)
        {
            return new CLIMGT_BR_POLL_RESULTS(native, skipVTables);
        }

        private static void* __CopyValue(CLIMGT_BR_POLL_RESULTS.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_POLL_RESULTS.__Internal));
            *(CLIMGT_BR_POLL_RESULTS.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private CLIMGT_BR_POLL_RESULTS(CLIMGT_BR_POLL_RESULTS.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected CLIMGT_BR_POLL_RESULTS(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new global::System.IntPtr(native);
        }

        public CLIMGT_BR_POLL_RESULTS()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_POLL_RESULTS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_POLL_RESULTS.__Internal*) __Instance) = new CLIMGT_BR_POLL_RESULTS.__Internal();
        }

        /// <summary>
        /// Copies both embedded stats records together with the flags, so the new object's two
        /// stats records are independent of the source's.
        /// </summary>
        public CLIMGT_BR_POLL_RESULTS(CLIMGT_BR_POLL_RESULTS __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_BR_POLL_RESULTS.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_BR_POLL_RESULTS.__Internal*) __Instance) = *((CLIMGT_BR_POLL_RESULTS.__Internal*) __0.__Instance);
        }

        ~CLIMGT_BR_POLL_RESULTS()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// It tolerates repeated calls because the address is zeroed after the first one.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            CLIMGT_BR_POLL_RESULTS __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    public unsafe partial class CLIMGT_APPNAME_DESCR : IDisposable
    {
        /// <summary>
        /// The name takes 281 bytes at offsets 0 to 280, and three padding bytes align the int.
        /// app_name_len then sits at 284 and app_id at 288, which ends the record at 292.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 292)]
        public struct __Internal
        {
            internal fixed sbyte app_name[281];

            /// <summary>
            /// This record declares it signed, while CLIMGT_APPNAME_DESCR_EXT declares its
            /// same-named fields as uint.
            /// </summary>
            internal int app_name_len;

            internal int app_id;
        }

        public global::System.IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_APPNAME_DESCR> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_APPNAME_DESCR>();

        internal static CLIMGT_APPNAME_DESCR __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
        {
            return new CLIMGT_APPNAME_DESCR(native.ToPointer(), skipVTables);
        }

        internal static CLIMGT_APPNAME_DESCR __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == System.IntPtr.Zero)
                return null;
            if (NativeToManagedMap.TryGetValue(native, out var managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static CLIMGT_APPNAME_DESCR __CreateInstance(CLIMGT_APPNAME_DESCR.__Internal native, bool skipVTables = false)
        {
            return new CLIMGT_APPNAME_DESCR(native, skipVTables);
        }

        private static void* __CopyValue(CLIMGT_APPNAME_DESCR.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(CLIMGT_APPNAME_DESCR.__Internal));
            *(CLIMGT_APPNAME_DESCR.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private CLIMGT_APPNAME_DESCR(CLIMGT_APPNAME_DESCR.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected CLIMGT_APPNAME_DESCR(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new global::System.IntPtr(native);
        }

        public CLIMGT_APPNAME_DESCR()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_APPNAME_DESCR.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_APPNAME_DESCR.__Internal*) __Instance) = new CLIMGT_APPNAME_DESCR.__Internal();
        }

        /// <summary>
        /// Because the name buffer is inline, the copy carries its own name bytes and shares
        /// nothing with the source.
        /// </summary>
        public CLIMGT_APPNAME_DESCR(CLIMGT_APPNAME_DESCR __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_APPNAME_DESCR.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_APPNAME_DESCR.__Internal*) __Instance) = *((CLIMGT_APPNAME_DESCR.__Internal*) __0.__Instance);
        }

        ~CLIMGT_APPNAME_DESCR()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            CLIMGT_APPNAME_DESCR __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    public unsafe partial class CLIMGT_APPNAME_DESCR_EXT : IDisposable
    {
        /// <summary>
        /// The name takes offsets 0 to 280, with padding up to 284. Seven uints follow from 284 to
        /// 311, bytes sits at 312 and reserved2 at 320, which ends the record at 328.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 328)]
        public struct __Internal
        {
            internal fixed sbyte app_name[281];

            internal uint app_name_len;

            internal uint app_id;

            internal uint count;

            internal uint min;

            internal uint max;

            internal uint reserved;

            internal uint reserved1;

            /// <summary>
            /// This is the first 8-byte field, and 312 is already a multiple of 8, so no padding
            /// comes before it.
            /// </summary>
            internal ulong bytes;

            internal ulong reserved2;
        }

        public global::System.IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_APPNAME_DESCR_EXT> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CLIMGT_APPNAME_DESCR_EXT>();

        internal static CLIMGT_APPNAME_DESCR_EXT __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
        {
            return new CLIMGT_APPNAME_DESCR_EXT(native.ToPointer(), skipVTables);
        }

        internal static CLIMGT_APPNAME_DESCR_EXT __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == System.IntPtr.Zero)
                return null;
            if (NativeToManagedMap.TryGetValue(native, out var managed))
                return managed;

            var result = __CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = result;
            return result;
        }

        internal static CLIMGT_APPNAME_DESCR_EXT __CreateInstance(CLIMGT_APPNAME_DESCR_EXT.__Internal native, bool skipVTables = false)
        {
            return new CLIMGT_APPNAME_DESCR_EXT(native, skipVTables);
        }

        private static void* __CopyValue(CLIMGT_APPNAME_DESCR_EXT.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(CLIMGT_APPNAME_DESCR_EXT.__Internal));
            *(CLIMGT_APPNAME_DESCR_EXT.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private CLIMGT_APPNAME_DESCR_EXT(CLIMGT_APPNAME_DESCR_EXT.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected CLIMGT_APPNAME_DESCR_EXT(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new global::System.IntPtr(native);
        }

        public CLIMGT_APPNAME_DESCR_EXT()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_APPNAME_DESCR_EXT.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_APPNAME_DESCR_EXT.__Internal*) __Instance) = new CLIMGT_APPNAME_DESCR_EXT.__Internal();
        }

        public CLIMGT_APPNAME_DESCR_EXT(CLIMGT_APPNAME_DESCR_EXT __0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(CLIMGT_APPNAME_DESCR_EXT.__Internal));
            __ownsNativeInstance = true;
            *((CLIMGT_APPNAME_DESCR_EXT.__Internal*) __Instance) = *((CLIMGT_APPNAME_DESCR_EXT.__Internal*) __0.__Instance);
        }

        ~CLIMGT_APPNAME_DESCR_EXT()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees the block only when this object allocated it; in every case it clears the address
        /// so that a second call returns at once.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            CLIMGT_APPNAME_DESCR_EXT __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

/*
 * Wraps fixed-layout native records in managed types so they can be handed to unmanaged code and
 * read back. Each class keeps one unmanaged block in __Instance. It either allocated or copied
 * that block itself, and then frees it on Dispose or finalization, or it borrowed a caller's
 * pointer, which it leaves alone. The nested __Internal structs fix the byte layout the block is
 * read through. A static NativeToManagedMap per class lets __GetOrCreateInstance return the same
 * wrapper for an address that was saved earlier. MGTI_VER and MGTI_DATE are value types that hold
 * a copy of their union instead of a pointer, so they own no unmanaged memory.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The class exposes no field properties, so every read or write of the record goes through
    /// __Instance cast to __Internal*.
    /// </summary>
    public unsafe class SYDAVAN_INDEX_HDR : IDisposable
    {
        /// <summary>
        /// Holds the address of the wrapped block. It is zero when the pointer constructor got
        /// null, and zero again after Dispose, which is what makes a second Dispose do nothing.
        /// </summary>
        public IntPtr __Instance { get; protected set; }

        /// <summary>
        /// True only when this object allocated the block and must free it. Wrappers built around a
        /// caller's pointer leave it false, and that memory stays the caller's to release.
        /// </summary>
        protected bool __ownsNativeInstance;

        /// <summary>
        /// Wraps an existing address without copying, taking ownership or looking in the map, so
        /// two calls on one address give two distinct wrappers.
        /// </summary>
        internal static SYDAVAN_INDEX_HDR __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            // A zero IntPtr becomes a null pointer here, which the pointer constructor turns into
            // an empty wrapper.
            return new SYDAVAN_INDEX_HDR(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// Returns null for a zero pointer, otherwise the wrapper saved for that address, otherwise
        /// a new borrowing wrapper. The new wrapper is stored only when saveInstance is true, so an
        /// unsaved address gets a fresh wrapper on every call.
        /// </summary>
        internal static SYDAVAN_INDEX_HDR __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            SYDAVAN_INDEX_HDR managed;
            // A hit returns the saved wrapper even when saveInstance is false on this call.
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;
            managed = SYDAVAN_INDEX_HDR.__CreateInstance(native, skipVTables);
            // The indexer overwrites any wrapper another thread stored for the same address
            // between the lookup above and this line.
            if (saveInstance)
                NativeToManagedMap[native] = managed;
            return managed;
        }

        /// <summary>
        /// The fields before params_key fill bytes 0 to 47 with no padding: four uints (0–15),
        /// ulongs at 16 and 24, uints at 32 and 36, bytes at 40 and 41, a ushort at 42 and a uint
        /// at 44. So params_key starts at 48 when its alignment divides 48. Size sets the record at
        /// 104 bytes unless the fields need more.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 104)]
        public struct __Internal
        {
            internal uint reserved;

            internal uint app_id;

            internal uint num_index;

            internal uint reserved1;

            internal ulong invoke_op;

            internal ulong merge_op;

            internal uint invoke_timeout;

            internal uint reserved2;

            internal byte immediate_params;

            internal byte immediate_qry_spec;

            internal ushort num_result_objs;

            internal uint reserved5;

            internal Sydavan.ClientMgt.PInvoke.SYDAVAN_OBJKEY.__Internal params_key;

            internal uint invgrid_id;

            internal ushort reserved3;

            internal ushort reserved4;

            internal byte req_verno;

            internal byte req_special;

            internal ushort reserved7;
        }

        /// <summary>
        /// Shared by all threads of the process. Entries are added only by __GetOrCreateInstance
        /// with saveInstance and removed only by Dispose, so a saved wrapper stays strongly
        /// reachable from here and its finalizer cannot run until it is disposed.
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_INDEX_HDR> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_INDEX_HDR>();

        /// <summary>
        /// Builds an owning wrapper over a fresh heap copy of the given value, so later edits to
        /// the original value and to the block are independent.
        /// </summary>
        internal static SYDAVAN_INDEX_HDR __CreateInstance(SYDAVAN_INDEX_HDR.__Internal native, bool skipVTables = false)
        {
            return new SYDAVAN_INDEX_HDR(native, skipVTables);
        }

        /// <summary>
        /// Allocates sizeof(__Internal) bytes with AllocHGlobal, which throws OutOfMemoryException
        /// rather than returning zero, then copies the value in. The calling constructor marks the
        /// block as owned so that Dispose frees it.
        /// </summary>
        private static void* __CopyValue(SYDAVAN_INDEX_HDR.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal));
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal*) ret = native;
            return ret.ToPointer();
        }

        /// <summary>
        /// Chains to the pointer constructor first and sets ownership afterwards, because that
        /// constructor leaves __ownsNativeInstance false.
        /// </summary>
        private SYDAVAN_INDEX_HDR(SYDAVAN_INDEX_HDR.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// A null pointer leaves __Instance at zero, giving a wrapper whose Dispose returns at
        /// once.
        /// </summary>
        protected SYDAVAN_INDEX_HDR(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public SYDAVAN_INDEX_HDR()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal));
            __ownsNativeInstance = true;
            // AllocHGlobal returns uninitialised memory, so this fill is what makes every field,
            // reserved ones included, start at 0.
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal));
        }

        /// <summary>
        /// Allocates a separate owned block and copies every byte of _0's record into it, so the
        /// two objects can be disposed independently. _0 must be non-null and still hold its block;
        /// after Dispose its __Instance is zero.
        /// </summary>
        public SYDAVAN_INDEX_HDR(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal));
            __ownsNativeInstance = true;
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal*) __Instance = *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal*) _0.__Instance;
        }

        /// <summary>
        /// Runs the same release as Dispose(). Dispose(bool) never reads the disposing flag, so
        /// owned memory is freed the same way on either path.
        /// </summary>
        ~SYDAVAN_INDEX_HDR()
        {
            this.Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Called after the release so the finalizer thread does not later make a second, empty
            // pass through Dispose(bool).
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the map entry for the current address before freeing. That way a later
        /// __GetOrCreateInstance on an address the allocator hands out again cannot return this
        /// released wrapper. It then frees only owned memory and zeroes __Instance.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            SYDAVAN_INDEX_HDR __dummy;
            // TryRemove drops whatever is stored under this address, even if it is a different
            // wrapper over the same pointer.
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Uses the same ownership and lookup scheme as SYDAVAN_INDEX_HDR, over a record whose only
    /// field is such a header.
    /// </summary>
    public unsafe class SYDAVAN_INDEX_LIST : IDisposable
    {
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static SYDAVAN_INDEX_LIST __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new SYDAVAN_INDEX_LIST(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// The lookup consults only this type's own map, never the header type's map, even when
        /// both wrap the same address.
        /// </summary>
        internal static SYDAVAN_INDEX_LIST __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            SYDAVAN_INDEX_LIST managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;
            managed = SYDAVAN_INDEX_LIST.__CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = managed;
            return managed;
        }

        /// <summary>
        /// The single hdr field is the whole 104-byte header, so both Size values match and a list
        /// block reads exactly like a header at offset 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 104)]
        public struct __Internal
        {
            internal Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_HDR.__Internal hdr;
        }

        /// <summary>
        /// Kept apart from SYDAVAN_INDEX_HDR's map, so one address can have one saved wrapper of
        /// each type at the same time.
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_INDEX_LIST> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_INDEX_LIST>();

        internal static SYDAVAN_INDEX_LIST __CreateInstance(SYDAVAN_INDEX_LIST.__Internal native, bool skipVTables = false)
        {
            return new SYDAVAN_INDEX_LIST(native, skipVTables);
        }

        private static void* __CopyValue(SYDAVAN_INDEX_LIST.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST.__Internal));
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private SYDAVAN_INDEX_LIST(SYDAVAN_INDEX_LIST.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected SYDAVAN_INDEX_LIST(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public SYDAVAN_INDEX_LIST()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST.__Internal));
            __ownsNativeInstance = true;
            // Zeroing all 104 bytes leaves every embedded header field, including num_index, at 0.
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST.__Internal));
        }

        /// <summary>
        /// Copies all 104 bytes, which is the entire embedded header and nothing more.
        /// </summary>
        public SYDAVAN_INDEX_LIST(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST.__Internal));
            __ownsNativeInstance = true;
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST.__Internal*) __Instance = *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_LIST.__Internal*) _0.__Instance;
        }

        ~SYDAVAN_INDEX_LIST()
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
            if (__Instance == IntPtr.Zero)
                return;
            SYDAVAN_INDEX_LIST __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Wraps an 8-byte record of two uints: reserved at offset 0 and num_keys at offset 4.
    /// </summary>
    public unsafe class SYDAVAN_KEY_LIST : IDisposable
    {
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static SYDAVAN_KEY_LIST __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new SYDAVAN_KEY_LIST(native.ToPointer(), skipVTables);
        }

        internal static SYDAVAN_KEY_LIST __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            SYDAVAN_KEY_LIST managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;
            managed = SYDAVAN_KEY_LIST.__CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = managed;
            return managed;
        }

        /// <summary>
        /// Size equals the two fields' combined width, so no padding follows num_keys.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        public struct __Internal
        {
            internal uint reserved;

            internal uint num_keys;
        }

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_KEY_LIST> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_KEY_LIST>();

        internal static SYDAVAN_KEY_LIST __CreateInstance(SYDAVAN_KEY_LIST.__Internal native, bool skipVTables = false)
        {
            return new SYDAVAN_KEY_LIST(native, skipVTables);
        }

        private static void* __CopyValue(SYDAVAN_KEY_LIST.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST.__Internal));
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private SYDAVAN_KEY_LIST(SYDAVAN_KEY_LIST.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected SYDAVAN_KEY_LIST(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public SYDAVAN_KEY_LIST()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST.__Internal));
            __ownsNativeInstance = true;
            // A freshly built key list therefore reports num_keys as 0 until the block is written.
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST.__Internal));
        }

        /// <summary>
        /// Copies both uints, so the new object starts with the same num_keys as _0.
        /// </summary>
        public SYDAVAN_KEY_LIST(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST.__Internal));
            __ownsNativeInstance = true;
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST.__Internal*) __Instance = *(Sydavan.ClientMgt.PInvoke.SYDAVAN_KEY_LIST.__Internal*) _0.__Instance;
        }

        ~SYDAVAN_KEY_LIST()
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
            if (__Instance == IntPtr.Zero)
                return;
            SYDAVAN_KEY_LIST __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Wraps a 96-byte record with success and failure counts followed by two object keys. The keys
    /// are embedded by value inside the block, not referenced by pointers.
    /// </summary>
    public unsafe class SYDAVAN_INVOKE_RESULT : IDisposable
    {
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static SYDAVAN_INVOKE_RESULT __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new SYDAVAN_INVOKE_RESULT(native.ToPointer(), skipVTables);
        }

        internal static SYDAVAN_INVOKE_RESULT __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            SYDAVAN_INVOKE_RESULT managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;
            managed = SYDAVAN_INVOKE_RESULT.__CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = managed;
            return managed;
        }

        /// <summary>
        /// The four uints take bytes 0 to 15, so results_key starts at offset 16 when its alignment
        /// divides 16, and exceptions_key follows it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 96)]
        public struct __Internal
        {
            internal uint reserved;

            internal uint num_successful;

            internal uint num_failed;

            internal uint reserved1;

            internal Sydavan.ClientMgt.PInvoke.SYDAVAN_OBJKEY.__Internal results_key;

            internal Sydavan.ClientMgt.PInvoke.SYDAVAN_OBJKEY.__Internal exceptions_key;
        }

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_INVOKE_RESULT> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, SYDAVAN_INVOKE_RESULT>();

        internal static SYDAVAN_INVOKE_RESULT __CreateInstance(SYDAVAN_INVOKE_RESULT.__Internal native, bool skipVTables = false)
        {
            return new SYDAVAN_INVOKE_RESULT(native, skipVTables);
        }

        private static void* __CopyValue(SYDAVAN_INVOKE_RESULT.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT.__Internal));
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private SYDAVAN_INVOKE_RESULT(SYDAVAN_INVOKE_RESULT.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        protected SYDAVAN_INVOKE_RESULT(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public SYDAVAN_INVOKE_RESULT()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT.__Internal));
            __ownsNativeInstance = true;
            // Zero-filling starts both counts at 0 and sets both embedded keys to all-zero bytes.
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT.__Internal));
        }

        public SYDAVAN_INVOKE_RESULT(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT.__Internal));
            __ownsNativeInstance = true;
            *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT.__Internal*) __Instance = *(Sydavan.ClientMgt.PInvoke.SYDAVAN_INVOKE_RESULT.__Internal*) _0.__Instance;
        }

        ~SYDAVAN_INVOKE_RESULT()
        {
            this.Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees only the 96-byte block. The embedded keys live inside it and are not released
        /// separately.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            SYDAVAN_INVOKE_RESULT __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Carries its own copy of the version union rather than a pointer. Copying the struct copies
    /// the data, and there is nothing to free.
    /// </summary>
    public unsafe struct MGTI_VER
    {
        /// <summary>
        /// ulong_ver and comp_ver share offset 0, so writing one changes the bytes read through the
        /// other.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 4)]
        public struct __Internal
        {
            [FieldOffset(0)]
            internal uint ulong_ver;

            [FieldOffset(0)]
            internal Sydavan.ClientMgt.PInvoke.MGTI_VER.CompVer.__Internal comp_ver;
        }

        /// <summary>
        /// Follows the same owned-or-borrowed block rules as the other classes. Unlike them it has
        /// no copy constructor, so copies come from __CreateInstance with a value.
        /// </summary>
        public unsafe class CompVer : IDisposable
        {
            public IntPtr __Instance { get; protected set; }

            protected bool __ownsNativeInstance;

            internal static CompVer __CreateInstance(IntPtr native, bool skipVTables = false)
            {
                return new CompVer(native.ToPointer(), skipVTables);
            }

            /// <summary>
            /// The lookup is keyed on address only and never reads the block, so a zero-length or
            /// unrelated address is returned wrapped as long as it is non-zero.
            /// </summary>
            internal static CompVer __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
            {
                if (native == IntPtr.Zero)
                    return null;
                CompVer managed;
                if (NativeToManagedMap.TryGetValue(native, out managed))
                    return managed;
                managed = CompVer.__CreateInstance(native, skipVTables);
                if (saveInstance)
                    NativeToManagedMap[native] = managed;
                return managed;
            }

            [StructLayout(LayoutKind.Explicit, Size = 4)]
            public struct __Internal
            {
                [FieldOffset(0)]
                internal uint maj_ver;

                [FieldOffset(0)]
                internal uint min_ver;

                [FieldOffset(1)]
                internal uint fix_ver;

                [FieldOffset(2)]
                internal uint build;
            }

            internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CompVer> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CompVer>();

            internal static CompVer __CreateInstance(CompVer.__Internal native, bool skipVTables = false)
            {
                return new CompVer(native, skipVTables);
            }

            private static void* __CopyValue(CompVer.__Internal native)
            {
                var ret = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.MGTI_VER.CompVer.__Internal));
                *(Sydavan.ClientMgt.PInvoke.MGTI_VER.CompVer.__Internal*) ret = native;
                return ret.ToPointer();
            }

            private CompVer(CompVer.__Internal native, bool skipVTables = false)
                : this(__CopyValue(native), skipVTables)
            {
                __ownsNativeInstance = true;
            }

            protected CompVer(void* native, bool skipVTables = false)
            {
                if (native == null)
                    return;
                __Instance = new IntPtr(native);
            }

            /// <summary>
            /// Builds an owned, zeroed block independent of any MGTI_VER. To affect a MGTI_VER it
            /// must be assigned through comp_ver.
            /// </summary>
            public CompVer()
            {
                __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.MGTI_VER.CompVer.__Internal));
                __ownsNativeInstance = true;
                Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(Sydavan.ClientMgt.PInvoke.MGTI_VER.CompVer.__Internal));
            }

            ~CompVer()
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
                if (__Instance == IntPtr.Zero)
                    return;
                CompVer __dummy;
                NativeToManagedMap.TryRemove(__Instance, out __dummy);
                if (__ownsNativeInstance)
                    Marshal.FreeHGlobal(__Instance);
                __Instance = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads and writes only this struct's own copy, never the memory it was created from.
        /// </summary>
        public uint ulong_ver
        {
            get
            {
                return __instance.ulong_ver;
            }

            set
            {
                __instance.ulong_ver = value;
            }
        }

        /// <summary>
        /// Each get allocates a new owned CompVer block holding a copy of the bytes, so repeated
        /// reads create separate objects. Edits to a returned object do not reach this struct until
        /// it is assigned back through the setter.
        /// </summary>
        public CompVer comp_ver
        {
            get
            {
                return CompVer.__CreateInstance(__instance.comp_ver);
            }

            set
            {
                // The setter copies bytes out of value's block, so value must be non-null and
                // still hold its block.
                if (ReferenceEquals(value, null))
                    throw new ArgumentNullException("value", "Cannot be null because it is passed by value.");
                __instance.comp_ver = *(CompVer.__Internal*) value.__Instance;
            }
        }

        /// <summary>
        /// Returns a copy of the raw union by value. Changing the returned struct has no effect on
        /// this one.
        /// </summary>
        internal __Internal __Instance
        {
            get
            {
                return __instance;
            }
        }

        #region Constructors

        /// <summary>
        /// Reads the union once from the pointer. The pointer is neither kept nor freed, and later
        /// changes at that address are not seen.
        /// </summary>
        internal static MGTI_VER __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_VER(native.ToPointer(), skipVTables);
        }

        internal static MGTI_VER __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_VER(native, skipVTables);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the struct is fully assigned before
        /// __instance is overwritten with the given value.
        /// </summary>
        private MGTI_VER(__Internal native, bool skipVTables = false)
            : this()
        {
            __instance = native;
        }

        private MGTI_VER(void* native, bool skipVTables = false)
            : this()
        {
            // Dereferences native directly with no null check, unlike the class pointer
            // constructors, so it must point at readable memory.
            __instance = *(__Internal*) native;
        }

        #endregion

        /// <summary>
        /// The struct's only state. A default MGTI_VER has this union zero-filled.
        /// </summary>
        private MGTI_VER.__Internal __instance;
    }

    /// <summary>
    /// A value type that holds a copy, like MGTI_VER, over a union of a ushort and the CompDate
    /// view.
    /// </summary>
    public unsafe struct MGTI_DATE
    {
        /// <summary>
        /// Size pins the union at two bytes, with ushort_date and comp_date overlapping at offset
        /// 0.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 2)]
        public struct __Internal
        {
            [FieldOffset(0)]
            internal ushort ushort_date;

            [FieldOffset(0)]
            internal Sydavan.ClientMgt.PInvoke.MGTI_DATE.CompDate.__Internal comp_date;
        }

        /// <summary>
        /// Keeps the owned-or-borrowed block rules of the other classes and, like CompVer, has no
        /// copy constructor.
        /// </summary>
        public unsafe class CompDate : IDisposable
        {
            public IntPtr __Instance { get; protected set; }

            protected bool __ownsNativeInstance;

            internal static CompDate __CreateInstance(IntPtr native, bool skipVTables = false)
            {
                return new CompDate(native.ToPointer(), skipVTables);
            }

            internal static CompDate __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
            {
                if (native == IntPtr.Zero)
                    return null;
                CompDate managed;
                if (NativeToManagedMap.TryGetValue(native, out managed))
                    return managed;
                managed = CompDate.__CreateInstance(native, skipVTables);
                if (saveInstance)
                    NativeToManagedMap[native] = managed;
                return managed;
            }

            [StructLayout(LayoutKind.Explicit, Size = 2)]
            public struct __Internal
            {
                [FieldOffset(0)]
                internal ushort day;

                [FieldOffset(1)]
                internal ushort month;

                [FieldOffset(1)]
                internal ushort year;
            }

            /// <summary>
            /// Kept separate from CompVer's map, so the two nested types never return each other's
            /// wrappers.
            /// </summary>
            internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CompDate> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, CompDate>();

            internal static CompDate __CreateInstance(CompDate.__Internal native, bool skipVTables = false)
            {
                return new CompDate(native, skipVTables);
            }

            private static void* __CopyValue(CompDate.__Internal native)
            {
                var ret = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.MGTI_DATE.CompDate.__Internal));
                *(Sydavan.ClientMgt.PInvoke.MGTI_DATE.CompDate.__Internal*) ret = native;
                return ret.ToPointer();
            }

            private CompDate(CompDate.__Internal native, bool skipVTables = false)
                : this(__CopyValue(native), skipVTables)
            {
                __ownsNativeInstance = true;
            }

            protected CompDate(void* native, bool skipVTables = false)
            {
                if (native == null)
                    return;
                __Instance = new IntPtr(native);
            }

            public CompDate()
            {
                __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.MGTI_DATE.CompDate.__Internal));
                __ownsNativeInstance = true;
                // Zero-fills the new block, so a fresh CompDate reads 0 in every view of its
                // bytes.
                Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(Sydavan.ClientMgt.PInvoke.MGTI_DATE.CompDate.__Internal));
            }

            ~CompDate()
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
                if (__Instance == IntPtr.Zero)
                    return;
                CompDate __dummy;
                NativeToManagedMap.TryRemove(__Instance, out __dummy);
                if (__ownsNativeInstance)
                    Marshal.FreeHGlobal(__Instance);
                __Instance = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads and writes the whole two-byte value at once in this struct's own copy.
        /// </summary>
        public ushort ushort_date
        {
            get
            {
                return __instance.ushort_date;
            }

            set
            {
                __instance.ushort_date = value;
            }
        }

        /// <summary>
        /// Like MGTI_VER.comp_ver, each get returns a new owning CompDate over a copy, and edits
        /// apply here only when set back.
        /// </summary>
        public CompDate comp_date
        {
            get
            {
                return CompDate.__CreateInstance(__instance.comp_date);
            }

            set
            {
                // The bytes are copied from value's block, so value must be non-null and still
                // hold its block.
                if (ReferenceEquals(value, null))
                    throw new ArgumentNullException("value", "Cannot be null because it is passed by value.");
                __instance.comp_date = *(CompDate.__Internal*) value.__Instance;
            }
        }

        internal __Internal __Instance
        {
            get
            {
                return __instance;
            }
        }

        #region Constructors

        /// <summary>
        /// Copies the union out of the pointer once. The caller keeps ownership of that memory.
        /// </summary>
        internal static MGTI_DATE __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_DATE(native.ToPointer(), skipVTables);
        }

        internal static MGTI_DATE __CreateInstance(__Internal native, bool skipVTables = false)
        {
            return new MGTI_DATE(native, skipVTables);
        }

        private MGTI_DATE(__Internal native, bool skipVTables = false)
            : this()
        {
            __instance = native;
        }

        /// <summary>
        /// native must point at readable memory, because it is dereferenced here with no null
        /// check.
        /// </summary>
        private MGTI_DATE(void* native, bool skipVTables = false)
            : this()
        {
            __instance = *(__Internal*) native;
        }

        #endregion

        private MGTI_DATE.__Internal __instance;
    }

    public unsafe partial class MGTI_STOR_INFO : IDisposable
    {
        /// <summary>
        /// Address of the 144-byte record. It is zero after Dispose or when built from a null
        /// pointer.
        /// </summary>
        public IntPtr __Instance { get; protected set; }

        protected bool __ownsNativeInstance;

        internal static MGTI_STOR_INFO __CreateInstance(IntPtr native, bool skipVTables = false)
        {
            return new MGTI_STOR_INFO(native.ToPointer(), skipVTables);
        }

        /// <summary>
        /// Returns null for zero, the saved wrapper for a known address, or a new borrowing wrapper
        /// stored only when saveInstance is true.
        /// </summary>
        internal static MGTI_STOR_INFO __GetOrCreateInstance(IntPtr native, bool saveInstance = false, bool skipVTables = false)
        {
            if (native == IntPtr.Zero)
                return null;
            MGTI_STOR_INFO managed;
            if (NativeToManagedMap.TryGetValue(native, out managed))
                return managed;
            managed = MGTI_STOR_INFO.__CreateInstance(native, skipVTables);
            if (saveInstance)
                NativeToManagedMap[native] = managed;
            return managed;
        }

        /// <summary>
        /// The layout sums exactly to 144 bytes: four uints (0–15), cur_objmem at 16 (8 bytes), ten
        /// uints from 24 to 63, and the 80-byte geos_local_name buffer from 64 to 143.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 144)]
        public unsafe struct __Internal
        {
            internal uint status;

            internal uint cur_nhosts;

            internal uint cur_nobj;

            internal uint cur_npart;

            internal ulong cur_objmem;

            internal uint read_rate;

            internal uint update_rate;

            internal uint create_rate;

            internal uint delete_rate;

            internal uint ntimed_obj;

            internal uint nuntimed_obj;

            internal uint max_timeout;

            internal uint post_rate;

            internal uint smi_rate;

            /// <summary>
            /// Inline 80-byte array stored inside the record, not a pointer. Copying the record
            /// copies these bytes too.
            /// </summary>
            internal fixed sbyte geos_local_name[80];
        }

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, MGTI_STOR_INFO> NativeToManagedMap = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, MGTI_STOR_INFO>();

        internal static MGTI_STOR_INFO __CreateInstance(MGTI_STOR_INFO.__Internal native, bool skipVTables = false)
        {
            return new MGTI_STOR_INFO(native, skipVTables);
        }

        /// <summary>
        /// Copies all 144 bytes, including the inline name buffer, into a newly allocated block.
        /// </summary>
        private static void* __CopyValue(MGTI_STOR_INFO.__Internal native)
        {
            var ret = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO.__Internal));
            *(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO.__Internal*) ret = native;
            return ret.ToPointer();
        }

        private MGTI_STOR_INFO(MGTI_STOR_INFO.__Internal native, bool skipVTables = false)
            : this(__CopyValue(native), skipVTables)
        {
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// Borrows the pointer. Dispose will not free it, because __ownsNativeInstance stays false.
        /// </summary>
        protected MGTI_STOR_INFO(void* native, bool skipVTables = false)
        {
            if (native == null)
                return;
            __Instance = new IntPtr(native);
        }

        public MGTI_STOR_INFO()
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO.__Internal));
            __ownsNativeInstance = true;
            // Zero-fills every counter and all 80 bytes of geos_local_name.
            Unsafe.InitBlock((void*) __Instance, 0, (uint) sizeof(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO.__Internal));
        }

        /// <summary>
        /// Copies all 144 bytes, including the name buffer, into a new owned block. _0 must be
        /// non-null and still hold its block.
        /// </summary>
        public MGTI_STOR_INFO(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO _0)
        {
            __Instance = Marshal.AllocHGlobal(sizeof(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO.__Internal));
            __ownsNativeInstance = true;
            *(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO.__Internal*) __Instance = *(Sydavan.ClientMgt.PInvoke.MGTI_STOR_INFO.__Internal*) _0.__Instance;
        }

        ~MGTI_STOR_INFO()
        {
            this.Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes this address from the map, frees the block only if this object allocated it,
        /// then zeroes __Instance so later calls return immediately.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (__Instance == IntPtr.Zero)
                return;
            MGTI_STOR_INFO __dummy;
            NativeToManagedMap.TryRemove(__Instance, out __dummy);
            if (__ownsNativeInstance)
                Marshal.FreeHGlobal(__Instance);
            __Instance = IntPtr.Zero;
        }
    }
}

/*
 * Five classes each hold a fixed-size unmanaged memory block in the layout of their nested
 * __Internal struct and expose its address as __Instance. Each object either allocates and owns
 * its block through Marshal.AllocHGlobal, in the default, copy and by-value constructors, or wraps
 * an address it was handed, without owning it. Dispose, called directly or from the finalizer,
 * removes the address from a per-class static registry and frees the block only if the object owns
 * it. __GetOrCreateInstance checks that registry first, so an address saved there keeps returning
 * the same wrapper. The nested ExtObjId and ObjId value types read one 16-byte identifier as two
 * 64-bit, four 32-bit or sixteen 8-bit words over the same bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydavan
{
    namespace ClientMgt
    {
        namespace PInvoke
        {
            /// <summary>
            /// Owns or borrows a 40-byte unmanaged block laid out as __Internal. __Instance is the
            /// block's address and is Zero once disposed, or when the object was built from a null
            /// pointer.
            /// </summary>
            public unsafe class SYDAVAN_OBJKEY : IDisposable
            {
                /// <summary>
                /// A value-type view of a 16-byte identifier held inline in __instance. Once
                /// constructed it is independent of any native memory, so its setters change only
                /// this copy.
                /// </summary>
                public struct ExtObjId
                {
                    /// <summary>
                    /// All three fixed buffers start at offset 0, so they overlay the same 16
                    /// bytes: u64_comp[0] spans u32_comp[0..1] and u8_comp[0..7]. On a
                    /// little-endian host, u64_comp[0] = 0x0000000200000001 reads back as
                    /// u32_comp[0] = 1 and u32_comp[1] = 2.
                    /// </summary>
                    [StructLayout(LayoutKind.Explicit, Size = 16)]
                    public struct __Internal
                    {
                        [FieldOffset(0)]
                        internal fixed ulong u64_comp[2];

                        [FieldOffset(0)]
                        internal fixed uint u32_comp[4];

                        [FieldOffset(0)]
                        internal fixed byte u8_comp[16];
                    }

                    /// <summary>
                    /// Stored by value, so every accessor below pins and touches this field's
                    /// buffer and no external memory.
                    /// </summary>
                    private __Internal __instance;
                    /// <summary>
                    /// Yields a copy of the 16 bytes because __Internal is a struct; changing the
                    /// copy does not change this value.
                    /// </summary>
                    internal __Internal __Instance { get => __instance; }

                    /// <summary>
                    /// The address must be non-zero and point at 16 readable bytes, because the
                    /// pointer constructor dereferences it without any check.
                    /// </summary>
                    internal static ExtObjId __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
                    {
                        return new ExtObjId(native.ToPointer(), skipVTables);
                    }

                    /// <summary>
                    /// Builds the view from 16 bytes already held by value, with no pointer
                    /// involved.
                    /// </summary>
                    internal static ExtObjId __CreateInstance(__Internal native, bool skipVTables = false)
                    {
                        return new ExtObjId(native, skipVTables);
                    }

                    private ExtObjId(__Internal native, bool skipVTables = false)
                    {
                        __instance = native;
                    }

                    /// <summary>
                    /// The dereference copies the 16 bytes once, so later writes to that native
                    /// memory are not seen through this value.
                    /// </summary>
                    private ExtObjId(void* native, bool skipVTables = false)
                    {
                        __instance = *(__Internal*) native;
                    }
                    /// <summary>
                    /// Two 64-bit words over the same bytes as u32_comp and u8_comp, so setting
                    /// this property also changes both of those views.
                    /// </summary>
                    public ulong[] u64_comp
                    {
                        get
                        {
                            // fixed pins __instance for the read, because this struct may live
                            // inside a managed object that the garbage collector can move.
                            fixed (ulong* __u64_compPtr = &__instance.u64_comp[0])
                            {
                                // Reads exactly 2 elements from the pinned buffer through
                                // CppSharp's MarshalUtil.GetArray.
                                return CppSharp.Runtime.MarshalUtil.GetArray<ulong>(__u64_compPtr, 2);
                            }
                        }
                        // Writes the first 2 elements of value. A null value leaves the bytes
                        // unchanged and extra elements are ignored. A shorter array throws
                        // IndexOutOfRangeException after the earlier elements have already been
                        // written.
                        set
                        {
                            fixed (ulong* __u64_compPtr = &__instance.u64_comp[0])
                            {
                                if (value != null)
                                {
                                    for (int __i = 0; __i < 2; ++__i)
                                    {
                                        __u64_compPtr[__i] = value[__i];
                                    }
                                }
                            }
                        }
                    }

                    /// <summary>
                    /// Four 32-bit words; the getter and setter follow the same rules as u64_comp,
                    /// with a count of 4.
                    /// </summary>
                    public uint[] u32_comp
                    {
                        get
                        {
                            fixed (uint* __u32_compPtr = &__instance.u32_comp[0])
                            {
                                return CppSharp.Runtime.MarshalUtil.GetArray<uint>(__u32_compPtr, 4);
                            }
                        }
                        set
                        {
                            fixed (uint* __u32_compPtr = &__instance.u32_comp[0])
                            {
                                if (value != null)
                                {
                                    for (int __i = 0; __i < 4; ++__i)
                                    {
                                        __u32_compPtr[__i] = value[__i];
                                    }
                                }
                            }
                        }
                    }

                    /// <summary>
                    /// Sixteen single bytes, the finest view of the identifier. The setter needs at
                    /// least 16 elements and ignores null.
                    /// </summary>
                    public byte[] u8_comp
                    {
                        get
                        {
                            fixed (byte* __u8_compPtr = &__instance.u8_comp[0])
                            {
                                return CppSharp.Runtime.MarshalUtil.GetArray<byte>(__u8_compPtr, 16);
                            }
                        }
                        set
                        {
                            fixed (byte* __u8_compPtr = &__instance.u8_comp[0])
                            {
                                if (value != null)
                                {
                                    for (int __i = 0; __i < 16; ++__i)
                                    {
                                        __u8_compPtr[__i] = value[__i];
                                    }
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Has the same 16-byte three-way overlay and the same accessors as ExtObjId.
                /// Because the two are separate types, a value of one cannot be passed where the
                /// other is expected.
                /// </summary>
                public struct ObjId
                {
                    [StructLayout(LayoutKind.Explicit, Size = 16)]
                    public struct __Internal
                    {
                        [FieldOffset(0)]
                        internal fixed ulong u64_comp[2];

                        [FieldOffset(0)]
                        internal fixed uint u32_comp[4];

                        [FieldOffset(0)]
                        internal fixed byte u8_comp[16];
                    }

                    private __Internal __instance;
                    internal __Internal __Instance { get => __instance; }

                    /// <summary>
                    /// The address must be non-zero with 16 readable bytes; the constructor copies
                    /// them, so the value no longer depends on that address.
                    /// </summary>
                    internal static ObjId __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
                    {
                        return new ObjId(native.ToPointer(), skipVTables);
                    }

                    internal static ObjId __CreateInstance(__Internal native, bool skipVTables = false)
                    {
                        return new ObjId(native, skipVTables);
                    }

                    private ObjId(__Internal native, bool skipVTables = false)
                    {
                        __instance = native;
                    }

                    private ObjId(void* native, bool skipVTables = false)
                    {
                        __instance = *(__Internal*) native;
                    }
                    public ulong[] u64_comp
                    {
                        get
                        {
                            fixed (ulong* __u64_compPtr = &__instance.u64_comp[0])
                            {
                                return CppSharp.Runtime.MarshalUtil.GetArray<ulong>(__u64_compPtr, 2);
                            }
                        }
                        // Same rules as ExtObjId.u64_comp: null is ignored, only 2 elements are
                        // read, and a shorter array throws after a partial write.
                        set
                        {
                            fixed (ulong* __u64_compPtr = &__instance.u64_comp[0])
                            {
                                if (value != null)
                                {
                                    for (int __i = 0; __i < 2; ++__i)
                                    {
                                        __u64_compPtr[__i] = value[__i];
                                    }
                                }
                            }
                        }
                    }

                    public uint[] u32_comp
                    {
                        get
                        {
                            fixed (uint* __u32_compPtr = &__instance.u32_comp[0])
                            {
                                return CppSharp.Runtime.MarshalUtil.GetArray<uint>(__u32_compPtr, 4);
                            }
                        }
                        set
                        {
                            fixed (uint* __u32_compPtr = &__instance.u32_comp[0])
                            {
                                if (value != null)
                                {
                                    for (int __i = 0; __i < 4; ++__i)
                                    {
                                        __u32_compPtr[__i] = value[__i];
                                    }
                                }
                            }
                        }
                    }

                    /// <summary>
                    /// Writing here rewrites the same bytes seen through u64_comp and u32_comp.
                    /// </summary>
                    public byte[] u8_comp
                    {
                        get
                        {
                            fixed (byte* __u8_compPtr = &__instance.u8_comp[0])
                            {
                                return CppSharp.Runtime.MarshalUtil.GetArray<byte>(__u8_compPtr, 16);
                            }
                        }
                        set
                        {
                            fixed (byte* __u8_compPtr = &__instance.u8_comp[0])
                            {
                                if (value != null)
                                {
                                    for (int __i = 0; __i < 16; ++__i)
                                    {
                                        __u8_compPtr[__i] = value[__i];
                                    }
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Sequential layout with no padding: app_id at 0, flags at 4, type_index at 5,
                /// reserved at 6, ext_obj_id at 8 and obj_id at 24. The fields end at 40, which
                /// matches Size = 40.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, Size = 40)]
                public struct __Internal
                {
                    internal uint app_id;

                    internal byte flags;

                    internal byte type_index;

                    internal ushort reserved;

                    /// <summary>
                    /// Embedded by value, so the 16 identifier bytes sit inside this block rather
                    /// than behind a pointer.
                    /// </summary>
                    internal global::Sydavan.ClientMgt.PInvoke.SYDAVAN_OBJKEY.ExtObjId.__Internal ext_obj_id;

                    internal global::Sydavan.ClientMgt.PInvoke.SYDAVAN_OBJKEY.ObjId.__Internal obj_id;
                }

                /// <summary>
                /// Registry keyed by native address, shared by all instances of this class.
                /// ConcurrentDictionary allows lookups and removals from several threads, including
                /// the finalizer thread through Dispose(false).
                /// </summary>
                internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_OBJKEY> NativeToManagedMap = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_OBJKEY>();

                /// <summary>
                /// Set only by the constructors that allocate. Dispose frees the block only when
                /// this is true, so a wrapper over a borrowed address never releases that memory.
                /// </summary>
                protected bool __ownsNativeInstance;

                /// <summary>
                /// Zero means there is no block: either the pointer constructor received null or
                /// Dispose has already run.
                /// </summary>
                public global::System.IntPtr __Instance { get; protected set; }

                /// <summary>
                /// Creates a fresh non-owning wrapper every time and never reads or updates
                /// NativeToManagedMap, so two calls with one address give two distinct objects.
                /// </summary>
                internal static SYDAVAN_OBJKEY __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
                {
                    return new SYDAVAN_OBJKEY(native.ToPointer(), skipVTables);
                }

                /// <summary>
                /// Resolves in this order: Zero gives null, a registered wrapper is returned as it
                /// is, and otherwise a new non-owning wrapper is made. Example: two calls with the
                /// same address and saveInstance false return two different objects; with
                /// saveInstance true, the second call returns the first object.
                /// </summary>
                internal static SYDAVAN_OBJKEY __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
                {
                    if (native == global::System.IntPtr.Zero)
                        return null;
                    if (NativeToManagedMap.TryGetValue(native, out var managed))
                        return managed;
                    var result = __CreateInstance(native, skipVTables);
                    // The indexer assignment replaces any entry another thread stored for this
                    // address between the lookup above and this line.
                    if (saveInstance)
                        NativeToManagedMap[native] = result;
                    return result;
                }

                /// <summary>
                /// Takes the 40 bytes by value and returns an owning wrapper over a fresh unmanaged
                /// copy of them.
                /// </summary>
                internal static SYDAVAN_OBJKEY __CreateInstance(__Internal native, bool skipVTables = false)
                {
                    return new SYDAVAN_OBJKEY(native, skipVTables);
                }

                /// <summary>
                /// Allocates exactly sizeof(__Internal) bytes (40 here) on the unmanaged heap and
                /// copies the value into them; whoever receives the pointer must free it.
                /// </summary>
                private static void* __CopyValue(__Internal native)
                {
                    var ret = Marshal.AllocHGlobal(sizeof(__Internal));
                    *(__Internal*) ret.ToPointer() = native;
                    return ret.ToPointer();
                }

                /// <summary>
                /// Chains to the pointer constructor with the new copy, then takes ownership so
                /// that Dispose frees that copy.
                /// </summary>
                private SYDAVAN_OBJKEY(__Internal native, bool skipVTables = false)
                    : this(__CopyValue(native), skipVTables)
                {
                    __ownsNativeInstance = true;
                }

                /// <summary>
                /// Borrows the address without copying it or taking ownership, so the memory must
                /// stay valid while this wrapper is in use. A null pointer leaves __Instance at
                /// Zero, which turns Dispose into a no-op.
                /// </summary>
                protected SYDAVAN_OBJKEY(void* native, bool skipVTables = false)
                {
                    if (native == null)
                        return;
                    __Instance = new global::System.IntPtr(native);
                }

                /// <summary>
                /// Allocates an owned block and zero-fills all 40 bytes, because AllocHGlobal does
                /// not clear the memory it returns.
                /// </summary>
                public SYDAVAN_OBJKEY()
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    global::System.Runtime.CompilerServices.Unsafe.InitBlock(__Instance.ToPointer(), 0, (uint) sizeof(__Internal));
                }

                /// <summary>
                /// Makes an owned 40-byte copy of __0's current block that is independent from then
                /// on. __0 must be non-null and not yet disposed, because its address is
                /// dereferenced.
                /// </summary>
                public SYDAVAN_OBJKEY(SYDAVAN_OBJKEY __0)
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    *(__Internal*) __Instance.ToPointer() = *(__Internal*) __0.__Instance.ToPointer();
                }

                /// <summary>
                /// Runs when Dispose was never called, so an owned block is still freed eventually.
                /// </summary>
                ~SYDAVAN_OBJKEY()
                {
                    Dispose(false);
                }

                public void Dispose()
                {
                    Dispose(true);
                    // Once the block is released, the finalizer no longer needs to run for this
                    // object.
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// Repeated calls are harmless: after the first call __Instance is Zero and later
                /// calls return at once. The registry entry is removed before the memory is freed,
                /// so the map never holds an address this call has already released.
                /// </summary>
                public virtual void Dispose(bool disposing)
                {
                    if (__Instance == global::System.IntPtr.Zero)
                        return;
                    NativeToManagedMap.TryRemove(__Instance, out _);
                    if (__ownsNativeInstance)
                        Marshal.FreeHGlobal(__Instance);
                    // Clearing the address is what makes a later Dispose or finalizer run skip the
                    // free.
                    __Instance = global::System.IntPtr.Zero;
                }
            }
        }
    }
}

namespace Sydavan
{
    namespace ClientMgt
    {
        namespace PInvoke
        {
            /// <summary>
            /// Uses the same ownership, registry and disposal scheme as SYDAVAN_OBJKEY, over a
            /// 32-byte block.
            /// </summary>
            public unsafe class SYDAVAN_INDEX_VALUE : IDisposable
            {
                /// <summary>
                /// Four 64-bit words, 4 × 8 = 32 bytes. The ulong elements give the struct 8-byte
                /// alignment, which shapes the layout of SYDAVAN_INDEX_SPEC where it is embedded.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, Size = 32)]
                public struct __Internal
                {
                    internal fixed ulong u64_comp[4];
                }

                /// <summary>
                /// This is a separate static from SYDAVAN_OBJKEY's registry, so one address can be
                /// registered in both maps under different wrapper types.
                /// </summary>
                internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_INDEX_VALUE> NativeToManagedMap = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_INDEX_VALUE>();

                protected bool __ownsNativeInstance;

                public global::System.IntPtr __Instance { get; protected set; }

                internal static SYDAVAN_INDEX_VALUE __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
                {
                    return new SYDAVAN_INDEX_VALUE(native.ToPointer(), skipVTables);
                }

                /// <summary>
                /// Same lookup order as in SYDAVAN_OBJKEY: Zero gives null, then a saved wrapper,
                /// then a new borrowed wrapper.
                /// </summary>
                internal static SYDAVAN_INDEX_VALUE __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
                {
                    if (native == global::System.IntPtr.Zero)
                        return null;
                    if (NativeToManagedMap.TryGetValue(native, out var managed))
                        return managed;
                    var result = __CreateInstance(native, skipVTables);
                    if (saveInstance)
                        NativeToManagedMap[native] = result;
                    return result;
                }

                internal static SYDAVAN_INDEX_VALUE __CreateInstance(__Internal native, bool skipVTables = false)
                {
                    return new SYDAVAN_INDEX_VALUE(native, skipVTables);
                }

                private static void* __CopyValue(__Internal native)
                {
                    var ret = Marshal.AllocHGlobal(sizeof(__Internal));
                    *(__Internal*) ret.ToPointer() = native;
                    return ret.ToPointer();
                }

                private SYDAVAN_INDEX_VALUE(__Internal native, bool skipVTables = false)
                    : this(__CopyValue(native), skipVTables)
                {
                    __ownsNativeInstance = true;
                }

                /// <summary>
                /// Borrowed and never freed by this wrapper; the native owner must keep the 32
                /// bytes alive.
                /// </summary>
                protected SYDAVAN_INDEX_VALUE(void* native, bool skipVTables = false)
                {
                    if (native == null)
                        return;
                    __Instance = new global::System.IntPtr(native);
                }

                public SYDAVAN_INDEX_VALUE()
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    // Clears all 32 bytes so that every word starts at zero.
                    global::System.Runtime.CompilerServices.Unsafe.InitBlock(__Instance.ToPointer(), 0, (uint) sizeof(__Internal));
                }

                public SYDAVAN_INDEX_VALUE(SYDAVAN_INDEX_VALUE __0)
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    *(__Internal*) __Instance.ToPointer() = *(__Internal*) __0.__Instance.ToPointer();
                }

                ~SYDAVAN_INDEX_VALUE()
                {
                    Dispose(false);
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// Safe to call more than once; only the first call with a non-Zero address does
                /// any work.
                /// </summary>
                public virtual void Dispose(bool disposing)
                {
                    if (__Instance == global::System.IntPtr.Zero)
                        return;
                    NativeToManagedMap.TryRemove(__Instance, out _);
                    if (__ownsNativeInstance)
                        Marshal.FreeHGlobal(__Instance);
                    __Instance = global::System.IntPtr.Zero;
                }
            }
        }
    }
}

namespace Sydavan
{
    namespace ClientMgt
    {
        namespace PInvoke
        {
            /// <summary>
            /// Same scheme over a 40-byte block that embeds a SYDAVAN_INDEX_VALUE by value.
            /// </summary>
            public unsafe class SYDAVAN_INDEX_SPEC : IDisposable
            {
                /// <summary>
                /// index at 0 and flags at 2 fill 4 bytes. The embedded value needs 8-byte
                /// alignment, so 4 padding bytes follow and value occupies bytes 8 to 39, for 40 in
                /// total.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, Size = 40)]
                public struct __Internal
                {
                    internal ushort index;

                    internal ushort flags;

                    /// <summary>
                    /// Held inline, so copying this block also copies all 32 value bytes.
                    /// </summary>
                    internal global::Sydavan.ClientMgt.PInvoke.SYDAVAN_INDEX_VALUE.__Internal value;
                }

                internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_INDEX_SPEC> NativeToManagedMap = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_INDEX_SPEC>();

                protected bool __ownsNativeInstance;

                public global::System.IntPtr __Instance { get; protected set; }

                internal static SYDAVAN_INDEX_SPEC __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
                {
                    return new SYDAVAN_INDEX_SPEC(native.ToPointer(), skipVTables);
                }

                /// <summary>
                /// A wrapper saved here for an address is returned for that address until Dispose
                /// removes it.
                /// </summary>
                internal static SYDAVAN_INDEX_SPEC __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
                {
                    if (native == global::System.IntPtr.Zero)
                        return null;
                    if (NativeToManagedMap.TryGetValue(native, out var managed))
                        return managed;
                    var result = __CreateInstance(native, skipVTables);
                    if (saveInstance)
                        NativeToManagedMap[native] = result;
                    return result;
                }

                internal static SYDAVAN_INDEX_SPEC __CreateInstance(__Internal native, bool skipVTables = false)
                {
                    return new SYDAVAN_INDEX_SPEC(native, skipVTables);
                }

                private static void* __CopyValue(__Internal native)
                {
                    var ret = Marshal.AllocHGlobal(sizeof(__Internal));
                    *(__Internal*) ret.ToPointer() = native;
                    return ret.ToPointer();
                }

                private SYDAVAN_INDEX_SPEC(__Internal native, bool skipVTables = false)
                    : this(__CopyValue(native), skipVTables)
                {
                    __ownsNativeInstance = true;
                }

                protected SYDAVAN_INDEX_SPEC(void* native, bool skipVTables = false)
                {
                    if (native == null)
                        return;
                    __Instance = new global::System.IntPtr(native);
                }

                public SYDAVAN_INDEX_SPEC()
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    // Also clears the 4 padding bytes at offsets 4 to 7, not only the named
                    // fields.
                    global::System.Runtime.CompilerServices.Unsafe.InitBlock(__Instance.ToPointer(), 0, (uint) sizeof(__Internal));
                }

                /// <summary>
                /// The dereferenced assignment copies the whole 40-byte struct, padding included.
                /// </summary>
                public SYDAVAN_INDEX_SPEC(SYDAVAN_INDEX_SPEC __0)
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    *(__Internal*) __Instance.ToPointer() = *(__Internal*) __0.__Instance.ToPointer();
                }

                ~SYDAVAN_INDEX_SPEC()
                {
                    Dispose(false);
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// Removes the registry entry even for a borrowed block; only owned blocks are
                /// freed.
                /// </summary>
                public virtual void Dispose(bool disposing)
                {
                    if (__Instance == global::System.IntPtr.Zero)
                        return;
                    NativeToManagedMap.TryRemove(__Instance, out _);
                    if (__ownsNativeInstance)
                        Marshal.FreeHGlobal(__Instance);
                    __Instance = global::System.IntPtr.Zero;
                }
            }
        }
    }
}

namespace Sydavan
{
    namespace ClientMgt
    {
        namespace PInvoke
        {
            /// <summary>
            /// Same scheme over a 320-byte buffer of raw bytes; 320 is eight times the 40-byte size
            /// of SYDAVAN_INDEX_SPEC.__Internal.
            /// </summary>
            public unsafe class SYDAVAN_ALLIX_LIST : IDisposable
            {
                [StructLayout(LayoutKind.Sequential, Size = 320)]
                public struct __Internal
                {
                    /// <summary>
                    /// A byte buffer has 1-byte alignment, so the struct is exactly 320 bytes with
                    /// no padding.
                    /// </summary>
                    internal fixed byte index_spec[320];
                }

                internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_ALLIX_LIST> NativeToManagedMap = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_ALLIX_LIST>();

                protected bool __ownsNativeInstance;

                public global::System.IntPtr __Instance { get; protected set; }

                internal static SYDAVAN_ALLIX_LIST __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
                {
                    return new SYDAVAN_ALLIX_LIST(native.ToPointer(), skipVTables);
                }

                internal static SYDAVAN_ALLIX_LIST __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
                {
                    if (native == global::System.IntPtr.Zero)
                        return null;
                    if (NativeToManagedMap.TryGetValue(native, out var managed))
                        return managed;
                    var result = __CreateInstance(native, skipVTables);
                    if (saveInstance)
                        NativeToManagedMap[native] = result;
                    return result;
                }

                internal static SYDAVAN_ALLIX_LIST __CreateInstance(__Internal native, bool skipVTables = false)
                {
                    return new SYDAVAN_ALLIX_LIST(native, skipVTables);
                }

                private static void* __CopyValue(__Internal native)
                {
                    var ret = Marshal.AllocHGlobal(sizeof(__Internal));
                    *(__Internal*) ret.ToPointer() = native;
                    return ret.ToPointer();
                }

                private SYDAVAN_ALLIX_LIST(__Internal native, bool skipVTables = false)
                    : this(__CopyValue(native), skipVTables)
                {
                    __ownsNativeInstance = true;
                }

                protected SYDAVAN_ALLIX_LIST(void* native, bool skipVTables = false)
                {
                    if (native == null)
                        return;
                    __Instance = new global::System.IntPtr(native);
                }

                public SYDAVAN_ALLIX_LIST()
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    // Zero-fills all 320 bytes of the new owned block.
                    global::System.Runtime.CompilerServices.Unsafe.InitBlock(__Instance.ToPointer(), 0, (uint) sizeof(__Internal));
                }

                public SYDAVAN_ALLIX_LIST(SYDAVAN_ALLIX_LIST __0)
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    *(__Internal*) __Instance.ToPointer() = *(__Internal*) __0.__Instance.ToPointer();
                }

                ~SYDAVAN_ALLIX_LIST()
                {
                    Dispose(false);
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// A later call returns at once because __Instance is already Zero.
                /// </summary>
                public virtual void Dispose(bool disposing)
                {
                    if (__Instance == global::System.IntPtr.Zero)
                        return;
                    NativeToManagedMap.TryRemove(__Instance, out _);
                    if (__ownsNativeInstance)
                        Marshal.FreeHGlobal(__Instance);
                    __Instance = global::System.IntPtr.Zero;
                }
            }
        }
    }
}

namespace Sydavan
{
    namespace ClientMgt
    {
        namespace PInvoke
        {
            /// <summary>
            /// Same scheme over a 448-byte block whose first 320 bytes match the size of
            /// SYDAVAN_ALLIX_LIST.__Internal.
            /// </summary>
            public unsafe class SYDAVAN_OBJ_METADATA : IDisposable
            {
                /// <summary>
                /// Fields pack with no padding: index_spec takes bytes 0 to 319, size is at 320,
                /// timeout at 324, and the four single bytes at 328 to 331. Tracing the remaining
                /// fields through the offsets below ends at 448, which matches Size.
                /// </summary>
                [StructLayout(LayoutKind.Sequential, Size = 448)]
                public struct __Internal
                {
                    internal fixed byte index_spec[320];

                    internal uint size;

                    internal uint timeout;

                    internal byte absolute_timeout;

                    internal byte allow_lru;

                    internal byte allow_repl;

                    internal byte backstore_mode;

                    /// <summary>
                    /// Sits at 332; that offset is already 2-aligned after the four single bytes,
                    /// so no padding is inserted.
                    /// </summary>
                    internal ushort num_parents;

                    internal byte immutable;

                    internal byte timeout_granularity;

                    /// <summary>
                    /// Starts at 336, after immutable (334) and timeout_granularity (335), which
                    /// keeps 4-byte alignment.
                    /// </summary>
                    internal uint backstore_timeout;

                    internal uint coherency_timeout;

                    internal uint param0;

                    internal uint param1;

                    /// <summary>
                    /// 80 raw bytes at offsets 352 to 431, following param0 at 344 and param1 at
                    /// 348.
                    /// </summary>
                    internal fixed byte parent_list[80];

                    /// <summary>
                    /// Sits at 432, followed by the four single bytes at 436 to 439.
                    /// </summary>
                    internal uint takeover_count;

                    internal byte coherency_policy;

                    internal byte replication_status;

                    internal byte is_proxy;

                    internal byte allow_remote;

                    /// <summary>
                    /// create_tm at 440 and update_tm at 444 end the block at exactly 448, so Size
                    /// = 448 adds no trailing padding.
                    /// </summary>
                    internal uint create_tm;

                    internal uint update_tm;
                }

                internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_OBJ_METADATA> NativeToManagedMap = new global::System.Collections.Concurrent.ConcurrentDictionary<global::System.IntPtr, SYDAVAN_OBJ_METADATA>();

                protected bool __ownsNativeInstance;

                public global::System.IntPtr __Instance { get; protected set; }

                internal static SYDAVAN_OBJ_METADATA __CreateInstance(global::System.IntPtr native, bool skipVTables = false)
                {
                    return new SYDAVAN_OBJ_METADATA(native.ToPointer(), skipVTables);
                }

                internal static SYDAVAN_OBJ_METADATA __GetOrCreateInstance(global::System.IntPtr native, bool saveInstance = false, bool skipVTables = false)
                {
                    if (native == global::System.IntPtr.Zero)
                        return null;
                    if (NativeToManagedMap.TryGetValue(native, out var managed))
                        return managed;
                    var result = __CreateInstance(native, skipVTables);
                    if (saveInstance)
                        NativeToManagedMap[native] = result;
                    return result;
                }

                internal static SYDAVAN_OBJ_METADATA __CreateInstance(__Internal native, bool skipVTables = false)
                {
                    return new SYDAVAN_OBJ_METADATA(native, skipVTables);
                }

                private static void* __CopyValue(__Internal native)
                {
                    var ret = Marshal.AllocHGlobal(sizeof(__Internal));
                    *(__Internal*) ret.ToPointer() = native;
                    return ret.ToPointer();
                }

                private SYDAVAN_OBJ_METADATA(__Internal native, bool skipVTables = false)
                    : this(__CopyValue(native), skipVTables)
                {
                    __ownsNativeInstance = true;
                }

                protected SYDAVAN_OBJ_METADATA(void* native, bool skipVTables = false)
                {
                    if (native == null)
                        return;
                    __Instance = new global::System.IntPtr(native);
                }

                public SYDAVAN_OBJ_METADATA()
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    // Clears all 448 bytes, so every count, flag and timeout starts at zero rather
                    // than whatever the heap held.
                    global::System.Runtime.CompilerServices.Unsafe.InitBlock(__Instance.ToPointer(), 0, (uint) sizeof(__Internal));
                }

                /// <summary>
                /// Copies all 448 bytes into a new owned block; later changes to either object do
                /// not affect the other.
                /// </summary>
                public SYDAVAN_OBJ_METADATA(SYDAVAN_OBJ_METADATA __0)
                {
                    __Instance = Marshal.AllocHGlobal(sizeof(__Internal));
                    __ownsNativeInstance = true;
                    *(__Internal*) __Instance.ToPointer() = *(__Internal*) __0.__Instance.ToPointer();
                }

                ~SYDAVAN_OBJ_METADATA()
                {
                    Dispose(false);
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// The disposal order matches the other classes: check for Zero, drop the registry
                /// entry, free the block only if owned, then clear the address.
                /// </summary>
                public virtual void Dispose(bool disposing)
                {
                    if (__Instance == global::System.IntPtr.Zero)
                        return;
                    NativeToManagedMap.TryRemove(__Instance, out _);
                    if (__ownsNativeInstance)
                        Marshal.FreeHGlobal(__Instance);
                    __Instance = global::System.IntPtr.Zero;
                }
            }
        }
    }
}

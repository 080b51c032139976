/*
 * Managed wrappers over a native client library. Some types lay properties over native structures
 * at fixed byte offsets, one builder packs an object payload as either a raw pinned byte range or
 * a block-list descriptor, and a static facade passes most calls to Module1 native entry points.
 * Wrappers either own their native memory and free it on dispose, or borrow it from a host and
 * refuse access once that host reports itself disposed. Callback adapters turn raw native
 * arguments into managed objects and then run the managed handler that was registered.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Sydavan.Client.Async;
namespace Sydavan
{
	namespace Client
	{
		/// <summary>
		/// Value type holding a 40-byte native key in a PayloadHolder reference. Copying the struct
		/// copies that reference, so plain copies share and mutate the same bytes. Clone and
		/// SetValue give a copy its own holder.
		/// </summary>
		public struct SydavanObjKeyVal
		{
			private PayloadHolder _nativeStruct;
			private UnionAccessors _unionAccessors;

			/// <summary>
			/// Lazily creates the holder so a default-constructed struct is usable. The first
			/// property access on a default value allocates an empty holder rather than throwing.
			/// </summary>
			private PayloadHolder NativeStruct
			{
				get
				{
					if (_nativeStruct == null)
					{
						_nativeStruct = new PayloadHolder();
					}
					return _nativeStruct;
				}
			}

			/// <summary>
			/// Created lazily like the payload holder. It only reads obj_id and ext_obj_id out of
			/// the holder passed in, so it keeps no key data of its own.
			/// </summary>
			private UnionAccessors ObjIdAccessors
			{
				get
				{
					if (_unionAccessors == null)
					{
						_unionAccessors = new UnionAccessors();
					}
					return _unionAccessors;
				}
			}

			public static int NativeSize
			{
				get
				{
					return 40;
				}
			}

			/// <summary>
			/// Each constructor must assign both fields before any member can be used, then fills
			/// the holder through the lazy property, which allocates it.
			/// </summary>
			public unsafe SydavanObjKeyVal(SydavanObjKey key)
			{
				_nativeStruct = null;
				_unionAccessors = null;
				// The managed key is first converted to its native pointer form, then its bytes
				// are copied into this value's own holder.
				NativeStruct.CopyFromKey(ObjKeyStructBase.op_Implicit(key));
			}

			public unsafe SydavanObjKeyVal(SydavanObjKeyRef keyRef)
			{
				_nativeStruct = null;
				_unionAccessors = null;
				// Reads the native pointer straight from the ref wrapper. Only the bytes are
				// copied, so later changes through keyRef do not show up here.
				SYDAVAN_OBJKEY* nativeKey = keyRef.NativeStruct;
				NativeStruct.CopyFromKey(nativeKey);
			}

			public SydavanObjKeyVal(byte[] copyFrom)
			{
				_nativeStruct = null;
				_unionAccessors = null;
				NativeStruct.SetValue(copyFrom);
			}

			public unsafe SydavanObjKeyVal(SYDAVAN_OBJKEY* key)
			{
				_nativeStruct = null;
				_unionAccessors = null;
				NativeStruct.SetValue(key);
			}

			public void CopyFrom(byte[] src)
			{
				NativeStruct.SetValue(src);
			}

			public void CopyTo(byte[] dest)
			{
				NativeStruct.CopyTo(dest);
			}

			/// <summary>
			/// Starting from default leaves the copy with null fields, so its NativeStruct access
			/// allocates a new holder. The bytes are then copied across, giving an independent
			/// clone rather than a shared reference.
			/// </summary>
			public SydavanObjKeyVal Clone()
			{
				SydavanObjKeyVal copy = default(SydavanObjKeyVal);
				copy.NativeStruct.SetValue(NativeStruct);
				return copy;
			}

			internal unsafe void SetValue(SYDAVAN_OBJKEY* key)
			{
				// Dropping the current holder first makes the following access allocate a fresh
				// one. Copies of this struct that shared the old holder keep their old bytes and
				// are not overwritten.
				_nativeStruct = null;
				NativeStruct.CopyFromKey(key);
			}

			/// <summary>
			/// Writes this key's bytes into caller-supplied native memory and returns that same
			/// pointer, so the call can be nested inside a native call argument.
			/// </summary>
			internal unsafe SYDAVAN_OBJKEY* op_Implicit(SYDAVAN_OBJKEY* dest)
			{
				NativeStruct.op_Implicit(dest);
				return dest;
			}

			/// <summary>
			/// Header fields sit at fixed offsets: app_id as a 32-bit value at 0, flags at 4,
			/// type_index at 5, and reserved as 16 bits at 6, filling bytes 0 to 7.
			/// </summary>
			public uint app_id
			{
				get
				{
					return NativeStruct.GetUInt32(0u);
				}
				set
				{
					NativeStruct.SetUInt32(value, 0u);
				}
			}

			public byte flags
			{
				get
				{
					return NativeStruct.GetByte(4u);
				}
				set
				{
					NativeStruct.SetByte(value, 4u);
				}
			}

			public byte type_index
			{
				get
				{
					return NativeStruct.GetByte(5u);
				}
				set
				{
					NativeStruct.SetByte(value, 5u);
				}
			}

			public ushort reserved
			{
				get
				{
					return NativeStruct.GetUInt16(6u);
				}
				set
				{
					NativeStruct.SetUInt16(value, 6u);
				}
			}

			/// <summary>
			/// Read-only; the identifier is decoded from the holder by the accessor helper instead
			/// of being read at a fixed offset here.
			/// </summary>
			public ObjId obj_id
			{
				get
				{
					return ObjIdAccessors.GetObjId(NativeStruct);
				}
			}

			public ObjId ext_obj_id
			{
				get
				{
					return ObjIdAccessors.GetExtObjId(NativeStruct);
				}
			}

			/// <summary>
			/// Passes a native function pointer to the holder, which applies it to the stored key
			/// and returns the result as a managed byte array.
			/// </summary>
			public unsafe byte[] GetKeyBytes()
			{
				return NativeStruct.ConvertKey(&Module1.ExtractKeyBytes);
			}
		}

		/// <summary>
		/// Builds the payload for a put. With nothing added, the payload is the caller's byte range
		/// as is. Once a key string or property collection is added, it becomes a native descriptor
		/// that points to the range plus a list of typed blocks. The source array stays pinned
		/// until Dispose, because native pointers into it are handed out.
		/// </summary>
		public class ExtendedData : IDisposable
		{
			private PinnedBuffer _primaryData;
			/// <summary>
			/// Start and length within the pinned array. Both are checked against the array bounds
			/// in the constructor, so every pointer built from them stays inside it.
			/// </summary>
			private uint _primaryDataOffset;
			private uint _primaryDataCount;
			private SosslibExtdataDescr _extData;
			/// <summary>
			/// Chooses the form GetData and GetDataSize return. It is set to true by Add or by
			/// first touching ExtData, and nothing here sets it back to false.
			/// </summary>
			private bool _requiresExtData;
			/// <summary>
			/// Length in bytes of the UTF-16 key string held in unmanaged memory. Zero means no key
			/// string is allocated, and it is the guard for freeing _keyStringBytes.
			/// </summary>
			private int _keyStringByteLength;
			private IntPtr _keyStringBytes;
			/// <summary>
			/// Position of the key-string block in block_list. A later Add(string) uses it to
			/// remove that block before appending the new one.
			/// </summary>
			private uint _keyStringBlockIndex;
			/// <summary>
			/// Holding the collection reference keeps it reachable for as long as this object,
			/// while its native handle sits in a descriptor block.
			/// </summary>
			private BlobValueCollection _propertySpec;

			/// <summary>
			/// Full teardown used by Dispose(true): frees the descriptor, frees the unmanaged key
			/// string, and unpins the source array. Each field is cleared so a repeated call skips
			/// work already done.
			/// </summary>
			private unsafe void ReleaseResources()
			{
				if (SosslibExtdataDescrBase.op_Implicit(_extData) != null)
				{
					SosslibExtdataDescr extData = _extData;
					if (extData != null)
					{
						((IDisposable)extData).Dispose();
					}
					_extData = null;
				}
				if (_keyStringByteLength > 0)
				{
					Marshal.FreeHGlobal(_keyStringBytes);
					_keyStringByteLength = 0;
				}
				PinnedBuffer primaryData = _primaryData;
				if (primaryData != null)
				{
					primaryData.Free();
					_primaryData = null;
				}
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// The only release step taken on the finalizer path; the descriptor and pinned buffer
			/// are left alone there.
			/// </summary>
			private void ReleaseKeyString()
			{
				if (_keyStringByteLength > 0)
				{
					Marshal.FreeHGlobal(_keyStringBytes);
					_keyStringByteLength = 0;
				}
			}

			/// <summary>
			/// The first access allocates the descriptor and points it at the primary byte range:
			/// address of the pinned array plus _primaryDataOffset, with length _primaryDataCount.
			/// This also switches the object into extended mode.
			/// </summary>
			private unsafe SosslibExtdataDescr ExtData
			{
				get
				{
					if (SosslibExtdataDescrBase.op_Implicit(_extData) == null)
					{
						_extData = new SosslibExtdataDescr();
						IntPtr primaryAddress = _primaryData.GetPinnedAddress();
						_extData.pobj_data = (byte*)primaryAddress.ToPointer() + _primaryDataOffset;
						_extData.obj_data_len = _primaryDataCount;
						_requiresExtData = true;
					}
					return _extData;
				}
			}

			/// <summary>
			/// Validates the range before pinning. For example, an array of 10 bytes with offset 8
			/// and count 3 gives 11, which is past the end and throws on count. Offset 8 with count
			/// 2 is accepted. A zero count is allowed.
			/// </summary>
			public ExtendedData(byte[] bytes, int offset, int count)
			{
				if (bytes == null)
				{
					throw new ArgumentNullException("bytes");
				}
				if (offset < 0)
				{
					throw new ArgumentOutOfRangeException("offset");
				}
				if (count < 0)
				{
					throw new ArgumentOutOfRangeException("count");
				}
				if (offset + count > bytes.Length)
				{
					throw new ArgumentOutOfRangeException("count");
				}
				_requiresExtData = false;
				_keyStringByteLength = 0;
				_propertySpec = null;
				_primaryDataOffset = (uint)offset;
				_primaryDataCount = (uint)count;
				// Pinning here keeps the array from moving, so later raw pointers into it stay
				// valid until ReleaseResources frees the pin.
				_primaryData = new PinnedBuffer(bytes);
				_extData = null;
			}

			~ExtendedData()
			{
				Dispose(false);
			}

			/// <summary>
			/// Appends one block of type 2 holding the collection's native handle and size. A
			/// collection whose handle converts to null is stored, but no block is added and
			/// extended mode is not forced.
			/// </summary>
			public unsafe void Add(BlobValueCollection propertySpec)
			{
				_propertySpec = propertySpec;
				if (BlobValueCollectionHandle.op_Implicit(propertySpec) != null)
				{
					_requiresExtData = true;
					SosslibExtdataDescr extData = ExtData;
					// Takes the current count as the new slot index and increases the count, so
					// blocks are appended in call order.
					uint blockIndex = extData.num_blocks;
					extData.num_blocks = blockIndex + 1u;
					SosslibBlockDescr block = ExtData.block_list[(int)blockIndex];
					block.pdata = (void*)BlobValueCollectionHandle.op_Implicit(propertySpec);
					block.data_len = propertySpec.GetCollectionSize();
					block.data_type = 2u;
				}
			}

			/// <summary>
			/// Replaces any earlier key string instead of adding a second one. The old block is
			/// removed by moving every later block down one slot. For example, with the key at 0
			/// and a property block at 1 (num_blocks 2), the property block moves to 0, the count
			/// drops to 1, and the new key is appended at index 1.
			/// </summary>
			public unsafe void Add(string keyString)
			{
				if (_keyStringByteLength > 0)
				{
					Marshal.FreeHGlobal(_keyStringBytes);
					_keyStringBytes = IntPtr.Zero;
					_keyStringByteLength = 0;
					SosslibExtdataDescr keyExtData = ExtData;
					// Index of the last used slot. The loop copies slot i+1 into slot i up to it,
					// and the count is then cut to this value, dropping the now duplicated last
					// slot.
					uint lastIndex = keyExtData.num_blocks - 1u;
					for (uint i = _keyStringBlockIndex; i < lastIndex; i++)
					{
						SosslibBlockDescr destBlock = keyExtData.block_list[(int)i];
						SosslibBlockDescr srcBlock = keyExtData.block_list[(int)(i + 1u)];
						destBlock.pdata = srcBlock.pdata;
						destBlock.data_len = srcBlock.data_len;
						destBlock.data_type = srcBlock.data_type;
					}
					keyExtData.num_blocks = lastIndex;
				}
				// A null or empty string only removes the previous key block. No new block is
				// added, and extended mode is not forced.
				if (keyString != null && keyString.Length > 0)
				{
					// The string is copied into unmanaged memory as UTF-16. Its byte length is the
					// character count doubled, so "abc" gives 6, and the block records that length
					// with type 1.
					_keyStringBytes = Marshal.StringToHGlobalUni(keyString);
					_keyStringByteLength = keyString.Length << 1;
					_requiresExtData = true;
					SosslibExtdataDescr extData = ExtData;
					uint blockIndex = extData.num_blocks;
					extData.num_blocks = blockIndex + 1u;
					SosslibBlockDescr block = ExtData.block_list[(int)blockIndex];
					_keyStringBlockIndex = blockIndex;
					block.pdata = _keyStringBytes.ToPointer();
					block.data_len = (uint)_keyStringByteLength;
					block.data_type = 1u;
				}
			}

			/// <summary>
			/// The result depends on the mode. In extended mode it is the descriptor address;
			/// otherwise it is the pinned address plus the offset. It must be paired with
			/// GetDataSize, which picks its value the same way.
			/// </summary>
			internal unsafe sbyte* GetData()
			{
				if (_requiresExtData)
				{
					return (sbyte*)SosslibExtdataDescrBase.op_Implicit(ExtData);
				}
				IntPtr primaryAddress = _primaryData.GetPinnedAddress();
				return (sbyte*)primaryAddress.ToPointer() + _primaryDataOffset;
			}

			/// <summary>
			/// In extended mode this returns 44, the fixed size used for the descriptor; otherwise
			/// it returns the caller's byte count.
			/// </summary>
			internal uint GetDataSize()
			{
				if (_requiresExtData)
				{
					return 44u;
				}
				return _primaryDataCount;
			}

			public bool UsesExtData
			{
				get
				{
					return _requiresExtData;
				}
			}

			/// <summary>
			/// An explicit Dispose releases everything. The finalizer path frees only the unmanaged
			/// key string.
			/// </summary>
			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					ReleaseResources();
				}
				else
				{
					ReleaseKeyString();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		public partial class NativeStoreAccInfoBase : IDisposeTracker, IDisposable
		{
			/// <summary>
			/// Size registered as memory pressure when this wrapper owns its allocation. It is
			/// removed again when that allocation is deleted.
			/// </summary>
			private uint _allocatedSize;
			/// <summary>
			/// False for wrappers over memory owned by someone else, such as an array element.
			/// Dispose then only clears the pointer and does not free anything.
			/// </summary>
			private bool _ownsNativeStruct;
			private unsafe MGTI_STORE_ACC_INFO* _nativeStruct;
			/// <summary>
			/// Owner of borrowed memory. NativeStruct checks it on every access, so an element
			/// wrapper stops working once its array is disposed.
			/// </summary>
			private IDisposeTracker _host;

			/// <summary>
			/// Deletes the 672-byte block only when this wrapper owns it. In every case the pointer
			/// is nulled, which is what IsDisposed checks.
			/// </summary>
			private unsafe void ReleaseNativeStruct()
			{
				if (_ownsNativeStruct)
				{
					MGTI_STORE_ACC_INFO* nativeStruct = _nativeStruct;
					if (nativeStruct != null)
					{
						Module1.delete(nativeStruct, 672u);
						GC.RemoveMemoryPressure(_allocatedSize);
						_allocatedSize = 0u;
					}
				}
				_nativeStruct = null;
			}

			/// <summary>
			/// Every field access goes through this check. It throws if this wrapper is disposed,
			/// or if its host reports itself disposed, before returning the raw pointer.
			/// </summary>
			protected unsafe MGTI_STORE_ACC_INFO* NativeStruct
			{
				get
				{
					if (_nativeStruct == null)
					{
						throw new ObjectDisposedException(typeof(MgtiStoreAccInfo).Name);
					}
					IDisposeTracker host = _host;
					if (host != null && host.IsDisposed)
					{
						throw new ObjectDisposedException(typeof(MgtiStoreAccInfo).Name, "Host struct has been disposed");
					}
					return _nativeStruct;
				}
			}

			protected bool OwnsNativeStruct
			{
				get
				{
					return _ownsNativeStruct;
				}
			}

			protected unsafe bool IsDisposed
			{
				get
				{
					return _nativeStruct == null;
				}
			}

			bool IDisposeTracker.IsDisposed
			{
				get
				{
					return IsDisposed;
				}
			}

			protected static int GetNativeStructSize()
			{
				return 672;
			}

			/// <summary>
			/// Borrowing constructor: it keeps the caller's pointer without copying, takes no
			/// ownership, and registers no memory pressure.
			/// </summary>
			internal unsafe NativeStoreAccInfoBase(IDisposeTracker host, MGTI_STORE_ACC_INFO* existingValue)
			{
				_nativeStruct = existingValue;
				_ownsNativeStruct = false;
				_allocatedSize = 0u;
				_host = host;
			}

			~NativeStoreAccInfoBase()
			{
				Dispose(false);
			}

			/// <summary>
			/// Returns the raw pointer for native calls, or null for a null wrapper. Unlike
			/// NativeStruct, it does not check whether this wrapper or its host is disposed.
			/// </summary>
			internal static unsafe MGTI_STORE_ACC_INFO* op_Implicit(NativeStoreAccInfoBase p)
			{
				if (object.Equals(p, null))
				{
					return null;
				}
				return p._nativeStruct;
			}

			/// <summary>
			/// Both branches do the same release, so the finalizer also frees owned native memory.
			/// </summary>
			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					ReleaseNativeStruct();
				}
				else
				{
					ReleaseNativeStruct();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Typed view over a 672-byte native store-access record. Each property reads or writes at
		/// a fixed byte offset through the checked NativeStruct pointer.
		/// </summary>
		public class MgtiStoreAccInfo : NativeStoreAccInfoBase
		{
			public MgtiStoreAccInfo(byte[] copyFrom) : base(copyFrom)
			{
			}

			public MgtiStoreAccInfo(MgtiStoreAccInfo copyFrom) : base((NativeStoreAccInfoBase)copyFrom)
			{
			}

			public MgtiStoreAccInfo()
			{
			}

			internal unsafe MgtiStoreAccInfo(IDisposeTracker host, MGTI_STORE_ACC_INFO* existingValue) : base(host, existingValue)
			{
			}

			public static int NativeSize
			{
				get
				{
					return 672;
				}
			}

			/// <summary>
			/// Returns a contiguous native array of count records behind the array-accessor
			/// interface.
			/// </summary>
			public static IArrayAccessor<MgtiStoreAccInfo> CreateArray(int count)
			{
				return new MgtiStoreAccInfoArray(count);
			}

			public unsafe uint reserved0
			{
				get
				{
					return *(uint*)NativeStruct;
				}
				set
				{
					*(uint*)NativeStruct = value;
				}
			}

			public unsafe uint reserved1
			{
				get
				{
					return *(uint*)((byte*)NativeStruct + 4);
				}
				set
				{
					*(uint*)((byte*)NativeStruct + 4) = value;
				}
			}

			public unsafe byte access_attrib
			{
				get
				{
					return *((byte*)NativeStruct + 8);
				}
				set
				{
					*((byte*)NativeStruct + 8) = value;
				}
			}

			/// <summary>
			/// Stored as a single byte at offset 9. Any nonzero value reads as true, and writes
			/// store exactly 1 or 0.
			/// </summary>
			public unsafe bool selected
			{
				get
				{
					return *((byte*)NativeStruct + 9) != 0;
				}
				set
				{
					*((byte*)NativeStruct + 9) = value ? (byte)1 : (byte)0;
				}
			}

			/// <summary>
			/// Null-terminated ANSI text at offset 10 in an 80-byte field, so bytes 10 to 89, which
			/// ends where win_svc starts at 90.
			/// </summary>
			public unsafe string storename
			{
				get
				{
					IntPtr field = new IntPtr((byte*)NativeStruct + 10);
					return Marshal.PtrToStringAnsi(field);
				}
				set
				{
					// The managed string is converted to ANSI in temporary unmanaged memory and
					// copied into the field with the destination limited to 80 bytes, then the
					// temporary is freed.
					IntPtr ansiValue = Marshal.StringToHGlobalAnsi(value);
					Module1.strncpy_s((sbyte*)((byte*)NativeStruct + 10), 80u, (sbyte*)ansiValue.ToPointer(), uint.MaxValue);
					Marshal.FreeHGlobal(ansiValue);
				}
			}

			/// <summary>
			/// 33-byte ANSI field at offset 90, covering bytes 90 to 122 right before linux_svc at
			/// 123. It is written the same way as storename.
			/// </summary>
			public unsafe string win_svc
			{
				get
				{
					IntPtr field = new IntPtr((byte*)NativeStruct + 90);
					return Marshal.PtrToStringAnsi(field);
				}
				set
				{
					IntPtr ansiValue = Marshal.StringToHGlobalAnsi(value);
					Module1.strncpy_s((sbyte*)((byte*)NativeStruct + 90), 33u, (sbyte*)ansiValue.ToPointer(), uint.MaxValue);
					Marshal.FreeHGlobal(ansiValue);
				}
			}

			/// <summary>
			/// 33-byte ANSI field at offset 123, covering bytes 123 to 155.
			/// </summary>
			public unsafe string linux_svc
			{
				get
				{
					IntPtr field = new IntPtr((byte*)NativeStruct + 123);
					return Marshal.PtrToStringAnsi(field);
				}
				set
				{
					IntPtr ansiValue = Marshal.StringToHGlobalAnsi(value);
					Module1.strncpy_s((sbyte*)((byte*)NativeStruct + 123), 33u, (sbyte*)ansiValue.ToPointer(), uint.MaxValue);
					Marshal.FreeHGlobal(ansiValue);
				}
			}
		}

		public partial class MgtiStoreAccInfoArray : IArrayAccessor<MgtiStoreAccInfo>, IDisposeTracker
		{
			/// <summary>
			/// When true, disposing deletes the native array. Otherwise only the pointer is
			/// cleared.
			/// </summary>
			private bool _isOwned;
			private int _length;
			private unsafe MGTI_STORE_ACC_INFO* _array;
			/// <summary>
			/// One slot per element, filled on first access so repeated indexing returns the same
			/// wrapper object.
			/// </summary>
			private MgtiStoreAccInfo[] _wrappers;

			private unsafe void ReleaseArray()
			{
				if (_isOwned)
				{
					MGTI_STORE_ACC_INFO* array = _array;
					if (array != null)
					{
						Module1.DeleteArray(array);
					}
				}
				_array = null;
			}

			protected unsafe bool IsDisposed
			{
				get
				{
					return _array == null;
				}
			}

			bool IDisposeTracker.IsDisposed
			{
				get
				{
					return IsDisposed;
				}
			}

			/// <summary>
			/// The first access to an element creates a borrowing wrapper at byte offset index
			/// times 672, so index 2 maps to offset 1344. The array itself is passed as host, so
			/// that wrapper throws once this array is disposed.
			/// </summary>
			public virtual unsafe MgtiStoreAccInfo this[int index]
			{
				get
				{
					if (_array == null)
					{
						throw new ObjectDisposedException("ArrayOfStruct");
					}
					// Valid indexes run from 0 to Length minus 1; anything else throws
					// ArgumentOutOfRangeException naming index.
					if (index >= 0 && index < _length)
					{
						MgtiStoreAccInfo wrapper = _wrappers[index];
						if (object.Equals(wrapper, null))
						{
							wrapper = new MgtiStoreAccInfo(this, (MGTI_STORE_ACC_INFO*)((byte*)_array + index * 672));
							_wrappers[index] = wrapper;
						}
						return wrapper;
					}
					throw new ArgumentOutOfRangeException("index");
				}
			}

			public virtual byte[] AsBytes
			{
				get;
				set;
			}

			public virtual int Length
			{
				get
				{
					return _length;
				}
			}

			~MgtiStoreAccInfoArray()
			{
				Dispose(false);
			}

			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					ReleaseArray();
					GC.SuppressFinalize(this);
				}
				else
				{
					ReleaseArray();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Static facade: nearly every method converts managed wrappers to native pointers or
		/// handles and returns the native result code unchanged.
		/// </summary>
		public class Sosslib
		{
			public static int Init()
			{
				return Module1.Sosslib_init();
			}

			public static int GetMaxClientCacheSz(SosslibHandle hdl)
			{
				return Module1.Sosslib_get_max_client_cache_sz(hdl.op_Implicit());
			}

			public static unsafe void RegisterEventCallback(MAppDomainID appDomainId, StateServerEventCallbackHandler handler)
			{
				// The managed handler is wrapped in a new adapter, and the adapter delegate is
				// registered for the given app domain id.
				Module1.EventRegistry_RegisterCallback((EventRegistry*)Module1.GetEventRegistry(), MAppDomainID.op_Implicit(appDomainId), EventCallbackAdapter.GetWrapper(handler), 3);
			}

			public static unsafe void UnRegisterEventCallback(MAppDomainID appDomainId, StateServerEventCallbackHandler handler)
			{
				Module1.EventRegistry_UnregisterCallback((EventRegistry*)Module1.GetEventRegistry(), MAppDomainID.op_Implicit(appDomainId), EventCallbackAdapter.GetWrapper(handler), 3);
			}

			public static unsafe int StartAppEventHandling(SosslibHandle hdl, uint appId)
			{
				return Module1.EventRegistry_StartAppEventHandling((EventRegistry*)Module1.GetEventRegistry(), hdl.op_Implicit(), appId);
			}

			public static unsafe int StopAppEventHandling(SosslibHandle hdl, uint appId)
			{
				return Module1.EventRegistry_StopAppEventHandling((EventRegistry*)Module1.GetEventRegistry(), hdl.op_Implicit(), appId);
			}

			public static unsafe void RegisterInvokeCallback(MAppDomainID appDomainId, StateServerInvokeCallbackHandler handler)
			{
				Module1.InvokeRegistry_RegisterCallback((InvokeRegistry*)Module1.GetInvokeRegistry(), MAppDomainID.op_Implicit(appDomainId), InvokeCallbackAdapter.GetWrapper(handler), 4);
			}

			public static unsafe void UnRegisterInvokeCallback(MAppDomainID appDomainId, StateServerInvokeCallbackHandler handler)
			{
				Module1.InvokeRegistry_UnregisterCallback((InvokeRegistry*)Module1.GetInvokeRegistry(), MAppDomainID.op_Implicit(appDomainId), InvokeCallbackAdapter.GetWrapper(handler), 4);
			}

			public static unsafe void RegisterAsyncCallback(SosslibHandle hdl, StateServerAsyncCallbackHandler handler, IntPtr cookie)
			{
				Module1.AsyncCallback_Register(Module1.GetAsyncCallback(), hdl, AsyncCallbackAdapter.GetWrapper(handler), cookie);
			}

			public static unsafe void UnRegisterAsyncCallback(SosslibHandle hdl, IntPtr cookie)
			{
				Module1.AsyncCallback_Unregister(Module1.GetAsyncCallback(), hdl, cookie);
			}

			public static unsafe int WaitUntilNoThreadsInManagedCallbacks(MAppDomainID appDomainId)
			{
				// Returns the native result of waiting on the synchronizer for the given app
				// domain id.
				return Module1.DomainUnloadSynchronizer_WaitUntilNoThreads(Module1.GetDomainUnloadSynchronizer(), MAppDomainID.op_Implicit(appDomainId));
			}

			public static unsafe int StartIgEventHandling(SosslibHandle hdl, SydavanObjKey igKey)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(igKey);
				return Module1.Sosslib_start_ig_event_handling(hdl.op_Implicit(), nativeKey);
			}

			public static unsafe int GetInvokeKeys(uint context, IArrayAccessor<SydavanObjKey> pkeys)
			{
				// pkeys must be the concrete SydavanObjKeyArray, or the cast throws
				// InvalidCastException. Its Length is passed as the buffer's capacity.
				return Module1.Sosslib_get_invoke_keys(context, ((SydavanObjKeyArray)pkeys).op_Implicit(), (uint)pkeys.Length);
			}

			public static int CompleteInvoke(SosslibHandle hdl, uint context, uint numSuccessful, uint numFailed)
			{
				return Module1.Sosslib_complete_invoke(hdl.op_Implicit(), context, numSuccessful, numFailed);
			}

			public static int FlushInvoke(uint context)
			{
				return Module1.Sosslib_flush_invoke(context);
			}

			/// <summary>
			/// Returns null when the native call gives no message; otherwise the text is read from
			/// native memory as a null-terminated ANSI string.
			/// </summary>
			public static unsafe string GetErrorMsg(int errnum)
			{
				sbyte* message = Module1.Sosslib_get_error_msg(errnum);
				if (message == null)
				{
					return null;
				}
				IntPtr messagePtr = new IntPtr(message);
				return Marshal.PtrToStringAnsi(messagePtr);
			}

			public static uint Open()
			{
				return Module1.Sosslib_open();
			}

			public static int HandleReady(SosslibHandle hdl)
			{
				return Module1.Sosslib_handle_ready(hdl.op_Implicit());
			}

			/// <summary>
			/// A null handle is not forwarded; the method returns -102 instead. Otherwise the
			/// handle's own Close result is returned.
			/// </summary>
			public static int Close(SosslibHandle hdl)
			{
				if (hdl != null)
				{
					return hdl.Close();
				}
				return -102;
			}

			/// <summary>
			/// The payload pointer and size both come from pextData, so the native side gets either
			/// the raw byte range or the block descriptor, depending on what was added. pextData
			/// must not be null, since both calls are made on it.
			/// </summary>
			public static unsafe int PutObjExtOptAsync(SosslibHandle hdl, SydavanObjKey key, int lockTkt, IntPtr cookie, ExtendedData pextData, uint flags, SosslibObjParams pparams, SydavanObjMetadata pmetadata, int version)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_put_obj_ext_opt_async(hdl.op_Implicit(), nativeKey, lockTkt, cookie.ToPointer(), pextData.GetData(), pextData.GetDataSize(), 0u, 0u, flags, SosslibObjParamsBase.op_Implicit(pparams), NativeMetadataWrapper.op_Implicit(pmetadata), version);
			}

			public static unsafe int CancelAsync(SosslibHandle hdl, IntPtr cookie)
			{
				return Module1.Sosslib_cancel_async(hdl.op_Implicit(), cookie.ToPointer());
			}

			/// <summary>
			/// Uses the handle's AsyncContextId rather than the handle itself. It reads into the
			/// pinned buffer's address, so the buffer must stay pinned until the data arrives.
			/// </summary>
			public static unsafe int GetReadDataAsync(SosslibHandle hdl, PinnedBuffer pdata, IntPtr cookie, uint len)
			{
				IntPtr dataAddress = pdata.GetPinnedAddress();
				return Module1.Sosslib_get_read_data_async(hdl.AsyncContextId, (sbyte*)dataAddress.ToPointer(), cookie.ToPointer(), len);
			}

			public static int FlushReadData(SosslibHandle hdl)
			{
				return Module1.Sosslib_flush_read_data(hdl.op_Implicit());
			}

			public static unsafe int RemoveObj(SosslibHandle hdl, SydavanObjKey key, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_remove_obj(hdl.op_Implicit(), nativeKey, cookie.ToPointer());
			}

			public static unsafe int RemoveObjExt(SosslibHandle hdl, SydavanObjKey key, uint flags, int ver, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_remove_obj_ext(hdl.op_Implicit(), nativeKey, flags, ver, cookie.ToPointer());
			}

			public static unsafe int RemoveObjExtAsync(SosslibHandle hdl, SydavanObjKey key, int lockTkt, uint flags, int ver, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_remove_obj_ext_async(hdl.op_Implicit(), nativeKey, lockTkt, flags, ver, cookie.ToPointer());
			}

			public static uint GetHostAddr()
			{
				return Module1.Sosslib_get_host_addr();
			}

			/// <summary>
			/// The three flags are sent as single bytes of 1 or 0.
			/// </summary>
			public static int SetAppBackingStoreMode(uint appId, bool enableRt, bool enableWt, bool bsaPresent)
			{
				return Module1.Sosslib_set_app_backing_store_mode(appId, (byte)(enableRt ? 1 : 0), (byte)(enableWt ? 1 : 0), (byte)(bsaPresent ? 1 : 0));
			}

			public static unsafe int RemoveLockedObj(SosslibHandle hdl, SydavanObjKey key, int lockTkt, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_remove_locked_obj(hdl.op_Implicit(), nativeKey, lockTkt, cookie.ToPointer());
			}

			public static unsafe int LockObj(SosslibHandle hdl, SydavanObjKey key, int lockTkt, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_lock_obj(hdl.op_Implicit(), nativeKey, lockTkt, cookie.ToPointer());
			}

			public static unsafe int LockObjAsync(SosslibHandle hdl, SydavanObjKey key, int lockTkt, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_lock_obj_async(hdl.op_Implicit(), nativeKey, lockTkt, cookie.ToPointer());
			}

			public static unsafe int UnlockObj(SosslibHandle hdl, SydavanObjKey key, int lockTkt, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_unlock_obj(hdl.op_Implicit(), nativeKey, lockTkt, cookie.ToPointer());
			}

			public static unsafe int UnlockObjAsync(SosslibHandle hdl, SydavanObjKey key, int lockTkt, IntPtr cookie)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_unlock_obj_async(hdl.op_Implicit(), nativeKey, lockTkt, cookie.ToPointer());
			}

			public static void UseLargeKeys()
			{
				Module1.Sosslib_use_large_keys();
			}

			public static int ClearObjects(SosslibHandle hdl, uint appId)
			{
				return Module1.Sosslib_clear_objects(hdl.op_Implicit(), appId);
			}

			public static unsafe uint OpenRemhdl(MgtiRemStoreInfo premstore, MgtiStoreAccInfo pacc)
			{
				return Module1.Sosslib_open_remhdl(MgtiRemStoreInfoHandle.op_Implicit(premstore), NativeStoreAccInfoBase.op_Implicit(pacc));
			}

			public static int GetNumGateways(uint remhdl)
			{
				return Module1.Sosslib_get_num_gateways(remhdl);
			}

			public static int CloseRemhdl(uint remhdl)
			{
				return Module1.Sosslib_close_remhdl(remhdl);
			}

			public static unsafe int PopulateRemstore(uint remhdl, MgtiRemStoreInfo premstore)
			{
				return Module1.Sosslib_populate_remstore(remhdl, MgtiRemStoreInfoHandle.op_Implicit(premstore));
			}

			public static int ReconnectRemstore(uint remhdl)
			{
				return Module1.Sosslib_reconnect_remstore(remhdl);
			}

			public static unsafe int InvokeAsync(SosslibHandle hdl, IntPtr cookie, SydavanIndexList pdata, uint datalen)
			{
				return Module1.Sosslib_invoke_async(hdl.op_Implicit(), cookie.ToPointer(), (sbyte*)SydavanIndexListBase.op_Implicit(pdata), datalen);
			}

			public static unsafe int ReadMetadataExtAsync(SosslibHandle hdl, SydavanObjKey key, int lockTkt, IntPtr cookie, uint flags)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_read_metadata_ext_async(hdl.op_Implicit(), nativeKey, lockTkt, cookie.ToPointer(), flags);
			}

			public static unsafe int UpdateMetadata(SosslibHandle hdl, SydavanObjKey key, int lockTkt, bool unlockObj, IntPtr cookie, SydavanObjMetadata pdata)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_update_metadata(hdl.op_Implicit(), nativeKey, lockTkt, (byte)(unlockObj ? 1 : 0), cookie.ToPointer(), NativeMetadataWrapper.op_Implicit(pdata));
			}

			public static unsafe int UpdateMetadataExtAsync(SosslibHandle hdl, SydavanObjKey key, int lockTkt, bool unlockObj, IntPtr cookie, SydavanObjMetadata pdata, uint flags)
			{
				SYDAVAN_OBJKEY* nativeKey = ObjKeyStructBase.op_Implicit(key);
				return Module1.Sosslib_update_metadata_ext_async(hdl.op_Implicit(), nativeKey, lockTkt, (byte)(unlockObj ? 1 : 0), cookie.ToPointer(), NativeMetadataWrapper.op_Implicit(pdata), flags);
			}

			public static void ShowRemcliChan()
			{
				Module1.Sosslib_show_remcli_chan();
			}

			public static int OverrideInitParams(uint maxLclRetries, uint maxRemRetries, uint maxAccessTimeMs, uint maxSvrConn)
			{
				return Module1.Sosslib_override_init_params(maxLclRetries, maxRemRetries, maxAccessTimeMs, maxSvrConn);
			}

			public static unsafe int GetAppnameData(IArrayAccessor<SosslibAppnameDescr> plist)
			{
				return Module1.Sosslib_get_appname_data(((SosslibAppnameDescrArray)plist).op_Implicit(), (uint)plist.Length);
			}

			public static void ClearLogstr()
			{
				Module1.Sosslib_clear_logstr();
			}

			public static uint GetMaxSvrConn()
			{
				return Module1.Sosslib_get_max_svr_conn();
			}

			/// <summary>
			/// Sets bit 28 on top of the value, so 30 seconds becomes 0x1000001E.
			/// EncodeTimeoutMinutes returns its value unchanged, so the two units differ only by
			/// that bit.
			/// </summary>
			public static uint EncodeTimeoutSeconds(uint timeoutSeconds)
			{
				return timeoutSeconds | 0x10000000u;
			}

			public static uint EncodeTimeoutMinutes(uint timeoutMinutes)
			{
				return timeoutMinutes;
			}
		}

		/// <summary>
		/// Adapts the native event signature to the managed handler. The raw key pointer is wrapped
		/// in a SydavanObjKey and the handler's int result is returned to native code.
		/// </summary>
		internal class EventCallbackAdapter
		{
			private StateServerEventCallbackHandler _originalCallback;

			private EventCallbackAdapter(StateServerEventCallbackHandler daLayerCallback)
			{
				_originalCallback = daLayerCallback;
			}

			/// <summary>
			/// Creates a new adapter and delegate on each call, bound to the given handler.
			/// </summary>
			public static StateServerEventCallbackWrapper GetWrapper(StateServerEventCallbackHandler daLayerCallback)
			{
				return new StateServerEventCallbackWrapper(new EventCallbackAdapter(daLayerCallback).DoCallback);
			}

			public unsafe int DoCallback(SYDAVAN_OBJKEY* key, uint code)
			{
				SydavanObjKey objKey = new SydavanObjKey(key);
				return _originalCallback(objKey, code);
			}
		}

		internal class InvokeCallbackAdapter
		{
			private StateServerInvokeCallbackHandler _originalCallback;

			private InvokeCallbackAdapter(StateServerInvokeCallbackHandler daLayerCallback)
			{
				_originalCallback = daLayerCallback;
			}

			public static StateServerInvokeCallbackWrapper GetWrapper(StateServerInvokeCallbackHandler daLayerCallback)
			{
				return new StateServerInvokeCallbackWrapper(new InvokeCallbackAdapter(daLayerCallback).DoCallback);
			}

			/// <summary>
			/// Wraps the native invoke parameters in a managed SosslibInvokeParams before calling
			/// the handler, and passes its int result back.
			/// </summary>
			public unsafe int DoCallback(SOSSLIB_INVOKE_PARAMS* invokeParams)
			{
				SosslibInvokeParams parameters = new SosslibInvokeParams(invokeParams);
				return _originalCallback(parameters);
			}
		}

		internal partial class AsyncCallbackAdapter
		{
			private StateServerAsyncCallbackHandler _originalCallback;

			private AsyncCallbackAdapter(StateServerAsyncCallbackHandler daLayerCallback)
			{
				_originalCallback = daLayerCallback;
			}

			/// <summary>
			/// Creates a new adapter whose DoCallback becomes the delegate handed to native
			/// registration.
			/// </summary>
			public static StateServerAsyncCallbackWrapper GetWrapper(StateServerAsyncCallbackHandler daLayerCallback)
			{
				return new StateServerAsyncCallbackWrapper(new AsyncCallbackAdapter(daLayerCallback).DoCallback);
			}
		}
	}
	namespace Client
	{
		namespace Async
		{
			/// <summary>
			/// Plain mutable holder of per-operation values: the context id, the caller's cookie,
			/// the byte count, the lock ticket, the version and the result flags.
			/// </summary>
			public class AsyncCallbackArgs
			{
				public uint AsyncContextId;
				public IntPtr Cookie;
				public uint BytesRead;
				public uint LockTicket;
				public uint VersionNumber;
				public uint ResultFlags;
			}
		}
	}
}

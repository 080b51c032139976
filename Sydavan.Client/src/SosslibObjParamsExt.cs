/*
 * Typed accessors over a 120-byte SOSSLIB_OBJ_PARAMS_EXT struct, each reading or writing native
 * memory through the base's checked NativeStruct. Bytes 0 to 7 match SOSSLIB_OBJ_PARAMS, and the
 * two parent keys also sit at 16 to 96. Between those, a mode byte sits at 8, a 16-bit num_parents
 * at 10, and more single-byte settings at 12 and 13. Timeouts and policy values fill 96 to 119.
 * AsSosslibObjParams presents the same memory through the smaller wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	public class SosslibObjParamsExt : SosslibObjParamsExtBase
	{
		public SosslibObjParamsExt(byte[] copyFrom) : base(copyFrom)
		{
		}

		public SosslibObjParamsExt(SosslibObjParamsExt copyFrom) : base(copyFrom)
		{
		}

		public SosslibObjParamsExt()
		{
		}

		internal unsafe SosslibObjParamsExt(IDisposeTracker host, SOSSLIB_OBJ_PARAMS_EXT* existingValue) : base(host, existingValue)
		{
		}

		public static int NativeSize
		{
			get
			{
				return 120;
			}
		}

		public static IArrayAccessor<SosslibObjParamsExt> CreateArray(int count)
		{
			return new SosslibObjParamsExtArray(count);
		}

		/// <summary>
		/// The int/uint casts keep the bit pattern, so values above int.MaxValue round-trip
		/// unchanged.
		/// </summary>
		public unsafe uint timeout
		{
			get
			{
				return (uint)(*(int*)base.NativeStruct);
			}
			set
			{
				*(int*)base.NativeStruct = (int)value;
			}
		}

		public unsafe byte absolute_timeout
		{
			get
			{
				return *(byte*)(void*)((IntPtr)base.NativeStruct + 4);
			}
			set
			{
				*(byte*)(void*)((IntPtr)base.NativeStruct + 4) = value;
			}
		}

		/// <summary>
		/// Flag bytes at 5, 6, 7 and 13 read as true for any nonzero value, and the setters write
		/// the bool straight into the byte.
		/// </summary>
		public unsafe bool allow_lru
		{
			[return: MarshalAs(UnmanagedType.I1)]
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 5) != 0;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				*(bool*)((IntPtr)base.NativeStruct + 5) = value;
			}
		}

		public unsafe bool allow_repl
		{
			[return: MarshalAs(UnmanagedType.I1)]
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 6) != 0;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				*(bool*)((IntPtr)base.NativeStruct + 6) = value;
			}
		}

		public unsafe bool allow_remote
		{
			[return: MarshalAs(UnmanagedType.I1)]
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 7) != 0;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				*(bool*)((IntPtr)base.NativeStruct + 7) = value;
			}
		}

		/// <summary>
		/// One byte at offset 8. Byte 9 has no accessor, and num_parents follows at 10.
		/// </summary>
		public unsafe byte backstore_mode
		{
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 8);
			}
			set
			{
				*(byte*)((IntPtr)base.NativeStruct + 8) = value;
			}
		}

		/// <summary>
		/// Two bytes at offsets 10 and 11, so this count ranges from 0 to 65535.
		/// </summary>
		public unsafe ushort num_parents
		{
			get
			{
				return *(ushort*)((IntPtr)base.NativeStruct + 10);
			}
			set
			{
				*(ushort*)((IntPtr)base.NativeStruct + 10) = value;
			}
		}

		public unsafe byte params_ver
		{
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 12);
			}
			set
			{
				*(byte*)((IntPtr)base.NativeStruct + 12) = value;
			}
		}

		public unsafe bool immutable
		{
			[return: MarshalAs(UnmanagedType.I1)]
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 13) != 0;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				*(bool*)((IntPtr)base.NativeStruct + 13) = value;
			}
		}

		/// <summary>
		/// Always two slots of 40 bytes each, spanning 16 to 96 whatever num_parents holds. A new
		/// view is built on every call, with this wrapper as host.
		/// </summary>
		public unsafe IArrayAccessor<SydavanObjKey> parent_list
		{
			get
			{
				return new SydavanObjKeyArray2(this, (SYDAVAN_OBJKEY*)((IntPtr)base.NativeStruct + 16), 2);
			}
		}

		/// <summary>
		/// Starts right after the parent keys at 96, and the next 4-byte fields follow at 100 and
		/// 104.
		/// </summary>
		public unsafe uint backstore_timeout
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 96));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 96) = (int)value;
			}
		}

		public unsafe uint coherency_timeout
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 100));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 100) = (int)value;
			}
		}

		public unsafe uint takeover_count
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 104));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 104) = (int)value;
			}
		}

		/// <summary>
		/// Bytes 108 to 119 hold coherency_policy, then reserved0 at 109, a 2-byte reserved1 at
		/// 110, and 4-byte reserved2 and reserved3 at 112 and 116. They end at 120, which is
		/// NativeSize.
		/// </summary>
		public unsafe byte coherency_policy
		{
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 108);
			}
			set
			{
				*(byte*)((IntPtr)base.NativeStruct + 108) = value;
			}
		}

		public unsafe byte reserved0
		{
			get
			{
				return *(byte*)((IntPtr)base.NativeStruct + 109);
			}
			set
			{
				*(byte*)((IntPtr)base.NativeStruct + 109) = value;
			}
		}

		public unsafe ushort reserved1
		{
			get
			{
				return *(ushort*)((IntPtr)base.NativeStruct + 110);
			}
			set
			{
				*(ushort*)((IntPtr)base.NativeStruct + 110) = value;
			}
		}

		public unsafe uint reserved2
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 112));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 112) = (int)value;
			}
		}

		public unsafe uint reserved3
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 116));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 116) = (int)value;
			}
		}

		/// <summary>
		/// Casts the same pointer, so writes through the view change this struct, and the view
		/// stops working once this object is disposed. The view's num_parents reads 4 bytes at
		/// offset 8, which here span backstore_mode, byte 9 and the 16-bit num_parents. Its offset
		/// 7 is this struct's allow_remote.
		/// </summary>
		public unsafe SosslibObjParams AsSosslibObjParams
		{
			get
			{
				return new SosslibObjParams(this, (SOSSLIB_OBJ_PARAMS*)base.NativeStruct);
			}
		}
	}
}

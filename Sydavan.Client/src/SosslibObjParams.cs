/*
 * Typed accessors over a 96-byte SOSSLIB_OBJ_PARAMS struct, reached through the base's
 * NativeStruct, so every read and write goes straight to native memory after the base's disposed
 * checks. Fields sit at fixed byte offsets: a 4-byte timeout at 0, single-byte values at 4 through
 * 7, num_parents at 8, and two 40-byte object keys from 16 to 96.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	public class SosslibObjParams : SosslibObjParamsBase
	{
		public SosslibObjParams(byte[] copyFrom) : base(copyFrom)
		{
		}

		public SosslibObjParams(SosslibObjParams copyFrom) : base(copyFrom)
		{
		}

		public SosslibObjParams()
		{
		}

		internal unsafe SosslibObjParams(IDisposeTracker host, SOSSLIB_OBJ_PARAMS* existingValue) : base(host, existingValue)
		{
		}

		public static int NativeSize
		{
			get
			{
				return 96;
			}
		}

		public static IArrayAccessor<SosslibObjParams> CreateArray(int count)
		{
			return new SosslibObjParamsArray(count);
		}

		/// <summary>
		/// Stored as a signed int and cast back, so the bit pattern survives: a stored -1 reads
		/// back as 4294967295.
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
		/// Any nonzero byte reads as true, and the setter writes the bool directly into that byte.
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

		public unsafe bool reserved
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
		/// Four bytes at offset 8, with the same int/uint reinterpretation as timeout.
		/// </summary>
		public unsafe uint num_parents
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 8));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 8) = (int)value;
			}
		}

		/// <summary>
		/// Always exposes two key slots, whatever num_parents says, and builds a new view on each
		/// call with this object as host. The slots span 16 + 2 × 40 = 96, the end of the struct.
		/// </summary>
		public unsafe IArrayAccessor<SydavanObjKey> parent_list
		{
			get
			{
				return new SydavanObjKeyArray2(this, (SYDAVAN_OBJKEY*)((IntPtr)base.NativeStruct + 16), 2);
			}
		}
	}
}

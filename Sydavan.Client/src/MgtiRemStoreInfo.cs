/*
 * Wraps the 1136-byte native MGTI_REM_STORE_INFO record, mapping each field to a property that
 * reads or writes the native bytes at a fixed offset through NativeStruct. The layout is an
 * 80-byte ANSI name at offset 0, then six 32-bit values at offsets 80 to 100. Single bytes follow
 * at offsets 104 to 110. From offset 112 there is a list of 64 gateway descriptors of 16 bytes
 * each, so 112 + 64 × 16 = 1136. Every access passes through NativeStruct and so throws once this
 * record or its host is disposed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

namespace Sydavan.Client
{
	/// <summary>
	///  Wrap the MgtiRemStoreInfo struct.
	/// </summary>
	public class MgtiRemStoreInfo : Sydavan.Client.MgtiRemStoreInfoHandle
	{
		#region Constants
		#endregion // Constants

		#region Fields

		#endregion // fields

		#region Init
		/// <summary>
		///  A few extra initialisers
		/// </summary>
		void Init()
		{
			;
		}
		#endregion // Init

		#region Constructors

		public MgtiRemStoreInfo(byte[] copyFrom )
			: base(copyFrom)
		{
			;
		}
		public MgtiRemStoreInfo(MgtiRemStoreInfo copyFrom)
			: base(copyFrom)
		{
			;
		}
		public MgtiRemStoreInfo()
			: base()
		{
			;
		}

		internal unsafe MgtiRemStoreInfo( IDisposeTracker host,Sydavan.Client.MGTI_REM_STORE_INFO* existingValue)
			: base(host,existingValue)
		{
			;
		}
		#endregion // Constructors

		#region Static Properties
		public static int NativeSize
		{
			get { return 1136; }
		}
		#endregion // Static Properties

		#region Static Methods

		public static IArrayAccessor<MgtiRemStoreInfo> CreateArray(int count)
		{
			return new MgtiRemStoreInfoArray(count) ;
		}

		#endregion // Static Methods

		#region Native Properties
			
		public unsafe System.String name
		{
			get
			{
				// The getter reads ANSI characters starting at offset 0 and stops at the first
				// zero byte.
				System.IntPtr host =  new System.IntPtr(NativeStruct);
 				return System.Runtime.InteropServices.Marshal.PtrToStringAnsi( host );
 			}
			set
			{ 
				// The value is first converted to a temporary unmanaged ANSI copy. That copy is
				// written into the field with a destination size of 80 bytes and freed afterwards.
				System.IntPtr host = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
				Sydavan.Client.MarshalNativeLibrary.strncpy_s((sbyte*)NativeStruct,80u,(sbyte*)host.ToPointer(),uint.MaxValue); 
				System.Runtime.InteropServices.Marshal.FreeHGlobal(host);
			}
		}

		/// <summary>
		/// The 32-bit fields follow the 80-byte name directly, at offsets 80, 84, 88, 92, 96 and
		/// 100.
		/// </summary>
		public unsafe uint mgt_port
		{
			get { return (*(uint*)(( (byte*)NativeStruct +80)));}
			set { *(uint*)(( (byte*)NativeStruct +80))=value;}
		}

		public unsafe uint num_gateways
		{
			get { return (*(uint*)(( (byte*)NativeStruct +84)));}
			set { *(uint*)(( (byte*)NativeStruct +84))=value;}
		}

		public unsafe uint status
		{
			get { return (*(uint*)(( (byte*)NativeStruct +88)));}
			set { *(uint*)(( (byte*)NativeStruct +88))=value;}
		}

		public unsafe uint request_rate
		{
			get { return (*(uint*)(( (byte*)NativeStruct +92)));}
			set { *(uint*)(( (byte*)NativeStruct +92))=value;}
		}

		public unsafe uint num_active_gw
		{
			get { return (*(uint*)(( (byte*)NativeStruct +96)));}
			set { *(uint*)(( (byte*)NativeStruct +96))=value;}
		}

		public unsafe uint reserved
		{
			get { return (*(uint*)(( (byte*)NativeStruct +100)));}
			set { *(uint*)(( (byte*)NativeStruct +100))=value;}
		}

		/// <summary>
		/// Each flag takes one byte. The getter treats any nonzero value as true, and the setter
		/// stores the bool as a single byte.
		/// </summary>
		public unsafe bool sync_all
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { bool __DotNet_Temp__=((*(byte*)(( (byte*)NativeStruct +104)) == 0) ? false : true ); return __DotNet_Temp__;}
			[param: MarshalAs(UnmanagedType.U1)]
			set { *(bool*)(( (byte*)NativeStruct +104))=value;}
		}

		public unsafe bool auto_start
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { bool __DotNet_Temp__=((*(byte*)(( (byte*)NativeStruct +105)) == 0) ? false : true ); return __DotNet_Temp__;}
			[param: MarshalAs(UnmanagedType.U1)]
			set { *(bool*)(( (byte*)NativeStruct +105))=value;}
		}

		public unsafe bool use_store_access
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { bool __DotNet_Temp__=((*(byte*)(( (byte*)NativeStruct +106)) == 0) ? false : true ); return __DotNet_Temp__;}
			[param: MarshalAs(UnmanagedType.U1)]
			set { *(bool*)(( (byte*)NativeStruct +106))=value;}
		}

		public unsafe bool local_store
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { bool __DotNet_Temp__=((*(byte*)(( (byte*)NativeStruct +107)) == 0) ? false : true ); return __DotNet_Temp__;}
			[param: MarshalAs(UnmanagedType.U1)]
			set { *(bool*)(( (byte*)NativeStruct +107))=value;}
		}

		/// <summary>
		/// A raw byte value at offset 108, not a flag, so it is passed through unchanged.
		/// </summary>
		public unsafe byte access_mode
		{
			get { return (*(byte*)(( (byte*)NativeStruct +108)));}
			set { *(byte*)(( (byte*)NativeStruct +108))=value;}
		}

		public unsafe bool use_ssl
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { bool __DotNet_Temp__=((*(byte*)(( (byte*)NativeStruct +109)) == 0) ? false : true ); return __DotNet_Temp__;}
			[param: MarshalAs(UnmanagedType.U1)]
			set { *(bool*)(( (byte*)NativeStruct +109))=value;}
		}

		public unsafe byte reserved2
		{
			get { return (*(byte*)(( (byte*)NativeStruct +110)));}
			set { *(byte*)(( (byte*)NativeStruct +110))=value;}
		}

		public unsafe IArrayAccessor<Sydavan.Client.MgtiGatewayDescr> gateway_list
		{
			get
			{
				// Every read builds a new MgtiGatewayDescrArray2 over the 64 entries at offset
				// 112, with this record as host. Nothing is cached, so two reads return different
				// objects.
				return new MgtiGatewayDescrArray2(this, (Sydavan.Client.MGTI_GATEWAY_DESCR*)((byte*)NativeStruct +112), 64);
			}
		}
		#endregion // Native Properties
	}
}

/*
 * Wraps a 16-byte native MGTI_GATEWAY_DESCR record and exposes its four 32-bit fields as
 * properties. Each property reads or writes the native memory directly through the NativeStruct
 * pointer of the handle base class. Because every access passes through NativeStruct, each one
 * throws once the record or its host is disposed.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

namespace Sydavan.Client
{
	/// <summary>
	///  Wrap the MgtiGatewayDescr struct.
	/// </summary>
	public class MgtiGatewayDescr : Sydavan.Client.MgtiGatewayDescrHandle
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

		public MgtiGatewayDescr(byte[] copyFrom )
			: base(copyFrom)
		{
			;
		}
		public MgtiGatewayDescr(MgtiGatewayDescr copyFrom)
			: base(copyFrom)
		{
			;
		}
		public MgtiGatewayDescr()
			: base()
		{
			;
		}

		/// <summary>
		/// Views a record owned elsewhere, such as one element of a gateway array. The host is
		/// checked again on every field access.
		/// </summary>
		internal unsafe MgtiGatewayDescr( IDisposeTracker host,Sydavan.Client.MGTI_GATEWAY_DESCR* existingValue)
			: base(host,existingValue)
		{
			;
		}
		#endregion // Constructors

		#region Static Properties
		public static int NativeSize
		{
			get { return 16; }
		}
		#endregion // Static Properties

		#region Static Methods

		/// <summary>
		/// Passes count on to MgtiGatewayDescrArray and returns that array through the accessor
		/// interface.
		/// </summary>
		public static IArrayAccessor<MgtiGatewayDescr> CreateArray(int count)
		{
			return new MgtiGatewayDescrArray(count) ;
		}

		#endregion // Static Methods

		#region Native Properties
			
		/// <summary>
		/// The four fields sit at byte offsets 0, 4, 8 and 12, together filling the 16 bytes
		/// reported by NativeSize.
		/// </summary>
		public unsafe uint status
		{
			get { return (*(uint*)(( (byte*)NativeStruct +0)));}
			set { *(uint*)(( (byte*)NativeStruct +0))=value;}
		}

		public unsafe uint reserved
		{
			get { return (*(uint*)(( (byte*)NativeStruct +4)));}
			set { *(uint*)(( (byte*)NativeStruct +4))=value;}
		}

		public unsafe uint gw_IP_addr
		{
			get { return (*(uint*)(( (byte*)NativeStruct +8)));}
			set { *(uint*)(( (byte*)NativeStruct +8))=value;}
		}

		public unsafe uint gw_svr_port
		{
			get { return (*(uint*)(( (byte*)NativeStruct +12)));}
			set { *(uint*)(( (byte*)NativeStruct +12))=value;}
		}
		#endregion // Native Properties
	}
}

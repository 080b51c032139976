using System;
using Sydavan.Client;

namespace Sydavan.Client 
{
	public class BLOB_VALUE_FLAGS {
		public const int IS_NULL = 1;
		public const int IS_HASHED = 2;
		public const int IS_NULLABLE = 4;
		public const int IS_ENUM = 8;
	}

	public class MGTI {
		public const int MAX_OBJLEN = 1073741824;	/*     max object length */
		public const int MAX_STORES = 1;	/*     MGTI_STOREDEF */
		public const int MAX_NHOSTS = 256;	/*     MGTI_NETDEF */
		public const int MAX_HOSTIF = 254;	/*     MGTI_NETDEF */
		public const int MAX_NPART = 1024;	/*     MGTI_NETDEF */

		public const int DEF_MAX_REM_STORES = 8;	/*     MGTI_REMDEF */
		public const int DEF_MAX_REM_GATEWAYS = 256;	/*     MGTI_REMDEF */
		public const int DEF_MAX_REM_NAMELEN = 79;	/*     MGTI_REMDEF */

		public const int APPID_SPACE_MASK = unchecked((int)(0xF0000000U));
		/*     only the top four bits are used */

		public const uint DEF_APP_ID = 0;	/*     MGTI_APPDEF */
		public const uint MAX_USER_APP_ID = 268435455;
		public const uint MAX_APP_ID = 268435455;
		public const uint ALL_APP_IDS = 0xFFFFFFFF;

		public const uint APPSP_USER = 0x00000000;
		public const uint APPID_TEST = 0x10000000;
		public const uint APPSP_DEPEND = 0x20000000;
		public const uint APPSP_SYSTEM = 0x30000000;
		public const uint APPID_SYSTEM = 0x30000000;
		public const uint APPID_SYSTEM_APPNAME = 0x30000001;
		public const uint APPID_SYSTEM_BACKREST = 0x30000002;
		public const uint APPID_SYSTEM_AUTH = 0x30000003;
		public const int APPID_SYSTEM_APPINFO = 0x30000004;
		public const int APPID_SYSTEM_INVGRID = 0x30000005;
		public const int APPID_SYSTEM_MMFILE = 0x30000006;
		public const uint APPID_INVOKE = 0x40000000;
		public const uint APPID_INVOKE_ONCE = 0x40000001;
		public const uint APPID_INVOKE_INLINE = 0x40000002;
		public const uint APPSP_KEYSTRING = 0x50000000;
		public const uint APPSP_BACKSTORE = 0x60000000;
		public const uint APPSP_USER_MGTREAD = 0x70000000;
		public const uint APPSP_ERASEBEHIND = 0x80000000;
		public const uint APPSP_PROPERTIES = 0x90000000;
		public const uint APPSP_READTOUCH = 0xA0000000;
		public const uint APPSP_QUERY_LOCAL = 0xB0000000;
		public const uint APPID_SYSTEM_REGOPS = 0x30000008;

	}

	public class MGTI_OBJID {
		public const uint CLIENTS = 0xBDBD1717;
		public const uint QUERY = 0xBDBD1818;
		public const uint INVOKE_DELEGATES = 0xBDBD1919;
		public const uint DOTNET_DELEGATES = 1;
		public const uint JAVA_DELEGATES = 2;
		public const uint C_DELEGATES = 3;
		public const uint EXCEPTIONS = 0xBDBD2020;
		public const uint PARAMS = 0xBDBD2121;
		public const uint INLINE_PARAMS = 0xBDBD2222;
		public const uint INLINE_RESULTS = 0xBDBD2323;
		public const uint QUERY_SPEC = 0xBDBD2222;
	}

	public class SOSSINDEX {
		public const int IS_VALID = 0x0001;
	}

	public class SOSSLIB {

		/*     system parameter defaults       */
		public const int INFINITE_TIMEOUT = 0;	/*     infinite object lock tout */
		public const int MAX_TIMEOUT = 65535;	/*     max object lock timeout */
		public const int MAX_TIMEOUT_SECONDS = 4194303;	/*     max timeout secs */
		public const int DEF_ALLOC_HANDLES = 100;	/*     no of fast alloc handles */
		public const int DEF_MAX_ALLOC = 100;	/*     no of fast alloc buffers */
		public const int DEF_MAX_HANDLES = 10000;
		public const int DEF_MAX_APPNM_LEN = 280;	/*     allow for ISO8859 bytes */
		public const int DEF_APP_ID = 0;	/*     default App Id */
		public const int MAX_APP_ID = 268435455;
		public const int ALL_APP_IDS = -1;
		public const int DEF_LOCK_TIMEOUT = 90;

		public const int NULL_LOCK_TKT = 0;	/*     invalid lock ticket */

		/*                Misc Constants               */
		public const int MAX_OBJLEN = 1073741824;	/*     max object length */
		public const int NULL_REMHDL = -1;	/*     NULL remote handle */
		public const int DEF_MAX_CCACHE_SZ = 100000;	/*     max embedded contigs */
		public const int MAX_INSTALL_PATH = 240;	/*     max path to install dir */
		public const int GUID_LEN = 16;	/*     length of a GUID */
		public const int DEF_BACKSTORE_TIMEOUT = 240;	/*     seconds on backstore rd/wr */
		public const int DEF_COHERENCY_TIMEOUT = 240;	/*     seconds on coherency op */
		public const int MAX_USER_NAME_LEN = 256;	/*     max login name length */
		public const int MIN_ENC_CRED_LEN = 1;	/*     min authentication msg len */
		public const int MAX_ENC_CRED_LEN = 8192;	/*     max authentication msg len */
		public const int DEF_ENC_CRED_LEN = 32;	/*     default authentication len */
		public const int MIN_DATA_BLOCKS = 2;	/*       min data block list entrys */
		public const int RET_SUCCESS = 1;
		public const int SUCCESS_TO = 2;

		public const int BASE_ERRNO = -100;
		public const int ERR_CANT_INIT = -101;
		public const int ERR_BAD_HANDLE = -102;
		public const int ERR_HANDLE_BUSY = -103;
		public const int ERR_CANT_CONNECT = -104;
		public const int ERR_BAD_KEY = -105;
		public const int ERR_BAD_ARGS = -106;
		public const int ERR_CANT_ACCESS = -107;
		public const int ERR_OBJ_EXISTS = -108;
		public const int ERR_OBJ_NOT_FOUND = -109;
		public const int ERR_NOT_READING = -110;
		public const int ERR_APPNAME_INUSE = -111;
		public const int ERR_OBJ_LOCKED = -112;
		public const int ERR_LOW_MEM = -114;
		public const int ERR_OP_FAILED = -115;
		public const int ERR_NOT_LICENSED = -116;
		public const int ERR_NOT_READY = -117;
		public const int ERR_TIMEOUT = -118;
		public const int ERR_OBJ_READING = -119;
		public const int ERR_VER_MISMATCH = -120;
		public const int ERR_BAD_PROPERTIES = -121;
		public const int ERR_AUTH_NOT_NEEDED = -122;
		public const int ERR_MULTI_LOGIN = -123;
		public const int ERR_NOT_AUTHORIZED = -124;
		public const int ERR_CANT_ACCESS_REM = -125;
		public const int ERR_NO_ACTIVE_REM = -126;
		public const int ERR_LCL_NAME_NOT_SET = -127;
		public const int ERR_PROXY_FOUND = -128;
		public const int ERR_NOT_IMPLEMENTED = -129;
		public const int ERR_OP_CANCELLED = -130;
		public const int ERR_OP_NOT_BUSY = -131;

		public const int TIMEOUT_GRAN_MASK = unchecked((int)(0xF0000000));
		/*     bits [28..31] are for granularity */
		public const int TIMEOUT_GRAN_MINUTES = 0x00000000;
		public const int TIMEOUT_GRAN_SECONDS = 0x1;
		public const int TIMEOUT_SLIDING = 0x0;
		public const int TIMEOUT_ABSOLUTE = 0x1;
		public const int TIMEOUT_ABS_ON_READ = 0x2;

		public const int EVT_TIMEOUT = 1;
		public const int EVT_LOW_MEM = 2;
		public const int EVT_DEPEND = 3;
		public const int EVT_LOAD = 4;
		public const int EVT_STORE = 5;
		public const int EVT_ERASE = 6;
		public const int EVT_STOP_IG = 7;
		public const int EVT_SIG_IG = 8;
		public const int EVT_SIG_IG_META = 9;
		public const int INV_REQ_EVAL = 0;
		public const int INV_REQ_MERGE = 1;
		public const int INV_REQ_EVAL_ONE_KEY = 2;
		public const int EVTRET_SAVE = 1;
		public const int EVTRET_REMOVE = 2;
		public const int EVTRET_NOT_HANDLED = -1;
		public const int INVRET_STARTED = 3;
		public const int INVRET_NO_HANDLER = -2;
		public const int INVRET_ERR_NOKEYS = -3;
		public const int INVRET_ERR_NOT_HANDLED = -4;

		public const uint NULL_HANDLE = 0xffffffff;
		public const int INDEX_IS_VALID = 0x0001;
		public const int OBJKEY_CODE = 0xA5A1;
		public const int DEF_U8KEYLEN = 16;
		public const int DEF_U32KEYLEN = 4;
		public const int DEF_U64KEYLEN = 2;
		public const int DEF_VALUELEN = 32;
		public const int DEF_U32VALUELEN = 8;
		public const int DEF_U64VALUELEN = 4;
		public const int DEF_MAX_INDEX = 8;
		public const int MAX_PARENTS = 2;
		public const int MAX_INLINE_PARAMS_LEN = 65536;

		public const int INDEX_OP_QUERY = 1;
		public const int INDEX_OP_INVOKE = 2;
		public const int INDEX_OP_INVOKE_ONE_KEY = 3;
		public const int INDEX_OP_COUNT = 4;
		public const int INDEX_OP_MAX = 4;
		public const int INDEX_OP_PCS_STOP = -1;
		public const int INDEX_OP_NEW_MAST = -2;
		public const int INDEX_OP_REF_APPDSC = -3;
		public const int QUERY_INDEX_MATCH_ANY = 0x0000;
		public const int QUERY_INDEX_MATCH_ALL = 0x0001;
		public const int QUERY_USE_QUERY_SPEC = 0x0002;
		public const int PARAMS_KEY_IS_KEY = 0x00;
		public const int PARAMS_KEY_IS_IMMEDIATE = 0x01;
		public const int PARAMS_KEY_IS_POINTER = 0x02;
		public const int _SOSSINDEX_IS_VALID = 0x0001;

		public const uint PUT_UPDATE_NONE = 0x0000;
		public const uint PUT_OBJ_MUST_NOT_EXIST = 0x0001;
		public const uint PUT_OBJ_MUST_EXIST = 0x0002;
		public const uint PUT_LOCK_ON_CREATE = 0x0004;
		public const uint PUT_UPDATE_LOCKED_OBJ = 0x0008;
		public const uint PUT_UNLOCK_ON_UPDATE = 0x0010;
		public const uint PUT_UPDATE_IF_SAME_VER = 0x0020;
		public const uint PUT_USE_EXT_DATA = 0x0040;
		public const uint PUT_USE_NO_REPLICAS = 0x0080;
		public const uint PUT_ALLOC_ON_HEAP = 0x0100;
		public const uint PUT_UPDATE_ABS_TOUT = 0x0200;
		public const uint READ_AND_LOCK = 0x0001;
		public const uint READ_IS_RT_POLL = 0x0002;
		public const uint READ_REPL_REQ_METADATA = 0x0004;
		public const uint READ_REPL_REQ_TAKEOVER = 0x0008;
		public const uint READ_REM_ONLY = 0x0010;
		public const int READ_FORCE_RT = 0x0020;
		public const int READ_PART_KEYS = 0x0040;
		public const int READ_RETURN_MMFILE = 0x0080;
		public const int READ_USE_MMFILE = 0x0100;

		public const uint DATA_MAY_BE_STALE = 0x0001;
		public const int DATA_IS_MMF_KEY = 0x0002;
		public const int READ_MAP_IS_STALE = 0x0004;
		public const int REMOVE_NONE = 0x0000;
		public const int REMOVE_IF_SAME_VER = 0x0002;
		public const int COH_NOAUTOREF = 0x0000;
		public const int COH_POLL = 0x0001;
		public const int COH_NOTIFY = 0x0002;
		public const int COH_MAX = 0x0002;
		public const int COH_LCL_ONLY = 0x0003;
		public const int BACKSTORE_NONE = 0x0000;
		public const int BACKSTORE_REFRESH_AHEAD = 0x0001;
		public const int BACKSTORE_WRITE_BEHIND = 0x0002;

		public const uint PUT_OBJ_CREATED = 0x0001;
		public const uint PUT_OBJ_UPDATED = 0x0002;
		public const int EXTDATA_NULL = 0x0000;
		public const int EXTDATA_KEYSTRING = 0x0001;
		public const int EXTDATA_PROPERTIES = 0x0002;
		public const int REQ_NONE = 0x0000;
		public const int REQ_QUERY_FILTER = 0x0001;
		public const int REQ_SMI_EVENT = 0x0002;
	}

	/*-------------------------------------------------------*/
	/*    Object Keys                                        */
	/*-------------------------------------------------------*/

	public class SOSSKEY {

		//FLAG BITS	(byte 1) 
		public const int FLAG_IS_SESSION = 0x01;
		/*	key pertains to a current session */
		public const int FLAG_USE_EXT_ID = 0x02;
		/*	key->tk_appId holds key space ID	*/
		public const int FLAG_DEACT_DEP = 0x04;
		/*	set by an application which has no longer	*/
		/*	any any need to access this deployment       	*/
		public const int FLAG_TYPEI_VALID = 0x08;
		/*	the type indicator is valid		        */
		public const int FLAG_HAS_KEYSTRING = 0x10;
		/*	object has an embedded Keystring	*/
		public const int FLAG_SELECT_PART = 0x20;
		/*	object is in a dynamic partition */
		public const int FLAG_IS_CHUNK = 0x40;
		/*	object is a chunk of a jumbo object...*/
		public const int FLAG_TYPED_KEY = 0x80;
		/*	Key is 16 byte GUID with embedded type/metadata bits	*/

	}

	/*-------------------------------------------------------*/
	/*   System dependent definitions	                     */
	/*-------------------------------------------------------*/

	public class SYS {
		/*  **********  user tracing constants  **************  */
		public const int TRACE_MAXPATHLEN = 80;	/* maximum length of path string	*/
		public const int TRACE_SUFFIX_LEN = 5;	/* number of chars for unique suffix	*/
		public const int TRACE_DEF_MAXFLEN = 52428800;	/* default malloc size	50mb		*/
		public const int TRACE_MAXLOGMSG = 4096;	/* maximum bytes in one log message	*/
	}

}
namespace Sydavan.Client
{
	public class PinnedBuffer : IDisposable
	{

		private unsafe void* _bufPtr;
		private uint _bufLength;
		private Byte[] _bytes;
		unsafe void* bufferHandle;
		private void __CleanupStackAlloc() {
			Free();
		}

		public unsafe PinnedBuffer(byte[] bytes) {
			System.Runtime.InteropServices.GCHandle h = 
          System.Runtime.InteropServices.GCHandle.Alloc(bytes, 
            System.Runtime.InteropServices.GCHandleType.Pinned);
			bufferHandle = System.Runtime.InteropServices.GCHandle.ToIntPtr(h).ToPointer();
			IntPtr p = h.AddrOfPinnedObject();
			_bufPtr = p.ToPointer();
			_bufLength = bytes == null ? 0 : (uint)bytes.Length;
			_bytes = bytes;
		}

		private void __Cleanup() {
			Free();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		///   <para> Frees the pinned memory.</para> 
		/// </summary>
		public unsafe void Free() {
			void* h = bufferHandle;
			bufferHandle = null;
			if (h != null) {
				System.Runtime.InteropServices.GCHandle hh = 
          System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(h));
				hh.Free();
				unchecked {
					_bufPtr = null;
					_bufLength = (uint)0;
				}
			}
		}

		/// <summary>Gets the address of the pinned buffer in native memory.</summary>
		public unsafe IntPtr GetPinnedAddress() {
			if (bufferHandle == null) {
				throw new ObjectDisposedException("PinnedBuffer");
			}
			else {
				return new IntPtr(_bufPtr);
			}
		}

		/// <summary>
		///   <para>Gets the length of the buffer.</para> 
		/// </summary>
		/// <returns>
		///A <see cref="System.UInt32"/> that represents the bufferLength.
		/// </returns>
		public uint GetLength() {
			return _bufLength;
		}

		/// <summary>
		///   <para>Gets the array of bytes representing the buffer.</para> 
		/// </summary>
		/// <returns>
		///A <see cref="System.Byte"/> that represents the bytes.
		/// </returns>
		public Byte[] GetBytes() {
			return _bytes;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing) {
			if (disposing) {
				Free();
				GC.SuppressFinalize(this);
			}
			else {
				Free();
			}
		}

		/// <summary>
		///   <para>Releases the memory managed by the PinnedBuffer.</para> 
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}

}
namespace Sydavan.Client {
	public partial class NativeDecimalBase : IDisposeTracker, IDisposable {

		private uint _allocatedSize;
		private bool _ownsNativeStruct;
		unsafe private DECIMAL_VALUE* _nativeStruct;
		private IDisposeTracker _host;
		private void __CleanupStackAlloc() {
			FreeNativeStruct();
		}

		unsafe private void FreeNativeStruct() {
			if (this._ownsNativeStruct) {
				DECIMAL_VALUE* pStruct = this._nativeStruct;
				if (pStruct != null) {
					Module1.delete(pStruct, (uint)16);
					System.GC.RemoveMemoryPressure(this._allocatedSize);
					this._allocatedSize = (uint)0;
				}
			}
			this._nativeStruct = null;
		}

		/*
		   Gets the pointer to the native structure.
		   Accessibility: protected
		*/
		protected unsafe DECIMAL_VALUE* NativeStruct {
			get {
				DECIMAL_VALUE* nativeStruct;
				DECIMAL_VALUE* pStruct = _nativeStruct;
				if (pStruct == null) {
					throw new ObjectDisposedException(typeof(DecimalValue).Name);
				}
				IDisposeTracker host = this._host;
				if ((host != null) && host.IsDisposed) {
					throw new ObjectDisposedException(typeof(DecimalValue).Name, "Host struct has been disposed");
				}
				nativeStruct = _nativeStruct;
				return nativeStruct;
			}
		}

		/*
		   Accesses whether or not the pointer should be deleted.
		   Accessibility: protected
		*/
		protected bool OwnsNativeStruct {
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				bool ownsNativeStruct;
				var _this = this;
				ownsNativeStruct = _this._ownsNativeStruct;
				return ownsNativeStruct;
			}
		}

		/*
		   Gets a value indicating whether the native struct pointer has been deleted.
		   Accessibility: protected
		*/
		unsafe protected bool IsDisposed {
			get {
				return this._nativeStruct == null;
			}
		}

		bool IDisposeTracker.IsDisposed {
			get {
				return IsDisposed;
			}
		}

		/*
		   Gets the size of the native struct.
		   Accessibility: protected
		*/
		protected static int GetNativeStructSize() {
			int nativeStructSize;
			nativeStructSize = 16;
			return nativeStructSize;
		}

		/*
		   Wraps an existing native structure owned by a host.
		   Accessibility: internal
		*/
		unsafe internal NativeDecimalBase(IDisposeTracker host, DECIMAL_VALUE* existingValue) {
			this._nativeStruct = existingValue;
			this._ownsNativeStruct = false;
			this._allocatedSize = 0;
			this._host = host;
		}

		/*
		   Gets the native structure pointer of a wrapper, or null.
		   Accessibility: internal
		*/
		unsafe internal static DECIMAL_VALUE* op_Implicit(NativeDecimalBase p) {
			DECIMAL_VALUE* returnValue;
			if (object.Equals(p, null)) {
				return null;
			}
			returnValue = p._nativeStruct;
			return returnValue;
		}

		/// <overloads>
		///   <para>Releases the memory managed by the DecimalValue.</para> 
		/// </overloads>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing) {
			FreeNativeStruct();
		}

		/// <summary>
		///   <para>Releases the memory managed by the DecimalValue.</para> 
		///   <para> Dispose() method to allow deterministic destruction of unmanaged resource.</para> 
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace Sydavan.Client {
	public class DecimalValue : Sydavan.Client.NativeDecimalBase {

		private void Init() {
		}

		public DecimalValue(byte[] copyFrom)
			: base(copyFrom) {
		}

		/*
		   Class DecimalValue : Copy Constructor
		*/
		public DecimalValue(DecimalValue copyFrom)
			: base(copyFrom) {
		}

		/*
		   Class DecimalValue : Default constructor
		*/
		public DecimalValue() {
		}

		/*
		   Class DecimalValue : Wraps an existing native structure owned by a host.
		*/
		unsafe internal DecimalValue(IDisposeTracker host, DECIMAL_VALUE* existingValue)
			: base(host, existingValue) {
		}

		/*
		   Class DecimalValue : Static: readonly property: NativeSize
		   Accessibility: public
		*/
		public static int NativeSize {
			get {
				return 16;
			}
		}

		/*
		   Class DecimalValue : Creates an array of this object type.
		   Accessibility: public
		*/
		public static IArrayAccessor<DecimalValue> CreateArray(int count) {
			var returnValue = new DecimalValueArray(count);
			return returnValue;
		}

		/*
		   Class DecimalValue : C# property: Sign
		   Signature: Gets or sets Int16 short
		   Accessibility: public
		*/
		unsafe public short Sign {
			get {
				return *(short*)this.NativeStruct;
			}
			set {
				*(short*)this.NativeStruct = value;
			}
		}

		/*
		   Class DecimalValue : C# property: exponent
		   Signature: Gets or sets Int16 short
		   Accessibility: public
		*/
		unsafe public short exponent {
			get {
				return *(short*)((IntPtr)this.NativeStruct + 2);
			}
			set {
				*(short*)((IntPtr)this.NativeStruct + 2) = value;
			}
		}

		/*
		   Class DecimalValue : C# property: High
		   Signature: Gets or sets UInt32 uint
		   Accessibility: public
		*/
		unsafe public uint High {
			get {
				return (uint)(*(int*)((IntPtr)this.NativeStruct + 4));
			}
			set {
				*(int*)((IntPtr)this.NativeStruct + 4) = (int)value;
			}
		}

		/*
		   Class DecimalValue : C# property: Mid
		   Signature: Gets or sets UInt32 uint
		   Accessibility: public
		*/
		unsafe public uint Mid {
			get {
				return (uint)(*(int*)((IntPtr)this.NativeStruct + 8));
			}
			set {
				*(int*)((IntPtr)this.NativeStruct + 8) = (int)value;
			}
		}

		/*
		   Class DecimalValue : C# property: Low
		   Signature: Gets or sets UInt32 uint
		   Accessibility: public
		*/
		unsafe public uint Low {
			get {
				return (uint)(*(int*)((IntPtr)this.NativeStruct + 12));
			}
			set {
				*(int*)((IntPtr)this.NativeStruct + 12) = (int)value;
			}
		}
	}
}

namespace Sydavan.Client {
	using System;
	using System.Runtime.ExceptionServices;

	public partial class DecimalValueArray : IArrayAccessor<DecimalValue>, IDisposeTracker {

		/*
		   Container for contiguous array of struct DECIMAL_VALUE.
		*/
		private bool _isOwned;
		private int _length;
		unsafe private DECIMAL_VALUE* _array;
		private DecimalValue[] _wrappers;
		private void __CleanupStackAlloc() {
			FreeArray();
			GC.SuppressFinalize(this);
		}

		unsafe private void FreeArray() {

			if (this._isOwned) {
				DECIMAL_VALUE* pArray = this._array;
				if (pArray != null) {
					Module1.apf(pArray);
				}
			}
			this._array = null;
		}

		/*
		   Gets a value indicating whether the native array pointer has been deleted.
		   Accessibility: protected
		*/
		unsafe protected bool IsDisposed {
			get {
				return this._array == null;
			}
		}

		bool IDisposeTracker.IsDisposed {
			get {
				return IsDisposed;
			}
		}

		/*
		   C# property: Item

		   Parameter Name = index
		   Parameter Type = System::Int32
		   Signature: Gets DecimalValue
		   Accessibility: public
		*/
		unsafe public virtual DecimalValue this[int index] {
			get {
				DECIMAL_VALUE* pArray = _array;
				if (pArray == null) {
					throw new System.ObjectDisposedException("ArrayOfStruct");
				}
				if ((((index >= 0) && (index < this._length)))) {
					DecimalValue wrapper = this._wrappers[index];
					if (object.Equals(wrapper, null)) {
						wrapper = new DecimalValue(this, this._array + index);
						this._wrappers[index] = wrapper;
					}
					return wrapper;
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}

		/*
		   C# property: AsBytes
		   Signature: Gets or sets Byte[] byte[]
		   Accessibility: public
		*/
		public virtual byte[] AsBytes {
			get;
			set;
		}

		/*
		   C# property: Length
		   Signature: Gets Int32 int
		   Accessibility: public
		*/
		public virtual int Length {
			get {
				return this._length;
			}
		}

		/// <overloads>
		///   <para>Releases the memory managed by the DecimalValueArray.</para> 
		/// </overloads>
		[ HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				FreeArray();
				GC.SuppressFinalize(this);
			}
			else {
				FreeArray();
			}
		}

		/// <summary>
		///   <para>Releases the memory managed by the DecimalValueArray.</para> 
		///   <para> Dispose() method to allow deterministic destruction of unmanaged resource.</para> 
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace Sydavan.Client {

	public partial class NativeBlobBase : IDisposeTracker, IDisposable {

		private uint _allocatedSize;
		private bool _ownsNativeStruct;
		unsafe private BLOB_VALUE_UNION* _nativeStruct;
		private IDisposeTracker _host;
		private void __CleanupStackAlloc() {
			FreeNativeStruct();
		}

		unsafe private void FreeNativeStruct() {
			if (this._ownsNativeStruct) {
				BLOB_VALUE_UNION* pStruct = this._nativeStruct;
				if (pStruct != null) {
					Module1.delete(pStruct, (uint)16);
					System.GC.RemoveMemoryPressure(this._allocatedSize);
					this._allocatedSize = (uint)0;
				}
			}
			this._nativeStruct = null;
		}

		/*
		   Gets the pointer to the native structure.
		   Accessibility: protected
		*/
		protected unsafe BLOB_VALUE_UNION* NativeStruct {
			get {
				BLOB_VALUE_UNION* nativeStruct;
				BLOB_VALUE_UNION* pStruct = _nativeStruct;
				if (pStruct == null) {
					throw new ObjectDisposedException(typeof(BlobValueUnion).Name);
				}
				IDisposeTracker host = this._host;
				if ((host != null) && host.IsDisposed) {
					throw new ObjectDisposedException(typeof(BlobValueUnion).Name, "Host struct has been disposed");
				}
				nativeStruct = _nativeStruct;
				return nativeStruct;
			}
		}

		/*
		   Accesses whether or not the pointer should be deleted.
		   Accessibility: protected
		*/
		protected bool OwnsNativeStruct {
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				bool ownsNativeStruct;
				var _this = this;
				ownsNativeStruct = _this._ownsNativeStruct;
				return ownsNativeStruct;
			}
		}

		/*
		   Gets a value indicating whether the native struct pointer has been deleted.
		   Accessibility: protected
		*/
		unsafe protected bool IsDisposed {
			get {
				return this._nativeStruct == null;
			}
		}

		bool IDisposeTracker.IsDisposed {
			get {
				return IsDisposed;
			}
		}

		/*
		   Gets the size of the native struct.
		   Accessibility: protected
		*/
		protected static int GetNativeStructSize() {
			int nativeStructSize;
			nativeStructSize = 16;
			return nativeStructSize;
		}

		/*
		   Wraps an existing native structure owned by a host.
		   Accessibility: internal
		*/
		unsafe internal NativeBlobBase(IDisposeTracker host, BLOB_VALUE_UNION* existingValue) {
			this._nativeStruct = existingValue;
			this._ownsNativeStruct = false;
			this._allocatedSize = 0;
			this._host = host;
		}

		/*
		   Gets the native structure pointer of a wrapper, or null.
		   Accessibility: internal
		*/
		unsafe internal static BLOB_VALUE_UNION* op_Implicit(NativeBlobBase p) {
			BLOB_VALUE_UNION* returnValue;
			if (object.Equals(p, null)) {
				return null;
			}
			returnValue = p._nativeStruct;
			return returnValue;
		}

		/// <overloads>
		///   <para>Releases the memory managed by the BlobValueUnion.</para> 
		/// </overloads>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing) {
			FreeNativeStruct();
		}

		/// <summary>
		///   <para>Releases the memory managed by the BlobValueUnion.</para> 
		///   <para> Dispose() method to allow deterministic destruction of unmanaged resource.</para> 
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

}
namespace Sydavan.Client {
	public partial class BlobValueUnion : Sydavan.Client.NativeBlobBase {

		private DecimalValue _decimal_value;
		private void Init() {
			_decimal_value = null;
		}

		/*
		   Class BlobValueUnion : Copy Constructor from a byte array
		*/
		public BlobValueUnion(byte[] copyFrom)
			: base(copyFrom) {
			bool success = false;
			try {
				_decimal_value = null;
				success = true;
			}
			finally {
				if (!success) {
					Dispose(true);
				}
			}
		}

		/*
		   Class BlobValueUnion : Copy Constructor
		*/
		public BlobValueUnion(BlobValueUnion copyFrom)
			: base(copyFrom) {
			bool success = false;
			try {
				_decimal_value = null;
				success = true;
			}
			finally {
				if (!success) {
					Dispose(true);
				}
			}
		}

		/*
		   Class BlobValueUnion : Default constructor
		*/
		public BlobValueUnion() {
			bool success = false;
			try {
				_decimal_value = null;
				success = true;
			}
			finally {
				if (!success) {
					Dispose(true);
				}
			}
		}

		/*
		   Class BlobValueUnion : Wraps an existing native union owned by a host.
		*/
		unsafe internal BlobValueUnion(IDisposeTracker host, BLOB_VALUE_UNION* existingValue)
			: base(host, existingValue) {
			bool success = false;
			try {
				_decimal_value = null;
				success = true;
			}
			finally {
				if (!success) {
					Dispose(true);
				}
			}
		}

		/*
		   Class BlobValueUnion : Static: readonly property: NativeSize
		   Accessibility: public
		*/
		public static int NativeSize {
			get {
				return 16;
			}
		}

		/*
		   Class BlobValueUnion : Creates an array of this object type.
		   Accessibility: public
		*/
		public static IArrayAccessor<BlobValueUnion> CreateArray(int count) {
			var returnValue = new BlobValueArray(count);
			return returnValue;
		}

		/*
		   Class BlobValueUnion : C# property: boolean_value
		   Signature: Gets or sets Boolean bool
		   Accessibility: public
		*/
		unsafe public bool boolean_value {
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				bool returnValue;
				returnValue = *(byte*)this.NativeStruct != 0;
				return returnValue;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set {
				*(bool*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: char_value
		   Signature: Gets or sets UInt16 ushort
		   Accessibility: public
		*/
		unsafe public ushort char_value {
			get {
				return *(ushort*)this.NativeStruct;
			}
			set {
				*(ushort*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: sbyte_value
		   Signature: Gets or sets SByte sbyte
		   Accessibility: public
		*/
		unsafe public sbyte sbyte_value {
			get {
				return *(sbyte*)this.NativeStruct;
			}
			set {
				*(sbyte*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: byte_value
		   Signature: Gets or sets Byte byte
		   Accessibility: public
		*/
		unsafe public byte byte_value {
			get {
				return *(byte*)this.NativeStruct;
			}
			set {
				*(byte*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: int16_value
		   Signature: Gets or sets Int16 short
		   Accessibility: public
		*/
		unsafe public short int16_value {
			get {
				return *(short*)this.NativeStruct;
			}
			set {
				*(short*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: uint16_value
		   Signature: Gets or sets UInt16 ushort
		   Accessibility: public
		*/
		unsafe public ushort uint16_value {
			get {
				return *(ushort*)this.NativeStruct;
			}
			set {
				*(ushort*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: int32_value
		   Signature: Gets or sets Int32 int
		   Accessibility: public
		*/
		unsafe public int int32_value {
			get {
				return *(int*)this.NativeStruct;
			}
			set {
				*(int*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: uint32_value
		   Signature: Gets or sets UInt32 uint
		   Accessibility: public
		*/
		unsafe public uint uint32_value {
			get {
				return (uint)(*(int*)this.NativeStruct);
			}
			set {
				*(int*)this.NativeStruct = (int)value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: int64_value
		   Signature: Gets or sets Int64 long
		   Accessibility: public
		*/
		unsafe public long int64_value {
			get {
				return *(long*)this.NativeStruct;
			}
			set {
				*(long*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: uint64_value
		   Signature: Gets or sets UInt64 ulong
		   Accessibility: public
		*/
		unsafe public ulong uint64_value {
			get {
				return (ulong)(*(long*)this.NativeStruct);
			}
			set {
				*(long*)this.NativeStruct = (long)value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: single_value
		   Signature: Gets or sets Single float
		   Accessibility: public
		*/
		unsafe public float single_value {
			get {
				return *(float*)this.NativeStruct;
			}
			set {
				*(float*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: double_value
		   Signature: Gets or sets Double double
		   Accessibility: public
		*/
		unsafe public double double_value {
			get {
				return *(double*)this.NativeStruct;
			}
			set {
				*(double*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: decimal_value
		   Signature: Gets DecimalValue
		   Accessibility: public
		*/
		unsafe public DecimalValue decimal_value {
			get {
				if (NativeDecimalBase.op_Implicit(_decimal_value) == null) {
					_decimal_value = new DecimalValue(this, (DECIMAL_VALUE*)this.NativeStruct);
				}
				return _decimal_value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: datetime_value
		   Signature: Gets or sets Int64 long
		   Accessibility: public
		*/
		unsafe public long datetime_value {
			get {
				return *(long*)this.NativeStruct;
			}
			set {
				*(long*)this.NativeStruct = value;
			}
		}

		/*
		   Class BlobValueUnion : C# property: guid_value
		   Signature: Gets IArrayAccessor<UInt64>
		   Accessibility: public
		*/
		unsafe public IArrayAccessor<ulong> guid_value {
			get {
				return new UInt64Array(this, (ulong*)this.NativeStruct, 2);
			}
		}

		/*
		   Class BlobValueUnion : C# property: string_value
		   Signature: Gets or sets String string
		   Accessibility: public
		*/
		unsafe public string string_value {
			get {

				var p = new IntPtr(this.NativeStruct);
				return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);
			}
			set {
				var h = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
				Module1.strncpy_s(((System.SByte*)this.NativeStruct), 16, ((System.SByte*)h.ToPointer()), unchecked((uint)-1));
				System.Runtime.InteropServices.Marshal.FreeHGlobal(h);
			}
		}

		/*
		   Class BlobValueUnion : C# property: utf8_value
		   Signature: Gets IArrayAccessor<Byte>
		   Accessibility: public
		*/
		unsafe public IArrayAccessor<byte> utf8_value {
			get {
				return new ByteArrayView(this, (byte*)(this.NativeStruct), 16);
			}
		}

		/*
		   Class BlobValueUnion : C# property: bytes_value
		   Signature: Gets IArrayAccessor<Byte>
		   Accessibility: public
		*/
		unsafe public IArrayAccessor<byte> bytes_value {
			get {
				return new ByteArrayView(this, (byte*)(this.NativeStruct), 16);
			}
		}
	}
}

namespace Sydavan.Client {
	using System;
	using System.Runtime.ExceptionServices;

	public partial class BlobValueArray : IArrayAccessor<BlobValueUnion>, IDisposeTracker {

		/*
		   Container for contiguous array of union BLOB_VALUE_UNION.
		*/
		private bool _isOwned;
		private int _length;
		unsafe private BLOB_VALUE_UNION* _array;
		private BlobValueUnion[] _wrappers;
		private void __CleanupStackAlloc() {
			FreeArray();
			GC.SuppressFinalize(this);
		}

		unsafe private void FreeArray() {

			if (this._isOwned) {
				BLOB_VALUE_UNION* pArray = this._array;
				if (pArray != null) {
					Module1.apf(pArray);
				}
			}
			this._array = null;
		}

		/*
		   Gets a value indicating whether the native array pointer has been deleted.
		   Accessibility: protected
		*/
		unsafe protected bool IsDisposed {
			get {
				return this._array == null;
			}
		}

		bool IDisposeTracker.IsDisposed {
			get {
				return IsDisposed;
			}
		}

		/*
		   C# property: Item

		   Parameter Name = index
		   Parameter Type = System::Int32
		   Signature: Gets BlobValueUnion
		   Accessibility: public
		*/
		unsafe public virtual BlobValueUnion this[int index] {
			get {
				BLOB_VALUE_UNION* pArray = _array;
				if (pArray == null) {
					throw new System.ObjectDisposedException("ArrayOfStruct");
				}
				if ((((index >= 0) && (index < this._length)))) {
					BlobValueUnion wrapper = this._wrappers[index];
					if (object.Equals(wrapper, null)) {
						wrapper = new BlobValueUnion(this, this._array + index);
						this._wrappers[index] = wrapper;
					}
					return wrapper;
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}

		/*
		   C# property: AsBytes
		   Signature: Gets or sets Byte[] byte[]
		   Accessibility: public
		*/
		public virtual byte[] AsBytes {
			get;
			set;
		}

		/*
		   C# property: Length
		   Signature: Gets Int32 int
		   Accessibility: public
		*/
		public virtual int Length {
			get {
				return this._length;
			}
		}

		/// <overloads>
		///   <para>Releases the memory managed by the BlobValueArray.</para> 
		/// </overloads>
		[ HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				FreeArray();
				GC.SuppressFinalize(this);
			}
			else {
				FreeArray();
			}
		}

		/// <summary>
		///   <para>Releases the memory managed by the BlobValueArray.</para> 
		///   <para> Dispose() method to allow deterministic destruction of unmanaged resource.</para> 
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

namespace Sydavan.Client {
	using System;

	public class UInt64Array : IArrayAccessor<ulong> {

		private IDisposeTracker _host;
		private int _length;
		unsafe private ulong* _array;
		unsafe internal UInt64Array(IDisposeTracker host, ulong* a, int length) {
			if (host == null) {
				throw new ArgumentNullException("host");
			}
			if (a == null) {
				throw new ArgumentNullException("array");
			}
			_host = host;
			_array = a;
			_length = length;
		}

		/*
		   Class UInt64Array : C# property: Item

		   Parameter Name = index
		   Parameter Type = System::Int32
		   Signature: Gets or sets UInt64 ulong
		   Accessibility: public
		*/
		unsafe public virtual ulong this[int index] {
			get {
				if (_host.IsDisposed) {
					throw new System.ObjectDisposedException(_host.GetType().FullName);
				}
				if ((((index >= 0) && (index < _length)))) {
					return (ulong)(*(long*)(_array + index));
				}
				throw new ArgumentOutOfRangeException();
			}
			set {
				if (_host.IsDisposed) {
					throw new System.ObjectDisposedException(_host.GetType().FullName);
				}
				if ((((index >= 0) && (index < _length)))) {
					*(long*)(_array + index) = (long)value;
				}
				else {
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		/*
		   Class UInt64Array : C# property: Length
		   Signature: Gets Int32 int
		   Accessibility: public
		*/
		public virtual int Length {
			get {
				return _length;
			}
		}

	}
}

/*
 * Wraps a 96-byte SYDAVAN_INVOKE_RESULT with four 4-byte counters and reserved words at 0 to 15,
 * followed by two 40-byte SydavanObjKey structs at 16 and 56. The key accessors create their
 * wrappers lazily and keep them in fields, so repeated reads return the same objects. Every
 * constructor starts those fields as null after the base has set up the native struct.
 */
using System;

namespace Sydavan.Client
{
	public class SydavanInvokeResult : SydavanInvokeResultBase
	{
		private void Init()
		{
			this._results_key = null;
			this._exceptions_key = null;
		}

		public SydavanInvokeResult(byte[] copyFrom) : base(copyFrom)
		{
			// flag becomes true only after both fields are set. If anything before that throws,
			// the finally disposes the base, so any native memory it holds is released before the
			// exception leaves the constructor.
			bool flag = false;
			try
			{
				this._results_key = null;
				this._exceptions_key = null;
				flag = true;
			}
			finally
			{
				bool flag2 = !flag;
				if (flag2)
				{
					base.Dispose(true);
				}
			}
		}

		public SydavanInvokeResult(SydavanInvokeResult copyFrom) : base(copyFrom)
		{
			// Same guard as the byte-array constructor.
			bool flag = false;
			try
			{
				this._results_key = null;
				this._exceptions_key = null;
				flag = true;
			}
			finally
			{
				bool flag2 = !flag;
				if (flag2)
				{
					base.Dispose(true);
				}
			}
		}

		public SydavanInvokeResult()
		{
			bool flag = false;
			try
			{
				this._results_key = null;
				this._exceptions_key = null;
				flag = true;
			}
			finally
			{
				bool flag2 = !flag;
				if (flag2)
				{
					base.Dispose(true);
				}
			}
		}

		internal unsafe SydavanInvokeResult(IDisposeTracker host, SYDAVAN_INVOKE_RESULT* existingValue) : base(host, existingValue)
		{
			// The base only borrows existingValue here, so the cleanup path just forgets the
			// pointer.
			bool flag = false;
			try
			{
				this._results_key = null;
				this._exceptions_key = null;
				flag = true;
			}
			finally
			{
				bool flag2 = !flag;
				if (flag2)
				{
					base.Dispose(true);
				}
			}
		}

		public static int NativeSize
		{
			get
			{
				return 96;
			}
		}

		public static IArrayAccessor<SydavanInvokeResult> CreateArray(int count)
		{
			return new SydavanInvokeResultArray(count);
		}

		public unsafe uint reserved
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

		/// <summary>
		/// Counters are stored as ints and cast back, so the bit pattern is kept and values above
		/// int.MaxValue round-trip.
		/// </summary>
		public unsafe uint num_successful
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 4));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 4) = (int)value;
			}
		}

		public unsafe uint num_failed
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

		public unsafe uint reserved1
		{
			get
			{
				return (uint)(*(int*)((IntPtr)base.NativeStruct + 12));
			}
			set
			{
				*(int*)((IntPtr)base.NativeStruct + 12) = (int)value;
			}
		}

		public unsafe SydavanObjKey results_key
		{
			get
			{
				// The cached key is reused unless ObjKeyStructBase.op_Implicit gives null for it.
				// Otherwise a new key is built over offset 16, with this result as host.
				bool flag = ObjKeyStructBase.op_Implicit((ObjKeyStructBase)this._results_key) == null;
				if (flag)
				{
					this._results_key = new SydavanObjKey(this, (SYDAVAN_OBJKEY*)((IntPtr)base.NativeStruct + 16));
				}
				return this._results_key;
			}
		}

		public unsafe SydavanObjKey exceptions_key
		{
			get
			{
				bool flag = ObjKeyStructBase.op_Implicit((ObjKeyStructBase)this._exceptions_key) == null;
				if (flag)
				{
					// The second key starts 40 bytes after the first (56 = 16 + 40) and ends at
					// 96, the struct size.
					this._exceptions_key = new SydavanObjKey(this, (SYDAVAN_OBJKEY*)((IntPtr)base.NativeStruct + 56));
				}
				return this._exceptions_key;
			}
		}

		/// <summary>
		/// Filled by the key accessors and null until first read.
		/// </summary>
		private SydavanObjKey _results_key;

		private SydavanObjKey _exceptions_key;
	}
}

/*
 * Exposes a native block of SOSSLIB_OBJ_PARAMS_EXT structs as an indexable list of
 * SosslibObjParamsExt wrappers, and releases the block on disposal when it owns it. Wrappers
 * borrow their memory with this array as host, so they refuse access once _array is cleared.
 * Wrappers are created on first access and cached per index.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	public partial class SosslibObjParamsExtArray : IArrayAccessor<SosslibObjParamsExt>, IDisposeTracker
	{
		public virtual byte[] AsBytes { get; set; }

		private unsafe void ReleaseArray()
		{
			// Only an owned block is passed to Module1.apf. The pointer is then nulled either way,
			// which marks the array disposed and makes repeat calls harmless.
			bool flag = this._array != null && this._isOwned;
			if (flag)
			{
				SOSSLIB_OBJ_PARAMS_EXT* ptr = this._array;
				bool flag2 = ptr != null;
				if (flag2)
				{
					Module1.apf(ptr);
				}
			}
			this._array = null;
		}

		protected unsafe bool IsDisposed
		{
			get
			{
				return this._array == null;
			}
		}

		bool IDisposeTracker.IsDisposed
		{
			get
			{
				return this.IsDisposed;
			}
		}

		/// <summary>
		/// Both paths release the block, and only the explicit path also suppresses finalization.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool A_0)
		{
			if (A_0)
			{
				this.ReleaseArray();
				GC.SuppressFinalize(this);
			}
			else
			{
				this.ReleaseArray();
			}
		}

		public virtual unsafe SosslibObjParamsExt this[int index]
		{
			get
			{
				// Disposal is checked before the index, so a disposed array throws
				// ObjectDisposedException even for an out-of-range index.
				bool flag = this._array == null;
				if (flag)
				{
					throw new ObjectDisposedException("ArrayOfStruct");
				}
				bool flag2 = index >= 0 && index < this._length;
				if (flag2)
				{
					SosslibObjParamsExt sosslibObjParamsExt = this._wrappers[index];
					bool flag3 = sosslibObjParamsExt == null;
					if (flag3)
					{
						// The 120-byte stride matches SosslibObjParamsExt.NativeSize, so index 2
						// starts at byte 240.
						sosslibObjParamsExt = new SosslibObjParamsExt(this, (SOSSLIB_OBJ_PARAMS_EXT*)((byte*)this._array + index * 120));
						this._wrappers[index] = sosslibObjParamsExt;
					}
					return sosslibObjParamsExt;
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}

		public virtual int Length
		{
			get
			{
				return this._length;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool _isOwned;

		private int _length;

		private unsafe SOSSLIB_OBJ_PARAMS_EXT* _array;

		private SosslibObjParamsExt[] _wrappers;
	}
}

/*
 * Exposes a native block of MGTI_REM_STORE_INFO structs as an indexable list of MgtiRemStoreInfo
 * wrappers, and releases the block on disposal when it owns it. A null _array is the single
 * disposed marker. Once it is cleared the indexer refuses access, and every wrapper was created
 * with this array as its host.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	public class MgtiRemStoreInfoArray : IArrayAccessor<MgtiRemStoreInfo>, IDisposeTracker
	{
		public virtual byte[] AsBytes { get; set; }

		private unsafe void ReleaseArray()
		{
			// Only an owned block goes to Module1.apf, and a borrowed one is just dropped. Nulling
			// _array afterwards turns a second call into a no-op.
			bool flag = this._array != null && this._isOwned;
			if (flag)
			{
				MGTI_REM_STORE_INFO* ptr = this._array;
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

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool A_0)
		{
			// Both paths release the block, and only the explicit path also suppresses
			// finalization.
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

		public virtual unsafe MgtiRemStoreInfo this[int index]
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
					MgtiRemStoreInfo mgtiRemStoreInfo = this._wrappers[index];
					bool flag3 = mgtiRemStoreInfo == null;
					if (flag3)
					{
						// Each element is 1136 bytes, so index 3 starts at byte 3408 of the block.
						mgtiRemStoreInfo = new MgtiRemStoreInfo(this, (MGTI_REM_STORE_INFO*)((byte*)this._array + index * 1136));
						this._wrappers[index] = mgtiRemStoreInfo;
					}
					return mgtiRemStoreInfo;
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

		private unsafe MGTI_REM_STORE_INFO* _array;

		private MgtiRemStoreInfo[] _wrappers;
	}
}

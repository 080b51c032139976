/*
 * Holds the pointer behind a SydavanInvokeResult and whether it owns that 96-byte struct or
 * borrows it from a host. Owned memory is returned through Module1.delete with its memory pressure
 * removed, and borrowed memory is only forgotten. NativeStruct guards every field accessor,
 * failing once this object or its host is disposed.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	public partial class SydavanInvokeResultBase : IDisposeTracker, IDisposable
	{
		private unsafe void ReleaseNativeStruct()
		{
			// Only owned memory is handed back, with the fixed 96-byte size. Zeroing
			// _allocatedSize and nulling the pointer make a second call do nothing.
			bool flag = this._nativeStruct != null && this._ownsNativeStruct;
			if (flag)
			{
				SYDAVAN_INVOKE_RESULT* ptr = this._nativeStruct;
				bool flag2 = ptr != null;
				if (flag2)
				{
					Module1.delete(ptr, 96u);
					GC.RemoveMemoryPressure((long)((ulong)this._allocatedSize));
					this._allocatedSize = 0u;
				}
			}
			this._nativeStruct = null;
		}

		/// <summary>
		/// Borrowing constructor: the host keeps ownership, so disposal here only forgets the
		/// pointer.
		/// </summary>
		internal unsafe SydavanInvokeResultBase(IDisposeTracker host, SYDAVAN_INVOKE_RESULT* existingValue)
		{
			this._nativeStruct = existingValue;
			this._ownsNativeStruct = false;
			this._allocatedSize = 0u;
			this._host = host;
		}

		protected unsafe SYDAVAN_INVOKE_RESULT* NativeStruct
		{
			get
			{
				// Own disposal is checked first, then the host's, so a result whose array was
				// released fails even though its pointer is still set.
				bool flag = this._nativeStruct == null;
				if (flag)
				{
					throw new ObjectDisposedException(typeof(SydavanInvokeResult).Name);
				}
				IDisposeTracker host = this._host;
				bool flag2 = host != null && host.IsDisposed;
				if (flag2)
				{
					throw new ObjectDisposedException(typeof(SydavanInvokeResult).Name, "Host struct has been disposed");
				}
				return this._nativeStruct;
			}
		}

		protected bool OwnsNativeStruct
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this._ownsNativeStruct;
			}
		}

		protected unsafe bool IsDisposed
		{
			get
			{
				return this._nativeStruct == null;
			}
		}

		bool IDisposeTracker.IsDisposed
		{
			get
			{
				return this.IsDisposed;
			}
		}

		protected static int GetNativeStructSize()
		{
			return 96;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool A_0)
		{
			// Both branches release the same way.
			if (A_0)
			{
				this.ReleaseNativeStruct();
			}
			else
			{
				this.ReleaseNativeStruct();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private uint _allocatedSize;

		private bool _ownsNativeStruct;

		private unsafe SYDAVAN_INVOKE_RESULT* _nativeStruct;

		private IDisposeTracker _host;
	}
}

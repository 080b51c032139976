/*
 * Presents a run of MGTI_GATEWAY_DESCR structs that live inside memory owned by another object as
 * an indexable list of MgtiGatewayDescr wrappers. The view never frees anything, and its disposed
 * state is read from the host. Each wrapper it creates gets this view as its host, so a wrapper's
 * disposal check passes through the view to the memory's owner. Wrappers are built on first access
 * and cached per index.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	public class MgtiGatewayDescrArray2 : IArrayAccessor<MgtiGatewayDescr>, IDisposeTracker
	{
		public virtual byte[] AsBytes { get; set; }

		/// <summary>
		/// Both pointers must be non-null. Length is not checked, so a negative value throws
		/// OverflowException when the wrapper cache is allocated.
		/// </summary>
		internal unsafe MgtiGatewayDescrArray2(IDisposeTracker host, MGTI_GATEWAY_DESCR* a, int length)
		{
			bool flag = host == null;
			if (flag)
			{
				throw new ArgumentNullException("host");
			}
			bool flag2 = a == null;
			if (flag2)
			{
				throw new ArgumentNullException("array");
			}
			this._host = host;
			this._array = a;
			this._length = length;
			this._wrappers = new MgtiGatewayDescr[length];
		}

		/// <summary>
		/// True when there is no host or the host reports disposal, since this view holds no memory
		/// of its own.
		/// </summary>
		protected bool IsDisposed
		{
			get
			{
				IDisposeTracker host = this._host;
				bool flag = host == null;
				bool flag2;
				if (flag)
				{
					flag2 = true;
				}
				else
				{
					bool isDisposed = host.IsDisposed;
					flag2 = isDisposed;
				}
				return flag2;
			}
		}

		bool IDisposeTracker.IsDisposed
		{
			get
			{
				return this.IsDisposed;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool A_0)
		{
		}

		public virtual unsafe MgtiGatewayDescr this[int index]
		{
			get
			{
				// Reads the host directly, so the exception carries the host's full type name
				// rather than this view's.
				bool isDisposed = this._host.IsDisposed;
				if (isDisposed)
				{
					throw new ObjectDisposedException(this._host.GetType().FullName);
				}
				bool flag = index >= 0 && index < this._length;
				if (flag)
				{
					// Cached wrappers mean repeated reads of one index return the same object.
					MgtiGatewayDescr mgtiGatewayDescr = this._wrappers[index];
					bool flag2 = mgtiGatewayDescr == null;
					if (flag2)
					{
						// Elements are 16 bytes apart, so index 2 starts 32 bytes past _array.
						mgtiGatewayDescr = new MgtiGatewayDescr(this, (MGTI_GATEWAY_DESCR*)((byte*)this._array + index * 16));
						this._wrappers[index] = mgtiGatewayDescr;
					}
					return mgtiGatewayDescr;
				}
				throw new ArgumentOutOfRangeException();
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

		private IDisposeTracker _host;

		private int _length;

		private unsafe MGTI_GATEWAY_DESCR* _array;

		private MgtiGatewayDescr[] _wrappers;
	}
}

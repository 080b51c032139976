using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	/// <summary>
	/// Base class that owns or references a native SYDAVAN_OBJKEY structure.
	/// </summary>
	public unsafe class ObjKeyStructBase : IDisposeTracker, IDisposable
	{
		private uint _allocatedSize;
		private bool _ownsNativeStruct;
		private SYDAVAN_OBJKEY* _nativeStruct;
		private IDisposeTracker _host;

		/// <summary>
		/// Wraps an existing native structure without taking ownership of it.
		/// </summary>
		internal ObjKeyStructBase(IDisposeTracker host, SYDAVAN_OBJKEY* existingValue)
		{
			_nativeStruct = existingValue;
			_ownsNativeStruct = false;
			_allocatedSize = 0u;
			_host = host;
		}

		~ObjKeyStructBase()
		{
			Dispose(false);
		}

		private void FreeNativeStruct()
		{
			if (_ownsNativeStruct)
			{
				SYDAVAN_OBJKEY* nativeStruct = _nativeStruct;
				if (nativeStruct != null)
				{
					Marshal.FreeHGlobal(new IntPtr(nativeStruct));
					GC.RemoveMemoryPressure((long)_allocatedSize);
					_allocatedSize = 0u;
				}
			}
			_nativeStruct = null;
		}

		/// <summary>
		/// Gets the wrapped native structure, checking that neither it nor its host is disposed.
		/// </summary>
		protected SYDAVAN_OBJKEY* NativeStruct
		{
			get
			{
				if (_nativeStruct == null)
				{
					throw new ObjectDisposedException(typeof(SydavanObjKey).Name);
				}
				IDisposeTracker host = _host;
				if (host != null && host.IsDisposed)
				{
					throw new ObjectDisposedException(typeof(SydavanObjKey).Name, "Host struct has been disposed");
				}
				return _nativeStruct;
			}
		}

		/// <summary>
		/// Gets whether this instance owns the native memory it wraps.
		/// </summary>
		protected bool OwnsNativeStruct
		{
			get { return _ownsNativeStruct; }
		}

		bool IDisposeTracker.IsDisposed
		{
			get { return _nativeStruct == null; }
		}

		/// <summary>
		/// Gets the size of the native structure in bytes.
		/// </summary>
		protected static int GetNativeStructSize()
		{
			return 40;
		}

		/// <summary>
		/// Gets the wrapped native structure, or null for a null instance.
		/// </summary>
		public static implicit operator SYDAVAN_OBJKEY*(ObjKeyStructBase p)
		{
			if (object.Equals(p, null))
			{
				return null;
			}
			return p._nativeStruct;
		}

		protected virtual void Dispose(bool disposing)
		{
			FreeNativeStruct();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	/// <summary>
	/// Base class that owns or references a native BLOB_VALUE structure.
	/// </summary>
	public unsafe partial class NativeBlobBase2 : IDisposeTracker, IDisposable
	{
		private uint _allocatedSize;
		private bool _ownsNativeStruct;
		private BLOB_VALUE* _nativeStruct;
		private IDisposeTracker _host;

		/// <summary>
		/// Wraps an existing native structure without taking ownership of it.
		/// </summary>
		internal NativeBlobBase2(IDisposeTracker host, BLOB_VALUE* existingValue)
		{
			_nativeStruct = existingValue;
			_ownsNativeStruct = false;
			_allocatedSize = 0u;
			_host = host;
		}

		~NativeBlobBase2()
		{
			Dispose(false);
		}

		private void FreeNativeStruct()
		{
			if (_ownsNativeStruct)
			{
				BLOB_VALUE* nativeStruct = _nativeStruct;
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
		protected BLOB_VALUE* NativeStruct
		{
			get
			{
				if (_nativeStruct == null)
				{
					throw new ObjectDisposedException(typeof(BlobValue).Name);
				}
				IDisposeTracker host = _host;
				if (host != null && host.IsDisposed)
				{
					throw new ObjectDisposedException(typeof(BlobValue).Name, "Host struct has been disposed");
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
			return 24;
		}

		internal uint GetAllocatedSize()
		{
			return _allocatedSize;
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

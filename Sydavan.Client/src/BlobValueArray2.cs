using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	/// <summary>
	/// Array of native BLOB_VALUE structures, with lazily created wrappers per element.
	/// </summary>
	public unsafe partial class BlobValueArray2 : IArrayAccessor<BlobValue>, IDisposeTracker
	{
		private bool _isOwned;
		private int _length;
		private BLOB_VALUE* _array;
		private BlobValue[] _wrappers;

		~BlobValueArray2()
		{
			Dispose(false);
		}

		private void FreeArray()
		{
			if (_isOwned)
			{
				BLOB_VALUE* array = _array;
				if (array != null)
				{
					Marshal.FreeHGlobal(new IntPtr(array));
				}
			}
			_array = null;
		}

		bool IDisposeTracker.IsDisposed
		{
			get { return _array == null; }
		}

		/// <summary>
		/// Gets the wrapper for the element at the given index.
		/// </summary>
		public virtual BlobValue this[int index]
		{
			get
			{
				if (_array == null)
				{
					throw new ObjectDisposedException("ArrayOfStruct");
				}
				if (index >= 0 && index < _length)
				{
					BlobValue wrapper = _wrappers[index];
					if (object.Equals(wrapper, null))
					{
						wrapper = new BlobValue(this, (BLOB_VALUE*)((byte*)_array + index * BlobValue.NativeSize));
						_wrappers[index] = wrapper;
					}
					return wrapper;
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}

		public virtual byte[] AsBytes
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the number of elements in the array.
		/// </summary>
		public virtual int Length
		{
			get { return _length; }
		}

		protected virtual void Dispose(bool disposing)
		{
			FreeArray();
			if (disposing)
			{
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

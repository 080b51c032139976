using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	/// <summary>
	/// Array of native SYDAVAN_OBJKEY_ext_obj_id structures, with lazily created wrappers per element.
	/// </summary>
	public unsafe partial class ExtObjIdArray : IArrayAccessor<SydavanObjKey_ExtObjId>, IDisposeTracker
	{
		private bool _isOwned;
		private int _length;
		private SYDAVAN_OBJKEY_ext_obj_id* _array;
		private SydavanObjKey_ExtObjId[] _wrappers;

		~ExtObjIdArray()
		{
			Dispose(false);
		}

		private void FreeArray()
		{
			if (_isOwned)
			{
				SYDAVAN_OBJKEY_ext_obj_id* array = _array;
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
		public virtual SydavanObjKey_ExtObjId this[int index]
		{
			get
			{
				if (_array == null)
				{
					throw new ObjectDisposedException("ArrayOfStruct");
				}
				if (index >= 0 && index < _length)
				{
					SydavanObjKey_ExtObjId wrapper = _wrappers[index];
					if (object.Equals(wrapper, null))
					{
						wrapper = new SydavanObjKey_ExtObjId(this, (SYDAVAN_OBJKEY_ext_obj_id*)((byte*)_array + index * SydavanObjKey_ExtObjId.NativeSize));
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

/*
 * Exposes a contiguous native array of BLOB_VALUE_COLLECTION records, 28 bytes each, as
 * BlobValueCollection wrappers that are created on first read and then cached. A null _array
 * pointer is the only disposed marker: the indexer and IsDisposed both read it. Disposal frees the
 * block only when _isOwned is set, and it always nulls the pointer. Each wrapper is built with
 * this array as its host, so it sees the array's disposal.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

namespace Sydavan.Client
{
	#region Struct ArrayAccess

	public class BlobValueCollectionArray : Sydavan.Client.IArrayAccessor<Sydavan.Client.BlobValueCollection>, Sydavan.Client.IDisposeTracker
	{
		#region Private Fields

		/// <summary>
		/// When true, disposal returns the block through MarshalNativeLibrary.FreeMemory. When
		/// false, the memory is left to whoever owns it.
		/// </summary>
		bool _isOwned;
		int  _length;
		unsafe Sydavan.Client.BLOB_VALUE_COLLECTION* _array;
		Sydavan.Client.BlobValueCollection[] _wrappers;

		#endregion // Private Fields

		#region Dispose

		/// <summary>
		///  Complex worker function
		/// </summary>
		void __DisposeComplexProperties()
		{
			__DisposeNoFinalize();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		///  Non recursive, ie worker function for all complex members
		/// </summary>
		unsafe void __DisposeNoFinalize()
		{
			if(_isOwned)
			{
				Sydavan.Client.BLOB_VALUE_COLLECTION* array;
				array = _array;
				if(array!=null)
					Sydavan.Client.MarshalNativeLibrary.FreeMemory( (void*)array );
			}
			// Nulled whether or not the block was freed. This marks the array disposed and turns a
			// second disposal into a no-op.
			_array=null;
		}

		#endregion // Dispose

		#region Protected Properties

		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool get_IsDisposed()
		{
			return ((Sydavan.Client.BLOB_VALUE_COLLECTION*)_array==null ? true : false);
		}

		bool IDisposeTracker.IsDisposed
		{
			get { return get_IsDisposed(); }
		}

		#endregion // Protected Properties

		#region Public Fields

		public virtual unsafe Sydavan.Client.BlobValueCollection this[int index]
		{
			get
			{
				// The managed array "wrappers" members, so instanciate when requested and cache.
				if(_array==null)
					throw new ObjectDisposedException("ArrayOfStruct");
				if(index>=0 && index<_length)
				{
					Sydavan.Client.BlobValueCollection result = _wrappers[index];
					if(Object.Equals(result,null))
					{
						// Elements are located by a fixed 28-byte stride, so index 3 starts 84
						// bytes after _array.
						result = new Sydavan.Client.BlobValueCollection( this, (Sydavan.Client.BLOB_VALUE_COLLECTION*)((byte*)_array + index * 28) );
						_wrappers[index] = result;
					}
					return result;
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}
		/// <summary>
		/// Auto-property that holds only the managed array assigned to it, with no link to the
		/// native elements.
		/// </summary>
		public virtual byte[] AsBytes
		{
			get;
			set;
		}
		public virtual int Length
		{
			get { return _length; }
		}
		#endregion // Public Fields

	#region IDispose

		/// <summary>
		///  Finaized when interop is turned off during shutdown.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
            // Both branches end in __DisposeNoFinalize. The managed branch also suppresses
            // finalization.
            if (disposing)
            {
                __DisposeComplexProperties();
                GC.SuppressFinalize(this);
            }
            else
            {
                __DisposeNoFinalize();
            }
		}

		/// <summary>
		///  Actual Public Destructor
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	#endregion // IDispose
	}

	#endregion // Struct ArrayAccess
}

/*
 * Provides the interop containers for MGTI_REM_STORE_INFO records. MgtiRemStoreInfoArray exposes a
 * contiguous native block of these records as MgtiRemStoreInfo wrappers, built on first read and
 * cached per index, with the array as their host. MgtiRemStoreInfoHandle, the base of
 * MgtiRemStoreInfo, keeps the record pointer, an ownership flag and an optional host. It routes
 * every field access through NativeStruct, which throws once the record or its host is disposed.
 * Both types treat a null pointer as disposed, and both free memory only when they own it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

using Sydavan;

namespace Sydavan.Client
{
	#region Struct ArrayAccess

	public class MgtiRemStoreInfoArray : Sydavan.Client.IArrayAccessor<Sydavan.Client.MgtiRemStoreInfo>, Sydavan.Client.IDisposeTracker
	{
		#region Private Fields

		/// <summary>
		/// When true, disposal releases the block through MarshalNativeLibrary.FreeMemory. When
		/// false, the memory belongs elsewhere and is left alone.
		/// </summary>
		bool _isOwned;
		int  _length;
		unsafe Sydavan.Client.MGTI_REM_STORE_INFO* _array;
		Sydavan.Client.MgtiRemStoreInfo[] _wrappers;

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
				Sydavan.Client.MGTI_REM_STORE_INFO* array;
				array = _array;
				if(array!=null)
					Sydavan.Client.MarshalNativeLibrary.FreeMemory( (void*)array );
			}
			// Cleared whether or not anything was freed. After this, IsDisposed is true and the
			// indexer throws ObjectDisposedException.
			_array=null;
		}

		#endregion // Dispose

		#region Protected Properties

		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool get_IsDisposed()
		{
			return ((Sydavan.Client.MGTI_REM_STORE_INFO*)_array==null ? true : false);
		}

		bool IDisposeTracker.IsDisposed
		{
			get { return get_IsDisposed(); }
		}

		#endregion // Protected Properties

		#region Public Fields

		public virtual unsafe Sydavan.Client.MgtiRemStoreInfo this[int index]
		{
			get
			{
				// The managed array "wrappers" members, so instanciate when requested and cache.
				if(_array==null)
					throw new ObjectDisposedException("ArrayOfStruct");
				if(index>=0 && index<_length)
				{
					Sydavan.Client.MgtiRemStoreInfo result = _wrappers[index];
					if(Object.Equals(result,null))
					{
						// Typed pointer arithmetic: _array+index advances by whole
						// MGTI_REM_STORE_INFO records rather than by bytes.
						result = new Sydavan.Client.MgtiRemStoreInfo( this, (_array+index) );
						_wrappers[index] = result;
					}
					return result;
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}
		/// <summary>
		/// Auto-property that holds just the managed array assigned to it, separate from the native
		/// records.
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
            // Both branches end in __DisposeNoFinalize. The managed branch additionally suppresses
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

	#region Struct NativeWrapper

	public class MgtiRemStoreInfoHandle : Sydavan.Client.IDisposeTracker, IDisposable
	{
		#region Private Data

		/// <summary>
		/// Memory-pressure amount reported to the GC for an owned record. It is released and reset
		/// to zero when that record is deleted.
		/// </summary>
		uint _allocatedSize;
		/// <summary>
		/// Only an owned record is deleted on dispose. The constructor shown always sets this to
		/// false.
		/// </summary>
		bool _ownsNativeStruct;
		unsafe Sydavan.Client.MGTI_REM_STORE_INFO* _nativeStruct;
		IDisposeTracker _host;

		#endregion // Private Data'

		#region Dispose

		/// <summary>
		/// Complex worker function
		/// </summary>
		void __DisposeComplexProperties()
		{
			__DisposeNoFinalize();
		}

		/// <summary>
		///  Non recursive, ie worker function for all complex members
		/// </summary>
		unsafe void __DisposeNoFinalize()
		{
			if(_ownsNativeStruct)
			{
				Sydavan.Client.MGTI_REM_STORE_INFO* nativeStruct;
				nativeStruct = _nativeStruct;
				if(nativeStruct!=null)
				{
					// The size 1136 passed to delete is the same value that
					// MgtiRemStoreInfo.NativeSize reports.
					Sydavan.Client.MarshalNativeLibrary.delete( (void*)nativeStruct, 1136u );
					GC.RemoveMemoryPressure( _allocatedSize );
					_allocatedSize=0;
				}
			}
			// Set to null even for a borrowed record, so this handle reports disposed while the
			// host's memory stays intact.
			_nativeStruct=null;
		}

		#endregion // Dispose

		#region Private Fields
		#endregion // Private Fields

		#region Protected Properties

		protected unsafe Sydavan.Client.MGTI_REM_STORE_INFO* NativeStruct
		{
			get
			{
				// Field access fails first on this handle's own disposal, then on the host's. A
				// null host skips the second check.
				if(_nativeStruct==null)
					throw new ObjectDisposedException(typeof(Sydavan.Client.MgtiRemStoreInfo).Name);
				if(_host!=null && _host.IsDisposed)
					throw new ObjectDisposedException(typeof(Sydavan.Client.MgtiRemStoreInfo).Name,"Host struct has been disposed");
				return _nativeStruct;
			}
		}

		protected bool OwnsNativeStruct
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _ownsNativeStruct; }
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool get_IsDisposed()
		{
			return ((Sydavan.Client.MGTI_REM_STORE_INFO*)_nativeStruct==null ? true : false);
		}

		bool IDisposeTracker.IsDisposed
		{
			get { return get_IsDisposed(); }
		}

		/// <summary>
		///   Depends on compiler version and packing
		///   This however should work always in .NET and is the recomended method.
		/// </summary>
		/// <returns>size of struct IN BYTES</returns>
		protected static int GetNativeStructSize()
		{
			return Sydavan.Client.MgtiRemStoreInfo.NativeSize;
		}

		#endregion // Protected Properties

		#region Public Fields
		#endregion // Public Fields

		#region Constructors
		/// <summary>
		/// Borrows existingValue without ownership, so the host decides how long the memory stays
		/// valid.
		/// </summary>
		internal unsafe MgtiRemStoreInfoHandle(IDisposeTracker host,Sydavan.Client.MGTI_REM_STORE_INFO* existingValue)
		{
			_nativeStruct  =  existingValue;
			_ownsNativeStruct  =  false;
			_allocatedSize  =  0;
			_host  =  host;
		}
		#endregion // Constructors

		#region Operators

		[SpecialName]
		internal static unsafe Sydavan.Client.MGTI_REM_STORE_INFO* op_Implicit(MgtiRemStoreInfoHandle p)
		{
			if(Object.Equals(p,null))
				return null;
			else
				return p._nativeStruct;
		}

		#endregion // Operators

		#region IDispose

		/// <summary>
		///  Finaized when interop is turned off during shutdown.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
            // Both branches reach __DisposeNoFinalize, which does nothing more once the pointer is
            // null.
            if (disposing)
            {
                __DisposeComplexProperties();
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
	#endregion // Struct NativeWrapper
}

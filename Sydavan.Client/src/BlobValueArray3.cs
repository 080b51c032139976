/*
 * Gives indexed, read-only access to blob values that sit at byte offsets from one base address in
 * memory this array does not own. The constructor takes a host, a table of offsets and the base
 * address. The indexer adds the offset for an index to the base, wraps that address in a BlobValue
 * on first use and caches the wrapper. The array has no disposed state of its own and reports the
 * host's, so once the host is disposed every read through the indexer throws.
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
    /// <summary>
    ///  Base class for Arrays of Blob Values, not to be confused with BLOB VALUE COLLECTION. This support a collection
    /// of CBLOB_VALUES within a BLOB_VALUE_COLLECTION.
    /// </summary>
	public class BlobValueArray3 : Sydavan.Client.IArrayAccessor<Sydavan.Client.BlobValue>, Sydavan.Client.IDisposeTracker
	{
		#region Private Fields

        /// <summary>
        /// Owner of the underlying memory. The constructor rejects null, so get_IsDisposed and the
        /// indexer can always consult it.
        /// </summary>
        IDisposeTracker  _host;
		int _length;
		unsafe sbyte* _baseAddress;
		/// <summary>
		/// Holds one uint per element, each a byte offset from _baseAddress to that element's
		/// BLOB_VALUE.
		/// </summary>
		unsafe uint* _arrayOfOffsets;
		/// <summary>
		/// Cache filled lazily with one slot per element, so repeated reads of an index return the
		/// same wrapper object.
		/// </summary>
		Sydavan.Client.BlobValue[] _wrappers;

		#endregion // Private Fields

		#region Dispose

		/// <summary>
		///  Complex worker function
		/// </summary>
		void __DisposeComplexProperties()
		{
            // The array does not own the memory.
		}

		#endregion // Dispose

		#region Constructors
        internal unsafe BlobValueArray3(IDisposeTracker host,uint* a, void* baseAddress, int length)
        {
            if (host == null)
                throw new ArgumentNullException("host");
            if (a == null)
                throw new ArgumentNullException("array");
            _host = host;
            _baseAddress = (sbyte*)baseAddress;
            _arrayOfOffsets = a;
            _length = length;
            // A negative length makes this allocation throw OverflowException before any element
            // can be read.
            _wrappers = new BlobValue[length];
        }
		#endregion // Constructors

		#region Protected Properties

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool get_IsDisposed()
		{
            IDisposeTracker host = _host;
            if (host == null)
                return true;
            else
                return host.IsDisposed;
		}

		bool IDisposeTracker.IsDisposed
		{
			get { return get_IsDisposed(); }
		}

		#endregion // Protected Properties

		#region Public Fields

		public virtual unsafe Sydavan.Client.BlobValue this[int index]
		{
			get
			{
                // Checked on every read, because a cached wrapper from an earlier read must not be
                // handed out after the host's memory is released.
                if(_host.IsDisposed)
                    throw new ObjectDisposedException(_host.GetType().FullName);
				if(index>=0 && index<_length)
				{
                    Sydavan.Client.BlobValue result = _wrappers[index];
					if(Object.Equals(result,null))
					{
                        // Because _baseAddress is an sbyte pointer, the offset counts bytes: an
                        // offset of 40 with base B gives B+40. The wrapper receives this array as
                        // its host.
                        result = new BlobValue(this,(BLOB_VALUE*)(_arrayOfOffsets[index] + _baseAddress));
						_wrappers[index] = result;
					}
					return result;
				}
                throw new ArgumentOutOfRangeException();
			}
            set
            {
                throw new NotSupportedException("Setter for BlobValues not supported");
            }
        }
		/// <summary>
		/// No whole-array byte view is offered for this layout, so both accessors throw.
		/// </summary>
		public virtual byte[] AsBytes
		{
            get
            {
                throw new NotSupportedException("AsBytes for BlobValues not supported");
            }
            set
            {
                throw new NotSupportedException("AsBytes for BlobValues not supported");
            }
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
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
        }

		/// <summary>
		///  Actual Public Destructor
		/// </summary>
		public void Dispose()
		{
			// Dispose(bool) is empty here, so this call only suppresses finalization and releases
			// nothing.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	#endregion // IDispose
	}
}

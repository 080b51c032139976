using System;
using System.Runtime.InteropServices;

namespace Sydavan.Client
{
	/// <summary>
	/// Wrapper class for native structure BLOB_VALUE.
	/// <para>Native declaration is as follows:</para>
	/// <code>typedef struct _BLOB_VALUE
	/// {
	///   /// Number of valid bytes in <see cref="BLOB_VALUE_UNION::bytes" />
	///   uint32_t length;
	///
	///   /// Flags describing the properties of the value
	///   BLOB_FLAGS flags;
	///
	///   /// Type code that describes the contents of the blob.  This value is
	///   /// opaque to the Sydavan system.
	///   uint8_t type_code;
	///
	///   /// Reserved field 
	///   uint8_t reserved;
	///
	///   /// Value contents
	///   BLOB_VALUE_UNION value;
	/// } BLOB_VALUE;</code>
	/// </summary>
	public unsafe class BlobValue : NativeBlobBase2
	{
		#region Member variables

		private BlobValueUnion _value;

		#endregion
		#region Constructors

		/// <summary>
		/// Helper method to consolidate construction
		/// </summary>
		private void Init()
		{
			// Release references to wrapper classes, that will be lazily
			// constructed
			_value = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BlobValue"/> class as a copy of the
		/// provided byte array.  Wraps a new instance of the BLOB_VALUE structure,
		/// backed by allocated memory.
		/// 
		/// <para>This memory will be automatically deallocated when this managed
		/// object is finalized.</para>
		/// </summary>
		public BlobValue(byte[] copyFrom)
			: base(copyFrom)
		{
			// Do this in try/finally so we don't leak native memory if the
			// constructor throws an exception
			bool success = false;

			try
			{
				// Do common initialization
				Init();

				success = true;

			}
			finally
			{
				if (!success)
				{
					// Dispose of the object that we contain, if one was created,
					// if initialization fails
					Dispose(true);
				}
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="BlobValue"/> class as a copy of the
		/// provided instance.  Wraps a new instance of the BLOB_VALUE structure,
		/// backed by allocated memory.
		/// 
		/// <para>This memory will be automatically deallocated when this managed
		/// object is finalized.</para>
		/// </summary>
		public BlobValue(BlobValue copyFrom)
			: base(copyFrom)
		{
			// Do this in try/finally so we don't leak native memory if the
			// constructor throws an exception
			bool success = false;

			try
			{
				// Do common initialization
				Init();

				success = true;

			}
			finally
			{
				if (!success)
				{
					// Dispose of the object that we contain, if one was created,
					// if initialization fails
					Dispose(true);
				}
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="BlobValue"/> class as a copy of a default
		/// instance of the native structure. Wraps a new instance of the BLOB_VALUE structure,
		/// backed by allocated memory.
		/// 
		/// <para>This memory will be automatically deallocated when this managed
		/// object is finalized.</para>
		/// </summary>
		public BlobValue()
			: base()
		{
			// Do this in try/finally so we don't leak native memory if the
			// constructor throws an exception
			bool success = false;

			try
			{
				// Do common initialization
				Init();

				success = true;

			}
			finally
			{
				if (!success)
				{
					// Dispose of the object that we contain, if one was created,
					// if initialization fails
					Dispose(true);
				}
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="BlobValue"/> class as wrapper around
		/// the the argument.  This constructor is for internal use, and
		/// does not perform memory allocation or consider ownership
		/// of the object.
		/// </summary>
		/// <param name="existingValue">
		/// Pointer to the native structure instance, received as
		/// an argument or in a callback.
		/// </param>
		internal BlobValue(IDisposeTracker host, BLOB_VALUE* existingValue)
			: base(host, existingValue)
		{
			// Do this in try/finally so we don't leak native memory if the
			// constructor throws an exception
			bool success = false;

			try
			{
				// Do common initialization
				Init();

				success = true;

			}
			finally
			{
				if (!success)
				{
					// Dispose of the object that we contain, if one was created,
					// if initialization fails
					Dispose(true);
				}
			}
		}
        #endregion
		#region Public static methods/properties
		/// <summary>
		/// Gets global size for this native struct
		/// </summary>
		public static int NativeSize
		{
			get { return GetNativeStructSize(); }
		}

		/// <summary>
		/// This factory method is used to construct array wrapper instances that
		/// wrap arrays of count native BLOB_VALUE instances.
		/// <para>This memory will be automatically deallocated when the returned
		/// managed object is finalized.</para>
		/// </summary>
		/// <param name="count">
		/// Number of instances of BLOB_VALUE to allocate as a group
		/// </param>
		/// <returns>
		/// BlobValueArray2 object that wraps the allocated native array.
		/// <para>This memory will be automatically deallocated when the returned
		/// managed object is finalized.</para>
		/// </returns>
		public static IArrayAccessor<BlobValue> CreateArray(int count)
		{
			return new BlobValueArray2(count);
		}
		#endregion
		#region Accessors and other methods

		/// <summary>
		/// Property to expose the field length
		/// </summary>
		public uint length
		{
			get { return NativeStruct->length; }
			set { NativeStruct->length = value; }
		}


		/// <summary>
		/// Property to expose the field flags
		/// </summary>
		public ushort flags
		{
			get { return *(ushort*)&NativeStruct->flags; }
			set { *(ushort*)&NativeStruct->flags = value; }
		}


		/// <summary>
		/// Property to expose the field type_code
		/// </summary>
		public byte type_code
		{
			get { return NativeStruct->type_code; }
			set { NativeStruct->type_code = value; }
		}


		/// <summary>
		/// Property to expose the field reserved
		/// </summary>
		public byte reserved
		{
			get { return NativeStruct->reserved; }
			set { NativeStruct->reserved = value; }
		}


		/// <summary>
		/// Property to expose the field value
		/// </summary>
		public BlobValueUnion value
		{
			get
			{
				if ((BLOB_VALUE_UNION*)this._value == null)
				{
					this._value = new BlobValueUnion(this, &NativeStruct->value);
				}
				return _value;
			}

		}


		/// <summary>
		/// Gets a copy of the native structure wrapped by this instance, as a byte array.
		/// </summary>
		/// <returns>
		/// Array of bytes with the contents of the native structure.
		/// </returns>
		[Obsolete("You probably want GetValueBytes")]
		public byte[] GetBytes()
		{
			// Allocate byte array of same length
			var bytes = new byte[NativeStruct->length];

			// Copy memory to byte array
			var sourcePtr = new IntPtr(NativeStruct);
			var length = (Int32)NativeStruct->length;

			Marshal.Copy(sourcePtr, bytes, 0, length);
			return bytes;
		}

		/// <summary>
		/// Gets a copy of the value contents wrapped by this instance, as a byte array.
		/// </summary>
		/// <returns>
		/// Array of bytes with the value contents of the native structure.
		/// </returns>
		public byte[] GetValueBytes()
		{
			// Allocate byte array of same length
			var bytes = new byte[NativeStruct->length];

			// Copy memory to byte array
			var sourcePtr = new IntPtr(&NativeStruct->value);
			var length = (Int32)NativeStruct->length;

			Marshal.Copy(sourcePtr, bytes, 0, length);
			return bytes;
		}

		/// <summary>
		/// Sets the value bytes.
		/// </summary>
		public void SetValueBytes(byte[] bytes)
		{
			int allocOffset = (int)BlobValueUnion.NativeSize;

			uint length
				= (GetAllocatedSize() == 0) ? ((uint)bytes.Length)
				: (GetAllocatedSize() - ((uint)NativeSize - (uint)allocOffset));

			if (bytes.Length > length)
			{
				throw new ArgumentOutOfRangeException("bytes",
					"BlobValue::SetValueBytes - bytes.Length > allocated size");
			}

			NativeStruct->length = (uint)bytes.Length;
			var destPtr = new IntPtr(&NativeStruct->value);
			Marshal.Copy(bytes, 0, destPtr, bytes.Length);
		}
		#endregion


	}
}

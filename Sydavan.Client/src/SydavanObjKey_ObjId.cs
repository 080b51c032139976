using System;

namespace Sydavan.Client
{
	/// <summary>
	/// Wrapper class for native structure SYDAVAN_OBJKEY_obj_id.
	/// <para>Native declaration is as follows:</para>
	/// <code>typedef union _SYDAVAN_OBJKEY_obj_id
	/// {
	///   /// Unique object identifier pair
	///   uint64_t type;
	///   uint64_t instance;
	///   
	///   /// Alternate structure definition, useful for setting individual
	///   /// fields or calling other APIs
	///   struct _SYDAVAN_OBJKEY_obj_id_comables_s
	///   {
	///     uint64_t u64[SYDAVAN_OBJKEY_obj_id_u64_count];
	///   } u64_comp;
	///   
	///   /// Alternate structure definition, useful for setting individual
	///   /// fields or calling other APIs
	///   struct _SYDAVAN_OBJKEY_obj_id_components_s
	///   {
	///     uint32_t u32[SYDAVAN_OBJKEY_obj_id_u32_count];
	///   } u32_comp;
	///   
	///   /// Alternate structure definition, useful for setting individual
	///   /// fields or calling other APIs
	///   struct _SYDAVAN_OBJKEY_obj_id_u8_comps_s
	///   {
	///     uint8_t u8[SYDAVAN_OBJKEY_obj_id_size];
	///   } u8_comp;
	///   
	/// } SYDAVAN_OBJKEY_obj_id;</code>
	/// </summary>
	public unsafe class SydavanObjKey_ObjId : ObjIdStructBase
	{
		#region Member variables

		#endregion
		#region Constructors

		/// <summary>
		/// Helper method to consolidate construction
		/// </summary>
		private void Init()
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SydavanObjKey_ObjId"/> class as a copy of the
		/// provided byte array.  Wraps a new instance of the SYDAVAN_OBJKEY_obj_id structure,
		/// backed by allocated memory.
		/// 
		/// <para>This memory will be automatically deallocated when this managed
		/// object is finalized.</para>
		/// </summary>
		public SydavanObjKey_ObjId(byte[] copyFrom)
			: base(copyFrom)
		{}


		/// <summary>
		/// Initializes a new instance of the <see cref="SydavanObjKey_ObjId"/> class as a copy of the
		/// provided instance.  Wraps a new instance of the SYDAVAN_OBJKEY_obj_id structure,
		/// backed by allocated memory.
		/// 
		/// <para>This memory will be automatically deallocated when this managed
		/// object is finalized.</para>
		/// </summary>
		public SydavanObjKey_ObjId(SydavanObjKey_ObjId copyFrom)
			: base(copyFrom)
		{}


		/// <summary>
		/// Initializes a new instance of the <see cref="SydavanObjKey_ObjId"/> class as a copy of a default
		/// instance of the native structure. Wraps a new instance of the SYDAVAN_OBJKEY_obj_id structure,
		/// backed by allocated memory.
		/// 
		/// <para>This memory will be automatically deallocated when this managed
		/// object is finalized.</para>
		/// </summary>
		public SydavanObjKey_ObjId()
			: base()
		{}


		/// <summary>
		/// Initializes a new instance of the <see cref="SydavanObjKey_ObjId"/> class as wrapper around
		/// the the argument.  This constructor is for internal use, and
		/// does not perform memory allocation or consider ownership
		/// of the object.
		/// </summary>
		/// <param name="existingValue">
		/// Pointer to the native structure instance, received as
		/// an argument or in a callback.
		/// </param>
		internal SydavanObjKey_ObjId(IDisposeTracker host, SYDAVAN_OBJKEY_obj_id* existingValue)
			: base(host, existingValue)
		{}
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
		/// wrap arrays of count native SYDAVAN_OBJKEY_obj_id instances.
		/// <para>This memory will be automatically deallocated when the returned
		/// managed object is finalized.</para>
		/// </summary>
		/// <param name="count">
		/// Number of instances of SYDAVAN_OBJKEY_obj_id to allocate as a group
		/// </param>
		/// <returns>
		/// ObjIdArray object that wraps the allocated native array.
		/// <para>This memory will be automatically deallocated when the returned
		/// managed object is finalized.</para>
		/// </returns>
		public static IArrayAccessor<SydavanObjKey_ObjId> CreateArray(int count)
		{
			return new ObjIdArray(count);
		}
		#endregion
		#region Accessors and other methods





		/// <summary>
		/// Property to expose the anonymous union
		/// </summary>
		public unsafe IArrayAccessor<UInt64> u64_comp
		{
			get {return new UInt64Array(this, (ulong*) NativeStruct, 2); }
		}


		/// <summary>
		/// Property to expose the anonymous union
		/// </summary>
		public unsafe IArrayAccessor<UInt32> u32_comp
		{
			get {return new UInt32ArrayView(this, (uint*) NativeStruct, 4); }
		}


		/// <summary>
		/// Property to expose the anonymous union
		/// </summary>
		public unsafe IArrayAccessor<byte> u8_comp
		{
			get {return new ByteArrayView(this, (byte*) NativeStruct, 16); }
		}
		#endregion
		#region Array accessors

		/// <summary>
		/// Accessor method that helps the compiler disambiguate between base class and
		/// inherited accessors
		/// </summary>
		public new void CopyFrom(byte[] src, int srcOffset, int srcCount)
		{
			base.CopyFrom(src, srcOffset, srcCount);
		}

		/// <summary>
		/// Accessor method that helps the compiler disambiguate between base class and
		/// inherited accessors
		/// </summary>
		public new void CopyFrom(byte[] src)
		{
			base.CopyFrom(src);
		}

		#endregion


	}
}

/*
 * Lays out a variable-length collection of blob values in native memory and reads it back. A
 * 28-byte header holds block_size, value_count, reserved, a params block at byte 8 and an offset
 * table at byte 24. Each value is written at a 4-byte-aligned offset past the table, and that
 * offset is stored in the value's slot. Add(values) walks the writers in order, calls the private
 * Add for each slot while advancing a shared CollectionBuilderContext, and then calls
 * FinalizeCollection; ProcessFlags and FinalizeCollection are hooks for subclasses.
 * GetRequiredSize computes the same end offset in advance so a caller can size the memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

namespace Sydavan.Client
{
	/// <summary>
	///  Wrap the BlobValueCollection struct.
	/// </summary>
	public class BlobValueCollection : Sydavan.Client.BlobValueCollectionHandle
	{
		#region Constants
		/// <summary>
		/// Stored in a slot of the offset table in place of an offset when that slot's writer is
		/// null.
		/// </summary>
		public const int MaxBlobValueCount = 65535;
		public const int MaxHashedIndexes = 8;
		#endregion // Constants

		#region Fields

		BlobValueCollection_Params          _params;
		/// <summary>
		/// Number of offset slots. Only the parentList constructor sets it, and Add(values) rejects
		/// more writers than this.
		/// </summary>
		int                                 _slotCount;
		/// <summary>
		/// Bytes writable from the start of the native struct, set only by the parentList
		/// constructor. The private Add checks each value's end against it; it stays 0 for the
		/// other constructors.
		/// </summary>
		uint                                _collectionSize;
		/// <summary>
		/// Cached accessor built by the values property on first use.
		/// </summary>
		IArrayAccessor<BlobValue>           _values;

		#endregion // fields

		#region Init
		/// <summary>
		///  A few extra initialisers
		/// </summary>
		void Init()
		{
			_params      = null;
		}
		#endregion // Init

		#region Constructors
		/// <summary>
		/// Places the native struct 104 bytes into the parent list's memory and allows writing up
		/// to the end of that list's allocation. Example: an allocation of 360 bytes gives
		/// _collectionSize 256. Anything below 132 leaves fewer than the 28 header bytes and is
		/// rejected.
		/// </summary>
		public unsafe BlobValueCollection(SydavanIndexList parentList,int slotCount)
			: base(parentList,(BLOB_VALUE_COLLECTION*)(((byte*)SydavanIndexListBase.op_Implicit(parentList))+ 104))
		{
			bool loopx=false;
			try{
				if(SydavanIndexListBase.op_Implicit(parentList)==null)
					throw new ArgumentNullException("parentList");
				_values      = null;
				_slotCount   = slotCount;
				
				uint allocatedSize = parentList.GetAllocatedSize();
				if(allocatedSize == 0)
					throw new ArgumentException("Cannot determine the amount of memory allocated for the BLOB_VALUE_COLLECTION");
				if(allocatedSize < 132u)
					throw new ArgumentException("Insufficent memory allocated in SydavanIndexList for any BlobValueCollection");

				_collectionSize = allocatedSize - 104u;
				// Set only after every check passes, so if anything above throws, the finally
				// block disposes the base handle of the half-built object.
				loopx=true;
			}finally{ if(!loopx) base.Dispose(true); }
		}
		/// <summary>
		/// This and the constructors below leave _slotCount and _collectionSize at 0, so
		/// GetCollectionSize reports 28 and Add(values) accepts no writers.
		/// </summary>
		public BlobValueCollection(byte[] copyFrom )
			: base(copyFrom)
		{
			bool loopx=false;
			try{
			_params      = null;
			loopx=true;}
			finally{ if(!loopx) base.Dispose(true);}
		}
		public BlobValueCollection(BlobValueCollection copyFrom)
			: base(copyFrom)
		{
			bool loopx=false;
			try{
			_params      = null;
			loopx=true;}
			finally{ if(!loopx) base.Dispose(true);}
		}
		public BlobValueCollection()
			: base()
		{
			bool loopx=false;
			try{
				_params      = null;
				loopx=true;
			}finally{ if(!loopx) base.Dispose(true); }
		}

		internal unsafe BlobValueCollection( IDisposeTracker host,Sydavan.Client.BLOB_VALUE_COLLECTION* existingValue)
			: base(host,existingValue)
		{
			bool loopx=false;
			try{
				_params      = null;
				loopx=true;
			}finally{ if(!loopx) base.Dispose(true); }
		}
		#endregion // Constructors

		#region Static Properties
		/// <summary>
		/// Size of the fixed header, the same 28 bytes that InitialIndexValueOffset and
		/// GetRequiredSize add.
		/// </summary>
		public static int NativeSize
		{
			get { return 28; }
		}
		#endregion // Static Properties

		#region Static Methods

		public static IArrayAccessor<BlobValueCollection> CreateArray(int count)
		{
			return new BlobValueCollectionArray(count) ;
		}

		#endregion // Static Methods

		#region Native Properties
			
		/// <summary>
		/// Byte 0 of the struct; like the other native properties, reads and writes go straight to
		/// the memory at NativeStruct.
		/// </summary>
		public unsafe uint block_size
		{
			get { return (*(uint*)(( NativeStruct )));}
			set { *(uint*)(( NativeStruct ))=value;}
		}

		/// <summary>
		/// Byte 4. The values accessor reads this count once, when it is first created.
		/// </summary>
		public unsafe ushort value_count
		{
			get { return (*(ushort*)(( (byte*)NativeStruct +4)));}
			set { *(ushort*)(( (byte*)NativeStruct +4))=value;}
		}

		public unsafe ushort reserved
		{
			get { return (*(ushort*)(( (byte*)NativeStruct +6)));}
			set { *(ushort*)(( (byte*)NativeStruct +6))=value;}
		}
		/// <summary>
		/// Created on first access and cached; it is rebuilt if the cached wrapper is missing or
		/// converts to a null pointer.
		/// </summary>
		public unsafe Sydavan.Client.BlobValueCollection_Params @params
		{
			get 
			{
				if(BlobValueCollectionParamsBase.op_Implicit(this._params)==null)
					this._params = 	new BlobValueCollection_Params(this, (BLOB_VALUE_COLLECTION_params*)((byte*)NativeStruct +8));
				return this._params; 
			}
		}
		/// <summary>
		/// A new view over the offset table at byte 24 on every access, declared with length 1.
		/// </summary>
		public unsafe IArrayAccessor<uint> value_offsets
		{
			get
			{
				return new UInt32ArrayView(this, (uint*)((byte*)NativeStruct +24), 1);
			}
		}

		#endregion // Native Properties

		#region Overridable Methods

		/// <summary>
		/// Fills one slot. A null writer only marks its slot with MaxBlobValueCount and takes no
		/// space. Otherwise it checks that the value plus 8 extra bytes fits within
		/// _collectionSize, stores the offset in the slot, wraps the memory at that offset as a
		/// BlobValue, copies the writer into it and hands it to ProcessFlags. It does not move
		/// nextValueOffset; Add(values) does that afterwards.
		/// </summary>
		private unsafe void Add(CollectionBuilderContext context,IBlobValueWriter bvSource)
		{
			if(bvSource == null)
			{
				*(uint*)((byte*)NativeStruct + 24+(context.slotNumber * 4)) = MaxBlobValueCount;
				return;
			}

			// Write to the collection struct ...
			uint bvLength = (uint)bvSource.ValueLength + 8;
			unchecked
			{
				// The sum is compared as uint. For example, offset 56 with a 5-byte value ends at
				// 69, which must not exceed _collectionSize.
				if((uint)(context.nextValueOffset + bvLength ) > _collectionSize)
					throw new InvalidOperationException(string.Format("Writing index value {0} to the collection causes the collection to exceed its allocated memory",context.slotNumber));
			}
			*(uint*)(uint*)((byte*)NativeStruct + 24+(context.slotNumber * 4)) = (uint)context.nextValueOffset;

			unsafe
			{
				Sydavan.Client.BLOB_VALUE* bv = (BLOB_VALUE*)( (byte*)NativeStruct + context.nextValueOffset );
				BlobValue value = new BlobValue(this,(Sydavan.Client.BLOB_VALUE*)bv);
				bvSource.CopyTo(value);
				ProcessFlags(context,value);
			}
		}

		/// <summary>
		///  Evaluates and validates the supplied values, prior to writing them to native memory.
		/// </summary>
		/// <param name="values"></param>
		protected void Add(IConvertibleToBlobValueCollection values)
		{
			// The context starts nextValueOffset just past the offset table and slotNumber at 0;
			// slots are filled in enumeration order.
			CollectionBuilderContext context = new CollectionBuilderContext(_slotCount);
			int slotNumber = 0;
			foreach(IBlobValueWriter j in values)
			{
				// Checked before writing, so the offset table never receives more than _slotCount
				// entries.
				if(slotNumber>=_slotCount)
					throw new ArgumentException("More index values in index value collection than were allocated in BlobValueCollection",nameof(values));

				this.Add( context, j);

				slotNumber ++;
				// Updated only after the write, so the private Add always sees the slot it is
				// filling.
				context.slotNumber = slotNumber;
				// A null writer used a slot but no value space, so the offset stays where it is.
				if(j == null)
					continue;

				// Check using uint
				uint bvLength = (uint)j.ValueLength;
				uint tempOffset = ((uint)context.nextValueOffset) + bvLength + 8;
				// Rounds up to a multiple of 4. Offset 40 plus a 5-byte value plus 8 gives 53; 53
				// & 3 is 1, and (-1 & 3) adds 3, giving 56. This matches NextIndexValueOffset.
				tempOffset = (uint)unchecked(-(int)(tempOffset & 3) & 3) + tempOffset;
				context.nextValueOffset = (int)tempOffset;
			}

			// Runs once after every slot has been processed, including null ones.
			FinalizeCollection(context);
		}

		/// <summary>
		/// Start of the value area: slotCount 3 gives 3*4+28 = 40.
		/// </summary>
		public static uint InitialIndexValueOffset(int slotCount)
		{
			return (uint)(slotCount * 4 + 28);
		}

		/// <summary>
		/// Same rounding as Add(values); for example (56, 10) gives 74, which is rounded to 76.
		/// </summary>
		public static uint NextIndexValueOffset(uint currentOffset,uint valueLength)
		{
			uint tempOffset = currentOffset + valueLength + 8;
			return (uint)unchecked(-(int)(tempOffset & 3) & 3) + tempOffset;
		}
		
		/// <summary>
		///  Return the size of all value array members...
		/// </summary>
		public static uint GetRequiredSize(IEnumerable<IBlobValueWriter> values)
		{
			int slotCount;
			return GetRequiredSize(values,out slotCount);
		}
		/// <summary>
		/// Mirrors Add(values): every writer, null or not, counts a slot, and only non-null writers
		/// add aligned space. Example: lengths 5, null and 10 give 3 slots and valuesSize 16 then
		/// 36, so the result is 12+36+28 = 76. Add(values) reaches the same end, going from 40 to
		/// 56 to 76.
		/// </summary>
		private static uint GetRequiredSize(IEnumerable<IBlobValueWriter> values,out int slotCount)
		{
			// Do the maths, first determine size of all unhashed values written to the end of the index	
			// first store  the collection of value offsets to anything subsequently geneated or read into the collection.
			int slotCountTemp=0;
			uint valuesSize=0;
			foreach(IBlobValueWriter j in values)
			{
				slotCountTemp ++;
				if(j == null)
					continue;
				uint bvLength = (uint)j.ValueLength;
				uint tempOffset = valuesSize + bvLength + 8;
				tempOffset = (uint)unchecked(-(int)(tempOffset & 3) & 3) + tempOffset;
				valuesSize = tempOffset;
			}
			slotCount=slotCountTemp;
			return (uint)(slotCountTemp * 4) 
				+ valuesSize 
				+ 28u;
		}

		/// <summary>
		///  Write any required flags dependant on the type of flags.
		///  The FLAGS_hashed_index flag will cause the offset to be written to the params field values.
		/// </summary>
		protected virtual void ProcessFlags(CollectionBuilderContext context,BlobValue blobValue)
		{ }

		/// <summary>
		/// Empty hook, called once after all values are written; a subclass can complete header
		/// fields here.
		/// </summary>
		protected virtual void FinalizeCollection(CollectionBuilderContext context)
		{}

		#endregion // Overridable Methods

		/// <summary>
		/// Carries builder state between Add(values), the private Add and the two hooks: the
		/// current slot, the next free offset, and hashedIndexCount, which starts at 0 here.
		/// </summary>
		protected unsafe class CollectionBuilderContext
		{
			public int slotNumber,hashedIndexCount,nextValueOffset;
			internal CollectionBuilderContext(int slotCount)
			{
				slotNumber=0;
				hashedIndexCount=0;
				this.nextValueOffset = (int)BlobValueCollection.InitialIndexValueOffset(slotCount);
			}
		}

		#region Virtual Fields

		/// <summary>
		/// Built once on first access from the offset table, the struct's base address and the
		/// count at byte 4, then cached.
		/// </summary>
		public unsafe IArrayAccessor<Sydavan.Client.BlobValue> values
		{
			get
			{
				if(Object.Equals(this._values,null))
					this._values = new BlobValueArray3(this,(uint*)((byte*)NativeStruct +24),(void*)NativeStruct,*(ushort*)((byte*)NativeStruct + 4 ));
				return this._values; 
			}
		}

		/// <summary>
		/// The current writable length of the collection
		/// </summary>
		public uint GetCollectionSize()
		{
			// Falls back to the 28-byte header size when the object was not built from a parent
			// list.
			return (_collectionSize!=0?_collectionSize:28u);
		}
		#endregion // Virtual Fields
	}
}

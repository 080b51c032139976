/*
 * Exposes one 448-byte SYDAVAN_OBJ_METADATA native struct as properties, all reached through the
 * base NativeStruct getter. Each access therefore first verifies that neither this wrapper nor its
 * host is disposed. Byte-coded flags such as allow_lru map to bool, storing 1 or 0 and reading any
 * nonzero byte as true. The two embedded lists, index_spec and parent_list, come back as fresh
 * views with this object as host on every read, so they see live struct memory and stop working
 * after disposal. CreateArray yields an ObjMetadataArray of borrowed wrappers.
 */
namespace Sydavan.Client
{
    using System.Security.Permissions;

    public class SydavanObjMetadata : NativeMetadataWrapper
    {
        
        private void Init()
        {
        }

		public SydavanObjMetadata(byte[] copyFrom)
		: 
			base(copyFrom)
		{
			// If Init throws, the virtual Dispose runs before the exception leaves the
			// constructor, releasing anything the base set up.
			bool isCompleted = false;
			try
			{
				Init();
				isCompleted = true;
			}
			finally
			{
				if (!isCompleted)
				{
					this.Dispose(true);
				}
			}
		}

		public SydavanObjMetadata(SydavanObjMetadata copyFrom)
		:
			base(copyFrom)
		{
			bool isCompleted = false;
			try
			{
				Init();
				isCompleted = true;
			}
			finally
			{
				if (!isCompleted)
				{
					this.Dispose(true);
				}
			}
		}

		public SydavanObjMetadata()
		: 
			base()
		{
			bool isCompleted = false;
			try
			{
				Init();
				isCompleted = true;
			}
			finally
			{
				if (!isCompleted)
				{
					this.Dispose(true);
				}
			}
		}

		/// <summary>
		/// ObjMetadataArray's indexer uses this constructor. The struct lives in the array's block,
		/// so this wrapper borrows it and is invalidated along with its host.
		/// </summary>
		unsafe internal SydavanObjMetadata(IDisposeTracker host, SYDAVAN_OBJ_METADATA* existingValue)
		: 
			base(host, existingValue)
		{
			bool isCompleted = false;
			try
			{
				Init();
				isCompleted = true;
			}
			finally
			{
				if (!isCompleted)
				{
					this.Dispose(true);
				}
			}
		}

        /// <summary>
        /// Agrees with GetNativeStructSize and the 448-byte stride of ObjMetadataArray.
        /// </summary>
        public static int NativeSize
        {
            get
            {
                return 448;
            }
        }

        public static IArrayAccessor<SydavanObjMetadata> CreateArray(int count)
        {
            return new ObjMetadataArray(count);
        }

        public unsafe IArrayAccessor<SydavanIndexSpec> index_spec
        {
            get 
            {
				// Views 8 index specs starting at the struct's first byte. A new view object is
				// built on each read.
				return new SydavanIndexSpecView(this, (SYDAVAN_INDEX_SPEC*)NativeStruct, 8);
            }
        }

        public unsafe uint size { get { return NativeStruct->size; } set { NativeStruct->size = value; } }

        public unsafe uint timeout { get { return NativeStruct->timeout; } set { NativeStruct->timeout = value; } }

        public unsafe byte absolute_timeout { get { return NativeStruct->absolute_timeout; } set { NativeStruct->absolute_timeout = value; } }

        /// <summary>
        /// Writing true stores 1 and false stores 0; a native value of 2 still reads as true.
        /// </summary>
        public unsafe bool allow_lru { get { return (NativeStruct->allow_lru != 0); } set { NativeStruct->allow_lru = value ? (byte)1 : (byte)0; } }

        public unsafe bool allow_repl { get { return (NativeStruct->allow_repl != 0); } set { NativeStruct->allow_repl = value ? (byte)1 : (byte)0; } }

        public unsafe byte backstore_mode { get { return NativeStruct->backstore_mode; } set { NativeStruct->backstore_mode = value; } }

        public unsafe ushort num_parents { get { return NativeStruct->num_parents; } set { NativeStruct->num_parents = value; } }

        public unsafe bool immutable { get { return (NativeStruct->immutable != 0); } set { NativeStruct->immutable = value ? (byte)1 : (byte)0; } }

        public unsafe byte timeout_granularity { get { return NativeStruct->timeout_granularity; } set { NativeStruct->timeout_granularity = value; } }

        public unsafe uint backstore_timeout { get { return NativeStruct->backstore_timeout; } set { NativeStruct->backstore_timeout = value; } }

        public unsafe uint coherency_timeout { get { return NativeStruct->coherency_timeout; } set { NativeStruct->coherency_timeout = value; } }

        public unsafe uint param0 { get { return NativeStruct->param0; } set { NativeStruct->param0 = value; } }

        public unsafe uint param1 { get { return NativeStruct->param1; } set { NativeStruct->param1 = value; } }

        public unsafe IArrayAccessor<SydavanObjKey> parent_list
        {
            get 
            {
				// Two parent keys begin 352 bytes into the 448-byte struct. num_parents is a
				// separate field and is not passed to this view.
				return new SydavanObjKeyArray2(this, (SYDAVAN_OBJKEY*)((byte*)NativeStruct + 352), 2);
            }
        }

        public unsafe uint takeover_count { get { return NativeStruct->takeover_count; } set { NativeStruct->takeover_count = value; } }

        public unsafe byte coherency_policy { get { return NativeStruct->coherency_policy; } set { NativeStruct->coherency_policy = value; } }

        public unsafe byte replication_status { get { return NativeStruct->replication_status; } set { NativeStruct->replication_status = value; } }

        public unsafe byte is_proxy { get { return NativeStruct->is_proxy; } set { NativeStruct->is_proxy = value; } }

        public unsafe bool allow_remote { get { return (NativeStruct->allow_remote != 0); } set { NativeStruct->allow_remote = value ? (byte)1 : (byte)0; } }

        public unsafe uint create_tm { get { return NativeStruct->create_tm; } set { NativeStruct->create_tm = value; } }

        public unsafe uint update_tm { get { return NativeStruct->update_tm; } set { NativeStruct->update_tm = value; } }

    }
}

/*
 * Exposes a native 104-byte (0x68) index header as typed properties, each reading or writing its
 * field at a fixed byte offset through the NativeStruct pointer inherited from
 * SydavanIndexHdrBase, so every access first passes that base's disposed checks. The embedded
 * object key at offset 0x30 is returned as a lazily created SydavanObjKey view that uses this
 * header as host. The constructors forward to the base and, if their own body throws, dispose the
 * base part before the exception leaves.
 */
namespace Sydavan.Client
{
    using Generic;

    public class SydavanIndexHdr : SydavanIndexHdrBase {
        /// <summary>
        /// Cached view of the embedded key; null until params_key is first read.
        /// </summary>
        private SydavanObjKey _params_key;
        private void Init()
        {
            {
                _params_key = null;
            }
        }
        public SydavanIndexHdr(byte[] copyFrom) : base(copyFrom)
        {
            // success stays false if the body throws, so finally disposes the base part that the
            // base constructor already set up.
            bool success = false;
            try
            {
                _params_key = null;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        public SydavanIndexHdr(SydavanIndexHdr copyFrom) : base(copyFrom)
        {
            bool success = false;
            try
            {
                _params_key = null;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        public SydavanIndexHdr() : base()
        {
            bool success = false;
            try
            {
                _params_key = null;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Borrowing constructor used by SydavanIndexHdrArray: the header lives inside host's
        /// memory and this object does not free it.
        /// </summary>
        internal unsafe SydavanIndexHdr(IDisposeTracker host, SYDAVAN_INDEX_HDR* existingValue) : base(host, existingValue)
        {
            bool success = false;
            try
            {
                _params_key = null;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Must match the 0x68 stride SydavanIndexHdrArray uses and the 104 bytes
        /// SydavanIndexHdrBase frees.
        /// </summary>
        public static int NativeSize
        {
            get
            {
                return 0x68;
            }
        }
        public static IArrayAccessor<SydavanIndexHdr> CreateArray(int count)
        {
            return new SydavanIndexHdrArray(count);
        }

        public unsafe uint reserved
        {
            get
            {
                // Fields are read through signed pointers and cast to unsigned, keeping the bit
                // pattern, so a stored -1 reads back as 4294967295.
                return (uint)(*((int*) NativeStruct));
            }
            set
            {
                *((int*)NativeStruct) = ((int)value);
            }
        }
        public unsafe uint app_id
        {
            get
            {
                return (uint) (*((int*)((nint)NativeStruct + 4L)));
            }
            set
            {
                *((int*)((nint)NativeStruct + (nint)4L)) = ((int)value);
            }
        }
        public unsafe uint num_index
        {
            get
            {
                return(uint) (*((int*)((nint)NativeStruct + 8L)));
            }
            set
            {
                *((int*)((nint)NativeStruct + (nint)8L)) = ((int)value);
            }
        }
        public unsafe uint reserved1
        {
            get
            {
                return (uint) (*((int*)((nint)NativeStruct + (nint)12L)));
            }
            set
            {
                *((int*)((nint)NativeStruct + (nint)12L)) = ((int)value);
            }
        }
        /// <summary>
        /// The two 64-bit fields at 0x10 and 0x18 follow the four 32-bit fields at offsets 0 to 12.
        /// </summary>
        public unsafe ulong invoke_op
        {
            get
            {
                return (ulong) (*((long*)((nint)NativeStruct + (nint)0x10L)));
            }
            set
            {
                *((long*)((nint)NativeStruct + (nint)0x10L)) = (long) value;
            }
        }
        public unsafe ulong merge_op
        {
            get
            {
                return (ulong) (*((long*)((nint)NativeStruct + (nint)0x18L)));
            }
            set
            {
                *((long*)((nint)NativeStruct + (nint)0x18L)) = (long)value;
            }
        }
        public unsafe uint invoke_timeout
        {
            get
            {
                return(uint) (*((int*)((nint)NativeStruct + (nint)0x20L)));
            }
            set
            {
                *((int*)((nint)NativeStruct + (nint)0x20L)) = (int)value;
            }
        }
        public unsafe uint reserved2
        {
            get
            {
                return(uint) (*((int*)((nint)NativeStruct + (nint)0x24L)));
            }
            set
            {
                *((int*)((nint)NativeStruct + (nint)0x24L)) = (int) value;
            }
        }
        public unsafe byte immediate_params
        {
            get
            {
                // Offset 40 is 0x28, the first byte after reserved2.
                return (byte) (*((byte*)((nint)NativeStruct + (nint)40L)));
            }
            set
            {
                *((byte*)((nint)NativeStruct + (nint)40L)) = value;
            }
        }
        public unsafe bool immediate_qry_spec
        {
            get
            {
                // Any nonzero byte reads as true; the setter writes a single bool byte.
                return (0 != (*((byte*)((nint)NativeStruct + (nint)0x29L))));
            }
            set
            {
                *((bool*)((nint)NativeStruct + (nint)0x29L)) = value;
            }
        }
        public unsafe ushort num_result_objs
        {
            get
            {
                return (ushort) (*((ushort*)((nint)NativeStruct + (nint)0x2aL)));
            }
            set
            {
                *((ushort*)((nint)NativeStruct + (nint)0x2aL)) = value;
            }
        }
        public unsafe uint reserved5
        {
            get
            {
                return (uint) (*((int*)((nint)NativeStruct + (nint)0x2cL)));
            }
            set
            {
                *((int*)((nint)NativeStruct + (nint)0x2cL)) = (int) value;
            }
        }
        public unsafe SydavanObjKey params_key
        {
            get
            {
                // The cast goes through op_Implicit, so the view is rebuilt both when it was never
                // made and when it has been disposed.
                if ((SYDAVAN_OBJKEY*)_params_key == null)
                {
                    // The key takes 40 bytes from 0x30, ending exactly at 0x58 where invgrid_id
                    // begins.
                    this._params_key = new SydavanObjKey(this, (SYDAVAN_OBJKEY*) ((nint)NativeStruct + (nint)0x30L));
                }
                return this._params_key;
            }
        }
        public unsafe uint invgrid_id
        {
            get
            {
                return (uint)(*((int*)((nint)NativeStruct + (nint)0x58L)));
            }
            set
            {
                *((int*)((nint)NativeStruct + (nint)0x58L)) = ((int) value);
            }
        }
        public unsafe ushort reserved3
        {
            get
            {
                return (ushort) (*((ushort*)((nint)NativeStruct + (nint)0x5cL)));
            }
            set
            {
                *((ushort*)((nint)NativeStruct + (nint)0x5cL)) = value;
            }
        }
        public unsafe ushort reserved4
        {
            get
            {
                return (ushort)(*((ushort*)((nint)NativeStruct + (nint)0x5eL)));
            }
            set
            {
                *((ushort*)((nint)NativeStruct + (nint)0x5eL)) = value;
            }
        }
        public unsafe bool req_verno
        {
            get
            {
                return (0 != (*((byte*)((nint)NativeStruct + (nint)0x60L))));
            }
            set
            {
                *((bool*)((nint)NativeStruct + (nint)0x60L)) = value;
            }
        }
        public unsafe byte req_special
        {
            get
            {
                return(byte) (*((byte*)((nint)NativeStruct + (nint)0x61L)));
            }
            set
            {
                *((byte*)((nint)NativeStruct + (nint)0x61L)) = value;
            }
        }
        /// <summary>
        /// Offsets 0x62 and 0x63 are the last two bytes of the 0x68-byte header.
        /// </summary>
        public unsafe ushort reserved7
        {
            get
            {
                return (ushort)(*((ushort*)((nint)NativeStruct + (nint)0x62L)));
            }
            set
            {
                *((ushort*)((nint)NativeStruct + (nint)0x62L)) = value;
            }
        }
    }
}

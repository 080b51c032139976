/*
 * Exposes a native 40-byte index specification as typed properties: a 16-bit index at offset 0,
 * 16-bit flags at offset 2, and a 32-byte SydavanIndexValue embedded at offset 8. Field access
 * goes through the base class's NativeStruct, so it fails once this spec or its host is disposed.
 * The embedded value is a lazily built view whose host is this spec, so it shares the spec's
 * memory and stops working once the spec is disposed.
 */
namespace Sydavan.Client
{
    using Generic;

    public class SydavanIndexSpec : SydavanIndexSpecBase {
        private SydavanIndexValue _value;
        private void Init()
        {
            {
                _value = null;
            }
        }
        public SydavanIndexSpec(byte[] copyFrom) : base(copyFrom)
        {
            // If the body throws after the base constructor has run, finally disposes the base
            // part so its native struct is not left behind.
            bool success = false;
            try
            {
                _value = null;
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
        public SydavanIndexSpec(SydavanIndexSpec copyFrom) : base(copyFrom)
        {
            bool success = false;
            try
            {
                _value = null;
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
        public SydavanIndexSpec() : base()
        {
            bool success = false;
            try
            {
                _value = null;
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
        internal unsafe SydavanIndexSpec(IDisposeTracker host, SYDAVAN_INDEX_SPEC* existingValue) : base(host, existingValue)
        {
            bool success = false;
            try
            {
                _value = null;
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
        public static int NativeSize
        {
            get
            {
                // 8 + 32 = 40: the embedded value ends exactly at the end of the struct.
                return 40;
            }
        }
        public static IArrayAccessor<SydavanIndexSpec> CreateArray(int count)
        {
            return new SydavanIndexSpecArray(count);
        }

        public unsafe ushort index
        {
            get
            {
                return (ushort) (*((ushort*)NativeStruct));
            }
            set
            {
                *((ushort*)NativeStruct) = value;
            }
        }
        public unsafe ushort flags
        {
            get
            {
                return (ushort) (*((ushort*)((nint)NativeStruct + (nint)2L)));
            }
            set
            {
                *((ushort*)((nint)NativeStruct + (nint)2L)) = value;
            }
        }
        public unsafe SydavanIndexValue value
        {
            get
            {
                // Rebuilds the view when it is missing or disposed, because op_Implicit returns
                // null in both cases.
                if (SydavanIndexValue.op_Implicit(_value) == null)
                {
                    this._value = new SydavanIndexValue(this, (SYDAVAN_INDEX_VALUE*) ((nint)NativeStruct + (nint)8L));
                }
                return this._value;
            }
        }
    }
}

/*
 * Presents a native 32-byte index value as four unsigned 64-bit components and as a copy of its
 * raw bytes, with the pointer and disposal checks coming from SydavanIndexValueBase.
 */
namespace Sydavan.Client
{
    using Generic;
    using System;
    using System.Runtime.InteropServices;

    public class SydavanIndexValue : SydavanIndexValueBase {
        private void Init()
        {
            {
            }
        }
        public SydavanIndexValue(byte[] copyFrom) : base(copyFrom)
        {
        }
        public SydavanIndexValue(SydavanIndexValue copyFrom) : base(copyFrom)
        {
        }
        public SydavanIndexValue() : base()
        {
        }
        internal unsafe SydavanIndexValue(IDisposeTracker host, SYDAVAN_INDEX_VALUE* existingValue) : base(host, existingValue)
        {
        }
        public static int NativeSize
        {
            get
            {
                return 0x20;
            }
        }
        public static IArrayAccessor<SydavanIndexValue> CreateArray(int count)
        {
            return new SydavanIndexValueArray(count);
        }

        public unsafe IArrayAccessor<ulong> u64_comp
        {
            get
            {
                // Each read creates a new accessor over the same 4 × 8 = 32 bytes, passing this
                // value as host.
                return new UInt64Array(this, (ulong*) NativeStruct, 4);
            }
        }
        public void CopyFrom(byte[] copyFrom)
        {
            base.CopyFrom(copyFrom);
        }
        public unsafe byte[] GetBytes()
        {
            // Returns a fresh 32-byte managed copy; later changes to the native struct do not
            // reach it.
            byte[] buffer = new byte[0x20];
            IntPtr destination = new IntPtr((void*)NativeStruct);
            Marshal.Copy(destination, buffer, 0, 0x20);
            return buffer;
        }
    }
}

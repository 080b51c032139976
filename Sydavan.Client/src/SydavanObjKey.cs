/*
 * Represents a 40-byte native object key: a 32-bit app id at offset 0, a flags byte at 4, a type
 * index at 5, and key bytes split between a 16-byte region at 8 and a 16-byte region at 24. Flag
 * bit 1 (value 2) marks an extended key of up to 32 bytes, whose first 16 bytes go in the region
 * at 24 and the rest in the region at 8; otherwise the key is at most 16 bytes in the region at
 * 24. The byte-array constructor, GetKeyBytes and both hash methods follow that split, so a layout
 * change must touch all four.
 */
namespace Sydavan.Client
{
    using Generic;
    using System;
    using System.Runtime.InteropServices;

    public class SydavanObjKey : ObjKeyStructBase {
        private SydavanObjKey_ExtObjId _ext_obj_id;
        private SydavanObjKey_ObjId _obj_id;
        private void Init()
        {
            {
                _ext_obj_id = null;
                _obj_id = null;
            }
        }
        /// <summary>
        /// Builds a key in the struct the parameterless base constructor provides, checking key
        /// length against the flags before writing any byte.
        /// </summary>
        public unsafe SydavanObjKey(uint appId, byte flags, byte[] keyBytes)
        {
            bool success = false;
            try
            {
                _ext_obj_id = null;
                _obj_id = null;
                int num2;
                int num5;
                int num8;
                int num11;
                SYDAVAN_OBJKEY* nativeStruct = (SYDAVAN_OBJKEY*)NativeStruct;
                // Bit 1 of flags picks the extended layout; the same flags byte is stored at
                // offset 4, so later readers see the layout the key was written with.
                bool flag2 = ((flags >> 1) & 1) != 0;
                if (keyBytes == null)
                {
                    throw new ArgumentNullException("keyBytes");
                }
                if (flag2)
                {
                    num2 = keyBytes.Length;
                    // Extended keys allow 1 to 32 bytes; empty or longer input throws before
                    // anything is written.
                    if (num2 > 0x20)
                    {
                        throw new ArgumentOutOfRangeException("keyBytes.Length");
                    }
                    if (num2 == 0)
                    {
                        throw new ArgumentOutOfRangeException("keyBytes.Length");
                    }
                    // Key bytes from index 16 on land at offset index minus 8, so for a 20-byte
                    // key, bytes 16 to 19 go to offsets 8 to 11.
                    for (num11 = 0x10; num11 < keyBytes.Length; num11++)
                    {
                        ((byte*)nativeStruct)[num11 - 8] = keyBytes[num11];
                    }
                    // The first up to 16 bytes go to offsets 24 to 39, the same place a short key
                    // uses.
                    for (num8 = 0; num8 < 0x10 && num8 < keyBytes.Length; num8++)
                    {
                        ((byte*)nativeStruct)[0x18 + num8] = keyBytes[num8];
                    }
                }
                else
                {
                    num2 = keyBytes.Length;
                    if (num2 > 0x10)
                    {
                        throw new ArgumentOutOfRangeException("keyBytes.Length");
                    }
                    if (num2 == 0)
                    {
                        throw new ArgumentOutOfRangeException("keyBytes.Length");
                    }
                    // Short key: a 5-byte key fills offsets 24 to 28, and the loop leaves the
                    // remaining offsets alone.
                    for (num5 = 0; num5 < keyBytes.Length; num5++)
                    {
                        ((byte*)nativeStruct)[0x18 + num5] = keyBytes[num5];
                    }
                }
                *((int*)nativeStruct) = (int)appId;
                *((byte*)((nint)nativeStruct + (nint)4L)) = flags;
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
        public SydavanObjKey(byte[] copyFrom, int startIndex, int length) : base(copyFrom, startIndex, length)
        {
        }
        internal unsafe SydavanObjKey(SYDAVAN_OBJKEY* copyFrom) : base(copyFrom)
        {
        }
        public SydavanObjKey(byte[] copyFrom) : base(copyFrom)
        {
            bool success = false;
            try
            {
                _ext_obj_id = null;
                _obj_id = null;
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
        public SydavanObjKey(SydavanObjKey copyFrom) : base(copyFrom)
        {
            bool success = false;
            try
            {
                _ext_obj_id = null;
                _obj_id = null;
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
        public SydavanObjKey() : base()
        {
            bool success = false;
            try
            {
                _ext_obj_id = null;
                _obj_id = null;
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
        internal unsafe SydavanObjKey(IDisposeTracker host, SYDAVAN_OBJKEY* existingValue) : base(host, existingValue)
        {
            bool success = false;
            try
            {
                _ext_obj_id = null;
                _obj_id = null;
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
                // 40 = 8 header bytes plus two 16-byte regions; SydavanObjKeyArray uses the same
                // 0x28 stride.
                return 40;
            }
        }
        public static IArrayAccessor<SydavanObjKey> CreateArray(int count)
        {
            return new SydavanObjKeyArray(count);
        }
        public unsafe uint app_id
        {
            get
            {
                return (uint)(*((int*) NativeStruct));
            }
            set
            {
                *((int*)NativeStruct) = ((int)value);
            }
        }
        public unsafe byte flags
        {
            get
            {
                return (byte) (*((byte*)((nint)NativeStruct + 4L)));
            }
            set
            {
                *((byte*)((nint)NativeStruct + 4L)) = value;
            }
        }
        public unsafe byte type_index
        {
            get
            {
                return (byte) (*((byte*)((nint)NativeStruct + 5L)));
            }
            set
            {
                *((byte*)((nint)NativeStruct + 5L)) = value;
            }
        }
        public unsafe ushort reserved
        {
            get
            {
                return (ushort) (*((ushort*)((nint)NativeStruct + 6L)));
            }
            set
            {
                *((ushort*)((nint)NativeStruct + 6L)) = value;
            }
        }
        public unsafe SydavanObjKey_ExtObjId ext_obj_id
        {
            get
            {
                if (SydavanObjKey_ExtObjId.op_Implicit(_ext_obj_id) == null)
                {
                    // ext_obj_id covers offsets 8 to 23, the region holding bytes 16 and up of an
                    // extended key.
                    this._ext_obj_id = new SydavanObjKey_ExtObjId(this, (SYDAVAN_OBJKEY_ext_obj_id*) ((nint)NativeStruct + (nint)8L));
                }
                return this._ext_obj_id;
            }
        }
        public unsafe SydavanObjKey_ObjId obj_id
        {
            get
            {
                if (SydavanObjKey_ObjId.op_Implicit(_obj_id) == null)
                {
                    // obj_id covers offsets 24 to 39, the region holding the first 16 key bytes.
                    this._obj_id = new SydavanObjKey_ObjId(this, (SYDAVAN_OBJKEY_obj_id*) ((nint)NativeStruct + (nint)24L));
                }
                return this._obj_id;
            }
        }
        public unsafe void CopyTo(byte[] dest)
        {
            if (dest == null)
            {
                throw new ArgumentNullException("dest");
            }
            // dest needs at least 40 bytes; the whole struct is copied to its start, and any
            // further elements keep their values.
            if (dest.Length < 0x28)
            {
                throw new ArgumentException("dest array is too small to hold a SydavanObjKey");
            }
            IntPtr destination = new IntPtr((void*)NativeStruct);
            Marshal.Copy(destination, dest, 0, 40);
        }
        public unsafe byte[] GetKeyBytes()
        {
            int num2;
            int num4;
            // Result length follows flag bit 1 of the stored flags, not the length first passed
            // in: 32 when set, 16 otherwise, so bytes past the original key come back as whatever
            // the struct holds there.
            bool flag = ((byte)((*((byte*)((nint)NativeStruct + 4L))) >> 1) & 1) != 0;
            int num3 = flag ? 0x20 : 0x10;
            byte[] buffer = new byte[num3];
            for (num4 = 0; num4 < 0x10; num4++)
            {
                byte local1 = ((byte*)NativeStruct)[0x18 + num4];
                buffer[num4] = local1;
            }
            if (flag)
            {
                // Reverses the constructor's mapping: result index 16 reads offset 8 and index 31
                // reads offset 23.
                for (num2 = 0x10; num2 < 0x20; num2++)
                {
                    byte local2 = ((byte*)NativeStruct)[num2 - 8];
                    buffer[num2] = local2;
                }
            }
            return buffer;
        }
        public override unsafe int GetHashCode()
        {
            // -2128831035 is 2166136261 read as a signed int, the FNV offset basis; 0x1000193 is
            // the FNV prime, and each byte is XORed in and then multiplied, as in FNV-1a.
            int num2 = -2128831035;
            SYDAVAN_OBJKEY* nativeBytes = (SYDAVAN_OBJKEY*)NativeStruct;
            // Starting one past offset 24 lets numPtr1[-1] to numPtr1[2] read four bytes per pass;
            // four passes cover offsets 24 to 39.
            byte* numPtr1 = (byte*)(((byte*)nativeBytes) + 0x19L);
            uint num6 = 4;
            do
            {
                num2 = ((((numPtr1[-1] ^ num2) * 0x1000193 ^ numPtr1[0]) * 0x1000193 ^ numPtr1[1]) * 0x1000193 ^ numPtr1[2]) * 0x1000193;
                numPtr1 += 4;
                num6 = num6 - 1;
            }
            while (num6 > 0);
            // Extended keys also mix in offsets 8 to 23 after the first 16 bytes, the same order
            // GetKeyBytes returns them in.
            if ((*((byte*)((nint)NativeStruct + 4L)) & 2) != 0)
            {
                byte* numPtr2 = (byte*)(((byte*)nativeBytes) + 9L);
                uint num5 = 4;
                do
                {
                    num2 = ((((numPtr2[-1] ^ num2) * 0x1000193 ^ numPtr2[0]) * 0x1000193 ^ numPtr2[1]) * 0x1000193 ^ numPtr2[2]) * 0x1000193;
                    numPtr2 += 4;
                    num5 = num5 - 1;
                }
                while (num5 > 0);
            }
            // Final XOR with the prime, then the app id is added as a signed int with wraparound,
            // so the app id takes part in the hash.
            return ((num2 ^ 0x1000193) + ((int) (*((int*)nativeBytes))));
        }
        public unsafe uint GetHashCodeAlt()
        {
            // Hashes the same bytes in the same order as GetHashCode, but multiplies before each
            // XOR (FNV-1 order) in unsigned arithmetic, so the two methods give different values
            // for the same key.
            uint num2 = 2166136261u;
            SYDAVAN_OBJKEY* nativeBytes = (SYDAVAN_OBJKEY*)NativeStruct;
            byte* numPtr1 = (byte*)(((byte*)nativeBytes) + 0x19L);
            uint num6 = 4;
            do
            {
                num2 = ((((numPtr1[-1] ^ (num2 * 0x1000193)) * 0x1000193) ^ numPtr1[0]) * 0x1000193 ^ numPtr1[1]) * 0x1000193 ^ numPtr1[2];
                numPtr1 += 4;
                num6 = num6 - 1;
            }
            while (num6 > 0);
            if ((*((byte*)((nint)NativeStruct + 4L)) & 2) != 0)
            {
                byte* numPtr2 = (byte*)(((byte*)nativeBytes) + 9L);
                uint num5 = 4;
                do
                {
                    num2 = ((((numPtr2[-1] ^ (num2 * 0x1000193)) * 0x1000193) ^ numPtr2[0]) * 0x1000193 ^ numPtr2[1]) * 0x1000193 ^ numPtr2[2];
                    numPtr2 += 4;
                    num5 = num5 - 1;
                }
                while (num5 > 0);
            }
            // The last byte has not yet been multiplied, so that happens here before the app id is
            // XORed in rather than added.
            return ((num2 * 0x1000193) ^ ((uint) (*((int*)nativeBytes))));
        }
    }
}

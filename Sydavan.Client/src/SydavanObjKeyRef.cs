/*
 * Gives value-type access to one SYDAVAN_OBJKEY entry inside a SydavanObjKeyArray. It holds the
 * array and an index rather than a pointer, and recomputes the entry's address on every call.
 * Besides reading the key fields, it copies the key bytes out, computes two FNV-style hashes, and
 * tests for an all-zero key. The hashes cover the 16-byte primary key, plus the 16-byte extension
 * when flag bit 0x02 is set. Only app_id is writable.
 */
namespace Sydavan.Client
{
    using System.Security.Permissions;

    public struct SydavanObjKeyRef
    {
        
        private SydavanObjKeyArray _keyList;

        private int _index;

        public SydavanObjKeyRef(IArrayAccessor<SydavanObjKey> keyList, int index)
        {
            // The cast means any other IArrayAccessor<SydavanObjKey> implementation throws
            // InvalidCastException here.
            this._keyList = (SydavanObjKeyArray)keyList;
            this._index = index;
        }

        public unsafe uint app_id { 
            get { return NativeStruct->app_id; }
            set { NativeStruct->app_id = value; } 
        }

        public unsafe byte flags { get { return NativeStruct->flags; }  }

        public unsafe byte type_index { get { return NativeStruct->type_index; }  }

        public unsafe ushort reserved { get { return NativeStruct->reserved; } }

        public unsafe byte[] GetKeyBytes()
        {
            // Flag bit 0x02 marks an extended key: the result is 32 bytes, primary_key then
            // ext_key. Otherwise it is the 16 bytes of primary_key only; flags 0x03, for example,
            // gives 32 bytes.
            bool isExtendedKeyEnabled = (NativeStruct->flags & 0x02) != 0;
            int count = 16;
            if (isExtendedKeyEnabled)
            {
                count = 32;
            }
            byte[] ret = new byte[count];
            
            int index;

            for (index = 0; index < 16; index++)
            {
                ret[index] = NativeStruct->primary_key[index];
            }

            if (isExtendedKeyEnabled)
            {
                for (index = 16; index < 32; index++)
                {
                    ret[index] = NativeStruct->ext_key[index-16];
                }
            }

            return ret;
        }

        public override unsafe int GetHashCode()
		{
            unchecked
            {
                uint hash = (uint)(2166136261);
                
				// This is 32-bit FNV-1a: each byte is XORed in, then the hash is multiplied by the
				// prime 16777619. The do-while starts at 4 and runs 4 times at 4 bytes each,
				// covering all 16 primary bytes.
				byte* hashCurPos = &NativeStruct->primary_key[0];
				
				uint hashMaxPos = 16 / 4;//4 byte hashing
                do
                {
                    hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
                    hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
                    hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
                    hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
                } while (--hashMaxPos > 0);

				if ((NativeStruct->flags & 0x02) != 0)
                {
                    hashCurPos = &NativeStruct->ext_key[0];
                    hashMaxPos = (32 - 16) / 4;//4 byte hashing
                    do
                    {
						hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
						hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
						hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
						hash = (hash ^ (uint)*(hashCurPos++)) * 16777619;
                    } while (--hashMaxPos > 0);
                }

                // app_id is added after a final XOR with the prime, so identical key bytes under
                // different app ids give different results.
                return (int)((hash ^ 16777619) + (uint)NativeStruct->app_id);
            }
        }
		
		/// <summary>
		/// Multiplies before XORing each byte, the FNV-1 order, and finishes by XORing in app_id
		/// instead of adding it. Its values are therefore not interchangeable with GetHashCode's.
		/// </summary>
		public unsafe uint GetHashCodeAlt()
		{
            unchecked
            {
                uint hash = (uint)(2166136261);
                
				byte* hashCurPos = &NativeStruct->primary_key[0];
				
				uint hashMaxPos = 16 / 4;//4 byte hashing
                do
                {
                    hash = ((((hash * 16777619u ^ (uint)(*(hashCurPos++))) * 16777619u ^ (uint)(*(hashCurPos++))) * 16777619u ^ (uint)(*(hashCurPos++))) * 16777619u) ^ (uint)(*(hashCurPos++));
                } while (--hashMaxPos > 0);

				if ((NativeStruct->flags & 0x02) != 0)
                {
                    hashCurPos = &NativeStruct->ext_key[0];
                    hashMaxPos = (32 - 16) / 4;//4 byte hashing
                    do
                    {
                        hash = ((((hash * 16777619u ^ (uint)(*(hashCurPos++))) * 16777619u ^ (uint)(*(hashCurPos++))) * 16777619u ^ (uint)(*(hashCurPos++))) * 16777619u) ^ (uint)(*(hashCurPos++));
                    } while (--hashMaxPos > 0);
                }

                return ((hash * 16777619u) ^ ((uint)NativeStruct->app_id));
            }
		}
        
        public unsafe bool IsNullKey
        {
            get
            {
                // All 16 primary and 16 extension bytes are checked, as two 8-byte reads each,
                // whether or not flag bit 0x02 is set, together with app_id and flags.
                if ((NativeStruct->app_id == 0)
                        && (*(long*)(NativeStruct->primary_key) == 0)
						&& (*(long*)(NativeStruct->primary_key + 8) == 0)

						&& (*(long*)(NativeStruct->ext_key) == 0)
						&& (*(long*)(NativeStruct->ext_key + 8) == 0)

						&& (NativeStruct->flags == 0)
                   )
                {
                    return true;
                }
                return false;
            }
        }

        public static unsafe implicit operator SYDAVAN_OBJKEY*(SydavanObjKeyRef keyRef)
        {
            return keyRef.NativeStruct;
        }

        unsafe internal SYDAVAN_OBJKEY* NativeStruct
        {
            // Entries are 40 bytes apart from the array's start pointer, so index 3 lands at byte
            // 120. The address is recomputed on each access rather than stored.
            get { return (SYDAVAN_OBJKEY*)((byte*)(SYDAVAN_OBJKEY*)this._keyList + (this._index * 40)); }
        }
    }
}

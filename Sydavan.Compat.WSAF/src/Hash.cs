/*
 * Computes a 32-bit hash of a byte array using the MurmurHash3 x86 32-bit scheme with a fixed
 * seed: four-byte blocks are mixed in turn, any leftover bytes are mixed once, then the length and
 * a final avalanche spread the bits.
 */
namespace Sydavan.Compat.WSAF
{
    using System;

    /// <summary>Used for computing a WSAF hash.</summary>
    internal class Hash
    {
        /// <summary>Compute the WSAF hash value.</summary>
        /// <param name="data">The input data.</param>
        /// <returns>A WSAF hash value.</returns>
        public static UInt32 GetHash(byte[] data)
        {
            UInt32 hash = 947203;
            var len = (UInt32)data.Length;
            // Clearing the low two bits gives the byte count covered by whole blocks; for 7 bytes,
            // limit is 4, so one block is read and 3 bytes are left for the tail.
            var limit = len & 0xfffffffc;
            UInt32 k = 0;
            UInt32 tail;

            for (var i = 0; i < limit; i += 4)
            {
                // Each block is read little-endian, so bytes 01 02 03 04 give 0x04030201.
                k = (UInt32)data[i] | ((UInt32)data[i + 1] << 8) | ((UInt32)data[i + 2] << 16) | ((UInt32)data[i + 3] << 24);

                k *= 0xcc9e2d51;
                k = (k << 15) | (k >> 17);
                k *= 0x1b873593;

                hash ^= k;
                hash = (hash << 13) | (hash >> 19);
                hash = (hash * 5) + 0xe6546b64;
            }

            tail = len & 0x00000003;

            if (tail > 0)
            {
                k = 0;

                switch (tail)
                {
                    case 3:
                        k = (UInt32)data[limit] | ((UInt32)data[limit + 1] << 8) | ((UInt32)data[limit + 2] << 16);
                        break;
                    case 2:
                        k = (UInt32)data[limit] | ((UInt32)data[limit + 1] << 8);
                        break;
                    case 1:
                        k = (UInt32)data[limit];
                        break;
                }

                k *= 0xcc9e2d51;
                k = (k << 15) | (k >> 17);
                k *= 0x1b873593;

                hash ^= k;
            }

            // Mixing in the length keeps an empty array and a single zero byte apart, since a zero
            // tail adds nothing to the state.
            hash ^= len;
            hash ^= (hash >> 16);
            hash *= 0x85ebca6b;
            hash ^= (hash >> 13);
            hash *= 0xc2b2ae35;
            hash ^= (hash >> 16);

            return hash;
        }
    }
}

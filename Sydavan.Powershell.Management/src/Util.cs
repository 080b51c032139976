/*
 * Maps a cache-and-region name to the address of the host that holds its region's partition.
 * ParseAppName splits the name into cache and region parts. GetRegionPartition hashes the region
 * with GetHash into one of SYDAVAN_NUM_PARTS partitions. ParseAppName then looks that partition up
 * in the map that GetCurrent builds from the native region map. The map is kept in the static
 * partitionToHostMapping field and rebuilt on every ParseAppName call.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Sydavan.Client;
using System.Management.Automation;
using System.Security.Cryptography;
using Sydavan.ClientMgt;
using System.Linq;
using System.Net;

namespace Sydavan.Powershell.Management
{
    #region Internal Class

    internal class Util
    {
        /// <summary>
        /// Result of ParseAppName: the two parsed names, the application id and the address found
        /// for the region's partition.
        /// </summary>
        internal class SlimCacheInfo
        {
            internal string CacheName { get; set; } 
            internal string RegionName { get; set; }
            internal IPAddress HostAddress { get; set; }
            internal uint AppId { get; set; }
        }

        /// <summary>
        /// Sizes the native region-map buffer and is the modulus in GetRegionPartition, so both
        /// stay in step with this one value.
        /// </summary>
        internal const int SYDAVAN_NUM_PARTS = 1024;

        internal const string REGION_NAMESPACE_PREFIX = "__WSAF_R_NC:";
        internal const string REGION_PREFIX = "_R:";

        private static Dictionary<int ,IPAddress> partitionToHostMapping;

        #region Native Method Imports

        /// <summary>
        /// Fills the caller's array with one uint address per partition; GetCurrent treats a return
        /// of 1 as success.
        /// </summary>
        [DllImport("sydavan_svccli.dll", EntryPoint = "Sosslib_get_regionmap")]
        internal extern static int Sosslib_get_regionmap([In, Out] uint[] data);

        #endregion

        
        /// <summary>
        /// Expects REGION_NAMESPACE_PREFIX, then the cache name, then REGION_PREFIX, then the
        /// region name. Example: "__WSAF_R_NC:Orders_R:EU" has "_R:" at index 18, so cacheName is
        /// Substring(12, 6) = "Orders" and regionName is Substring(21, 2) = "EU". The prefix is
        /// skipped by its length without being checked. LastIndexOf lets the cache name itself
        /// contain "_R:".
        /// </summary>
        internal static SlimCacheInfo ParseAppName(string cacheAndRegion)
        {
            partitionToHostMapping = GetCurrent();
            int regionPrefixIndex = cacheAndRegion.LastIndexOf(REGION_PREFIX);
            
            int start = Util.REGION_NAMESPACE_PREFIX.Length;
            // If REGION_PREFIX is absent the index is -1, so the length is negative and Substring
            // throws ArgumentOutOfRangeException.
            int length = regionPrefixIndex - start;
            string cacheName = cacheAndRegion.Substring(start, length);
            start = regionPrefixIndex + Util.REGION_PREFIX.Length;
            length = cacheAndRegion.Length - start;
            string regionName = cacheAndRegion.Substring(start, length);

            uint appId = ApplicationNamespace.
                GetNamespaceFor(cacheAndRegion, false).AppId;

            // The partition lies in 0..1023 and GetCurrent adds a key for every such index, so
            // this lookup finds an address.
            short regPartition = GetRegionPartition(regionName);
            IPAddress hostAddr = partitionToHostMapping[regPartition];
            
            return new SlimCacheInfo{ HostAddress = hostAddr, CacheName = cacheName,
                RegionName=regionName, AppId = appId 
            };
        }
        
        

        #region Helper Methods

        /// <summary>
        /// Reorders the bytes with HostToNetworkOrder, then masks to 32 bits as a long. Without the
        /// mask, a result with the high bit set would sign-extend to a negative long, which the
        /// IPAddress constructor rejects. On a little-endian machine 0x0A000001 becomes 0x0100000A
        /// and so 10.0.0.1.
        /// </summary>
        internal static IPAddress IPAddressFromUInt(int ipAddr)
        {
            return new IPAddress(IPAddress.HostToNetworkOrder(ipAddr) & 0xffffffffL);
        }
        
        internal static Dictionary<int, IPAddress> GetCurrent()
        {
            Dictionary<IPAddress, HashSet<int?>> host2partsMap = 
                new Dictionary<IPAddress, HashSet<int?>>();
            // One slot per partition; the native call writes the address for partition i into
            // dataArr[i].
            uint[] dataArr = new uint[SYDAVAN_NUM_PARTS];
            int retStatus = Sosslib_get_regionmap(dataArr);
            if (retStatus != 1)
            {
                // Any status other than 1 aborts the whole lookup, so ParseAppName propagates this
                // exception.
                throw new StateServerException(null, -115, null,
                    string.Format("Cannot read a list of SYDAVAN partitions; status code = {0}.", retStatus));
            }

            HashSet<int?> parts = new HashSet<int?>();
            IPAddress priAddr = IPAddress.Parse("0.0.0.0");
			
            // Groups partition indices by address first, then inverts the grouping below, so each
            // index from 0 to 1023 becomes exactly one key of the result.
            for (int i = 0; i < SYDAVAN_NUM_PARTS; i++)
            {
                priAddr = Util.IPAddressFromUInt((int)dataArr[i]);
                
                if (host2partsMap.ContainsKey(priAddr))
                {
                    // TryGetValue replaces parts with the set already stored for this address, so
                    // Add changes the map's own set.
                    host2partsMap.TryGetValue(priAddr, out parts);
                    parts.Add(i);
                }
                else
                { 
                    host2partsMap.Add(priAddr, 
                        new HashSet<int?>(new int?[] { i }.ToList())
                       );
                }
            }
            Dictionary<int, IPAddress> partToHostMap = new Dictionary<int, IPAddress>(
                SYDAVAN_NUM_PARTS);

            foreach(var hp in host2partsMap.Keys)
            {
                foreach(var part in host2partsMap[hp])
                {
                    int p = part.Value;
                    partToHostMap.Add(p, hp);
                }
            }
            return partToHostMap;
        }


        /// <summary>
        /// Example: a hash of 5000 gives 5000 % 1024 = 904. The remainder is always below 1024, so
        /// the cast to short cannot overflow.
        /// </summary>
        internal static short GetRegionPartition(string region)
        {
            uint mmh3hash = GetHash(Encoding.UTF8.GetBytes(region));
            short regpart = (short)(mmh3hash % Util.SYDAVAN_NUM_PARTS);
            return regpart;
        }

        /// <summary>
        /// Reads the bytes as little-endian 4-byte blocks. Each block is multiplied by c1, rotated
        /// left 15 and multiplied by c2, then xored into the running value kept in seed. Seed is
        /// then rotated left 13 and set to seed * 5 + n. The 1 to 3 trailing bytes get the same
        /// block mixing without the rotate-and-add. All multiplications wrap modulo 2^32 in the
        /// default unchecked context.
        /// </summary>
        internal static uint GetHash(byte[] data)
        {
            const uint c1 = 0xcc9e2d51;
            const uint c2 = 0x1b873593;
            const uint r1 = 15;
            const uint r2 = 13;
            const uint m = 5;
            const uint n = 0xe6546b64;
            uint seed = 0x000e7403;

            uint length = (uint)(data.Length);
            uint roundedEnd = length & 0xfffffffc;  // round down to 4 byte block
            uint hash = 0;
            int i = 0;
            // for i from 0 to nblocks-1
            for (; i < (int)(roundedEnd); i = i + 4)
            {
                // little endian load order
                hash = (uint)(data[i] | data[i + 1] << 8 | 
                    data[i + 2] << 16 | data[i + 3] << 24);
                hash *= c1;
                hash = (hash << (int)r1) | (hash >> (int)(32 - r1));
                hash *= c2;
                seed ^= hash;
                seed = (seed << (int)r2) | (seed >> (int)(32 - r2));
                seed = seed * m + n;
            }

            // Example: 6 bytes give roundedEnd 4 and rem 2, so the tail value is data[4] | data[5]
            // << 8.
            uint rem = (length & (3));
            if (rem > 0)
            {
                hash = 0;
                switch (rem)
                {
                    case (3):
                        hash = (uint)(data[roundedEnd] | 
                            data[roundedEnd + 1] << 8 | data[roundedEnd + 2] << 16);
                        break;
                    case (2):
                        hash = (uint)(data[roundedEnd] | data[roundedEnd + 1] << 8);
                        break;
                    case (1):
                        hash = (uint)data[roundedEnd];                        
                        break;
                }

                hash *= c1;
                hash = (hash << (int)r1) | (hash >> (int)(32 - r1));
                hash *= c2;
                seed ^= hash;
            }
            // Mixing in the length makes inputs that differ only by trailing zero bytes hash
            // differently. The xor-shift and multiply steps that follow spread every input bit
            // across the result.
            seed ^= length;
            seed ^= (seed >> 16);
            seed *= 0x85ebca6b;
            seed ^= (seed >> 13);
            seed *= 0xc2b2ae35;
            seed ^= (seed >> 16);
            return seed;
        }

        #endregion
    }
    #endregion
}

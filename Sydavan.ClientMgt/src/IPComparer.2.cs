using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// DotNet IComparer for IP addresses.
    /// </summary>
    public class IPComparer : IComparer, IComparer<IPAddress>
    {
        /// <summary>
        /// Compares two IP addresses, as objects
        /// </summary>
        /// <param name="x">The first IP object to compare</param>
        /// <param name="y">The second IP object to compare</param>
        /// <exception cref="ArgumentException">Inputs must both be of type IPAddress</exception>
        /// <returns>Returns 0 if x and y are equal, a positive value if x is greater, and a negative value if y is greater</returns>
        public int Compare(Object x, Object y)
        {
            if (x == null)
                throw new ArgumentNullException("x");
            if (y == null)
                throw new ArgumentNullException("y");

            try
            {
                IPAddress ip1 = (IPAddress)x;
                IPAddress ip2 = (IPAddress)y;

                byte[] abyIpPart1 = ip1.GetAddressBytes();
                byte[] abyIpPart2 = ip2.GetAddressBytes();

                int len = abyIpPart1.Length - abyIpPart2.Length;
                if (len != 0)
                    return len;
                
                for (int i = 0; i < abyIpPart1.Length; i++)
                {
                    len = abyIpPart1[i] - abyIpPart2[i];
                    if (len != 0)
                        return len;
                }
                // if we reach this point, then the inputs are equal
                return 0;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException("IPComparer.Compare args must both be of type IPAddress");
            }
        }

        /// <summary>
        /// Compares two IPAddresses
        /// </summary>
        /// <param name="x">
        /// First IP address to compare
        /// </param>
        /// <param name="y">
        /// Second IP address to compare
        /// </param>
        /// <exception cref="ArgumentNullException">First IP address or second IP address is null reference</exception>
        /// <returns>Returns 0 if x and y are equal, a positive value if x is greater, and a negative value if y is greater</returns>
        public int Compare(IPAddress x, IPAddress y)
        {
            if (x == null)
                throw new ArgumentNullException("x");
            if (y == null)
                throw new ArgumentNullException("y");

            try
            {
                byte[] abyIpPart1 = x.GetAddressBytes();
                byte[] abyIpPart2 = y.GetAddressBytes();

                int len = abyIpPart1.Length - abyIpPart2.Length;
                if (len != 0)
                    return len;
                
                for (int i = 0; i < abyIpPart1.Length; i++)
                {
                    len = abyIpPart1[i] - abyIpPart2[i];
                    if (len != 0)
                        return len;
                }
                // if we reach this point, then the inputs are equal
                return 0;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException("IPComparer.Compare args must both be of type IPAddress");
            }
        }
    }
}

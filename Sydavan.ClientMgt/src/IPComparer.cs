/*
 * Orders IPAddress objects for non-generic sorting. Shorter addresses come first, so every IPv4
 * address precedes every IPv6 one; addresses of equal length are then compared byte by byte from
 * the left.
 */
using System;
using System.Collections;

using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt {
    #region IP address compare
    /// <summary>
    /// compares two ip addresses
    /// </summary>
    class IPComparer : IComparer {
        #region IComparer implementation

        public int Compare(object x, object y) {
            System.Net.IPAddress xip = x as System.Net.IPAddress;
            System.Net.IPAddress yip = y as System.Net.IPAddress;

            // A first argument that is not an IPAddress also arrives here as null and is rejected.
            if (xip == null) {
                throw new ArgumentException("null Ip address passed in");
            }

            byte[] xb = xip.GetAddressBytes();
            byte[] yb = yip.GetAddressBytes();
            if (xb.Length != yb.Length) {
                return xb.Length.CompareTo(yb.Length);
            }
            for (int i = 0; i < xb.Length; i++) {
                if (xb[i] != yb[i]) {
                    return xb[i].CompareTo(yb[i]);
                }
            }
            return 0;
        }

        #endregion
    }

    #endregion
}

/*
 * Holds one gateway's public and private IP addresses and its four port numbers, and checks that
 * each port is a usable port number.
 */
namespace SydavanGcpAdapter
{
    internal class GatewaySpec
    {
        internal int SecureMgtPort { get; set; }
        internal int SecureSvrPort { get; set; }
        internal int MgtPort { get; set; }
        internal int SvrPort { get; set; }
        internal string PublicIP { get; set; }
        internal string PrivateIP { get; set; }

        /// <summary>
        /// Returns false at the first port outside 1 to 65535, so a port left at its default of 0
        /// fails; the IP strings are not checked.
        /// </summary>
        internal bool Validate()
        {
            if (SecureMgtPort < 1 || SecureMgtPort > 65535)
            {
                return false;
            }

            if (SecureSvrPort < 1 || SecureSvrPort > 65535)
            {
                return false;
            }

            if (MgtPort < 1 || MgtPort > 65535)
            {
                return false;
            }

            if (SvrPort < 1 || SvrPort > 65535)
            {
                return false;
            }

            return true;
        }
    }
}

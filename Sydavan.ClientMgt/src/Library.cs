using System;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Provides general services for the management library
	/// </summary>
	public class Library
	{
        internal static Version VersionFromULONG(uint version)
        {
            int revision = (int)((version >> 16) & 0xFFFF);
            int build = (int)((version >> 8) & 0xFF);
            int minor = (int)((version >> 4) & 0xF);
            int major = (int)(version & 0xF);
            return new Version(major, minor, build, revision);
        }

        /// <summary>
        /// Returns the release number, e.g. 3.0.2.0
        /// </summary>
        public static Version Version
        {
            get
            {
                uint version = mgt_cli.Climgt_get_version();
                return VersionFromULONG(version);
            }
        }

        /// <summary>
        /// Maximum number of hosts that may be specified
        /// </summary>
        public static int MaxHosts
        {
            get { return mgt_info_Literals.MGTI_DEF_MAX_PEERS; }
        }
    }
}

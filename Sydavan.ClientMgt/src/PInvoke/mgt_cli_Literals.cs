/*
 * Publishes fixed limits and defaults as read-only static properties, among them a handle count,
 * try counts and retry waits, each with a minimum, default and maximum, plus path lengths and a
 * default directory name. Because they are properties and not const fields, they cannot appear in
 * attribute arguments or case labels.
 */
namespace Sydavan.ClientMgt.PInvoke
{
    using System.Security;

    public static class mgt_cli_Literals
    {
        public static int CLIMGT_DEF_MAX_HANDLES { get; } = 64;

        public static int CLIMGT_MIN_NTRIES { get; } = 1;

        public static int CLIMGT_DEF_NTRIES { get; } = 4;

        public static int CLIMGT_MAX_NTRIES { get; } = 10;

        public static int CLIMGT_MIN_RETRY_WAIT { get; } = 0;

        public static int CLIMGT_DEF_RETRY_WAIT { get; } = 1;

        public static int CLIMGT_MAX_RETRY_WAIT { get; } = 30;

        public static int CLIMGT_BR_TIMEOUT_M { get; } = 3;

        public static int CLIMGT_BR_CANCEL_KILL_COUNT { get; } = 3;

        /// <summary>
        /// Equals the 128-byte inline dir_path buffer in CLIMGT_BR_STATS.
        /// </summary>
        public static int CLIMGT_BR_MAX_DIR_PATH_LEN { get; } = 128;

        public static int CLIMGT_BR_MAX_FILE_ID_LEN { get; } = 128;

        public static string CLIMGT_BR_DEF_DIR_PATH { get; } = "backup";
    }
}

using System.Diagnostics;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// This class defines methods to control the logging behavior of the caching component.
    /// </summary>
    public static class DataCacheClientLogManager
    { 
        public static TraceSwitch traceLevel = new TraceSwitch("Sydavan.Compat.WSAF", "Send log messages from the WSAF component to the assigned logger.");

        /// <summary>
        /// Changes the log level
        /// </summary>
        /// <param name="level">new logging level</param>
        /// <returns>previous logging level</returns>
        public static TraceLevel ChangeLogLevel(TraceLevel level)
        {
            TraceLevel previous = traceLevel.Level;
            traceLevel.Level = level;
            return previous;
        }
    }
}

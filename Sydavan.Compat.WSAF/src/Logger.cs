using System;
using System.Diagnostics;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Logger component for the WSAF component.
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="message">Message to be logged.</param>
        public static void LogError(string message)
        {
            if (DataCacheClientLogManager.traceLevel.TraceError || DataCacheClientLogManager.traceLevel.TraceWarning || DataCacheClientLogManager.traceLevel.TraceInfo || DataCacheClientLogManager.traceLevel.TraceVerbose)
            {
                WriteEntry(message, "Error");
            }
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="message">Message logged.</param>
        public static void LogWarning(string message)
        {
            if (DataCacheClientLogManager.traceLevel.TraceWarning || DataCacheClientLogManager.traceLevel.TraceInfo || DataCacheClientLogManager.traceLevel.TraceVerbose)
            {
                WriteEntry(message, "Warning");
            }
        }

        /// <summary>
        /// Logs informative messages.
        /// </summary>
        /// <param name="message">Message to be logged.</param>
        public static void LogInfo(string message)
        {
            if (DataCacheClientLogManager.traceLevel.TraceInfo || DataCacheClientLogManager.traceLevel.TraceVerbose)
            {
                WriteEntry(message, "Info");
            }
        }

        /// <summary>
        /// Creates a log entry with "Verbose" tag.
        /// </summary>
        /// <param name="message">Message to be logged.</param>
        public static void LogVerboseMsg(string message)
        {
            if (DataCacheClientLogManager.traceLevel.TraceVerbose)
            {
                WriteEntry(message, "Verbose");
            }
        }

        #region Private Methods

        static void WriteEntry(string message, string type)
        {
            Trace.WriteLine(string.Format("{0} ({1})\t{2}\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), type, message));
        }
        #endregion //Private Methods
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Azure.DigitalTwins.Core;

namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    /// <summary>
    /// A class to keep error stats for a given error code
    /// </summary>
    internal class ErrorLogThrottlingStats
    {
        public long _numberOfRetriesSinceLastLogging = 0;

        /// <summary>
        /// Save Error Code passed by the caller so that we don't have
        /// to pass it back at GetAndResetNumberOfRetries()
        /// </summary>
        /// <param name="errorCode"></param>
        public ErrorLogThrottlingStats(int errorCode)
        {
            ErrorCodeToThrottle = errorCode;
        }

        /// <summary>
        /// The Error Code to throttle
        /// </summary>
        public int ErrorCodeToThrottle { get; private set; }

        /// <summary>
        /// Represents the last time this error code was logged
        /// </summary>
        public DateTime LastTimeLogged { get; set; }

        /// <summary>
        /// The interval between retries
        /// </summary>
        public TimeSpan IntervalBetweenLoggings { get; set; }

        /// <summary>
        /// Decides if it is time to write out the error that we just received. We return true
        /// only if the specified interval between logging has passed already. It is up to the
        /// caller to write out the error to the &quot;log&quot;
        /// </summary>
        public bool IsReadyToLog()
        {
            if (DateTime.UtcNow - LastTimeLogged >= IntervalBetweenLoggings)
            {
                return true;
            }
            else
            {
                Interlocked.Add(ref _numberOfRetriesSinceLastLogging, 1);

                return false;
            }
        }

        /// <summary>
        /// If caller is ready to log (see IsReadyToLog above), ask for the
        /// Number of the times the Error Code being thrown occurred since the last time the caller
        /// has called this function.
        /// This function resets the counter to 0.
        /// </summary>
        public long GetAndResetNumberOfRetries()
        {
            long ret = Interlocked.Exchange(ref _numberOfRetriesSinceLastLogging, 0);
            LastTimeLogged = DateTime.UtcNow;

            return ret;
        }
    }

    /// <summary>
    /// An Azure Digital Twin component including name and properties,
    /// which allows use of System.Linq.Enumerable.SequenceEqual to compare contents
    /// </summary>
    public class AzureDigitalTwinDTO
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AzureDigitalTwinDTO()
        {
        }

        /// <summary>
        /// A copy constructor
        /// </summary>
        public AzureDigitalTwinDTO(AzureDigitalTwinDTO rtdtComp)
        {
            ModelId = rtdtComp.ModelId;
            TwinId = rtdtComp.TwinId;
            ComponentName = rtdtComp.ComponentName;
            foreach (KeyValuePair<string, object> k in rtdtComp.PropertyValues)
            {
                this.PropertyValues.Add(k.Key, k.Value);
            }
        }

        /// <summary>
        /// ModelId
        /// </summary>
        public string ModelId { get; set; }

        /// <summary>
        /// TwinId
        /// </summary>
        public string TwinId { get; set; }

        /// <summary>
        /// Component name
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// Properties values
        /// </summary>
        public Dictionary<string, object> PropertyValues { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Return HashCode
        /// </summary>
        public override int GetHashCode()
        {
            return (((17 * 23 + (this.ModelId?.GetHashCode() ?? 0)) * 23 + (this.TwinId?.GetHashCode() ?? 0)) * 23 +
                (this.ComponentName?.GetHashCode() ?? 0)) * 23 + (this.PropertyValues?.Count ?? 0);
        }

        /// <summary>
        /// Compare two objects
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            if (!(obj is AzureDigitalTwinDTO rtdt))
            {
                return false;
            }

            return Compare(this, rtdt);
        }

        /// <summary>
        /// Compare with another Twin Component Data
        /// </summary>
        public bool Equals(AzureDigitalTwinDTO rtdt)
        {
            if (rtdt == null)
            {
                return false;
            }

            return Compare(this, rtdt);
        }

        private static bool Compare(AzureDigitalTwinDTO rtdt1, AzureDigitalTwinDTO rtdt2)
        {
            if (
                rtdt1.ModelId == rtdt2.ModelId &&
                rtdt1.TwinId == rtdt2.TwinId &&
                rtdt1.ComponentName == rtdt2.ComponentName &&
                rtdt1.PropertyValues.OrderBy(pair => pair.Key).SequenceEqual(rtdt2.PropertyValues.OrderBy(pair => pair.Key))
               )
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// We add our own methods for dumping out exception at customer's site in cases
    /// where the logging infrastructure is not in this module
    /// </summary>
    public static class LocalToolbox
    {
        /// <summary>
        /// Builds a message joining message passed and whatever
        /// exception passed, plus inner exceptions if any
        /// </summary>
        /// <param name="errorMsg">A message to pass in, or an empty string</param>
        /// <param name="ex">An exception to concantenate to errorMsg, which can be null</param>
        /// <returns></returns>
        public static string MessageBuilder(string errorMsg, Exception ex)
        {
            string msg = errorMsg;

            // Add additional info from the exception object if one was provided.
            if (ex != null)
            {
                Exception innerEx = null;

                // Start with the base exception message
                msg += ": " + ex.Message;

                innerEx = ex.InnerException;

                // Add inner exception's message if there was one.
                while (innerEx != null)
                {
                    msg = msg + ". (" + innerEx.Message + ")";
                    innerEx = innerEx.InnerException;
                }
            }
            else
            {
                msg += ".";
            }

            return msg;
        }

        /// <summary>
        /// Writes the exception and all the inner exception messages
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="writer">The writer to write strings to</param>
        public static void WriteExMsgsTo(this Exception exception, TextWriter writer)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            bool firstTimeThrough = true;

            do
            {
                if (!firstTimeThrough)
                {
                    writer.WriteLine();
                    writer.WriteLine();
                }

                firstTimeThrough = false;

                writer.WriteLine(exception.Message);
                writer.WriteLine("HRESULT: {0} 0x{0:X8}", exception.HResult);
                writer.WriteLine(exception.GetType().FullName);

                if (exception.Data.Count > 0)
                {
                    writer.WriteLine("Exception.Data:");

                    foreach (object key in exception.Data.Keys)
                    {
                        writer.Write(key.ToString());
                        writer.Write(": \"");
                        writer.Write(exception.Data[key]);
                        writer.WriteLine("\"");
                    }
                }

                exception = exception.InnerException;
            }
            while (exception != null);
        }

        /// <summary>
        /// Writes the exception and all the inner exception messages
        /// </summary>
        /// <param name="exception"></param>
        public static string WriteExMsgsTo(this Exception exception)
        {
            using (StringWriter w = new StringWriter(CultureInfo.InvariantCulture))
            {
                WriteExMsgsTo(exception, w);

                return w.ToString();
            }
        }
    }
}

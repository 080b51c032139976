/*
 * Static helpers used across the twin module. They cover copying a stream to bytes, random times,
 * exception chains and the local IPv4 address, and appending log lines. They also load a model
 * type from an assembly, compute averages and serialize objects with Newtonsoft.Json. A nested
 * generator produces exponential backoff delays with jitter. The helpers share no state except the
 * process-wide random generator, and the backoff generator has its own per-thread generators.
 */
using Aldator.Modules.DigitalTwin.Abstractions;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Reflection;
using Newtonsoft.Json;
using Aldator.Modules.DigitalTwin.Common;

namespace Aldator.Modules.DigitalTwin.Common
{
    public enum DigitalTwinModelType
    {
        RTDT = 0,
        RuleBasedDT
    }

    public static class DTToolbox
    {
        private static readonly Random _random = new();

        public static byte[] StreamToBytes(Stream input)
        {
            using MemoryStream ms = new();
            // The stream is rewound first, so the whole stream is copied even after earlier reads.
            // A non-seekable stream throws here.
            input.Position = 0;
            input.CopyTo(ms);
            return ms.ToArray();
        }
        public static DateTime GetRandomValueFromTimeRange(DateTime fromDate, DateTime toDate)
        {
            var range = toDate - fromDate;
            // NextDouble is in [0, 1), so the result lies from fromDate up to but not including
            // toDate. For example, 10:00 to 12:00 with a draw of 0.25 gives 10:30.
            var randTimeSpan = new TimeSpan((long)(range.Ticks * _random.NextDouble()));
            return fromDate + randTimeSpan;
        }

        public static string GetNestedExceptionList(Exception exception)
        {
            var sb = new StringBuilder(200);
            var arrow = "";
            while(exception != null) 
            {
                // Each level is joined by an arrow, for example "InvalidOperationException: load
                // failed --> IOException: disk".
                sb.Append(arrow).Append(exception.GetType().Name).Append(": ").Append(exception.Message);
                exception = exception.InnerException;
                arrow = " --> ";
            }

            return sb.ToString();
        }

        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                // Returns the first IPv4 address in the order DNS lists them, skipping IPv6 ones.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }

            throw new Exception("No network adapters with an IPv4 address was detected.");
        }

        public static void AppendLineToEOF(string logFilePath, string logMessage)
        {
            var dirInfo = new FileInfo(logFilePath).Directory;
            // Creating the directory first lets the append succeed when the log folder does not
            // exist yet.
            dirInfo?.Create();

            using var sw = File.AppendText(logFilePath);
            if (sw != null)
            {
                sw.WriteLine(logMessage);
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Gets the executing assembly's directory.
        /// </summary>
        /// <returns>Directory folder path.</returns>
        public static string GetExecutingAssemblyDirectory()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(location))
            {
                return AppContext.BaseDirectory;
            }

            var directoryName = Path.GetDirectoryName(location);
            return directoryName ?? AppContext.BaseDirectory;
        }

        public static Type? GetRequestedType(string assemblyName, string pathToWorkingFolder, string requestedTypeName)
        {
            Assembly? requestedAssembly = null;
            Type? requestedType = null;

            // A rooted path is loaded from its bytes with no fallback, so a missing file throws.
            if (Path.IsPathRooted(assemblyName))
            {
                requestedAssembly = AppDomain.CurrentDomain.Load(File.ReadAllBytes(assemblyName));
            }
            else
            {
                try
                {
                    // Attempt to read requested file from Executing Assembly directory.

                    requestedAssembly = AppDomain.CurrentDomain.Load(File.ReadAllBytes(Path.Combine(DTToolbox.GetExecutingAssemblyDirectory(), assemblyName)));
                }
                catch
                {
                    // swallow whatever bit happened here, as this bit is optional
                }

                // The working folder is tried only if the executable's directory gave nothing.
                // When both fail, the method returns null.
                if (requestedAssembly == null)
                {
                    // Attempt to read from the working folder.

                    try
                    {
                        requestedAssembly = Assembly.LoadFrom(Path.Combine(pathToWorkingFolder, assemblyName));
                    }
                    catch
                    {
                        // swallow whatever bit happened here, as this bit is optional
                    }
                }
            }

            if (requestedAssembly != null)
            {
                // Once an assembly is found, a missing type throws instead of returning null, and
                // the type name is matched ignoring case.
                requestedType = requestedAssembly.GetType(requestedTypeName, throwOnError: true, ignoreCase: true);
            }

            return requestedType;
        }

        //Avarage duration time calculation
        public static decimal Average(long count, long total)
        {
            if (count == 0)
                return 0;

            // The decimal division keeps fractions; for example, total 7 over count 2 gives 3.5.
            return (decimal)total / count;
        }

        public static void SerializeStatsMetadataObject(Stream outputStream, object obj)
        {
            var streamWriter = new StreamWriter(outputStream);
            // With CloseOutput false, the caller's stream stays open, and the flush pushes the
            // buffered text into it.
            var jsonWriter = new JsonTextWriter(streamWriter) { CloseOutput = false };

            var jsonSerializer = new JsonSerializer();
            jsonSerializer.Serialize(jsonWriter, obj);
            jsonWriter.Flush();
        }

        public static void SerializeStatsMetadataObjectSC(object obj, Stream stream)
        {
            // Same as SerializeStatsMetadataObject with the arguments in the other order.
            SerializeStatsMetadataObject(stream, obj);
        }

        public static class ExponentialBackoffSequence
        {
            /// <summary>
            /// Each thread gets its own generator with a distinct seed, so threads do not share one
            /// Random.
            /// </summary>
            private static ThreadLocal<Random> _tlsRand = new ThreadLocal<Random>(
                                        () => {
                                               var randomSeedValue = Guid.NewGuid().GetHashCode();
                                               return new Random(randomSeedValue);
                                              }
                                        );

            public static IEnumerator<int> Create(int maxDelayMilliseconds)
            {
                double initialInterval = 1;
                int retryAttempt = 0;

                while (true)
                {
                    // The delays double from 1 ms and are capped at the maximum. With a maximum of
                    // 100, the seventh attempt would be 128 and is held at 100.
                    double rawNextDelayMilliseconds = initialInterval * Math.Pow(2, retryAttempt);
                    if (rawNextDelayMilliseconds > (double)maxDelayMilliseconds)
                        rawNextDelayMilliseconds = (double)maxDelayMilliseconds;

                    double perturbation = (_tlsRand.Value ?? throw new InvalidOperationException("Thread-local RNG is not initialized.")).NextDouble() / 10;

                    if ((_tlsRand.Value.Next() & 1) == 0)
                        perturbation *= -1;
                    // Jitter adds or subtracts up to 10%, so a capped 100 ms delay with a
                    // perturbation of 0.05 turned negative becomes 95.
                    rawNextDelayMilliseconds += rawNextDelayMilliseconds * perturbation;

                    // The sequence never ends, so the caller decides when to stop retrying.
                    yield return (int)rawNextDelayMilliseconds;
                    retryAttempt++;
                }
            }
       }

        public static string DigitalTwinTimerMessageToJson(DigitalTwinTimerMessage obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static DigitalTwinTimerMessage FromJsonToDigitalTwinTimerMessage(string jsonObject)
        {
            // A JSON literal null throws, and the message includes the input text.
            return JsonConvert.DeserializeObject<DigitalTwinTimerMessage>(jsonObject) ?? throw new JsonException("Failed to deserialize " + jsonObject + " to DigitalTwinTimerMessage.");
        }

        public static IEnumerable<string> EnumerateFiles(string path, IEnumerable<string> searchPatterns, SearchOption searchOption)
        {
            // Files are listed lazily, one pattern after another, so a file that matches two
            // patterns appears twice.
            return searchPatterns.SelectMany(searchPattern => Directory.EnumerateFiles(path, searchPattern, searchOption));
        }

        public static bool IsBitSet(uint value, int pos)
        {
            // Position 0 is the least significant bit; for example, value 5 with pos 2 gives true.
            return ((value & (1 << pos)) != 0);
        }
    }
}

/*
 * Turns a byte payload into reload events. Evaluate decodes the bytes as UTF-8 and splits them on
 * commas, dropping empty entries. Each entry that splits on "__" into exactly two parts raises
 * MLAlgorithmRetrained once, and any other entry is logged as an error and skipped. Evaluate and
 * Merge both return an empty byte array, so a caller gets back no result data.
 */
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Client.MethodInvocation;

namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// The package's "Reload ML Algorithm" invoke-once handler: the payload is a comma-separated list of
    /// "model__algorithm" names, and each one raises <see cref="MLAlgorithmRetrained"/>.
    /// </summary>
    internal class MLRetrainingInvokeOnceHandler : InvokeOnceHandler
    {
        private readonly ILogger _logger;

        public event EventHandler<MLAlgorithmRetrainedEventArgs>? MLAlgorithmRetrained;

        internal MLRetrainingInvokeOnceHandler(GridConnection conn, ILogger logger) : base(conn, logger)
        {
            _logger = logger;
        }

        public override byte[] Evaluate(byte[] paramBytes)
        {
            string listOfMlNames = System.Text.Encoding.UTF8.GetString(paramBytes);
            foreach (string anomalyDetectionName in listOfMlNames.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                // For example "Pump__Leak" gives ModelName Pump and AlgorithmName Leak. "a__b__c"
                // gives three parts and "Solo" gives one, so both go to the error branch; spaces
                // around a name are kept as they are.
                string[] strList = anomalyDetectionName.Split("__");
                if (strList.Length == 2)
                {
                    _logger.LogInformation("Reloading the ML algorithm {Name}.", anomalyDetectionName);
                    MLAlgorithmRetrained?.Invoke(this, new MLAlgorithmRetrainedEventArgs { ModelName = strList[0], AlgorithmName = strList[1] });
                }
                else
                {
                    _logger.LogError("We could not reload the algorithm. The provided name could not be parsed: {Name}.", anomalyDetectionName);
                }
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// Merge ignores both inputs, because each Evaluate returns nothing to combine.
        /// </summary>
        public override byte[] Merge(byte[] result1Bytes, byte[] result2Bytes) => Array.Empty<byte>();
    }
}

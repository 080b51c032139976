using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Client.MethodInvocation;
using Aldator.Modules.DigitalTwin.Abstractions;


namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Invocation handler to reload a machine learning algorithm based on an incoming invocation.
    /// </summary>
    /// <typeparam name="TDigitalTwinModel">The type of the digital twin model.</typeparam>
    /// <typeparam name="TMessageProcessor">The type of message processor used.</typeparam>
    internal class MLRetrainingInvokeOnceHandler<TDigitalTwinModel,TMessageProcessor> : InvokeOnceHandler where TDigitalTwinModel : DigitalTwinBase<TDigitalTwinModel>, new()
        where TMessageProcessor : MessageProcessor<TDigitalTwinModel>
    {
        /// <summary>
        /// The gridConnection object.
        /// </summary>
        private GridConnection _connection;

        /// <summary>
        /// The logger.
        /// </summary>
        private ILogger _logger;

        private readonly DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor> _observer;

        /// <summary>
        /// Constructor for the handler to reload a machine learning algorithm based on an incoming invocation.
        /// </summary>
        /// <param name="conn">The grid connection object provided in handler.</param>
        /// <param name="logger">The logger to use.</param>
        /// <param name="observer">The DigitalTwinObserver object used to reload machine learning algorithms.</param>
        internal MLRetrainingInvokeOnceHandler(DigitalTwinObserver<TDigitalTwinModel, TMessageProcessor> observer,GridConnection conn, ILogger logger) : base(conn, logger)
        {
            this._connection = conn;
            this._logger = logger;

            this._observer = observer;
        }

        /// <summary>
        /// Evaluates the event of an incoming invocation and reloads a given machine learning algorithm.
        /// </summary>
        /// <param name="paramBytes">The parameters as bytes.</param>
        /// <returns>An empty byte array.</returns>
        public override byte[] Evaluate(byte[] paramBytes)
        {
            //parse the string and extract the comma separated list of Ml algorithms
            string listOfMlNames = System.Text.Encoding.UTF8.GetString(paramBytes);

            List<string> Mlnames = new List<string>();

            if (!string.IsNullOrEmpty(listOfMlNames))
            {
                Mlnames = listOfMlNames.Split(",").ToList();
            }

            //for each item in the list of comma separated names
            foreach (string anomalyDetectionName in Mlnames)
            {

                _logger.LogInformation("Reloading the ML algorithm " + anomalyDetectionName + ".");


                //split the name into a prefix(module name) 
                //and the name of the ML algorithm that will be reloaded
                string[] strList = anomalyDetectionName.Split("__");
                if (strList.Length == 2)
                {

                    string anomalyDetectionNameInResource = strList[1];
                    string moduleName = strList[0];
                    //callback to reload the ml algorithm
                    _observer.RefreshAnomalyDetectionProvider(moduleName, anomalyDetectionNameInResource, _connection);
                }
                else
                {
                    _logger.LogError("We could not reload the algorithm. The provided name could not be parsed: " + anomalyDetectionName + ".");
                }
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// Merges the result of a machine learning algorithm, not supported and always returns an empty array.
        /// </summary>
        /// <param name="result1Bytes">The result of previous invocations.</param>
        /// <param name="result2Bytes">The latest result.</param>
        /// <returns>Not supported and always returns an empty byte array.</returns>
        public override byte[] Merge(byte[] result1Bytes, byte[] result2Bytes)
        {
            return Array.Empty<byte>();
        }
    }
}

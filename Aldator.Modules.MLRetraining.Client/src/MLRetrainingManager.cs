using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Client.GridDeployment;
using System.Text;
using Aldator.Client;
using Aldator.Modules.Common;
using System;
using System.Collections.Generic;

namespace Aldator.Modules.MLRetraining.Client
{
    /// <summary>
    /// Starts the retraining worker grid and asks a model's algorithm host to reload named
    /// algorithms, both over a GridConnection.
    /// </summary>
    public class MLRetrainingManager
    {
		/// <summary>
		/// Seconds, turned into a TimeSpan for the InvokeOnce wait in
		/// SendMachineLearningAlgorithmReloadRequest.
		/// </summary>
		private const int INVOKE_ONCE_TIMEOUT = 120;

		private const string IG_WORKER_DIR = "Aldator.Modules.MLRetraining";
		private const string IG_EXE_NAME = "Aldator.Modules.MLRetraining.IgHost.exe";

		/// <summary>
		/// Fixed grid name; it is both hashed to the lookup id and passed when starting the worker,
		/// so the two stay linked.
		/// </summary>
		private const string retrainingIGName = "__ML_Retraining_IgWorker";
		
		private static ILogger _logger = Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

        /// <summary>
        /// Starts the worker only if the lookup throws ObjectNotFoundException; any other exception
        /// from the lookup propagates and nothing is started.
        /// </summary>
        public static void StartAutomaticRetraining(GridConnection conn, ILogger logger)
		{
			bool createIG = false;
			try
			{
				uint igId = retrainingIGName.ToInvocationGridId();
				// The returned object is discarded; the call serves only as an existence check.
				Aldator.Client.GridDeployment.InvocationGridManager.RetrieveInvocationGridObject(conn, igId);
			}
			catch(Aldator.Client.ObjectNotFoundException)
			{
				createIG = true;
			}
			// Starting outside the try keeps a failure during startup from being taken as "not
			// found".
			if (createIG)
				InvocationGridManager.StartPreinstalledIG(conn, retrainingIGName, IG_EXE_NAME, "", IG_WORKER_DIR, null);
		}

        /// <summary>
        /// Requests ML algorithm reload to the ML algorithm host for the given DT model.
        /// </summary>
        /// <param name="conn">Grid connection object.</param>
        /// <param name="dtModelName">DT model name.</param>
        /// <param name="algorithms">Names of the algorithms that ML algorithm host should reload.</param>
        public static void SendMachineLearningAlgorithmReloadRequest(GridConnection conn, string dtModelName, List<string> algorithms, ILogger logger)
        {
            // For example, ["a", "b"] becomes "a,b"; an empty list sends an empty payload.
            string algorithmNames = string.Join(",", algorithms);

            logger.LogInformation($"Sending request to reload ML Algorithms {algorithmNames} for DT model {dtModelName}");

            byte[] payload = Encoding.UTF8.GetBytes(algorithmNames);
            // The target grid name is derived from the model name, so each model's host is
            // addressed separately.
            var response = conn.InvokeOnce(Constants.CreateModuleIGName(dtModelName), "Reload ML Algorithm", payload, TimeSpan.FromSeconds(INVOKE_ONCE_TIMEOUT));
            string errMsg = string.Empty;

            switch (response.Result)
            {
                case ServerResult.UnhandledExceptionInCallback:
                    // Error bytes are read as a UTF-8 message; without them, a fixed message is
                    // used instead.
                    if (response.ErrorData != null)
                    {
                        errMsg = Encoding.UTF8.GetString(response.ErrorData);
                        logger.LogError(errMsg);
                    }
                    else
                        errMsg = "Unhandled exception during the reloading of ML algorithm invocation.";
                    
                    throw new Exception(errMsg);
                case ServerResult.InvokeCompleted:
                    break;
                // Every result other than completion or callback exception ends in
                // NotSupportedException.
                default:
                    throw new NotSupportedException($"Unexpected invoke response: {response.Result}");
            }
        }
    }
}

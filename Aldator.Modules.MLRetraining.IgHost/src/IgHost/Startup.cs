/*
 * Grid startup hook that the host resolves as IInvocationGridStartup. Configure builds the
 * expiration event handler, whose constructor starts its own background loop, so no reference to
 * it is kept here.
 */
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.InvocationGrid.Hosting;

namespace Aldator.Modules.MLRetraining.IgHost
{
    internal class Startup : IInvocationGridStartup
    {
        #region Public Methods

        public Startup()
        {
        }

        public void Configure(GridConnection gridConnection, ILogger logger, byte[] reservedParam, string igName)
        {
            try
            {
                logger.LogInformation("Initializing the ML Retraining IG...");

                var _ = new MachineLearningRetrainingExpirationEventHandler(gridConnection, logger);
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so the host keeps running without the
                // retraining handler.
                logger.LogError(ex, "The AldaTor.Modules.MLRetraining.IgWorker initialization failure.");
            }
        }

        #endregion Public Methods
    }
}

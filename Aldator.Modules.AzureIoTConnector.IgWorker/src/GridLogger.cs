/*
 * Records alert messages in a grid cache in the log-messages namespace and mirrors them to an
 * ILogger. Log serializes an AlertMessage with the given severity and text and stores it with
 * AddOrUpdate under one fixed key, so each call replaces the previous alert. The text goes to the
 * local logger at the matching level only when the grid reports Added or Updated. MessageBuilder
 * flattens an exception chain into one string, and EventListenerConfiguration also calls it
 * directly.
 */
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    /// <summary>
    /// The GridLogger class writes error log to a named cache that can be viewed on Management UI
    /// </summary>
    public class GridLogger
    {
        /// <summary>
        /// Every alert is stored under this single key.
        /// </summary>
        private readonly string _category = "system";
        private Cache<string, byte[]> _loggerCache;
        private ILogger _logger;

        public GridLogger(GridConnection conn, ILogger logger)
        {
            _loggerCache = new CacheBuilder<string, byte[]>(Constants.LogMessagesNamespace, conn).Build();
            _logger = logger;
        }

        public void Log(UIAlertSeverity severity, string message)
        {
            Log(severity, message, null);
        }

        public void Log(UIAlertSeverity severity, string message, Exception exception)
        {
            // For example, "Failed" with exception "Timeout" whose inner exception is "Socket
            // closed" becomes "Failed: Timeout. (Socket closed)".
            message = MessageBuilder(message, exception);

            try
            {
                AlertMessage alert = new AlertMessage() { Severity = severity, Text = message };
                using (MemoryStream stream = new MemoryStream())
                {
                    AlertMessageHelper.Serialize(stream, alert);                   
                    byte[] serialized = stream.ToArray();
                    var resp = _loggerCache.AddOrUpdate(_category, serialized);
                    // On any other result only the failure code is logged locally, not the alert
                    // text.
                    if (resp.Result != ServerResult.Updated && resp.Result != ServerResult.Added)
                    {
                        _logger.LogError($"The GridLogger AddOrUpdate operation failed with response: {resp.Result}");
                        return;
                    }

                    switch(severity)
                    {
                        case UIAlertSeverity.Error:
                            _logger.LogError(message);
                            break;
                        case UIAlertSeverity.Warning:
                            _logger.LogWarning(message);
                            break;
                        case UIAlertSeverity.Info:
                            _logger.LogInformation(message);
                            break;
                        case UIAlertSeverity.Debug:
                            _logger.LogDebug(message);
                            break;
                        // Severities not listed above log at Information.
                        default:
                            _logger.LogInformation(message);
                            break;
                    }
                }
            }
            catch
            {
                // Logging should never fail or throw an exception
            }
        }

        public static string MessageBuilder(string errorMsg, Exception ex)
        {
            // When ex is null, errorMsg is returned unchanged, even if it is null.
            string totalMsg = errorMsg;
            if (ex != null)
            {
                Exception innerEx = null;
                totalMsg = totalMsg + ": " + ex.Message;

                innerEx = ex.InnerException;
                // Walks the whole inner-exception chain and appends each message in parentheses.
                while (innerEx != null)
                {
                    totalMsg = totalMsg + ". (" + innerEx.Message + ")";
                    innerEx = innerEx.InnerException;
                }
            }

            return totalMsg;
        }

    }
}

/*
 * Publishes alert messages for a module's UI status area by serializing them into a cache keyed by
 * module name. After a successful write it echoes the text to the local logger at a matching
 * level. The second SendAsync maps log severities onto alert severities and forwards to the first.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting
{
    internal class UIAlerter
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private Cache<string, byte[]> _loggerCache;
        private ILogger _logger;

        public UIAlerter(GridConnection conn, ILogger logger)
        {
            // Every alert goes to one cache in the log messages namespace, and that cache is built
            // once per instance.
            _loggerCache = new CacheBuilder<string, byte[]>(Constants.LogMessagesNamespace, conn).Build();
            _logger = logger;
        }

        public async Task SendAsync(string moduleName, UIAlertSeverity severity, string message)
        {
            // A null or empty module name skips both the cache write and the matching log call;
            // only a warning is logged.
            if (!string.IsNullOrEmpty(moduleName))
            {
                var msg = new AlertMessage()
                {
                    Severity = severity,
                    Text = message
                };
                // ToArray copies out only the bytes that were written, so the cache receives
                // exactly the serialized length.
                MemoryStream ms = new MemoryStream();
                AlertMessageHelper.Serialize(ms, msg);
                byte[] value = ms.ToArray();

                // The module name is the key, so a new alert overwrites the entry already stored
                // for that module.
                var aldatorRes = await _loggerCache.AddOrUpdateAsync(moduleName, value);
                if (aldatorRes.Result != ServerResult.Added && aldatorRes.Result != ServerResult.Updated)
                {
                    // A failed write throws before the logging switch, so the message reaches the
                    // local log only after it has been stored.
                    throw new InvalidOperationException("Send operation failed with response: " + aldatorRes.Result);
                }

                switch (severity)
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
                    default:
                        _logger.LogInformation(message);
                        break;
                }
            }
            else
            {
                _logger.LogWarning("The module name was not set, so the message cannot be sent to the appropriate Status section.");
            }
        }

        public Task SendAsync(string moduleName, LogSeverity severity, string message)
        {
            // Verbose and Information both become Info, and Critical becomes Error, so the UI
            // cannot tell those pairs apart. Any other value throws at the call itself rather than
            // returning a faulted task.
            return severity switch
            {
                LogSeverity.Verbose => SendAsync(moduleName, UIAlertSeverity.Info, message),
                LogSeverity.Information => SendAsync(moduleName, UIAlertSeverity.Info, message),
                LogSeverity.Warning => SendAsync(moduleName, UIAlertSeverity.Warning, message),
                LogSeverity.Error => SendAsync(moduleName, UIAlertSeverity.Error, message),
                LogSeverity.Critical => SendAsync(moduleName, UIAlertSeverity.Error, message),
                LogSeverity.Debug => SendAsync(moduleName, UIAlertSeverity.Debug, message),
                _ => throw new NotSupportedException($"Unsupported log severity: {severity}")
            };
        }
    }
}

/*
 * Posts alert messages for a module into the cache namespace for log messages, keyed by module
 * name, and mirrors each one to the local logger at a matching level. Each send serializes an
 * AlertMessage and writes it with AddOrUpdate under the module name. The second SendAsync overload
 * converts a LogSeverity into a UIAlertSeverity and delegates to the first.
 */
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Modules.Abstractions;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.Abstractions;
using AlertMessage = Aldator.Modules.Abstractions.AlertMessage;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Aldator.Modules.Hosting;

internal class UIAlerter
{
	readonly Cache<string, byte[]> _loggerCache;
	readonly ILogger _logger;
	static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public UIAlerter(GridConnection conn, ILogger logger)
	{
		// The cache is built once per alerter, against the log-messages namespace of the given
		// grid connection.
		_loggerCache = new CacheBuilder<string, byte[]>(Constants.LogMessagesNamespace, conn).Build();
		_logger = logger;
	}

	/// <summary>
	/// Appends a status entry that appears in the which either pertains to a backend
	/// process (event log), or to an alert of some form. Organized by a namespace that is
	/// specific to the module.
	/// </summary>
	/// <param name="moduleName">The name of the module associated with the message.</param>
	/// <param name="severity">The severity of message being logged.</param>
	/// <param name="message">Message to be appended to the status list.</param>
	public async Task SendAsync(string moduleName, UIAlertSeverity severity, string message)
	{
		// A null or empty module name gives no cache key, so the message is only logged locally as
		// a warning and nothing is stored.
		if (!string.IsNullOrEmpty(moduleName))
		{
			var alertMessage = new AlertMessage
			{
				Severity = severity,
				Text = message
			};

			var stream = new MemoryStream();
			AlertMessageHelper.Serialize(stream, alertMessage);
			// ToArray copies just the written bytes, so the cache receives the exact serialized
			// length.
			byte[] alertMessageSerialized = stream.ToArray();

			var response = await _loggerCache.AddOrUpdateAsync(moduleName, alertMessageSerialized);
			// A write that is neither Added nor Updated throws, and in that case the message never
			// reaches the local log.
			if (response.Result != ServerResult.Added && response.Result != ServerResult.Updated)
			{
				throw new InvalidOperationException($"Send operation failed with response: {response.Result}");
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
					// Any severity without its own case is logged at Information.
					_logger.LogInformation(message);
					break;
			}
		}
		else
		{
			_logger.LogWarning("The module name was not set, so the message cannot be sent to the appropriate Status section.");
		}
	}

	/// <summary>
	/// Sends a status entry to be recorded in the UI.
	/// </summary>
	/// <param name="moduleName">The name of the module associated with the message.</param>
	/// <param name="severity">The severity of message being logged.</param>
	/// <param name="message">The message text to be logged.</param>
	public Task SendAsync(string moduleName, Aldator.Modules.DigitalTwin.Abstractions.LogSeverity severity, string message)
	{
		// Each LogSeverity is mapped to an alert severity by this table. A value outside the enum
		// throws NotSupportedException before anything is sent.
		UIAlertSeverity alertSeverity = severity switch
		{
			Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Verbose => UIAlertSeverity.Info,
			Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Debug => UIAlertSeverity.Debug,
			Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Information => UIAlertSeverity.Info,
			Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Warning => UIAlertSeverity.Warning,
			Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Error => UIAlertSeverity.Error,
			Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Critical => UIAlertSeverity.Error,
			_ => throw new NotSupportedException($"Unsupported log severity: {severity}"),
		};
		return SendAsync(moduleName, alertSeverity, message);
	}
}

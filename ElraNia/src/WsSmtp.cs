/*
 * A COM-visible mail component with two independent sending queues, primary and alternate, each
 * configured through its own set of properties. The constructor creates both MailQueue instances
 * over wrappers that read this object's properties live, and links each queue to the other for one
 * retry. AddMail splits the recipient list and enqueues one or several messages on the chosen
 * queue. Counters and OAuth consent calls forward to the matching queue. Logging goes through a
 * Serilog logger set up once per process in the static constructor and adjusted at run time by
 * FullDebugLogging.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ElraNia.Logic;
using ElraNia.Logic.SettingsWrappers;

namespace ElraNia
{
    /// <summary>
    /// ClassInterfaceType.None exposes members to COM only through IWsSmtp, and the fixed Guid
    /// keeps the class id the same across builds.
    /// </summary>
    [ComVisible(true), Guid("CF21F162-1FCD-41D7-B29B-F0A908566A05"), ClassInterface(ClassInterfaceType.None)]
    public class WsSmtp : IWsSmtp, IDisposable
    {
        /// <summary>
        /// Shared by every instance and by the global logger; the static constructor sets it to
        /// Warning before first use.
        /// </summary>
        private static LoggingLevelSwitch LoggingLevelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);

        private readonly MailQueue _primaryQueue;
        private readonly MailQueue _alternateQueue;

        static WsSmtp()
        {
            // Debug messages are dropped unless FullDebugLogging is switched on; the console
            // sink's Debug restriction adds no further filtering at that level.
            LoggingLevelSwitch.MinimumLevel = LogEventLevel.Warning;
            // Replaces Serilog's process-wide Log.Logger, which every class here writes to.
            Log.Logger = new LoggerConfiguration()
            .MinimumLevel.ControlledBy(LoggingLevelSwitch)
            .WriteTo.Debug(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
            .WriteTo.Console(restrictedToMinimumLevel: LogEventLevel.Debug, outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}][{Level:u3}] {Message:lj}{NewLine}{Exception}")
            .CreateLogger();
        }
        public WsSmtp()
        {
            // Both queues start their send loops here and read settings through wrappers over this
            // object, so properties set afterwards still apply to the next message.
            _primaryQueue = new MailQueue(new PrimarySettingsWrapper(this));
            _alternateQueue = new MailQueue(new AlternateSettingsWrapper(this));
            // Each queue is the other's retry target; Message.Retried keeps a message from
            // crossing back a second time.
            _primaryQueue.RetryQueue = _alternateQueue;
            _alternateQueue.RetryQueue = _primaryQueue;
            // Defaults the caller can overwrite. MailQueue passes Timeout to MailKit multiplied by
            // 1000, and XPriority 1 gives Urgent and X-Priority Highest to messages sent without
            // their own priority.
            PrimaryTimeout = AlternateTimeout = 30_000;
            PrimaryXPriority = AlternateXPriority = 1;
            Log.Debug("Component created");
        }

        /// <summary>
        /// true selects the primary queue, false the alternate.
        /// </summary>
        private MailQueue this[bool primary] => primary ? _primaryQueue : _alternateQueue;

        private IEnumerable<MailQueue> Queues => new[] { this[true], this[false] };

        /// <summary>
        /// A priority of -1 lets the queue's XPriority apply; id, when not blank, becomes the
        /// Message-Id of every message created by this call.
        /// </summary>
        public void AddMail(string to, string subject, string body, bool primary, string id = "", int priority = -1)
        {
            var queue = this[primary];
            var settings = queue.Settings;
            // Commas separate recipients and the spaces around them are trimmed, so a@x, b@y gives
            // a@x and b@y.
            var recipients = to.Split(',').Select(t => t.Trim()).ToArray();
            // With MultiAsMultiMail each address gets its own message, so the example above
            // enqueues two messages; otherwise one message lists both.
            var recipientGroups = settings.MultiAsMultiMail ? recipients.Select(t => new[] { t }).ToArray() : new[] { recipients };
            foreach (string[] t in recipientGroups)
            {
                var message = new Message() { Id = id, To = t, Subject = subject, Body = body, Retried = false, XPriority = priority };
                queue.Enqueue(message);
            }
        }

        /// <summary>
        /// Disposing blocks until both send loops have finished.
        /// </summary>
        public void Dispose()
        {
            foreach (var queue in Queues)
                queue.Dispose();
        }

        /// <summary>
        /// Same effect as Dispose: both queues are cancelled and disposed, and sending can't be
        /// resumed on this instance.
        /// </summary>
        public void StopSending()
        {
            Log.Debug("Stopping queues");
            foreach (var queue in Queues)
                queue.Stop();
        }

        public bool FullDebugLogging
        {
            get
            {
                // True only at Debug level; setting it to false goes to Warning, not back to
                // Information.
                return LoggingLevelSwitch.MinimumLevel == LogEventLevel.Debug;
            }
            set
            {
                LoggingLevelSwitch.MinimumLevel = value ? LogEventLevel.Debug : LogEventLevel.Warning;
            }
        }

        public int DunRetries { get; set; }
        public int DUNRetryTimeout { get; set; }
        public string noRetryErrorList { get; set; }

        #region Primary
        public string PrimaryMailFrom { get; set; }
        public string PrimaryMailServer { get; set; }
        public int PrimaryMailPort { get; set; }
        public bool PrimaryUseSsl { get; set; }
        public string PrimaryUsername { get; set; }
        public string PrimaryPassword { get; set; }
        /// <summary>
        /// Forwarded from the primary queue's counters; a message that fails here and then succeeds
        /// on alternate is counted once in each queue.
        /// </summary>
        public int Primary_failed_count => this[true].ItemsFailed;
        public int Primary_mail_send_count => this[true].ItemsSent;
        public int PrimaryTimeout { get; set; }
        public int PrimaryXPriority { get; set; }
        public string PrimaryXMailer { get; set; }
        public string PrimaryXHeader { get; set; }
        public string PrimaryXInfo { get; set; }
        public string PrimaryXSender { get; set; }
        /// <summary>
        /// When set, a failed primary send is retried once on the alternate queue.
        /// </summary>
        public bool Primary_to_Alternate { get; set; }
        public string Primary_DNS_to_use { get; set; }
        public string Primary_DNS_to_use_2 { get; set; }
        public string Primary_DUN_Domain { get; set; }
        public string Primary_DUN_Entry { get; set; }
        public string Primary_DUN_Password { get; set; }
        public string Primary_DUN_Username { get; set; }
        public int Primary_mail_in_queue { get; }
        public int Primary_Senders { get; set; }
        /// <summary>
        /// N or a blank PrimaryUsername means no login; a value starting with OAUTH uses OAuth, and
        /// exactly OAUTH-MS selects Microsoft sign-in; anything else logs in with username and
        /// password.
        /// </summary>
        public string PrimaryAuthentication { get; set; }
        public bool PrimaryDirect { get; set; }
        public string PrimaryHELO { get; set; }
        public string PrimaryLocalhost { get; set; }
        public int PrimaryMailhostIPCaching { get; set; }
        public string PrimaryMailServerIP { get; set; }
        public int PrimaryMaxSize { get; set; }
        public bool PrimaryMultiAsMultiMail { get; set; }
        public int PrimaryPOP3Port { get; set; }
        public string PrimaryPOP3Server { get; set; }
        public int PrimarySSLStartMode { get; set; }
        public bool PrimaryLimitTls12 { get; set; }
        public string PrimaryOAuthClientId { get; set; }
        public string PrimaryOAuthSecret { get; set; }
        /// <summary>
        /// Starts the primary queue's OAuth consent in the background; its outcome is read through
        /// PrimaryOAuthConsentResult as PENDING, SUCCESS or FAILED.
        /// </summary>
        public void PrimaryOauthStartConsent() => this[true].StartOAuthConsent();
        public string PrimaryOAuthConsentResult => this[true].OAuthConsentResult;
        #endregion

        #region Alternative
        public string AlternateMailFrom { get; set; }
        public string AlternateMailServer { get; set; }
        public int AlternateMailPort { get; set; }
        public bool AlternateUseSSL { get; set; }
        public string AlternateUsername { get; set; }
        public string AlternatePassword { get; set; }
        /// <summary>
        /// Alternate counterparts of the primary counters, read from the alternate queue.
        /// </summary>
        public int Alternate_failed_count => this[false].ItemsFailed;
        public int Alternate_mail_send_count => this[false].ItemsSent;
        public int AlternateTimeout { get; set; }
        public int AlternateXPriority { get; set; }
        public string AlternateXMailer { get; set; }
        public string AlternateXHeader { get; set; }
        public string AlternateXInfo { get; set; }
        public string AlternateXSender { get; set; }
        /// <summary>
        /// When set, a failed alternate send is retried once on the primary queue.
        /// </summary>
        public bool Alternate_to_Primary { get; set; }
        public string Alternate_DNS_to_use { get; set; }
        public string Alternate_DNS_to_use_2 { get; set; }
        public string Alternate_DUN_Domain { get; set; }
        public string Alternate_DUN_Entry { get; set; }
        public string Alternate_DUN_Password { get; set; }
        public string Alternate_DUN_Username { get; set; }
        public int Alternate_mail_in_queue { get; }
        public int Alternate_Senders { get; set; }
        public string AlternateAuthentication { get; set; }
        public bool AlternateDirect { get; set; }
        public string AlternateHELO { get; set; }
        public string AlternateLocalhost { get; set; }
        public int AlternateMailhostIPCaching { get; set; }
        public string AlternateMailServerIP { get; set; }
        public int AlternateMaxSize { get; set; }
        public bool AlternateMultiAsMultiMail { get; set; }
        public int AlternatePOP3Port { get; set; }
        public string AlternatePOP3Server { get; set; }
        public int AlternateSSLStartMode { get; set; }
        public bool AlternateLimitTls12 { get; set; }
        public string AlternateOAuthClientId { get; set; }
        public string AlternateOAuthSecret { get; set; }
        /// <summary>
        /// Starts the alternate queue's consent run; AlternateOAuthConsentResult reports it as
        /// PENDING, SUCCESS or FAILED.
        /// </summary>
        public void AlternateOauthStartConsent() => this[false].StartOAuthConsent();
        public string AlternateOAuthConsentResult => this[false].OAuthConsentResult;
        #endregion

    }
}

/*
 * Sends queued messages over SMTP from one background loop, using a new connection for each
 * message. The constructor starts Run at once. Enqueue stamps sender and header values from the
 * ISmtpSettings and hands the message to an async producer-consumer queue that Run drains. Each
 * dequeued Message becomes a MIME message, which is then connected, authenticated, sent and
 * disconnected, with results tallied in ItemsSent and ItemsFailed. A failed send can be handed
 * once to RetryQueue. OAuth sends need StartOAuthConsent to have finished with SUCCESS first, and
 * Dispose cancels the shared token and waits for the loop to end.
 */
using Google.Apis.Auth.OAuth2;
using MailKit.Net.Smtp;
using MailKit.Security;
using Nito.AsyncEx;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ElraNia.Infrastructure;

namespace ElraNia.Logic
{
    public class MailQueue : IDisposable
    {
        /// <summary>
        /// Unbounded async queue. Enqueue fills it from caller threads, only Run drains it, and
        /// Dispose closes it with CompleteAdding.
        /// </summary>
        AsyncProducerConsumerQueue<Message> queue = new AsyncProducerConsumerQueue<Message>();
        /// <summary>
        /// One token is shared by the send loop, every SMTP call it makes and the OAuth consent
        /// run, so cancelling it in Dispose stops all of them.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly Task _workerTask;
        /// <summary>
        /// Consent run started by StartOAuthConsent. It is null when none has been started or after
        /// a token refresh failed, and OAuthConsentResult reports that as PENDING.
        /// </summary>
        private Task<string> _oauthTask;
        /// <summary>
        /// Set by RunOauth on success and read by AuthenticateOauth, which refreshes it in place
        /// when its access token has expired.
        /// </summary>
        private UserCredential _oauthCredential;
        private readonly ISmtpSettings _settings;

        public MailQueue(ISmtpSettings settings)
        {
            Log.Debug("Mail ctor called");
            _settings = settings;
            // The worker starts here, before any message exists, and waits in DequeueAsync until
            // Enqueue supplies one.
            _workerTask = Run(_cts.Token);
            Log.Debug("Queue started task ID {taskId}", _workerTask.Id);
            // This is process-wide and applies to HTTP calls made through ServicePointManager; the
            // SMTP connection's protocols are set per client in Run.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Queue that receives a single retry copy of a message whose send failed; WsSmtp points
        /// the primary and alternate queues at each other.
        /// </summary>
        public MailQueue RetryQueue { get; set; }

        public void Enqueue(Message message)
        {
            Log.Debug("Adding message to queue. Status is {queueStatus}, Id = {queueTaskId}", _workerTask.Status, _workerTask.Id);
            // Sender and extra headers always come from this queue's settings and overwrite what
            // the caller set, so a copy moved to RetryQueue picks up that queue's values.
            message.From = _settings.MailFrom;
            // A negative XPriority means the caller gave none: AddMail's default of -1 becomes the
            // settings' XPriority, while 0 and above is kept as passed.
            if (message.XPriority < 0)
                message.XPriority = _settings.XPriority;
            message.XMailer = _settings.XMailer;
            message.XSender = _settings.XSender;
            message.XHeader = _settings.XHeader;
            message.XInfo = _settings.XInfo;
            queue.Enqueue(message);
            Log.Debug("Message {messageSubj} from {messageFrom} to {messageTo} ID {messageID} enqueued", message.Subject, message.From, string.Join(",", message.To), message.Id);
        }

        public ISmtpSettings Settings => _settings;

        /// <summary>
        /// Stopping is final: it disposes this queue, and there is no way to restart its worker.
        /// </summary>
        public void Stop()
        {
            Log.Debug("Stop called.");
            Dispose();
        }

        /// <summary>
        /// Incremented only by the worker loop, once per successful send.
        /// </summary>
        public int ItemsSent { get; set; }

        /// <summary>
        /// Counts both messages that could not be turned into MIME and sends that threw, including
        /// ones later handed to RetryQueue.
        /// </summary>
        public int ItemsFailed { get; set; }

        /// <summary>
        /// Reads the consent run without blocking: PENDING until it completes, then the string it
        /// returned, SUCCESS or FAILED.
        /// </summary>
        public string OAuthConsentResult {
            get {
                if (_oauthTask == null || !_oauthTask.IsCompleted)
                    return "PENDING";
                else
                    return _oauthTask.Result;
            }
        }

        /// <summary>
        /// Loops until the token is cancelled and handles at most one message per pass. Each
        /// exception from building or sending a message is caught, so the loop keeps running.
        /// </summary>
        async Task Run(CancellationToken token)
        {
            while (true)
            {
                Log.Debug("Queue Loop begin. Task ID: {takId}", Task.CurrentId);
                Log.Debug("Cts cancellatiopn requested: {cancellationRequested}", _cts.IsCancellationRequested);
                // This is the only way out of the loop: after Dispose cancels, it throws
                // OperationCanceledException and the task ends as cancelled, which Dispose waits
                // for.
                token.ThrowIfCancellationRequested();
                // A null result comes from a cancelled or failed dequeue; the loop goes round
                // again so the check above can end it.
                var message = await DequeueOrNull(token);
                if (message == null)
                    continue;
                // A message that fails MIME conversion is counted as failed and dropped without a
                // retry.
                var mimeMessage = GetMimeMessage(message);
                if (mimeMessage == null)
                {
                    ItemsFailed++;
                    continue;
                }
                Log.Information("Got message {messageId} to send", mimeMessage.MessageId);
                try
                {
                    // A fresh client for each message, so each send connects, authenticates and
                    // disconnects on its own; the protocol log is tagged with the Message-Id.
                    using (var client = new SmtpClient(new SerilogProtocolLogger(mimeMessage.MessageId)))
                    {
                        // MailKit's Timeout is in milliseconds and the setting is multiplied by
                        // 1000, so a setting of 30 gives 30000 ms.
                        client.Timeout = _settings.Timeout * 1000;
                        // When this is off, the client keeps MailKit's default SslProtocols.
                        if (_settings.LimitTls12)
                        {
                            client.SslProtocols = System.Security.Authentication.SslProtocols.Tls12;
                        }
                        // UseSsl starts TLS on connect. Otherwise MailKit's Auto uses implicit TLS
                        // for port 465 and STARTTLS when the server offers it on other ports.
                        await client.ConnectAsync(_settings.MailServer, _settings.MailPort, _settings.UseSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.Auto, token);
                        // Depending on the settings, Authenticate may skip login entirely.
                        await Authenticate(client, token);
                        await client.SendAsync(mimeMessage, token);
                        await client.DisconnectAsync(true, token);
                        ItemsSent++;
                        Log.Information("Message {messageId} was sent successfully", mimeMessage.MessageId);
                    }
                }
                catch (Exception ex)
                {
                    ItemsFailed++;
                    Log.Error(ex, "Error sending message {messageId}", mimeMessage.MessageId);
                    // Retried stops the copy from bouncing back: if primary fails, the copy goes
                    // to alternate; if alternate fails too, the copy is already marked Retried and
                    // is dropped.
                    if (_settings.RequeueOnError && !message.Retried && RetryQueue != null)
                    {
                        Log.Information("Requeueing message {messageId}", mimeMessage.MessageId);
                        // Only Id, recipients, subject and body are copied; From, X-headers and
                        // priority come from RetryQueue's own settings when it enqueues. Reusing
                        // MessageId gives the retry the same Message-Id as the failed attempt.
                        RetryQueue.Enqueue(new Message()
                        {
                            Id = mimeMessage.MessageId,
                            To = message.To,
                            Subject = message.Subject,
                            Body = message.Body,
                            Retried = true,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Turns any dequeue exception into null, including the cancellation raised when Dispose
        /// cancels the token.
        /// </summary>
        private async Task<Message> DequeueOrNull(CancellationToken token)
        {
            try
            {
                return await queue.DequeueAsync(token);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error dequeueing message ");
                return null;
            }
        }

        private async Task Authenticate(SmtpClient client, CancellationToken token)
        {
            // No login happens when Authentication is N or the username is blank. Any value
            // starting with OAUTH, in any letter case, uses the OAuth token, and every other value
            // uses username and password.
            if (_settings.Authentication != "N" && !string.IsNullOrWhiteSpace(_settings.Username))
                if (_settings.Authentication.StartsWith("OAUTH", StringComparison.OrdinalIgnoreCase))
                    await AuthenticateOauth(client, token);
                else
                    await client.AuthenticateAsync(_settings.Username, _settings.Password, token);
        }

        private async Task AuthenticateOauth(SmtpClient client, CancellationToken token)
        {
            // Consent must already have succeeded; PENDING or FAILED becomes an exception, which
            // Run counts as a failed send.
            var result = OAuthConsentResult;
            if (result != "SUCCESS")
                throw new InvalidOperationException("OAuth authentication was requested but ConsentResult is " + result);
            // Checked against the credential flow's clock, so an expired access token is refreshed
            // before the login is attempted.
            if (_oauthCredential.Token.IsExpired(_oauthCredential.Flow.Clock))
            {
                Log.Debug("OAuth Token expired. Refreshing");
                var refreshed = await _oauthCredential.RefreshTokenAsync(token);
                Log.Debug("OAuth token refreshed {refreshed}", refreshed);
                if (!refreshed)
                {
                    // the task completed but we couldn't refresh
                    _oauthTask = null;
                    // With _oauthTask now null, OAuthConsentResult reads PENDING, and later OAuth
                    // sends fail until StartOAuthConsent runs again.
                    throw new InvalidOperationException("OAuth Token expired and was not refreshed");
                }
            }
            // XOAUTH2 login with the username and the current access token in place of a password.
            var oauth2 = new MailKit.Security.SaslMechanismOAuth2(_settings.Username, _oauthCredential.Token.AccessToken);
            await client.AuthenticateAsync(oauth2, token);
        }

        /// <summary>
        /// Wraps the conversion so a bad Message, such as one with a null To array, is logged and
        /// returned as null instead of breaking the loop.
        /// </summary>
        static MimeKit.MimeMessage GetMimeMessage(Message internalMessage)
        {
            try
            {
                return internalMessage.GetMimeMessage();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error extracting MIME message from internal {MessageId}", internalMessage.Id);
                return null;
            }
        }

        public void Dispose()
        {
            if (_workerTask != null)
            {
                Log.Debug("Stopping queue task {taskId}", _workerTask.Id);
                // Cancelling first wakes the worker from DequeueAsync and ends any SMTP call or
                // OAuth consent waiting on the same token.
                _cts.Cancel();
            }
            // No further messages are accepted after this.
            queue?.CompleteAdding();
            // ContinueWith absorbs the cancelled or faulted outcome, so Wait blocks until the loop
            // has ended without rethrowing.
            _workerTask?.ContinueWith(_ => { }).Wait();
            _workerTask?.Dispose();
            _cts?.Dispose();
            Log.Debug("Queue disposed");
        }

        /// <summary>
        /// A second call while consent is still pending does nothing; once the run has completed, a
        /// new call starts a fresh one.
        /// </summary>
        public void StartOAuthConsent()
        {
            if (_oauthTask == null || _oauthTask.IsCompleted)
            {
                _oauthTask = RunOauth(_cts.Token);
            }
        }

        /// <summary>
        /// Returns SUCCESS once a credential is stored in _oauthCredential and FAILED on a token
        /// response error; any other exception, cancellation included, faults the task instead.
        /// </summary>
        async Task<string> RunOauth(CancellationToken cancellationToken)
        {
            Log.Debug("Getting user consent for OAuth.");
            try
            {
                // Matched exactly, unlike the case-insensitive prefix test in Authenticate, so
                // only the exact text OAUTH-MS selects the Microsoft broker.
                switch (_settings.Authentication)
                {
                    case "OAUTH-MS":
                        // The Microsoft flow passes only the client id, asks for offline_access so
                        // a refresh token is issued, and uses the same file store folder as the
                        // Google flow.
                        _oauthCredential = await MicrosoftWebAuthorizationBroker.AuthorizeAsync(
                                new ClientSecrets
                                {
                                    ClientId = _settings.OAuthClientId,
                                },
                                new[] {
                                    "offline_access",
                                    "https://outlook.office.com/SMTP.Send",
                                    "https://outlook.office.com/Mail.Send",
                                },
                                _settings.Username,
                                cancellationToken,
                                new Google.Apis.Util.Store.FileDataStore("ElraNia", false)
                            );
                        break;
                    case "OAUTH":
                    // OAUTH and every other value, lower-case oauth-ms included, go to Google's
                    // broker with client id, secret and the full mail scope; its file store keeps
                    // the token under the username.
                    default:
                        _oauthCredential = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                                new ClientSecrets
                                {
                                    ClientId = _settings.OAuthClientId,
                                    ClientSecret = _settings.OAuthSecret
                                },
                                new[] { "https://mail.google.com/" },
                                _settings.Username,
                                cancellationToken,
                                new Google.Apis.Util.Store.FileDataStore("ElraNia", false)
                            );
                        break;
                }
                Log.Debug("Successfully got token");

            }
            catch (Google.Apis.Auth.OAuth2.Responses.TokenResponseException ex)
            {
                Log.Error(ex, "Error while getting OAuth consent");
                return "FAILED";
            }
            return "SUCCESS";
        }
    }
}

/*
 * Sends plain-text notices by SMTP to one configured recipient. EmailNotifierConfig holds the
 * server, sender, recipient and optional login. EmailNotifier builds a new SmtpClient and
 * MailMessage for every send and disposes both when it returns. IsConfigured reports whether host,
 * sender and recipient are all set; the send itself does not check them.
 */
using System.Net;
using System.Net.Mail;

namespace Aldator.Modules.WebService.ServiceLayer.Email
{
    /// <summary>Where notices to the service's administrators go (configuration section EmailNotifier).</summary>
    public class EmailNotifierConfig
    {
        public string? SmtpHost { get; set; }
        /// <summary>
        /// Port 25 is used when the configuration section gives no port.
        /// </summary>
        public int SmtpPort { get; set; } = 25;
        public bool EnableSsl { get; set; }
        public string? UserName { get; set; }
        public string? Password { get; set; }
        public string? From { get; set; }
        /// <summary>The administrators' address.</summary>
        public string? To { get; set; }
    }

    public interface IEmailNotifier
    {
        bool IsConfigured { get; }
        Task SendEmailToAldatorAsync(string subject, string body);
    }

    /// <summary>Sends notices by SMTP to the configured administrators' address.</summary>
    public class EmailNotifier : IEmailNotifier
    {
        private readonly EmailNotifierConfig _config;
        public EmailNotifier(EmailNotifierConfig config) { _config = config; }

        /// <summary>
        /// Whitespace-only values count as missing. Port, SSL and login are not part of this check.
        /// </summary>
        public bool IsConfigured =>
            !string.IsNullOrWhiteSpace(_config.SmtpHost) && !string.IsNullOrWhiteSpace(_config.From) && !string.IsNullOrWhiteSpace(_config.To);

        public async Task SendEmailToAldatorAsync(string subject, string body)
        {
            using var client = new SmtpClient(_config.SmtpHost, _config.SmtpPort) { EnableSsl = _config.EnableSsl };
            // Credentials are set only when a user name is given; otherwise the client sends
            // without logging in.
            if (!string.IsNullOrEmpty(_config.UserName)) {
                client.Credentials = new NetworkCredential(_config.UserName, _config.Password);
            }
            // From and To are used as they stand, so a null in either makes the MailMessage
            // constructor throw before anything is sent.
            using var message = new MailMessage(_config.From!, _config.To!, subject, body);
            await client.SendMailAsync(message);
        }
    }
}

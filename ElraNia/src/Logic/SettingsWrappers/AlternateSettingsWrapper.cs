/*
 * Exposes the alternate-server settings of an IWsSmtp as ISmtpSettings, so a MailQueue reads them
 * without knowing which server it serves. Every property reads the component on each access, so a
 * change made after construction applies to the next message sent.
 */
namespace ElraNia.Logic.SettingsWrappers
{
    public class AlternateSettingsWrapper: SettingsWrapperBase, ISmtpSettings
    {
        public AlternateSettingsWrapper(IWsSmtp smtp) : base(smtp)
        {
        }

        public string MailServer => _smtp.AlternateMailServer;

        public int MailPort => _smtp.AlternateMailPort;

        public bool UseSsl => _smtp.AlternateUseSSL;

        public string Username => _smtp.AlternateUsername;

        public string Password => _smtp.AlternatePassword;

        public string MailFrom => _smtp.AlternateMailFrom;

        public int Timeout => _smtp.AlternateTimeout;

        public int XPriority => _smtp.AlternateXPriority;

        public string XMailer => _smtp.AlternateXMailer;

        public string XHeader => _smtp.AlternateXHeader;

        public string XInfo => _smtp.AlternateXInfo;

        /// <summary>
        /// Alternate_to_Primary decides whether a failed send from this queue goes to its retry
        /// queue, which WsSmtp sets to the primary one.
        /// </summary>
        public bool RequeueOnError => _smtp.Alternate_to_Primary;

        public bool MultiAsMultiMail => _smtp.AlternateMultiAsMultiMail;

        public string XSender => _smtp.AlternateXSender;

        public string Authentication => _smtp.AlternateAuthentication;

        public bool LimitTls12 => _smtp.AlternateLimitTls12;

        public string OAuthClientId => _smtp.AlternateOAuthClientId;

        public string OAuthSecret => _smtp.AlternateOAuthSecret;
    }
}

/*
 * Exposes the primary-server settings of an IWsSmtp as ISmtpSettings, so a MailQueue reads them
 * without knowing which server it serves. Every property reads the component on each access, so a
 * change made after construction applies to the next message sent.
 */
namespace ElraNia.Logic.SettingsWrappers
{
    public class PrimarySettingsWrapper: SettingsWrapperBase, ISmtpSettings
    {
        public PrimarySettingsWrapper(IWsSmtp smtp) : base(smtp)
        {
        }

        public string MailServer => _smtp.PrimaryMailServer;

        public int MailPort => _smtp.PrimaryMailPort;

        public bool UseSsl => _smtp.PrimaryUseSsl;

        public string Username => _smtp.PrimaryUsername;

        public string Password => _smtp.PrimaryPassword;

        public string MailFrom => _smtp.PrimaryMailFrom;

        public int Timeout => _smtp.PrimaryTimeout;

        public int XPriority => _smtp.PrimaryXPriority;

        public string XMailer => _smtp.PrimaryXMailer;

        public string XHeader => _smtp.PrimaryXHeader;

        public string XInfo => _smtp.PrimaryXInfo;

        /// <summary>
        /// Primary_to_Alternate decides whether a failed send from this queue goes to its retry
        /// queue, which WsSmtp sets to the alternate one.
        /// </summary>
        public bool RequeueOnError => _smtp.Primary_to_Alternate;

        public bool MultiAsMultiMail => _smtp.PrimaryMultiAsMultiMail;

        public string XSender => _smtp.PrimaryXSender;

        public string Authentication => _smtp.PrimaryAuthentication;

        public bool LimitTls12 => _smtp.PrimaryLimitTls12;

        public string OAuthClientId => _smtp.PrimaryOAuthClientId;

        public string OAuthSecret => _smtp.PrimaryOAuthSecret;
    }
}

/*
 * Read-only settings for one server, matching the unprefixed names of IWsSmtp's Primary and
 * Alternate groups. RequeueOnError has no same-named IWsSmtp counterpart.
 */
namespace ElraNia.Logic
{
    public interface ISmtpSettings
    {
        string MailServer { get; }
        int MailPort { get; }
        bool UseSsl { get; }
        string Username { get; }
        string Password { get; }
        string MailFrom { get; }
        int Timeout { get; }
        int XPriority { get; }
        string XMailer { get; }
        string XHeader { get; }
        string XInfo { get; }
        bool RequeueOnError { get; }
        bool MultiAsMultiMail { get; }
        string XSender { get; }
        string Authentication { get; }

        bool LimitTls12 { get; }
        
        string OAuthClientId { get; }
        string OAuthSecret { get; }
    }
}

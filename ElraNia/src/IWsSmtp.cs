/*
 * Declares the COM-facing contract of a mail component: AddMail and StopSending are the only
 * actions besides starting OAuth consent, and everything else is a property. The properties fall
 * into a few general settings and two parallel groups, Primary and Alternate, that hold the same
 * kinds of values. Counters and consent results are get-only, so clients can read them but only
 * the implementing class sets them.
 */
using System.Runtime.InteropServices;

namespace ElraNia
{
    /// <summary>
    /// A dual interface lets COM clients bind through the vtable as well as through IDispatch. Keep
    /// the Guid fixed and append new members at the end, because reordering members breaks clients
    /// that are already vtable-bound.
    /// </summary>
    [ComVisible(true)]
    [Guid("9FEE6A22-F97A-487D-9959-D730F44B3448")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IWsSmtp
    {
        /// <summary>
        /// Because id and priority have default values, COM clients may pass only the first four
        /// arguments. The bool selects between the two settings groups below.
        /// </summary>
        void AddMail(string to, string subject, string body, bool primary, string id = "", int priority = -1);
        void StopSending();
    
        bool FullDebugLogging { get; set; }
        int DunRetries { get; set; }
        int DUNRetryTimeout { get; set; }
        string noRetryErrorList { get; set; }
    
        string PrimaryMailFrom { get; set; }
        string PrimaryMailServer { get; set; }
        int PrimaryMailPort { get; set; }
        bool PrimaryUseSsl { get; set; }
        string PrimaryUsername { get; set; }
        string PrimaryPassword { get; set; }
        /// <summary>
        /// Get-only counters: COM clients can read these values but cannot reset them.
        /// </summary>
        int Primary_failed_count { get; }
        int Primary_mail_send_count { get; }
        int PrimaryTimeout { get; set; }
        int PrimaryXPriority { get; set; }
        string PrimaryXMailer { get; set; }
        string PrimaryXHeader { get; set; }
        string PrimaryXInfo { get; set; }
        string PrimaryXSender { get; set; }
    
        bool Primary_to_Alternate { get; set; }
    
        string Primary_DNS_to_use { get; set; }
        string Primary_DNS_to_use_2 { get; set; }
        string Primary_DUN_Domain { get; set; }
        string Primary_DUN_Entry { get; set; }
        string Primary_DUN_Password { get; set; }
        string Primary_DUN_Username { get; set; }
        /// <summary>
        /// Also get-only, so callers can poll it but never write it.
        /// </summary>
        int Primary_mail_in_queue { get; }
        int Primary_Senders { get; set; }
        string PrimaryAuthentication { get; set; }
        bool PrimaryDirect { get; set; }
        string PrimaryHELO { get; set; }
        string PrimaryLocalhost { get; set; }
        int PrimaryMailhostIPCaching { get; set; }
        string PrimaryMailServerIP { get; set; }
        int PrimaryMaxSize { get; set; }
        bool PrimaryMultiAsMultiMail { get; set; }
        int PrimaryPOP3Port { get; set; }
        string PrimaryPOP3Server { get; set; }
        int PrimarySSLStartMode { get; set; }
        bool PrimaryLimitTls12 { get; set; }
        string PrimaryOAuthClientId { get; set; }
        string PrimaryOAuthSecret { get; set; }
        /// <summary>
        /// Consent is started by this method, and its outcome can only be read back through the
        /// get-only PrimaryOAuthConsentResult below.
        /// </summary>
        void PrimaryOauthStartConsent();
        string PrimaryOAuthConsentResult { get; }
    
        /// <summary>
        /// Mirrors the Primary group member for member, but casing differs in places, for example
        /// AlternateUseSSL against PrimaryUseSsl. Code that maps one group onto the other cannot
        /// rely on identical suffixes.
        /// </summary>
        string AlternateMailFrom { get; set; }
        string AlternateMailServer { get; set; }
        int AlternateMailPort { get; set; }
        bool AlternateUseSSL { get; set; }
        string AlternateUsername { get; set; }
        string AlternatePassword { get; set; }
        int Alternate_failed_count { get; }
        int Alternate_mail_send_count { get; }
        int AlternateTimeout { get; set; }
        int AlternateXPriority { get; set; }
        string AlternateXMailer { get; set; }
        string AlternateXHeader { get; set; }
        string AlternateXInfo { get; set; }
        string AlternateXSender { get; set; }
    
        bool Alternate_to_Primary { get; set; }
    
        string Alternate_DNS_to_use { get; set; }
        string Alternate_DNS_to_use_2 { get; set; }
        string Alternate_DUN_Domain { get; set; }
        string Alternate_DUN_Entry { get; set; }
        string Alternate_DUN_Password { get; set; }
        string Alternate_DUN_Username { get; set; }
        int Alternate_mail_in_queue { get; }
        int Alternate_Senders { get; set; }
        string AlternateAuthentication { get; set; }
        bool AlternateDirect { get; set; }
        string AlternateHELO { get; set; }
        string AlternateLocalhost { get; set; }
        int AlternateMailhostIPCaching { get; set; }
        string AlternateMailServerIP { get; set; }
        int AlternateMaxSize { get; set; }
        bool AlternateMultiAsMultiMail { get; set; }
        int AlternatePOP3Port { get; set; }
        string AlternatePOP3Server { get; set; }
        int AlternateSSLStartMode { get; set; }
        bool AlternateLimitTls12 { get; set; }
        string AlternateOAuthClientId { get; set; }
        string AlternateOAuthSecret { get; set; }
        /// <summary>
        /// Works like PrimaryOauthStartConsent: call it first, then read
        /// AlternateOAuthConsentResult.
        /// </summary>
        void AlternateOauthStartConsent();
        string AlternateOAuthConsentResult { get; }
    }
}

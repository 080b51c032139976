/*
 * Describes one saved Azure connection: its subscription, directory, application, signed-in
 * account, received tokens and authentication certificate. Instances are serializable and compare
 * by value, and Equals and GetHashCode agree over the same set of properties. ToString gives a
 * short label.
 */
using System;

namespace Aldator.Azure
{
    [Serializable()]
    public class AzureConnection
    {
        #region Properties

        public string SubscriptionId { get; set; }

        public string SubscriptionName { get; set; }

        public string TenantId { get; set; }

        public string DirectoryName { get; set; }

        public string ApplicationId { get; set; }

        public string UserAccountName { get; set; }

        public string AccessToken { get; set; }

        public DateTimeOffset AccessTokenExpiresOn { get; set; }

        public string IdToken { get; set; }

        public string TokenType { get; set; }

        /// <summary>
        /// Set independently of AccessTokenExpiresOn and left out of Equals and GetHashCode, so two
        /// connections that differ only here are equal.
        /// </summary>
        public string AccessTokenExpiresOnAsString { get; set; }

        public string AuthCertificateSubject { get; set; }

        public string AuthCertificateThumbprint { get; set; }
        #endregion Properties

        public AzureConnection()
        {
        }

        /// <summary>
        /// Returns a new AzureDirectory whose only value set here is MyWanIp from
        /// WhatsMyIp.Retrieve; no property of this connection is read.
        /// </summary>
        public AzureDirectory RetrieveEnvironmentInfo()
        {
            return new AzureDirectory()
            {
                MyWanIp = WhatsMyIp.Retrieve()
            };
        }

        public override string ToString()
        {
            // A connection counts as new only while both the token and the user name are empty;
            // with a token but no user name, the result is that empty or null name.
            if (String.IsNullOrEmpty(AccessToken) && String.IsNullOrEmpty(UserAccountName))
            {
                return "New connection";
            } else
            {
                return UserAccountName;
            }
        }

        public override bool Equals(object obj)
        {
            AzureConnection acct = obj as AzureConnection;

            if (acct == null)
                return false;

            // All twelve listed properties must match. Strings compare ordinally, and
            // DateTimeOffset equality compares instants, so 08:00 +00:00 equals 10:00 +02:00.
            if (SubscriptionId == acct.SubscriptionId && SubscriptionName == acct.SubscriptionName &&
                TenantId == acct.TenantId && DirectoryName == acct.DirectoryName &&
                ApplicationId == acct.ApplicationId && UserAccountName == acct.UserAccountName &&
                AccessToken == acct.AccessToken && IdToken == acct.IdToken &&
                TokenType == acct.TokenType && AccessTokenExpiresOn == acct.AccessTokenExpiresOn &&
                AuthCertificateSubject == acct.AuthCertificateSubject && AuthCertificateThumbprint == acct.AuthCertificateThumbprint)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash is seeded with 17 and multiplied by 23 per field, wrapping on overflow
                // inside unchecked. The first five fields add 0 for null, while later string
                // fields are skipped when null or empty, so null and empty hash alike there even
                // though Equals tells them apart. Every field is mutable, so changing one changes
                // the hash of an instance already stored in a hash set or used as a dictionary
                // key.
                int hash = 17;
                hash = hash * 23 + (SubscriptionId?.GetHashCode() ?? 0);
                hash = hash * 23 + (SubscriptionName?.GetHashCode() ?? 0);
                hash = hash * 23 + (TenantId?.GetHashCode() ?? 0);
                hash = hash * 23 + (DirectoryName?.GetHashCode() ?? 0);
                hash = hash * 23 + (ApplicationId?.GetHashCode() ?? 0);
                if (!String.IsNullOrEmpty(UserAccountName))
                    hash = hash * 23 + UserAccountName.GetHashCode();
                if (!String.IsNullOrEmpty(AccessToken))
                    hash = hash * 23 + AccessToken.GetHashCode();
                if (!String.IsNullOrEmpty(IdToken))
                    hash = hash * 23 + IdToken.GetHashCode();
                if (!String.IsNullOrEmpty(TokenType))
                    hash = hash * 23 + TokenType.GetHashCode();
                hash = hash * 23 + AccessTokenExpiresOn.GetHashCode();
                if (!String.IsNullOrEmpty(AuthCertificateSubject))
                    hash = hash * 23 + AuthCertificateSubject.GetHashCode();
                if (!String.IsNullOrEmpty(AuthCertificateThumbprint))
                    hash = hash * 23 + AuthCertificateThumbprint.GetHashCode();
                return hash;
            }
        }
    }
}

/*
 * Reads the required password and salt attributes of the sydavanEncryptedSessions config section. The
 * salt is parsed as an unsigned 64-bit number, whose eight bytes feed the key derivation.
 */
using System.Configuration;

namespace Sydavan.Web
{
    class SydavanEncryptedStoreProviderSection : ConfigurationSection
    {
        public static readonly string ConfigSectionName = "sydavanEncryptedSessions";

        public SydavanEncryptedStoreProviderSection() : base()
        {

        }

        [ConfigurationProperty("password", IsRequired = true)]
        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }

        [ConfigurationProperty("salt", IsRequired = true)]
        public ulong Salt
        {
            get { return (ulong)this["salt"]; }
            set { this["salt"] = value; }
        }

    }



}

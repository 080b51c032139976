/*
 * User-scoped application settings for the console; each property reads and writes its own key
 * with the declared default. On load, a one-time Upgrade carries over the previous version's
 * settings, then the credential fields of the AWS, Google and Azure connections are decrypted in
 * place. On save, the same fields are encrypted in place before the base class writes them. In
 * both directions any exception is traced and all settings are reset to their defaults, so the
 * result is never a half-converted set of connections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Windows.Forms;
using Aldator.Azure;
using Aldator.Console.Aws;
using Sydavan.Console;
using Aldator.GoogleCloud;

namespace Aldator.Console
{
    public class Config: ApplicationSettingsBase
    {

        /// <summary>
        /// Default false, so the first load under a new version's settings runs Upgrade in
        /// OnSettingsLoaded; both handlers then set it to true.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool SettingsUpgraded
        {
            get { return (bool)this["SettingsUpgraded"]; }
            set
            {
                this["SettingsUpgraded"] = value;
            }
        }

        /// <summary>
        /// NoSettingsVersionUpgrade keeps Upgrade from copying this value from the previous
        /// version, so it starts at its default, true, after an upgrade.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        [NoSettingsVersionUpgrade]
        public bool FirstRun
        {
            get { return (bool) this["FirstRun"]; }
            set
            {
                this["FirstRun"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool ShowAzureNode
        {
            get { return (bool)this["ShowAzureNode"]; }
            set
            {
                this["ShowAzureNode"] = value;
            }
        }

        /// <summary>
        /// There is no default value, so the getter yields null until a list is stored; the save
        /// and load handlers check for null.
        /// </summary>
        [UserScopedSetting]
        public List<AzureConnection> AzureConnections
        {
            get { return this["AzureConnections"] as List<AzureConnection>; }
            set
            {
                this["AzureConnections"] = value;
            }
        }

        /// <summary>
        /// Returned as stored, and null when never set. These bytes do not pass through the
        /// encryption in the save and load handlers.
        /// </summary>
        [UserScopedSetting]
        public byte[] TokenCache
        {
            get { return this["TokenCache"] as byte[]; }
            set
            {
                this["TokenCache"] = value;
            }
        }

        /// <summary>
        /// A stored 0 means never set. The getter then returns 900 scaled by the display factor,
        /// e.g. 900 × 1.25 = 1125. The cast truncates, so 900 × 1.333 gives 1199.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int WindowWidth
        {
            get
            {
                int temp = (int) this["WindowWidth"];
                if (temp == 0)
                    return (int) (900 * frmMain.DeviceScalingFactor);
                return temp;
            }
            set
            {
                this["WindowWidth"] = value;
            }
        }

        /// <summary>
        /// Same rule as WindowWidth with a base of 820: a factor of 1.5 gives 1230.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int WindowHeight
        {
            get
            {
                int temp = (int)this["WindowHeight"];
                if (temp == 0)
                    return (int)(820 * frmMain.DeviceScalingFactor);
                return temp;
            }
            set
            {
                this["WindowHeight"] = value;
            }
        }

        [UserScopedSetting]
        public byte[] DockConfig
        {
            get { return this["DockConfig"] as byte[]; }
            set
            {
                this["DockConfig"] = value;
            }
        }


        /// <summary>
        /// The settings framework converts the default text "Normal" to FormWindowState.Normal.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public FormWindowState WindowState
        {
            get { return (FormWindowState) this["WindowState"]; }
            set
            {
                this["WindowState"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Unconfigured")]
        public UpdateCheckFrequency UpdateCheckFrequency
        {
            get { return (UpdateCheckFrequency) this["UpdateCheckFrequency"]; }
            set
            {
                this["UpdateCheckFrequency"] = value;
            }
        }


        /// <summary>
        /// The default equals DateTime.MinValue, so any real check time compares as later.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1/1/0001 12:00:00 AM")]
        public DateTime LastUpdateCheckTime
        {
            get { return (DateTime) this["LastUpdateCheckTime"]; }
            set
            {
                this["LastUpdateCheckTime"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("AllUpdates")]
        public UpdateInterest UpdateInterest
        {
            get { return (UpdateInterest)this["UpdateInterest"]; }
            set
            {
                this["UpdateInterest"] = value;
            }
        }

        /// <summary>Where the update check asks for the latest product version.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://www.product-updates.example/console/latest")]
        public string UpdateCheckUrl
        {
            get { return (string)this["UpdateCheckUrl"]; }
            set
            {
                this["UpdateCheckUrl"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool ShowAwsNode
        {
            get { return (bool)this["ShowAwsNode"]; }
            set
            {
                this["ShowAwsNode"] = value;
            }
        }


        /// <summary>
        /// Endpoints are not touched by the encryption handlers; only AwsConnections are.
        /// </summary>
        [UserScopedSetting]
        public List<AwsEndpoint> AwsEndpoints
        {
            get
            {
                return this["AwsEndpoints"] as List<AwsEndpoint>;
            }
            set
            {
                this["AwsEndpoints"] = value;
            }
        }

        [UserScopedSetting]
        public List<AwsConnection> AwsConnections
        {
            get
            { return this["AwsConnections"] as List<AwsConnection>; }
            set
            {
                this["AwsConnections"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool ShowGoogleNode
        {
            get { return (bool)this["ShowGoogleNode"]; }
            set
            {
                this["ShowGoogleNode"] = value;
            }
        }

        [UserScopedSetting]
        public List<GoogleConnection> GoogleConnections
        {
            get { return this["GoogleConnections"] as List<GoogleConnection>; }
            set
            {
                this["GoogleConnections"] = value;
            }
        }

        /// <summary>
        /// Zone names, stored as plain strings with no default, so this is null until set.
        /// </summary>
        [UserScopedSetting]
        public List<string> GoogleZones
        {
            get { return this["GoogleZones"] as List<string>; }
            set
            {
                this["GoogleZones"] = value;
            }
        }


        [UserScopedSetting]
        [DefaultSettingValue("WXI")]
        public string SkinName
        {
            get { return (string)this["SkinName"]; }
            set
            {
                this["SkinName"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SkinPalette
        {
            get { return (string)this["SkinPalette"]; }
            set
            {
                this["SkinPalette"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool SkinCompactMode
        {
            get { return (bool)this["SkinCompactMode"]; }
            set
            {
                this["SkinCompactMode"] = value;
            }
        }

        /// <summary>
        /// Encrypts and encodes each credential field in place, on the same connection objects the
        /// getters return, before the base class writes the settings.
        /// </summary>
        protected override void OnSettingsSaving(object sender, CancelEventArgs e)
        {
            try
            {
                // Null lists are skipped, and an empty list loops zero times.
                if (AwsConnections != null)
                {
                    foreach (AwsConnection c in AwsConnections)
                    {
                        c.AccessKey = Sydavan.Console.Crypto.EncryptAndEncode(c.AccessKey);
                        c.SecretKey = Sydavan.Console.Crypto.EncryptAndEncode(c.SecretKey);
                    }
                }

                if (GoogleConnections != null)
                {
                    foreach (GoogleConnection g in GoogleConnections)
                    {
                        g.CredentialsAsString = Sydavan.Console.Crypto.EncryptAndEncode(g.CredentialsAsString);
                    }
                }

                if (AzureConnections != null)
                {
                    foreach (AzureConnection c in AzureConnections)
                    {
                        c.UserAccountName = Sydavan.Console.Crypto.EncryptAndEncode(c.UserAccountName);
                        c.SubscriptionId = Sydavan.Console.Crypto.EncryptAndEncode(c.SubscriptionId);
                        c.SubscriptionName = Sydavan.Console.Crypto.EncryptAndEncode(c.SubscriptionName);
                        c.TenantId = Sydavan.Console.Crypto.EncryptAndEncode(c.TenantId);
                        c.DirectoryName = Sydavan.Console.Crypto.EncryptAndEncode(c.DirectoryName);
                        c.ApplicationId = Sydavan.Console.Crypto.EncryptAndEncode(c.ApplicationId);
                        c.TokenType = Sydavan.Console.Crypto.EncryptAndEncode(c.TokenType);
                        c.AccessToken = Sydavan.Console.Crypto.EncryptAndEncode(c.AccessToken);
                        c.IdToken = Sydavan.Console.Crypto.EncryptAndEncode(c.IdToken);
                        // Only the string form is encrypted. The expiry is written in round-trip
                        // "o" format with its offset, which OnSettingsLoaded parses back into
                        // AccessTokenExpiresOn.
                        c.AccessTokenExpiresOnAsString = Sydavan.Console.Crypto.EncryptAndEncode(c.AccessTokenExpiresOn.ToString("o"));
                        c.AuthCertificateThumbprint = Sydavan.Console.Crypto.EncryptAndEncode(c.AuthCertificateThumbprint);
                        c.AuthCertificateSubject = Sydavan.Console.Crypto.EncryptAndEncode(c.AuthCertificateSubject);
                    }
                }
            }
            catch (Exception UnhandledException)
            {
                Trace.WriteLine(UnhandledException.ToString());
                this.Reset();
            }
            // Set after the try, so it is saved as true even when Reset has just restored its
            // default of false.
            SettingsUpgraded = true;
            base.OnSettingsSaving(sender, e);
        }

        /// <summary>
        /// True only while Upgrade runs, so a reentrant SettingsLoaded skips the upgrade block.
        /// </summary>
        private bool _upgrading;

        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            //if newer version detected, upgrade application settings based on
            //previous version's settings, then set the SettingsUpgraded flag.
            // Mono's Upgrade reloads the settings, which raises SettingsLoaded again: upgrade once.
            if (!SettingsUpgraded && !_upgrading)
            {
                _upgrading = true;
                try
                {
                    this.Upgrade();
                }
                catch (Exception UnhandledException)
                {
                    Trace.WriteLine(UnhandledException.ToString());
                    this.Reset();
                }
                // Set even when Upgrade failed and Reset ran, so later loads in this session skip
                // the upgrade and the next save stores the flag.
                SettingsUpgraded = true;
                _upgrading = false;
            }

            //decrypt saved sensitive data
            try
            {
                // Decryption mirrors the field list of OnSettingsSaving. A field added to one loop
                // must also be added to the other, or a stored value would be decrypted without
                // ever having been encrypted.
                if (AwsConnections != null)
                {
                    foreach (AwsConnection c in AwsConnections)
                    {
                        c.AccessKey = Sydavan.Console.Crypto.DecodeAndDecrypt(c.AccessKey);
                        c.SecretKey = Sydavan.Console.Crypto.DecodeAndDecrypt(c.SecretKey);
                    }
                }

                if (GoogleConnections != null)
                {
                    foreach (GoogleConnection g in GoogleConnections)
                    {
                        g.CredentialsAsString = Sydavan.Console.Crypto.DecodeAndDecrypt(g.CredentialsAsString);
                    }
                }

                if (AzureConnections != null)
                {
                    foreach (AzureConnection c in AzureConnections)
                    {
                        c.UserAccountName = Sydavan.Console.Crypto.DecodeAndDecrypt(c.UserAccountName);
                        c.SubscriptionId = Sydavan.Console.Crypto.DecodeAndDecrypt(c.SubscriptionId);
                        c.SubscriptionName = Sydavan.Console.Crypto.DecodeAndDecrypt(c.SubscriptionName);
                        c.TenantId = Sydavan.Console.Crypto.DecodeAndDecrypt(c.TenantId);

                        c.DirectoryName = Sydavan.Console.Crypto.DecodeAndDecrypt(c.DirectoryName);
                        c.ApplicationId = Sydavan.Console.Crypto.DecodeAndDecrypt(c.ApplicationId);
                        c.TokenType = Sydavan.Console.Crypto.DecodeAndDecrypt(c.TokenType);
                        c.AccessToken = Sydavan.Console.Crypto.DecodeAndDecrypt(c.AccessToken);
                        c.IdToken = Sydavan.Console.Crypto.DecodeAndDecrypt(c.IdToken);
                        // Decrypts the round-trip text written on save and parses it back into
                        // AccessTokenExpiresOn; text that cannot be parsed throws and lands in the
                        // catch.
                        c.AccessTokenExpiresOn = DateTimeOffset.Parse(Sydavan.Console.Crypto.DecodeAndDecrypt(c.AccessTokenExpiresOnAsString));
                        c.AuthCertificateThumbprint = Sydavan.Console.Crypto.DecodeAndDecrypt(c.AuthCertificateThumbprint);
                        c.AuthCertificateSubject = Sydavan.Console.Crypto.DecodeAndDecrypt(c.AuthCertificateSubject);
                    }
                }
            }
            catch (Exception UnhandledException)
            {
                // A failure in any connection resets all settings, including lists already
                // decrypted, so the loaded state is the defaults rather than partly decoded data.
                Trace.WriteLine(UnhandledException.ToString());
                this.Reset();
            }
            // The base handler runs last, after the credentials are decrypted.
            base.OnSettingsLoaded(sender, e);
        }
        
    }
}

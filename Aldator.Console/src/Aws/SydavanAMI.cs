/*
 * Builds an AMI description from one split record of at least five text fields, deriving a
 * version, SKU flags and template details, and orders these records by version and then by display
 * name. Whether network parameters are accepted and whether a record shows as unsupported both
 * depend on its template version compared against a threshold from StoreConfiguration.
 */
using System;

namespace Aldator.Console.Aws
{
    internal class ParameterException : Exception
    {
        internal ParameterException(string message)
            : base(message)
        { }
    }

    public class SydavanAMI : IComparable, IComparable<SydavanAMI>
    {
        public SydavanAMI(string[] amiVersionRecord)
        {
            if (amiVersionRecord == null)
            {
                throw new ArgumentNullException("amiVersionRecord");
            }

            if (amiVersionRecord.Length < 5)
            {
                throw new ArgumentException("Invalid number of fields in the record");
            }

            int templateVersion;

            // A field 0 that doesn't parse as an integer leaves TemplateVersion at its default 0
            // rather than throwing.
            if (Int32.TryParse(amiVersionRecord[0], out templateVersion))
            {
                this.TemplateVersion = templateVersion;
            }

            this.SydavanSKU = amiVersionRecord[2].ToUpper();
            // SKU suffix tests ignore case: "EntGEO" sets both IsGeoSku and RequiresNetworkParams,
            // while "EntVpc" sets only RequiresNetworkParams.
            this.IsGeoSku = amiVersionRecord[2].ToLower().EndsWith("geo");
            this.RequiresNetworkParams = this.IsGeoSku || amiVersionRecord[2].ToLower().EndsWith("vpc");
            // Dash-separated versions such as "4-2-1" become "4.2.1"; a field that still isn't a
            // valid version makes the constructor throw.
            this.SydavanVersion = new Version(amiVersionRecord[1].Replace('-', '.'));
            this.DisplayName = amiVersionRecord[3];
            this.TemplateUrl = amiVersionRecord[4];
        }

        public string TemplateUrl { get; set; }

        public string DisplayName { get; set; }

        public Version SydavanVersion { get; set; }

        public bool IsGeoSku { get; set; }

        public bool RequiresNetworkParams { get; set; }

        public bool AcceptsNetworkParams
        {
            get 
            {
                // Geo SKUs never accept network parameters here, even though RequiresNetworkParams
                // is true for them.
                return !this.IsGeoSku && (this.TemplateVersion >= Aldator.Aws.StoreConfiguration.NetworkParamsForAllVersion);
            }
        }

        public int TemplateVersion { get; set; }

        public string SydavanSKU { get; set; }

        public override string ToString() 
        {
            string display = string.Empty;

            if (!string.IsNullOrEmpty(this.DisplayName))
            {
                display = this.DisplayName;
            }
            else
            {
                display = this.SydavanVersion.ToString();
            }

            // Records with a template newer than CurrentTemplateVersion still display, but with a
            // prefix, e.g. "Not supported - 4.2.1".
            if (this.TemplateVersion > CurrentTemplateVersion)
            {
                display = "Not supported - " + display;
            } 

            return display;
        }

        public int CompareTo(object obj)
        {
            // Any argument that isn't a SydavanAMI becomes null, so this instance compares as
            // greater (1).
            SydavanAMI asSydavanAMI = obj as SydavanAMI;
            return this.CompareTo(asSydavanAMI);
        }

        public int CompareTo(SydavanAMI other)
        {
            if (other == null)
            {
                return 1;
            }

            // Version compares components numerically, so 4.10 sorts after 4.9; equal versions
            // fall back to DisplayName order.
            int result = this.SydavanVersion.CompareTo(other.SydavanVersion);

            if (result != 0)
            {
                return result;
            }
            else
            {
                return this.DisplayName.CompareTo(other.DisplayName);
            }
        }

        /// <summary>
        /// Public and mutable; it starts at the threshold AcceptsNetworkParams reads, but changing
        /// it affects only the unsupported check in ToString.
        /// </summary>
        public static int CurrentTemplateVersion = Aldator.Aws.StoreConfiguration.NetworkParamsForAllVersion;
    }
}

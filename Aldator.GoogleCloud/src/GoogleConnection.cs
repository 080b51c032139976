using System;
using System.Linq;

namespace Aldator.GoogleCloud
{
    [Serializable]
    public class GoogleConnection
    {
        public string ServiceAccountName { get; set; }
        
        public string Zone { get; set; }
        /// <summary>
        /// Generate region from zone name (they're strongly correlated)
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Region {  get { return GoogleEnvironment.GetRegionFromZone(Zone); } }

        public string CredentialsAsString { get; set; }

        public GoogleServiceAccountCredentials GetServiceAccountCredentials()
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleServiceAccountCredentials>(CredentialsAsString);
        }

        /// <summary>
        /// Returns all of the settings associated with a particular Google connection (deserialized from storage).
        /// </summary>
        /// <returns>Object of type GoogleEnvironment.</returns>
        public GoogleEnvironment RetrieveEnvironment()
        {
            return new GoogleEnvironment(GetServiceAccountCredentials(), Zone, Region);
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(ServiceAccountName) || string.IsNullOrEmpty(CredentialsAsString) ||  string.IsNullOrEmpty(Zone))
                return "New Connection";
            var parts = ServiceAccountName.Split('@');
            string name = parts.Count() > 0 ? parts[0] : ServiceAccountName;
            return Zone + "/" + name;
        }
    }
}

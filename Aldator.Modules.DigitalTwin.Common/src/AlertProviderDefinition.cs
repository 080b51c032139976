/*
 * Holds one alert provider's settings and lets callers read, set or clear any of them by a
 * property name given at run time. The by-name methods search the public properties of the runtime
 * type through reflection, ignoring case, so "url" and "URL" both match Url. An unknown name
 * throws KeyNotFoundException. CopyFromOtherProvider overwrites all six fields from another
 * definition, including setting optional keys to null when the source has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aldator.Modules.DigitalTwin.Common
{
    [Serializable]
    public class AlertProviderDefinition
    {
        public required string AlertProviderType { get; set; }
        public required string Name { get; set; }

        public required string Url { get; set; }

        public string? IntegrationKey { get; set; }
        
        public string? RoutingKey { get; set; }
        
        public string? EntityId { get; set; }

        public string? LookupPropertyByName(string propertyName)
        {
            var prop = GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
            if (null == prop)
            {
                throw new KeyNotFoundException("There is no supported property named " + propertyName);
            }

            // An unset value yields null, not an empty string; for example, an unset RoutingKey
            // returns null.
            return prop.GetValue(this)?.ToString();
        }

        public void CopyFromOtherProvider(AlertProviderDefinition providerDefinition)
        {
            this.Name = providerDefinition.Name;
            this.AlertProviderType = providerDefinition.AlertProviderType;
            this.Url = providerDefinition.Url;
            this.EntityId = providerDefinition.EntityId;
            this.RoutingKey = providerDefinition.RoutingKey;
            this.IntegrationKey = providerDefinition.IntegrationKey;
        }

        public void ResetPropertyByName(string propertyName)
        {
            // Clearing is just setting null, so an unknown name throws the same
            // KeyNotFoundException.
            SetPropertyByName(propertyName, null);
        }

        public void SetPropertyByName(string propertyName, string? newValue)
        {
            var prop = GetType().GetProperties().FirstOrDefault(p => string.Compare(p.Name, propertyName, ignoreCase: true) == 0);
            if (null == prop)
            {
                throw new KeyNotFoundException("There is no supported property named " + propertyName);
            }

            // The value is always a string or null, which fits every property this class declares.
            prop.SetValue(this, newValue);
        }
    }
}

/*
 * Bundles an alert message with the model name and alert provider name it is associated with.
 */
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.DigitalTwin.Common
{
    public class AlertMessageWrapper
    {
        public required string ModelName { get; set; }
        public required AlertMessage AlertMessage { get; set; }
        public required string ProviderName { get; set; }
    }
}

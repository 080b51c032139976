using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    public class AlertingFunctions
    {
        private const int _numberOfDTVariables = 1;

        /// <summary>
        /// Sends an alert to the Alerting system.
        /// </summary>
        /// <remarks>
        /// Each Alert provider uses different values to express severity.
        /// While Slack lets you use any word, Splunk only accepts "CRITICAL", "WARNING", "INFO",
        /// PagerDuty accepts "critical", "error", "warning" or "info".
        /// </remarks>
        /// <param name="parameters">List of parameters used in function invocation.</param>
        /// <returns></returns>
        [Name("SEND_ALERT")]
        [ReturnType(ResolutionType.Boolean)]
        [Parameter("severity", ResolutionType.String, "The severity of the alert.")]
        [Parameter("title", ResolutionType.String, "The title of the alert.")]
        [Parameter("message", ResolutionType.String, "The description of the alert.")]
        [Category(FunctionCategory.Alerts)]
        [RequiresInstanceDetails]
        [Async]
        [Description("Send an alert to a 3rd party alerting/monitoring system (e.g. Splunk On-Call, PagerDuty, etc.).")]
        [Remarks("Each alert provider uses different values to express severity. While Slack lets you use any word, Splunk only " +
            "accepts \"CRITICAL\", \"WARNING\" or \"INFO\". PagerDuty accepts \"critical\", \"error\", \"warning\" or \"info\".")]
        public static async Task<object> SendAlert(params object[] parameters)
        {
            int numberParameters = 3;
            if (parameters.Length != numberParameters + _numberOfDTVariables) // +1 for the instance descriptor
            {
                throw new ArgumentException($"The function takes {numberParameters} parameters");
            }

            // Get context to call service functions
            var contextDescriptor = parameters[0] as ContextDescriptor;

            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var context = contextDescriptor.ProcessingContext;
            var instanceProperties = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties };
            string severity = parameters[1].ToString();
            string title = parameters[2].ToString();
            string message = parameters[3].ToString();

            // Send the alert to the alerting system
            AlertMessage alert = new AlertMessage()
            {
                Message = message,
                Severity = severity,
                Title = title
            };

            await context.SendAlertAsync(alert);

            return true;
        }

        /// <summary>
        /// Sends an alert to the Alerting system, and includes a data collection.
        /// </summary>
        /// <remarks>
        /// Each Alert provider uses different values to express severity.
        /// While Slack lets you use any word, Splunk only accepts "CRITICAL", "WARNING", "INFO",
        /// PagerDuty accepts "critical", "error", "warning" or "info".
        /// </remarks> 
        /// <param name="parameters">List of parameters used in function invocation.</param>
        /// <returns></returns>
        [Name("SEND_ALERT_WITH_DATA")]
        [ReturnType(ResolutionType.Boolean)]
        [Parameter("severity", ResolutionType.String, "The severity of the alert.")]
        [Parameter("title", ResolutionType.String, "The title of the alert.")]
        [Parameter("message", ResolutionType.String, "The description of the alert.")]
        [Parameter("dataCollection", ResolutionType.String, "The name of the data collection to send along with the alert.")]
        [Category(FunctionCategory.Alerts)]
        [Async]
        [RequiresInstanceDetails]
        [Description("Send an alert to a 3rd party alerting/monitoring system (e.g. Splunk On-Call, PagerDuty, etc.). " +
            "The alert is sent along with a snapshot of properties described by the selected data collection.")]
        [Remarks("Each alert provider uses different values to express severity. While Slack lets you use any word, Splunk only " +
            "accepts \"CRITICAL\", \"WARNING\" or \"INFO\". PagerDuty accepts \"critical\", \"error\", \"warning\" or \"info\".")]
        public static async Task<object> SendAlertWithData(params object[] parameters)
        {
            int numberParameters = 4;
            if (parameters.Length != numberParameters + _numberOfDTVariables) // +1 for the instance descriptor
            {
                throw new ArgumentException($"The function takes {numberParameters} parameters");
            }

            // Get context to call service functions
            var contextDescriptor = parameters[0] as ContextDescriptor;

            if (contextDescriptor == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            var instanceProperties = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties };
            var incomingProperties = contextDescriptor.IncomingProperties;
            var dataCollections = contextDescriptor.DigitalTwinInstance.DataCollectionDefinitions;

            string severity = parameters[1].ToString();
            string title = parameters[2].ToString();
            string message = parameters[3].ToString();
            string dataCollectionName = parameters[4].ToString();

            // Send the alert to the alerting system
            AlertMessage alert = new AlertMessage()
            {
                Message = message,
                Severity = severity,
                Title = title
            };

            // Retrieve the data collection
            var dataCollection = dataCollections.ContainsKey(dataCollectionName) ? dataCollections[dataCollectionName] : null;

            if (dataCollection == null)
            {
                throw new Exception("The provided data collection name is not valid: " + dataCollectionName);
            }

            // Get override properties, if any
            ModelPropertyCollection overrideCollection = new ModelPropertyCollection();
            if (contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides.ContainsKey(dataCollectionName))
            {
                overrideCollection = new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstancePropertyOverrides[dataCollectionName] };
            }

            // Go property by property to build the final resulting collection
            foreach (var propertyName in dataCollection.PropertiesToTrack)
            {
                // Retrieve the property
                var propertyValue = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, overrideCollection, incomingProperties);
                alert.OptionalTwinInstanceProperties[propertyName] = propertyValue.Value;
            }

            var context = contextDescriptor.ProcessingContext;
            if (context != null)
            {
                await context.SendAlertAsync(alert);
            }
            else
            {
                throw new Exception("The processing context is not available.");
            }
            return true;
        }
    }
}

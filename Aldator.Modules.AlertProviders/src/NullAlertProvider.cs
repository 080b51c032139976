/*
 * Alert provider that accepts every alert and does nothing, returning an already completed task;
 * the shared Instance lets callers use one object where no real provider is configured.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aldator.Modules.Abstractions;

namespace Aldator.Modules.AlertProviders
{
    public class NullAlertProvider : AlertProvider
    {
        public NullAlertProvider() { }

        public static NullAlertProvider Instance { get; } = new NullAlertProvider();

        public override Task SendAlertAsync(string title, string severity, string message, Dictionary<string, string> optionalInstanceProperties)
        {
            return Task.CompletedTask;
        }
    }
}

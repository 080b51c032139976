using System.Collections.Generic;
using Aldator.Modules.Common;

namespace Aldator.Modules.Hosting.Simulation.WorkItems
{
    /// <summary>
    /// Work item that represents handling of a publish or notify message.
    /// </summary>
    internal class MessageWorkItem : WorkItem
    {
        /// <summary>
        /// Gets the raw received messages.
        /// </summary>
        public required IList<byte[]> Messages { get; init; }

        /// <summary>
        /// Gets the event info associated wtih the messages.
        /// </summary>
        public required MessageModuleEventInfo EventInfo { get; init; }

        /// <summary>Gets a value that indicates whether the messages are in-proc messages.</summary>
        public required bool IsInproc { get; init; }
    }
}

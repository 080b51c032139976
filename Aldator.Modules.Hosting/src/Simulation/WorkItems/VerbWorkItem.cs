using Aldator.Modules.Common;

namespace Aldator.Modules.Hosting.Simulation.WorkItems
{
    /// <summary>
    /// Work item that represents handling of a verb invocation.
    /// </summary>
    internal class VerbWorkItem : WorkItem
    {
        /// <summary>
        /// Gets the request payload containing the method name and
        /// arguments to invoke.
        /// </summary>
        public required SmiRequestPayload SmiRequestPayload { get; init; }

        /// <summary>
        /// Gets the verb being invoked.
        /// </summary>
        public required string Verb { get; init; }

        /// <summary>
        /// Gets the model registration.
        /// </summary>
        public required ModelRegistration ModelRegistration { get; init; }

        /// <summary>Gets a value that indicates whether the invocation is in-proc.</summary>
        public required bool IsInproc { get; init; }    
    }
}

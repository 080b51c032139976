namespace Aldator.Modules.Hosting.Simulation.WorkItems
{
    /// <summary>
    /// Abstract base class for all work associated with executing models
    /// during simulation.
    /// </summary>
    internal abstract class WorkItem
    {
        /// <summary>
        /// Gets the instance key.
        /// </summary>
        public required InstanceKey InstanceKey { get; init; }

        /// <summary>
        /// Gets the simulation timestep.
        /// </summary>
        public ulong SimTimestep { get; init; } = 0;
    }
}

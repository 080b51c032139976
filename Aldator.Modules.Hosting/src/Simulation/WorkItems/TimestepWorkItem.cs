namespace Aldator.Modules.Hosting.Simulation.WorkItems
{
    /// <summary>
    /// Work item that represents advancement of the simulation by one timestep.
    /// </summary>
    internal class TimestepWorkItem : WorkItem
    {
        /// <summary>
        /// Gets the cached instance.
        /// </summary>
        public required CachedInstance CachedInstance { get; init; }

        /// <summary>
        /// Gets the number of milliseconds (really, the number of model ticks) in the timestep interval.
        /// </summary>
        public required uint TimestepIntervalMS { get; init; }
    }
}

namespace Aldator.Modules.Hosting.Simulation.WorkItems
{
    /// <summary>
    /// Work item that represents handling of a time tick.
    /// </summary>
    internal class TimerTickWorkItem : WorkItem
    {
        /// <summary>
        /// Gets the timer associated with the tick notification.
        /// </summary>
        public required object TimerObject { get; init; }

        /// <summary>
        /// Gets the model registration.
        /// </summary>
        public required ModelRegistration ModelRegistration { get; init; }
    }
}

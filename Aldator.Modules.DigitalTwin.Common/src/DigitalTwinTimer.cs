/*
 * Describes one timer of a twin model: its name, model, interval, timer type, slot number and the
 * asynchronous handler it runs.
 */
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.DigitalTwin.Common
{
    public class DigitalTwinTimer<TDigitalTwin> where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
    {
        public required string Name { get; set; }
        public required string ModelName { get; set; }
        public TimeSpan Interval { get; set; }
        public TimerType Type { get; set; }
        public int SlotNumber { get; set; }
        public required TimerAsyncHandler<TDigitalTwin> TimerHandler { get; set; }
    }
}

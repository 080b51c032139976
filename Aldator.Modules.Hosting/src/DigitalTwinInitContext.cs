/*
 * Gives a digital twin instance access to timers and shared data while it initializes. Timer
 * requests go to the timer manager with the stored instance attached, and the global and model
 * shared data stores are returned exactly as they were passed in.
 */
using Aldator.Modules.DigitalTwin.Abstractions;

namespace Aldator.Modules.Hosting
{
	internal class DigitalTwinInitContext<TDigitalTwin> : InitContext<TDigitalTwin>
		where TDigitalTwin : DigitalTwinBase<TDigitalTwin>, new()
	{
		private DigitalTwinTimerManager<TDigitalTwin> _timerManager;
		private TDigitalTwin _instance;
		private string _instanceId;
		private ISharedData _globalSharedData;
		private ISharedData _modelSharedData;

		public DigitalTwinInitContext(DigitalTwinTimerManager<TDigitalTwin> timerManager, TDigitalTwin instance, string instanceId, ISharedData globalSharedData, ISharedData modelSharedData)
		{
			// Arguments are stored as given, without null checks.
			_timerManager = timerManager;
			_instance = instance;
			_instanceId = instanceId;
			_globalSharedData = globalSharedData;
			_modelSharedData = modelSharedData;
		}

        public override Task<TimerActionResult> StartTimerAsync(string timerName, TimeSpan interval, TimerType type, TimerAsyncHandler<TDigitalTwin> timerCallback)
        {
            // Callers never pass an instance, so every timer started through this context is
            // requested for the twin bound at construction.
            return _timerManager.StartTimerAsync(_instance, timerName, interval, type, timerCallback);
        }

        public override ISharedData SharedModelData
        {
            get { return _modelSharedData; }
        }

        public override ISharedData SharedGlobalData
        {
            get { return _globalSharedData; }
        }
    }
}

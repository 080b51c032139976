namespace Aldator.Modules.WebService.ServiceLayer.IGLiveTracking
{
    /// <summary>Registered by Startup; no controller calls it.</summary>
    public interface IIGLiveTrackingService { }

    public class IGLiveTrackingService : IIGLiveTrackingService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.ConnectionStatistics
{
    /// <summary>Registered by Startup; the connections controller reads statistics through IModuleOrConnectionStatsService.</summary>
    public interface IConnectionStatisticsService { }

    public class ConnectionStatisticsService : IConnectionStatisticsService { }
}

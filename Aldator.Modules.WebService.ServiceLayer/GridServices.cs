// The grid-facing services that Startup registers. Their members are written with the issues that bring in the
// controllers calling them (modules, twins, connections, queries, widgets, recordings, shared data, ML, AI);
// until then each is declared with only what the controllers in the build call.
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.GridLogging
{
    public interface IGridLogger
    {
        void LogInformation(string userId, ExternalDeploymentKey key, string message, string? metaCategory = null);
        void LogInformation(string userId, string orgExtId, string deploymentExtId, string message, string metaCategory);
    }

    /// <summary>The deployment's activity log; until the grid's log is written it goes to the service's own log.</summary>
    public class GridLogger : IGridLogger
    {
        private readonly ILogger<GridLogger> _logger;
        public GridLogger(ILogger<GridLogger> logger) { _logger = logger; }

        public void LogInformation(string userId, ExternalDeploymentKey key, string message, string? metaCategory = null) =>
            LogInformation(userId, key.ExtOrgId, key.ExtDeploymentId, message, metaCategory ?? string.Empty);

        public void LogInformation(string userId, string orgExtId, string deploymentExtId, string message, string metaCategory) =>
            _logger.LogInformation("[{Org}/{Deployment}] {Category} {User}: {Message}", orgExtId, deploymentExtId, metaCategory, userId, message);
    }
}

namespace Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats
{
    public interface IModuleOrConnectionStatsService
    {
        void ResetAldatorConnection(string userId, ExternalDeploymentKey key);
    }

    /// <summary>Statistics read from a deployment's grid. No grid connection is kept yet, so there is none to reset.</summary>
    public class ModuleOrConnectionStatsService : IModuleOrConnectionStatsService
    {
        public void ResetAldatorConnection(string userId, ExternalDeploymentKey key) { }
    }
}

namespace Aldator.Modules.WebService.ServiceLayer.AiAssistant
{
    public class AiPromptCache { }
    public interface IAiAssistantService { }
    public class AiAssistantService : IAiAssistantService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.Providers
{
    public interface IProviderService { }
    public class ProviderService : IProviderService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.Connection
{
    public interface IConnectionService { }
    public class ConnectionService : IConnectionService { }
    public interface IConnectionMetadataService { }
    public class ConnectionMetadataService : IConnectionMetadataService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.ConnectionStatistics
{
    public interface IConnectionStatisticsService { }
    public class ConnectionStatisticsService : IConnectionStatisticsService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.Module
{
    public interface IModuleService { }
    public class ModuleService : IModuleService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.ModuleInstance
{
    public interface IModuleInstanceServiceFactory { }
    public class ModuleInstanceServiceFactory : IModuleInstanceServiceFactory { }
}

namespace Aldator.Modules.WebService.ServiceLayer.ModuleSchema
{
    public interface IModuleSchemaService { }
    public class ModuleSchemaService : IModuleSchemaService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.SystemStatistics
{
    public interface ISystemStatisticsService { }
    public class SystemStatisticsService : ISystemStatisticsService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.Simulation
{
    public interface ISimulationService { }
    public class SimulationService : ISimulationService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.Twin
{
    public interface ITwinService { }
    public class TwinService : ITwinService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.Recording
{
    public interface IMessageRecordingService { }
    public class MessageRecordingService : IMessageRecordingService { }
    public interface IPersistedMessageRecordingService { }
    public class PersistedMessageRecordingService : IPersistedMessageRecordingService { }
    public interface IMessageRecordingConnectorService { }
    public class MessageRecordingConnectorService : IMessageRecordingConnectorService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.IGLiveTracking
{
    public interface IIGLiveTrackingService { }
    public class IGLiveTrackingService : IIGLiveTrackingService { }
}

namespace Aldator.Modules.WebService.ServiceLayer.SharedData
{
    public interface ISharedDataService { }
    public class SharedDataService : ISharedDataService { }
}


using System.Globalization;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats;

namespace Aldator.Modules.WebService.ServiceLayer.SystemStatistics
{
    public class SystemStatistics
    {
        public double MessagesPerSecond { get; set; }
        /// <summary>Bytes per message.</summary>
        public double AverageMessageSize { get; set; }
        /// <summary>Percent of the grid host's processors in use.</summary>
        public double CpuUtilization { get; set; }
        /// <summary>What the deployment's objects take in the grid.</summary>
        public double MemoryInUseMb { get; set; }
    }

    public interface ISystemStatisticsService
    {
        Task<SystemStatistics?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string deploymentName);
    }

    /// <summary>
    /// The deployment's statistics from the metrics its module and connector hosts publish to the grid; null while
    /// none has published yet. The load is the grid host's (the grid stand-in runs on this machine).
    /// </summary>
    public class SystemStatisticsService : ISystemStatisticsService
    {
        private readonly DataContext _context;

        public SystemStatisticsService(DataContext context)
        {
            _context = context;
        }

        public async Task<SystemStatistics?> GetAsync(string userId, ExternalDeploymentKey deploymentKey, string deploymentName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var metrics = ModuleOrConnectionStatsService.ReadMetrics(grid).Where(m => m.Kind != "Process").ToList();
            if (metrics.Count == 0) return null;
            var (messages, bytes, rate) = await ModuleOrConnectionStatsService.TotalsAsync(grid, "system:" + deploymentName, metrics);
            long objectBytes = 0;
            foreach (var name in _context.Modules.Where(m => m.DeploymentId == deployment.DeploymentId).Select(m => m.Name).ToList())
            {
                var cache = GridAccess.Bytes(grid, name);
                foreach (var key in cache.ReadLocalKeys())
                {
                    var read = await cache.ReadAsync(key);
                    if (read.Value != null) objectBytes += read.Value.Length;
                }
            }
            return new SystemStatistics
            {
                MessagesPerSecond = (double)rate,
                AverageMessageSize = messages == 0 ? 0 : (double)bytes / messages,
                CpuUtilization = HostLoadPercent(),
                MemoryInUseMb = objectBytes / (1024.0 * 1024.0)
            };
        }

        /// <summary>The one-minute load average over the processor count, as a percent (0 where the host does not report it).</summary>
        private static double HostLoadPercent()
        {
            if (!File.Exists("/proc/loadavg")) return 0;
            var load = double.Parse(File.ReadAllText("/proc/loadavg").Split(' ')[0], CultureInfo.InvariantCulture);
            return Math.Min(100, 100 * load / Environment.ProcessorCount);
        }
    }
}

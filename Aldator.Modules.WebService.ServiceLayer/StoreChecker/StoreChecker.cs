using Aldator.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.StoreChecker
{
    /// <summary>Whether the data grid (the store behind the service) has been reached.</summary>
    public enum StoreStatusResult { NotLoaded, Loaded, LoadFailed }

    public interface IStoreCheckerService
    {
        /// <summary>Null when the store is reachable; else the answer to give instead (503 when it failed, 502 before it was checked).</summary>
        IActionResult? GetActionResultFromStoreConnection();
        StoreStatusResult GetStoreStatus();
        Task<StoreStatusResult> CheckAsync();
    }

    /// <summary>
    /// Checks that the data grid named by Security:Authentication:DefaultAldatorConnectionString answers.
    /// Without that setting there is no shared store to check, and the store counts as loaded.
    /// </summary>
    public class StoreCheckerService : IStoreCheckerService
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<StoreCheckerService> _logger;
        private volatile StoreStatusResult _status = StoreStatusResult.NotLoaded;

        public StoreCheckerService(IConfiguration configuration, ILogger<StoreCheckerService> logger)
        {
            _configuration = configuration;
            _logger = logger;
        }

        public StoreStatusResult GetStoreStatus() => _status;

        public IActionResult? GetActionResultFromStoreConnection() => _status switch {
            StoreStatusResult.Loaded => null,
            StoreStatusResult.LoadFailed => new ObjectResult("The AldaTor data grid is unavailable.") { StatusCode = StatusCodes.Status503ServiceUnavailable },
            _ => new ObjectResult("The AldaTor data grid has not been reached yet.") { StatusCode = StatusCodes.Status502BadGateway }
        };

        public async Task<StoreStatusResult> CheckAsync()
        {
            var connectionString = _configuration["Security:Authentication:DefaultAldatorConnectionString"];
            if (string.IsNullOrWhiteSpace(connectionString)) {
                return _status = StoreStatusResult.Loaded;
            }
            try {
                await GridConnection.ConnectAsync(connectionString);
                _status = StoreStatusResult.Loaded;
            }
            catch (Exception ex) {
                _logger.LogError(ex, "The data grid at {ConnectionString} could not be reached.", connectionString);
                _status = StoreStatusResult.LoadFailed;
            }
            return _status;
        }
    }

    /// <summary>Checks the store when the service starts, and again while it is not reachable.</summary>
    public class StoreCheckerInitializer : BackgroundService
    {
        private readonly IStoreCheckerService _checker;
        public StoreCheckerInitializer(IStoreCheckerService checker) { _checker = checker; }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested && await _checker.CheckAsync() != StoreStatusResult.Loaded) {
                try { await Task.Delay(TimeSpan.FromSeconds(10), stoppingToken); }
                catch (OperationCanceledException) { break; }
            }
        }
    }
}

/*
 * Stores one row of console refresh intervals per deployment and returns them, with 5000 ms for
 * each value when no row exists. Validation is separate from saving: AddOrUpdateRefreshIntervals
 * writes whatever it receives, so values must be checked before it is called if bad ones are to be
 * refused. ValidateUiRefreshIntervalSettings reads every public property of the DTO by reflection
 * and casts each to int, so any property added to the DTO must be an int or the check throws.
 */
using Aldator.Modules.WebService.DataLayer.EfCode;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.ServiceLayer.UiSettings
{
    /// <summary>How often the consoles refresh their views, in milliseconds.</summary>
    public class RefreshIntervalSettingsDTO
    {
        /// <summary>
        /// Each default of 5000 ms is also what GetRefreshIntervals returns when no row has been
        /// saved.
        /// </summary>
        public int DashboardRefreshIntervalInMilliseconds { get; set; } = 5000;
        public int DefaultRefreshIntervalInMilliseconds { get; set; } = 5000;
        public int QueryResultsMapRefreshIntervalInMilliseconds { get; set; } = 5000;
        public int QueryResultsTableRefreshIntervalInMilliseconds { get; set; } = 5000;
        public int SimulationRefreshIntervalInMilliseconds { get; set; } = 5000;
    }

    public interface IUiSettingsService
    {
        IEnumerable<string> ValidateUiRefreshIntervalSettings(RefreshIntervalSettingsDTO settings);
        void AddOrUpdateRefreshIntervals(string userId, ExternalDeploymentKey key, RefreshIntervalSettingsDTO settings);
        RefreshIntervalSettingsDTO GetRefreshIntervals(string userId, ExternalDeploymentKey key);
    }

    /// <summary>Refresh intervals of a deployment's consoles. InvalidOperationException when the user cannot reach the deployment.</summary>
    public class UiSettingsService : IUiSettingsService
    {
        private readonly DataContext _context;
        public UiSettingsService(DataContext context) { _context = context; }

        /// <summary>One message for each interval that is not a positive number of milliseconds.</summary>
        public IEnumerable<string> ValidateUiRefreshIntervalSettings(RefreshIntervalSettingsDTO settings) =>
            typeof(RefreshIntervalSettingsDTO).GetProperties()
                .Where(p => (int)p.GetValue(settings)! <= 0)
                .Select(p => $"{p.Name} must be a positive number of milliseconds.")
                .ToList();

        /// <summary>
        /// Creates the deployment's row on the first save and otherwise overwrites all five values.
        /// Nothing is checked here, so zero or negative values are stored as given.
        /// </summary>
        public void AddOrUpdateRefreshIntervals(string userId, ExternalDeploymentKey key, RefreshIntervalSettingsDTO settings)
        {
            var deployment = _context.GetDeployment(userId, key);
            // SingleOrDefault expects at most one row per deployment and throws if there are more.
            var entity = _context.UiSettings.SingleOrDefault(u => u.DeploymentId == deployment.DeploymentId);
            if (entity == null) {
                entity = new DataLayer.EfClasses.UiSettings { DeploymentId = deployment.DeploymentId };
                _context.UiSettings.Add(entity);
            }
            entity.DashboardRefreshIntervalInMilliseconds = settings.DashboardRefreshIntervalInMilliseconds;
            entity.DefaultRefreshIntervalInMilliseconds = settings.DefaultRefreshIntervalInMilliseconds;
            entity.QueryResultsMapRefreshIntervalInMilliseconds = settings.QueryResultsMapRefreshIntervalInMilliseconds;
            entity.QueryResultsTableRefreshIntervalInMilliseconds = settings.QueryResultsTableRefreshIntervalInMilliseconds;
            entity.SimulationRefreshIntervalInMilliseconds = settings.SimulationRefreshIntervalInMilliseconds;
            _context.SaveChanges();
        }

        /// <summary>The saved intervals, or the defaults when none were saved.</summary>
        public RefreshIntervalSettingsDTO GetRefreshIntervals(string userId, ExternalDeploymentKey key)
        {
            var deployment = _context.GetDeployment(userId, key);
            // Read without tracking, because the row is only copied into a new DTO.
            var entity = _context.UiSettings.AsNoTracking().SingleOrDefault(u => u.DeploymentId == deployment.DeploymentId);
            return entity == null ? new RefreshIntervalSettingsDTO() : new RefreshIntervalSettingsDTO {
                DashboardRefreshIntervalInMilliseconds = entity.DashboardRefreshIntervalInMilliseconds,
                DefaultRefreshIntervalInMilliseconds = entity.DefaultRefreshIntervalInMilliseconds,
                QueryResultsMapRefreshIntervalInMilliseconds = entity.QueryResultsMapRefreshIntervalInMilliseconds,
                QueryResultsTableRefreshIntervalInMilliseconds = entity.QueryResultsTableRefreshIntervalInMilliseconds,
                SimulationRefreshIntervalInMilliseconds = entity.SimulationRefreshIntervalInMilliseconds
            };
        }
    }
}

using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Aldator.Modules.WebService.ServiceLayer.ContinuousMachineLearning
{
    /// <summary>
    /// Keeps the database's copy of each twin model's machine learning algorithm (its
    /// MachineLearningAlgorithm resource file) equal to the algorithm and retraining settings the
    /// grid holds now, which retraining, an upload or a settings update may have replaced.
    /// </summary>
    public class DbSynchronizationManager
    {
        private readonly DataContext _context;
        private readonly IContinuousMachineLearningSettingsService _settings;
        private readonly ILogger _logger;

        public DbSynchronizationManager(DataContext context, IContinuousMachineLearningSettingsService settings, ILogger logger)
        {
            _context = context;
            _settings = settings;
            _logger = logger;
        }

        public async Task SyncMlAlgorithmEntriesFromStoreToDb(string userId, ExternalDeploymentKey deploymentKey)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            foreach (string storeKey in await _settings.GetKeysAsync(userId, deploymentKey))
            {
                string[] names = storeKey.Split("__");
                if (names.Length != 2) continue;
                var module = _context.Modules.Include(m => m.ResourceFiles)
                    .SingleOrDefault(m => m.DeploymentId == deployment.DeploymentId && m.Name == names[0]);
                if (module == null) continue;

                var file = module.ResourceFiles.SingleOrDefault(f => f.ResourceFileType == ResourceFileType.MachineLearningAlgorithm);
                if (file != null && AnomalyDetectionManager.GetAlgorithmReferenceNameFromResourceFile(new MemoryStream(file.FileContents)).referenceName != names[1])
                {
                    continue;
                }
                if ((await AnomalyDetectionManager.GetAlgoInfoCache(DeploymentGrid.Connect(deployment)).ReadAsync(storeKey)).Result != ServerResult.Retrieved) continue;
                var current = new MemoryStream();
                await (await new AnomalyDetectionManager(names[0], names[1], deployment.AldatorConnectionString!, _logger).GetAlgorithmFromStoreAsync()).CopyToAsync(current);
                if (file == null)
                {
                    module.ResourceFiles.Add(file = new ResourceFile { Filename = names[1] + ".zip", ResourceFileType = ResourceFileType.MachineLearningAlgorithm });
                }
                file.FileContents = current.ToArray();
                file.Parameters = CamelCaseJsonSerialization.Serialize(await _settings.GetAsync(userId, deploymentKey, storeKey));
                _logger.LogInformation("The database's copy of algorithm {Key} was brought up to date with the grid.", storeKey);
            }
            await _context.SaveChangesAsync();
        }
    }
}

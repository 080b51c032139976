using System.IO.Compression;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Grid;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Aldator.Modules.WebService.ServiceLayer.ContinuousMachineLearning
{
    /// <summary>
    /// Keeps the database's copy of each twin model's machine learning algorithms (the
    /// MachineLearningAlgorithm resource file uploaded beside the model, or the algorithm's entries in the
    /// model's zip) equal to the algorithm and retraining settings the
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

                var file = module.ResourceFiles.FirstOrDefault(f => f.ResourceFileType == ResourceFileType.MachineLearningAlgorithm
                    && AnomalyDetectionManager.GetAlgorithmReferenceNameFromResourceFile(new MemoryStream(f.FileContents)).referenceName == names[1]);
                var twin = module.ResourceFiles.FirstOrDefault(f => f.ResourceFileType == ResourceFileType.Twin);
                if ((await AnomalyDetectionManager.GetAlgoInfoCache(DeploymentGrid.Connect(deployment)).ReadAsync(storeKey)).Result != ServerResult.Retrieved) continue;
                var current = new MemoryStream();
                await (await new AnomalyDetectionManager(names[0], names[1], deployment.AldatorConnectionString!, _logger).GetAlgorithmFromStoreAsync()).CopyToAsync(current);
                var settings = await _settings.GetAsync(userId, deploymentKey, storeKey);
                if (file != null)
                {
                    file.FileContents = current.ToArray();
                    file.Parameters = CamelCaseJsonSerialization.Serialize(settings);
                }
                // An algorithm that came in the model's zip is kept there, beside the model's other algorithms.
                else if (twin != null && WithAlgorithm(twin.FileContents, names, current.ToArray(), settings) is byte[] model)
                {
                    twin.FileContents = model;
                }
                else continue;
                _logger.LogInformation("The database's copy of algorithm {Key} was brought up to date with the grid.", storeKey);
            }
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// The model's zip with the grid's copy of one of its algorithms: the algorithm's file, and its metadata and
        /// retraining settings in the model definition; null when the definition does not list the algorithm.
        /// </summary>
        private static byte[]? WithAlgorithm(byte[] modelZip, string[] names, byte[] algorithm, MachineLearningAlgorithmRetrainingSettings settings)
        {
            var zip = new MemoryStream();
            zip.Write(modelZip);
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Update, true))
            using (var fromGrid = new ZipArchive(new MemoryStream(algorithm)))
            {
                var entry = archive.GetEntry("ModelDefinition-" + names[0] + ".json");
                if (entry == null) return null;
                JObject definition;
                using (var reader = new Newtonsoft.Json.JsonTextReader(new StreamReader(entry.Open())) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
                    definition = JObject.Load(reader);
                var infos = definition.GetValue("MachineLearningTrainedAlgorithmInfos", StringComparison.OrdinalIgnoreCase) as JArray;
                var retraining = definition.GetValue("MachineLearningAlgorithmRetrainingSettings", StringComparison.OrdinalIgnoreCase) as JArray;
                var info = infos?.OfType<JObject>().FirstOrDefault(a => (string?)a.GetValue("ReferenceName", StringComparison.OrdinalIgnoreCase) == names[1]);
                var old = retraining?.OfType<JObject>().FirstOrDefault(s => (string?)s.GetValue("AlgorithmReferenceName", StringComparison.OrdinalIgnoreCase) == names[1]);
                if (info == null || old == null) return null;
                using (var reader = new StreamReader(fromGrid.GetEntry(names[1] + ".json")!.Open()))
                    info.Replace(JObject.Parse(reader.ReadToEnd()));
                old.Replace(JObject.FromObject(settings));
                // The rewritten entries keep the definition's time, so a sync that changes nothing leaves the zip's bytes (and the database) as they were.
                var time = entry.LastWriteTime;
                entry.Delete();
                var rewritten = archive.CreateEntry(entry.FullName);
                rewritten.LastWriteTime = time;
                using (var writer = new StreamWriter(rewritten.Open()))
                    writer.Write(definition.ToString());
                foreach (var stale in archive.Entries.Where(e => Path.GetFileNameWithoutExtension(e.FullName) == names[0] + "__" + names[1]).ToList())
                    stale.Delete();
                var file = fromGrid.Entries.First(e => e.Name != names[1] + ".json");
                var copy = archive.CreateEntry(names[0] + "__" + file.Name);
                copy.LastWriteTime = time;
                using var source = file.Open();
                using var target = copy.Open();
                source.CopyTo(target);
            }
            return zip.ToArray();
        }
    }
}

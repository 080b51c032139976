/*
 * Keeps rule-based twin models of a deployment as module rows with their resource files, and puts
 * them into the deployment's grid. AddNewTwinModel validates the model archive before anything is
 * saved, stores the row, then deploys it unless the requested status is Stored. DeployTwin,
 * RestartTwin and DeleteTwin find the row by name and act on the grid that the deployment opens.
 * The All variants run one of these per model name through ModuleBatch, with names taken from
 * GetTwinModelDetails. StartModelAsync fills the grid caches and starts the worker before
 * LoadInstancesAsync polls for the worker's registration and creates instances from the CSV.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO.Compression;
using Aldator.Client;
using Aldator.Modules.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Client;
using Aldator.Modules.MachineLearning;
using Aldator.Modules.MLRetraining.Client;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Aldator.Streaming.DigitalTwin.LoadTwinsFromFile;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ModuleEntity = Aldator.Modules.WebService.DataLayer.EfClasses.Module;

namespace Aldator.Modules.WebService.ServiceLayer.Twin
{
    /// <summary>
    /// Name and status of one twin model. When a model is added, a Status of Stored keeps it in the
    /// database only, and any other value deploys it at once.
    /// </summary>
    public class TwinDetails
    {
        [Required]
        public string ModelName { get; set; } = string.Empty;
        public ModuleStatus Status { get; set; }
    }

    public class MlAlgoRetrainingSettings
    {
        public RetrainingLevel AutoRetrainingLevel { get; set; }
        public int MinimumNumberOfDataPointsForRetraining { get; set; }
        public int MaximumNumberOfDataPointsToHold { get; set; }
        public int MinimumTimeBetweenRetrainingsInMinutes { get; set; }
    }

    public class TwinDetailsWithMLAlgoInfo
    {
        [Required]
        public TwinDetails TwinDetails { get; set; } = new();
        public MlAlgoRetrainingSettings? MlAlgoRetrainingSettings { get; set; }
    }

    public interface ITwinService
    {
        Task AddNewTwinModel(string userId, ExternalDeploymentKey deploymentKey, TwinDetails twinDetails, ResourceFile model, ResourceFile? instanceCsv,
            ResourceFile? machineLearningAlgorithm, string alertProviderName, string persistenceProviderName, int backingStorePolicy, int writeBehindIntervalSecs);
        Task DeleteTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName, bool removeInstances);
        Task<IEnumerable<string>> DeleteAllTwins(string userId, ExternalDeploymentKey deploymentKey, bool removeInstances);
        Task<IEnumerable<string>> DeployAllTwins(string userId, ExternalDeploymentKey deploymentKey);
        Task DeployTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName);
        TwinDetails GetTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName);
        IEnumerable<TwinDetails> GetTwinModelDetails(string userId, ExternalDeploymentKey deploymentKey);
        Task<IEnumerable<string>> RestartAllTwins(string userId, ExternalDeploymentKey deploymentKey);
        Task RestartTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName);
    }

    /// <summary>
    /// Rule-based digital twin models: the model file is the zip the development tool exports
    /// (ModelDefinition-{model}.json and its algorithms). Deploying puts the definition in the grid and has the grid
    /// run the rules-engine worker for it; an instance CSV then creates the model's twins.
    /// </summary>
    public class TwinService : ITwinService
    {
        /// <summary>How long a deploy waits for the worker to register the model before the instance CSV is loaded.</summary>
        internal static TimeSpan WorkerStartWait = TimeSpan.FromSeconds(60);

        private readonly DataContext _context;
        private readonly ILogger<TwinService> _logger;

        public TwinService(DataContext context, ILogger<TwinService> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// The model must be a zip whose definition validates, and the instance CSV and algorithm
        /// files are optional. Empty alert or persistence provider names are stored as null.
        /// backingStorePolicy is cast straight to the enum.
        /// </summary>
        public async Task AddNewTwinModel(string userId, ExternalDeploymentKey deploymentKey, TwinDetails twinDetails, ResourceFile model, ResourceFile? instanceCsv,
            ResourceFile? machineLearningAlgorithm, string alertProviderName, string persistenceProviderName, int backingStorePolicy, int writeBehindIntervalSecs)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Names are checked against every module of the deployment, not only twin models, so a
            // twin cannot take the name of another module.
            if (_context.Modules.Any(m => m.DeploymentId == deployment.DeploymentId && m.Name == twinDetails.ModelName))
                throw new DuplicateNameException($"A model or module named {twinDetails.ModelName} already exists.");
            // Validation runs before anything is added to the context, so an invalid archive
            // leaves the database untouched. The returned definition supplies the optional model
            // identifier for the config.
            var definition = Validate(model.FileContents, twinDetails.ModelName);

            var config = new ModuleConfig
            {
                AlertProviderName = string.IsNullOrEmpty(alertProviderName) ? null : alertProviderName,
                PersistenceProviderName = string.IsNullOrEmpty(persistenceProviderName) ? null : persistenceProviderName,
                BackingStorePolicy = (BackingStorePolicy)backingStorePolicy,
                WriteBehindIntervalSecs = writeBehindIntervalSecs,
                AzureDigitalTwinModelIdentifier = string.IsNullOrEmpty(definition.AzureDigitalTwinModelName) ? null : definition.AzureDigitalTwinModelName
            };
            var module = new ModuleEntity
            {
                DeploymentId = deployment.DeploymentId, Name = twinDetails.ModelName, ModuleType = ModuleKinds.DigitalTwin,
                Status = ModuleStatus.Added, TargetRuntime = TargetRuntime.DotNet,
                ModuleConfigurationAsJson = CamelCaseJsonSerialization.Serialize(config)
            };
            // Null files are skipped, so one to three files are attached. Each file is copied
            // field by field into a new ResourceFile instead of attaching the caller's object.
            foreach (var file in new[] { model, instanceCsv, machineLearningAlgorithm }.Where(f => f != null))
                module.ResourceFiles.Add(new ResourceFile { Filename = file!.Filename, FileContents = file.FileContents, ResourceFileType = file.ResourceFileType, Parameters = file.Parameters });
            _context.Modules.Add(module);
            // The row is saved with status Added before deployment starts, so if deploying throws,
            // the row stays and DeployTwin can deploy it later, with its instances, because its
            // status is not Deployed.
            _context.SaveChanges();

            if (twinDetails.Status != ModuleStatus.Stored)
            {
                var grid = GridAccess.Connect(deployment);
                // The stop-then-start order used here is also used by DeployTwin and RestartTwin.
                ModuleService.StopIG(grid, Constants.CreateModuleIGName(twinDetails.ModelName));
                await StartModelAsync(grid, module, loadInstances: true);
                // The status becomes Deployed only after StartModelAsync returns, and that
                // includes loading the instance CSV.
                module.Status = ModuleStatus.Deployed;
                _context.SaveChanges();
            }
        }

        /// <summary>
        /// Grid state is removed first and the row last, so a failure in the grid leaves the row in
        /// place for another attempt. Find throws KeyNotFoundException when the name is not a twin
        /// model of this deployment.
        /// </summary>
        public async Task DeleteTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName, bool removeInstances)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var module = Find(deployment, modelName);
            await ModuleService.RemoveFromGridAsync(grid, Constants.CreateModuleIGName(modelName), modelName, removeInstances);
            await DeploymentManager.RemoveRuleBasedModuleFromDefinitionAsync(modelName, grid);
            _context.Modules.Remove(module);
            _context.SaveChanges();
        }

        public Task<IEnumerable<string>> DeleteAllTwins(string userId, ExternalDeploymentKey deploymentKey, bool removeInstances) =>
            ForAll(userId, deploymentKey, name => DeleteTwin(userId, deploymentKey, name, removeInstances));

        public Task<IEnumerable<string>> DeployAllTwins(string userId, ExternalDeploymentKey deploymentKey) =>
            ForAll(userId, deploymentKey, name => DeployTwin(userId, deploymentKey, name));

        public Task<IEnumerable<string>> RestartAllTwins(string userId, ExternalDeploymentKey deploymentKey) =>
            ForAll(userId, deploymentKey, name => RestartTwin(userId, deploymentKey, name));

        /// <summary>
        /// Instances are loaded only when the model was not already Deployed, so redeploying a
        /// deployed model does not create its twins again, while a model that is Added or Stored
        /// gets them.
        /// </summary>
        public async Task DeployTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var module = Find(deployment, modelName);
            ModuleService.StopIG(grid, Constants.CreateModuleIGName(modelName));
            await StartModelAsync(grid, module, loadInstances: module.Status != ModuleStatus.Deployed);
            module.Status = ModuleStatus.Deployed;
            _context.SaveChanges();
        }

        /// <summary>
        /// Restarts the worker without loading instances and leaves the stored status as it is.
        /// </summary>
        public async Task RestartTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var module = Find(deployment, modelName);
            if (module.Status != ModuleStatus.Deployed) throw new InvalidOperationException($"The model {modelName} is not deployed.");
            ModuleService.StopIG(grid, Constants.CreateModuleIGName(modelName));
            await StartModelAsync(grid, module, loadInstances: false);
        }

        public TwinDetails GetTwin(string userId, ExternalDeploymentKey deploymentKey, string modelName) =>
            Details(Find(_context.GetDeployment(userId, deploymentKey), modelName));

        /// <summary>
        /// Only DigitalTwin modules are returned, ordered by name. AsEnumerable moves the mapping
        /// to Details into memory after the query runs, and ToList fixes the result.
        /// </summary>
        public IEnumerable<TwinDetails> GetTwinModelDetails(string userId, ExternalDeploymentKey deploymentKey)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            return _context.Modules.Where(m => m.DeploymentId == deployment.DeploymentId && m.ModuleType == ModuleKinds.DigitalTwin)
                .OrderBy(m => m.Name).AsEnumerable().Select(Details).ToList();
        }

        /// <summary>
        /// The names are collected into a list before any action runs, so deletions made by the
        /// action do not change the set being walked. Whatever ModuleBatch returns is passed on.
        /// </summary>
        private async Task<IEnumerable<string>> ForAll(string userId, ExternalDeploymentKey deploymentKey, Func<string, Task> action) =>
            await ModuleBatch.RunAsync(GetTwinModelDetails(userId, deploymentKey).Select(t => t.ModelName).ToList(), action);

        private static TwinDetails Details(ModuleEntity m) => new() { ModelName = m.Name, Status = m.Status };

        /// <summary>
        /// Includes ResourceFiles because StartModelAsync reads the model, CSV and algorithm files
        /// from the entity. SingleOrDefault throws if two rows match, which the name check in
        /// AddNewTwinModel keeps from happening.
        /// </summary>
        private ModuleEntity Find(DataLayer.EfClasses.Deployment deployment, string name) =>
            _context.Modules.Include(m => m.ResourceFiles)
                .SingleOrDefault(m => m.DeploymentId == deployment.DeploymentId && m.Name == name && m.ModuleType == ModuleKinds.DigitalTwin)
            ?? throw new KeyNotFoundException($"There is no digital twin model named {name}.");

        /// <summary>A model whose definition is missing or whose rules do not parse is refused before anything is stored; returns the definition.</summary>
        private static Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel.RuleBasedModelDefinition Validate(byte[] zip, string modelName)
        {
            string json;
            try
            {
                using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
                // The entry name depends on the model name: a model named Pump needs an entry
                // named exactly ModelDefinition-Pump.json.
                var entry = archive.GetEntry("ModelDefinition-" + modelName + ".json")
                    ?? throw new ApplicationException($"The model file does not contain ModelDefinition-{modelName}.json.");
                using var reader = new StreamReader(entry.Open());
                json = reader.ReadToEnd();
            }
            catch (InvalidDataException ex)
            {
                // ZipArchive throws InvalidDataException for bytes that are not a zip. The
                // ApplicationException for a missing entry is not caught here and passes out
                // unchanged.
                throw new ApplicationException("The model file is not a zip archive.", ex);
            }
            Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel.RuleBasedModelDefinition definition;
            List<Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.ValidationError> errors;
            try
            {
                (definition, errors) = DeploymentManager.DeserializeAndValidateModel(json);
            }
            catch (Exception ex) when (ex is Newtonsoft.Json.JsonException || ex is NullReferenceException)
            {
                // Only JSON and null-reference failures are turned into a readable message, and
                // other exceptions pass through as they are.
                throw new ApplicationException("The model definition cannot be read: " + ex.Message, ex);
            }
            // All errors are joined into one message, each prefixed by its rule name when it has
            // one. For example, two errors give "R1: bad input. missing output".
            if (errors.Count > 0)
                throw new ApplicationException("The model is not valid: " + string.Join(". ", errors.Select(e => string.IsNullOrEmpty(e.RuleName) ? e.ErrorMessage : e.RuleName + ": " + e.ErrorMessage)));
            return definition;
        }

        /// <summary>
        /// Puts the model into the grid, writes its config, starts the worker, and then loads
        /// instances if asked. Failures that are neither ApplicationException nor matched by
        /// AldaTorUnavailableCatchFilter are wrapped with the model name. The instance load sits
        /// outside that try, so its own messages surface as they are.
        /// </summary>
        private async Task StartModelAsync(GridConnection grid, ModuleEntity module, bool loadInstances)
        {
            // First throws when the module has no Twin file, and that exception is wrapped by the
            // catch below.
            var model = module.ResourceFiles.First(f => f.ResourceFileType == ResourceFileType.Twin);
            try
            {
                var config = ModuleService.ConfigOf(module);
                // Returns the algorithm names the model references and whether it has simulation
                // rules. The list is extended below with the uploaded algorithms.
                var (algorithms, hasSimulationRules) = await DeploymentManager.AddRulesBasedModelToCacheAsync(model.FileContents, module.Name, grid, _logger);
                var retrainingSettings = AnomalyDetectionManager.GetAlgoRetrainingSettingsCache(grid);
                // An algorithm uploaded beside the model goes to the grid with its retraining settings, as the algorithm upload route's does.
                foreach (var ml in module.ResourceFiles.Where(f => f.ResourceFileType == ResourceFileType.MachineLearningAlgorithm))
                {
                    // An algorithm file's Parameters must hold its retraining settings as
                    // camel-case JSON, and their AlgorithmReferenceName keys both the settings and
                    // the config entry.
                    var settings = CamelCaseJsonSerialization.Deserialize<MachineLearningAlgorithmRetrainingSettings>(ml.Parameters!);
                    await retrainingSettings.AddOrUpdateAsync(MachineLearningTrainedAlgorithmInfo.GetStoreKey(module.Name, settings.AlgorithmReferenceName), settings);
                    AnomalyDetectionManager.AddCodeBasedAlgorithmFileAndMetadataToStore(module.Name, grid.ConnectionString, new MemoryStream(ml.FileContents), _logger);
                    algorithms.Add(settings.AlgorithmReferenceName);
                }
                // The config lists both the model's own algorithms and the uploaded ones, and it
                // is written before the worker is started.
                config.MachineLearningAlgorithms = algorithms;
                await ModuleConfigs.GetCache(grid).AddOrUpdateAsync(module.Name, config);
                await DeploymentManager.StartRulesEngineModel(grid, module.Name, hasSimulationRules, _logger);
                // Settings asking for immediate retraining start the retraining worker (Aldator.Modules.MLRetraining.IgHost), as a settings PUT does.
                foreach (string name in algorithms)
                    if ((await retrainingSettings.ReadAsync(MachineLearningTrainedAlgorithmInfo.GetStoreKey(module.Name, name))).Value?.AutoRetrainingLevel == RetrainingLevel.Immediate)
                        MLRetrainingManager.StartAutomaticRetraining(grid, _logger);
            }
            catch (Exception ex) when (!SLHelper.AldaTorUnavailableCatchFilter(ex) && ex is not ApplicationException)
            {
                throw new ApplicationException($"The model {module.Name} could not be deployed.", ex);
            }
            // The CSV is loaded only after the worker has been started, because LoadInstancesAsync
            // waits for the worker to register the model.
            var csv = module.ResourceFiles.FirstOrDefault(f => f.ResourceFileType == ResourceFileType.InstanceCsv);
            if (loadInstances && csv != null)
                await LoadInstancesAsync(grid, module.Name, csv.FileContents);
        }

        /// <summary>Creates the model's twins from the CSV once the worker has registered the model's properties.</summary>
        private async Task LoadInstancesAsync(GridConnection grid, string modelName, byte[] csv)
        {
            // Polls the cache every 250 ms until the model's entry is Retrieved. With the
            // 60-second WorkerStartWait, that is about 240 reads before giving up.
            var csvProperties = SydavanObjectPropertyInfo.GetCsvInitCache(grid);
            var deadline = DateTime.UtcNow + WorkerStartWait;
            while ((await csvProperties.ReadAsync(modelName)).Result != ServerResult.Retrieved)
            {
                // The deadline is checked only after a failed read, so a model that is already
                // registered loads at once, even with a zero wait.
                if (DateTime.UtcNow > deadline)
                    throw new ApplicationException($"The worker of model {modelName} did not start in time; its instances were not created.");
                await Task.Delay(250);
            }
            try
            {
                // The initializer reports created and failed counts, which are logged rather than
                // thrown. Only a failure of the whole load is wrapped.
                var (created, failed) = await new TwinInitializer(grid.ConnectionString, modelName, _logger).InitializeFromCsvColumnsAsync(new MemoryStream(csv));
                _logger.LogInformation("{Created} instances of {Model} created from the CSV file ({Failed} failed).", created, modelName, failed);
            }
            catch (Exception ex) when (!SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                throw new ApplicationException($"The instances of model {modelName} could not be created: {ex.Message}", ex);
            }
        }
    }
}

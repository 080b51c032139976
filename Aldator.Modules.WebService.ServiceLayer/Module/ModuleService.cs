/*
 * Manages a deployment's module packages. One uploaded zip yields a module row for each name in
 * its appsettings.json; all those rows share the package file and the invocation grid named after
 * it. Adding reads the package, rejects names already used in the deployment, stores the rows and,
 * unless told only to store, starts the package. Deploying and restarting stop the package's
 * invocation grid, write each module's configuration and stats metadata to the grid, then start
 * the worker again from the zip. Deleting drops a module's grid data and row, and stops the worker
 * only when it was the package's last module. Batch calls go through ModuleBatch in name order.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO.Compression;
using System.Text.Json;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ModuleEntity = Aldator.Modules.WebService.DataLayer.EfClasses.Module;

namespace Aldator.Modules.WebService.ServiceLayer.Module
{
    /// <summary>The kinds of module the deployment keeps (Module.ModuleType).</summary>
    public static class ModuleKinds
    {
        /// <summary>A module of an uploaded module package, run by the package's own worker program.</summary>
        public const int ModulePackage = 0;
        /// <summary>A rule-based digital twin model, run by the rules-engine worker.</summary>
        public const int DigitalTwin = 1;
    }

    public class ModuleDetails
    {
        [Required]
        public string ModuleName { get; set; } = string.Empty;
        /// <summary>
        /// One of the ModuleKinds values.
        /// </summary>
        public int ModuleType { get; set; }
        public ModuleStatus Status { get; set; }
        public TargetRuntime TargetRuntime { get; set; }
    }

    public interface IModuleService
    {
        Task<IEnumerable<ModuleEntity>> AddNewModulePackage(string userId, ExternalDeploymentKey deploymentKey, ResourceFile moduleFile, ModuleStatus status,
            string persistenceProviderName, int backingStorePolicy, int writeBehindIntervalSecs);
        Task DeleteModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName, bool removeInstances);
        Task<IEnumerable<string>> DeleteAllModules(string userId, ExternalDeploymentKey deploymentKey, bool removeInstances);
        Task<IEnumerable<string>> DeployAllModules(string userId, ExternalDeploymentKey deploymentKey);
        Task DeployModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName);
        ModuleDetails GetModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName);
        IEnumerable<ModuleDetails> GetModuleDetails(string userId, ExternalDeploymentKey deploymentKey);
        bool IsDigitalTwin(string userId, ExternalDeploymentKey deploymentKey, string moduleName);
        Task<IEnumerable<string>> RestartAllModules(string userId, ExternalDeploymentKey deploymentKey);
        Task RestartModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName);
    }

    /// <summary>
    /// Module packages: a zip of a worker program built on the module hosting library. Its appsettings.json names its
    /// modules (the AldatorModules section, which the hosting library reads each module's settings from), and its
    /// *.runtimeconfig.json names the program. Deploying a module has the grid run the package's worker from the zip.
    /// </summary>
    public class ModuleService : IModuleService
    {
        private readonly DataContext _context;
        private readonly ILogger<ModuleService> _logger;

        public ModuleService(DataContext context, ILogger<ModuleService> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<IEnumerable<ModuleEntity>> AddNewModulePackage(string userId, ExternalDeploymentKey deploymentKey, ResourceFile moduleFile, ModuleStatus status,
            string persistenceProviderName, int backingStorePolicy, int writeBehindIntervalSecs)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Reading the package first checks the zip before anything is stored; the program name
            // is not needed until start.
            var (names, _) = ReadPackage(moduleFile.FileContents);
            var existing = _context.Modules.Where(m => m.DeploymentId == deployment.DeploymentId).Select(m => m.Name).ToList();
            // Compared against every module of the deployment, of any kind, so a package cannot
            // reuse a digital twin's name.
            var duplicate = names.FirstOrDefault(existing.Contains);
            if (duplicate != null) throw new DuplicateNameException($"A module named {duplicate} already exists.");

            // One configuration serves every module of the package. An empty provider name is
            // stored as null.
            var config = new ModuleConfig
            {
                PersistenceProviderName = string.IsNullOrEmpty(persistenceProviderName) ? null : persistenceProviderName,
                BackingStorePolicy = (BackingStorePolicy)backingStorePolicy,
                WriteBehindIntervalSecs = writeBehindIntervalSecs
            };
            // Each row gets its own ResourceFile holding the same package bytes. PackageMates
            // later finds sibling rows by that file name.
            var modules = names.Select(name => new ModuleEntity
            {
                DeploymentId = deployment.DeploymentId, Name = name, ModuleType = ModuleKinds.ModulePackage,
                Status = ModuleStatus.Added, TargetRuntime = TargetRuntime.DotNet,
                ModuleConfigurationAsJson = CamelCaseJsonSerialization.Serialize(config),
                ResourceFiles = { new ResourceFile { Filename = moduleFile.Filename, FileContents = moduleFile.FileContents, ResourceFileType = ResourceFileType.Module } }
            }).ToList();
            _context.Modules.AddRange(modules);
            // Saved before starting, so the rows stay with status Added if the start then throws.
            _context.SaveChanges();

            if (status != ModuleStatus.Stored)
            {
                var grid = GridAccess.Connect(deployment);
                // One start covers the whole package because one worker runs all its modules;
                // modules[0] only supplies the package file and configuration.
                await StartPackageAsync(grid, modules[0]);
                foreach (var m in modules) m.Status = ModuleStatus.Deployed;
                _context.SaveChanges();
            }
            return modules;
        }

        public async Task DeleteModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName, bool removeInstances)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var module = Find(deployment, moduleName, ModuleKinds.ModulePackage);
            // The package's worker runs its other modules too: it stops with the last of them.
            var lastOfPackage = PackageMates(module).All(m => m.ModuleId == module.ModuleId);
            await RemoveFromGridAsync(grid, lastOfPackage ? IgNameOf(module) : null, module.Name, removeInstances);
            // The row is removed only after grid cleanup succeeds, so a failed cleanup leaves the
            // module listed.
            _context.Modules.Remove(module);
            _context.SaveChanges();
        }

        /// <summary>
        /// Each DeleteModule call re-checks whether it is the last module of its package, so the
        /// last one deleted stops the worker.
        /// </summary>
        public Task<IEnumerable<string>> DeleteAllModules(string userId, ExternalDeploymentKey deploymentKey, bool removeInstances) =>
            ForAll(userId, deploymentKey, name => DeleteModule(userId, deploymentKey, name, removeInstances));

        /// <summary>
        /// Deploys once per module, so a package with three modules has its worker stopped and
        /// started three times.
        /// </summary>
        public Task<IEnumerable<string>> DeployAllModules(string userId, ExternalDeploymentKey deploymentKey) =>
            ForAll(userId, deploymentKey, name => DeployModule(userId, deploymentKey, name));

        /// <summary>
        /// Modules that are not deployed fail in RestartModule; their errors go into the
        /// AggregateException while the rest still restart.
        /// </summary>
        public Task<IEnumerable<string>> RestartAllModules(string userId, ExternalDeploymentKey deploymentKey) =>
            ForAll(userId, deploymentKey, name => RestartModule(userId, deploymentKey, name));

        public async Task DeployModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var module = Find(deployment, moduleName, ModuleKinds.ModulePackage);
            // Stopping first lets a redeploy replace a running worker; a worker that is not
            // running is ignored.
            StopIG(grid, IgNameOf(module));
            await StartPackageAsync(grid, module);
            // Every module of the package is marked Deployed, since they all run in the started
            // worker.
            foreach (var m in PackageMates(module)) m.Status = ModuleStatus.Deployed;
            _context.SaveChanges();
        }

        public async Task RestartModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName)
        {
            var (deployment, grid) = _context.Open(userId, deploymentKey);
            var module = Find(deployment, moduleName, ModuleKinds.ModulePackage);
            // Only a deployed module can be restarted; its status is left unchanged.
            if (module.Status != ModuleStatus.Deployed) throw new InvalidOperationException($"The module {moduleName} is not deployed.");
            StopIG(grid, IgNameOf(module));
            await StartPackageAsync(grid, module);
        }

        public ModuleDetails GetModule(string userId, ExternalDeploymentKey deploymentKey, string moduleName) =>
            Details(Find(_context.GetDeployment(userId, deploymentKey), moduleName, ModuleKinds.ModulePackage));

        public IEnumerable<ModuleDetails> GetModuleDetails(string userId, ExternalDeploymentKey deploymentKey)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Digital twin rows are left out, so batch calls touch package modules only.
            return _context.Modules.Where(m => m.DeploymentId == deployment.DeploymentId && m.ModuleType == ModuleKinds.ModulePackage)
                .OrderBy(m => m.Name).AsEnumerable().Select(Details).ToList();
        }

        public bool IsDigitalTwin(string userId, ExternalDeploymentKey deploymentKey, string moduleName)
        {
            var deployment = _context.GetDeployment(userId, deploymentKey);
            // Matches by exact name and kind; false when no such module exists.
            return _context.Modules.Any(m => m.DeploymentId == deployment.DeploymentId && m.Name == moduleName && m.ModuleType == ModuleKinds.DigitalTwin);
        }

        private async Task<IEnumerable<string>> ForAll(string userId, ExternalDeploymentKey deploymentKey, Func<string, Task> action)
        {
            // Names are taken once, up front; ModuleBatch then runs the action for each in name
            // order.
            var names = GetModuleDetails(userId, deploymentKey).Select(m => m.ModuleName).ToList();
            return await ModuleBatch.RunAsync(names, action);
        }

        /// <summary>
        /// ResourceFiles is loaded because IgNameOf, PackageMates and StartPackageAsync read the
        /// package file from the module.
        /// </summary>
        private ModuleEntity Find(DataLayer.EfClasses.Deployment deployment, string name, int kind) =>
            _context.Modules.Include(m => m.ResourceFiles)
                .SingleOrDefault(m => m.DeploymentId == deployment.DeploymentId && m.Name == name && m.ModuleType == kind)
            ?? throw new KeyNotFoundException($"There is no module named {name}.");

        /// <summary>The modules uploaded in the same package (one worker runs them all).</summary>
        private IEnumerable<ModuleEntity> PackageMates(ModuleEntity module)
        {
            // Siblings are package modules of the same deployment whose package file has the same
            // file name, so a later upload under that file name counts as the same package.
            var file = module.ResourceFiles.First(f => f.ResourceFileType == ResourceFileType.Module).Filename;
            return _context.Modules.Include(m => m.ResourceFiles)
                .Where(m => m.DeploymentId == module.DeploymentId && m.ModuleType == ModuleKinds.ModulePackage).AsEnumerable()
                .Where(m => m.ResourceFiles.Any(f => f.ResourceFileType == ResourceFileType.Module && f.Filename == file)).ToList();
        }

        private static ModuleDetails Details(ModuleEntity m) => new()
        {
            ModuleName = m.Name, ModuleType = m.ModuleType, Status = m.Status, TargetRuntime = m.TargetRuntime
        };

        /// <summary>
        /// For example, a package file sensors.zip gives the name that Constants.CreateModuleIGName
        /// builds from sensors.
        /// </summary>
        internal static string IgNameOf(ModuleEntity module) =>
            Constants.CreateModuleIGName(Path.GetFileNameWithoutExtension(module.ResourceFiles.First(f => f.ResourceFileType == ResourceFileType.Module).Filename));

        private async Task StartPackageAsync(GridConnection grid, ModuleEntity module)
        {
            var package = module.ResourceFiles.First(f => f.ResourceFileType == ResourceFileType.Module);
            var (names, program) = ReadPackage(package.FileContents);
            try
            {
                foreach (var name in names)
                {
                    // Each module's configuration comes from the module passed in, and it and the
                    // stats metadata are written before the worker starts.
                    await ModuleConfigs.GetCache(grid).AddOrUpdateAsync(name, ConfigOf(module));
                    await StatsMetadata.AddStatsMetadataAsync(grid, new StatsMetadata(name, "Module", "DotNetCore"));
                }
                // Runs the program's dll with dotnet; e.g. MyWorker.runtimeconfig.json in the zip
                // gives MyWorker.dll.
                InvocationGridManager.DeployZipIG(grid, IgNameOf(module), "dotnet", program + ".dll", package.FileContents, null);
            }
            catch (Exception ex) when (!SLHelper.AldaTorUnavailableCatchFilter(ex))
            {
                // Exceptions the SLHelper filter accepts pass through unchanged. All others are
                // wrapped with the package file name.
                throw new ApplicationException($"The module package {package.Filename} could not be deployed.", ex);
            }
            _logger.LogInformation("Module package {Package} deployed to {IgName}.", package.Filename, IgNameOf(module));
        }

        /// <summary>
        /// A row with no stored configuration gets a default ModuleConfig.
        /// </summary>
        internal static ModuleConfig ConfigOf(ModuleEntity module) =>
            string.IsNullOrEmpty(module.ModuleConfigurationAsJson) ? new ModuleConfig() : CamelCaseJsonSerialization.Deserialize<ModuleConfig>(module.ModuleConfigurationAsJson);

        /// <summary>Stops the invocation grid; one that is not running is left as it is.</summary>
        internal static void StopIG(GridConnection grid, string igName)
        {
            // Only ObjectNotFoundException is swallowed. Any other failure to stop propagates,
            // aborting the caller before it starts or removes anything.
            try { InvocationGridManager.StopIG(grid, igName); }
            catch (ObjectNotFoundException) { }
        }

        /// <summary>Stops the module's worker (when an invocation grid is named) and drops what the grid keeps about it; its objects too when asked.</summary>
        internal static async Task RemoveFromGridAsync(GridConnection grid, string? igName, string moduleName, bool removeInstances)
        {
            if (igName != null) StopIG(grid, igName);
            // Removes the module's configuration and both property-info entries kept under its
            // name.
            await ModuleConfigs.GetCache(grid).RemoveAsync(moduleName);
            await SydavanObjectPropertyInfo.GetCache(grid).RemoveAsync(moduleName);
            await SydavanObjectPropertyInfo.GetCsvInitCache(grid).RemoveAsync(moduleName);
            // The module's objects are in a namespace named after the module, which is cleared.
            if (removeInstances) await GridAccess.Bytes(grid, moduleName).ClearAsync();
        }

        /// <summary>The module names (appsettings.json, AldatorModules) and program name (*.runtimeconfig.json) of a package.</summary>
        internal static (List<string> ModuleNames, string Program) ReadPackage(byte[] zip)
        {
            try
            {
                using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
                // Only a root-level entry counts, since names containing '/' lie inside folders.
                // If several match, the first wins.
                var runtimeConfig = archive.Entries.FirstOrDefault(e => !e.FullName.Contains('/') && e.Name.EndsWith(".runtimeconfig.json", StringComparison.OrdinalIgnoreCase))
                    ?? throw new ApplicationException("The module package holds no program (*.runtimeconfig.json).");
                // appsettings.json must also sit at the archive root under exactly that name.
                var settings = archive.GetEntry("appsettings.json")
                    ?? throw new ApplicationException("The module package holds no appsettings.json naming its modules.");
                using var doc = JsonDocument.Parse(settings.Open());
                // Module names are the property names of the AldatorModules object. For example,
                // {"AldatorModules":{"Pump":{},"Valve":{}}} gives Pump and Valve. A missing or
                // non-object section gives none, which is rejected below.
                var names = doc.RootElement.TryGetProperty("AldatorModules", out var section) && section.ValueKind == JsonValueKind.Object
                    ? section.EnumerateObject().Select(p => p.Name).ToList() : new List<string>();
                if (names.Count == 0) throw new ApplicationException("The module package's appsettings.json names no modules (AldatorModules).");
                // Strips the suffix, e.g. Worker.runtimeconfig.json gives Worker.
                return (names, runtimeConfig.Name[..^".runtimeconfig.json".Length]);
            }
            catch (InvalidDataException ex)
            {
                // A corrupt archive is rewrapped like the other package errors, so callers see
                // ApplicationException for any bad package.
                throw new ApplicationException("The module package is not a zip archive.", ex);
            }
            catch (JsonException ex)
            {
                throw new ApplicationException("The module package's appsettings.json is not valid JSON.", ex);
            }
        }
    }

    /// <summary>Runs one action per module; when some fail, the AggregateException carries the names that succeeded in Data["successes"].</summary>
    internal static class ModuleBatch
    {
        /// <summary>
        /// Runs the actions one after another, and a failure does not stop the rest. For example,
        /// with names A, B and C where B fails, A and C still run; the AggregateException then
        /// holds B's exception with Data["successes"] set to A and C.
        /// </summary>
        internal static async Task<IEnumerable<string>> RunAsync(IEnumerable<string> names, Func<string, Task> action)
        {
            var successes = new List<string>();
            var failures = new List<Exception>();
            foreach (var name in names)
            {
                // A name is counted as a success only after its action completes.
                try { await action(name); successes.Add(name); }
                catch (Exception ex) { failures.Add(ex); }
            }
            if (failures.Count > 0)
            {
                var aggregate = new AggregateException(failures);
                aggregate.Data["successes"] = successes;
                throw aggregate;
            }
            // With no failures the names come back in input order; an empty input returns an empty
            // list.
            return successes;
        }
    }
}

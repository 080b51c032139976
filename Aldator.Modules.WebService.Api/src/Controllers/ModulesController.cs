/*
 * Exposes REST endpoints for modules under api/v1/Modules/{orgExtId}/{deploymentExtId}. Through
 * them a caller can upload module packages, deploy, restart and delete modules one at a time or
 * all at once, remove single instances, read and clear per-module log messages, read statistics
 * and schema fields, sample instances and run a query. Each action builds an ExternalDeploymentKey
 * from the two route ids and passes it, with the caller's userId, to one injected service, then
 * maps the outcome or a caught exception to an HTTP status. All actions except GetModuleByName and
 * GetModules first ask the store checker for a result and return it unchanged when it is not null.
 * Successful changes are also written through the grid logger, whose history GetModuleMessages
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.DataLayer.GridModels;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.Account;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.Module;
using Aldator.Modules.WebService.ServiceLayer.ModuleInstance;
using Aldator.Modules.WebService.ServiceLayer.ModuleOrConnectionStats;
using Aldator.Modules.WebService.ServiceLayer.ModuleSchema;
using Aldator.Modules.WebService.ServiceLayer.Query;
using Aldator.Modules.WebService.ServiceLayer.StoreChecker;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Api.Controllers
{
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Microsoft.AspNetCore.Mvc;
    using System.ComponentModel.DataAnnotations;
    using Aldator.Modules.WebService.Api.Shared.Attributes;
    using Microsoft.AspNetCore.Http;
    using Aldator.Modules.WebService.DataLayer.EfClasses;
    using Aldator.Modules.WebService.ServiceLayer.Query;
    using Aldator.Modules.WebService.DataLayer.GridModels;
    using Aldator.Modules.WebService.ServiceLayer.Module;
    using Aldator.Modules.WebService.ServiceLayer.GridLogging;
    
    /// <summary>
    /// The [controller] route token resolves to "Modules", so every action lives under
    /// api/v1/Modules. [Authorize] rejects unauthenticated requests before any action runs. In
    /// every action the userId argument is bound through FromClaim with the claim name "emails"
    /// rather than from the request body or route.
    /// </summary>
    [ValidateModelState]
    [ApiController]
    [Authorize]
    [Route("api/v1/[controller]")]
    public class ModulesController : ControllerBase
    {
        /// <summary>
        /// The database context, kept so the account service can be built from it in the
        /// constructor.
        /// </summary>
        private readonly DataContext _context;

        /// <summary>
        /// Built from _context in the constructor rather than injected like the other services.
        /// </summary>
        private readonly IAccountService _accountService;
        private readonly IStoreCheckerService _storeCheckerService;
        private readonly IModuleService _moduleService;
        /// <summary>
        /// Hands out a per-module instance service: actions that touch instances call GetService
        /// with the module name before doing any work.
        /// </summary>
        private readonly IModuleInstanceServiceFactory _moduleInstanceServiceFactory;
        /// <summary>
        /// Supplies the statistics objects whose AverageMessageSize and MessagesPerSecond are
        /// rounded before they are returned.
        /// </summary>
        private readonly IModuleOrConnectionStatsService _moduleStatisticsService;
        /// <summary>
        /// Returns a module's properties keyed by field name; an empty result is treated as "module
        /// not deployed".
        /// </summary>
        private readonly IModuleSchemaService _moduleSchemaService;
        private readonly IQueryService _queryService;
        /// <summary>
        /// Per-deployment log shared by most actions. Some entries are written with the module name
        /// as an extra argument, the same name GetModuleMessages and DeleteModuleMessages pass when
        /// reading or clearing a module's history.
        /// </summary>
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<ModulesController> _logger;
        
        /// <summary>
        /// All dependencies arrive through dependency injection except the account service, which
        /// is created here from the same DataContext instance. Because of that, both services work
        /// against one context for the lifetime of this controller.
        /// </summary>
        public ModulesController(
            DataContext context,
            IModuleService moduleService,
            IModuleInstanceServiceFactory moduleInstanceServiceFactory,
            IModuleOrConnectionStatsService moduleStatisticsService,
            IModuleSchemaService moduleSchemaService,
            IStoreCheckerService storeCheckerService,
            IQueryService queryService,
            IGridLogger gridLogger,
            ILogger<ModulesController> logger
        )
        {
            _moduleService = moduleService;
            _context = context;
            // This constructs the account service from the injected context; it does not come from
            // the container.
            _accountService = new AccountService(_context);
            _moduleInstanceServiceFactory = moduleInstanceServiceFactory;
            _moduleStatisticsService = moduleStatisticsService;
            _moduleSchemaService = moduleSchemaService;
            _storeCheckerService = storeCheckerService;
            _queryService = queryService;
            _gridLogger = gridLogger;
            _logger = logger;
        }

        /// <summary>
        /// This endpoint accepts a multipart form with the package file and its settings and
        /// answers 201 with one ModuleDetails per module the service created. The request size
        /// limit of 204,800,000 bytes (200,000 KiB) also bounds the file length, which keeps it
        /// well below int.MaxValue for the cast when the file is read.
        /// </summary>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}")]
        [Consumes("multipart/form-data")]
        [RequestSizeLimit(204800000)]
        [SwaggerOperation("AddModulePackage")]
        [SwaggerResponse(statusCode: 201, type: typeof(IEnumerable<ModuleDetails>))]
        public virtual async Task<IActionResult> AddModulePackage([FromClaim("emails")][Required]string userId, [FromForm]string persistenceProviderName, [FromForm]int backingStorePolicy, [FromForm]int writeBehindIntervalSecs, [FromForm][Required]ModuleStatus status, [Required]IFormFile moduleFile, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            // A non-null result means the store connection check failed. That result goes back to
            // the client as is and the module service is never called.
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            // The pair of external route ids identifies the deployment for every service and
            // grid-log call in this action.
            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            byte[] fileBytes;
            // The whole upload is read into memory in one call. The length is cast to int, which
            // the request size limit above keeps in range.
            using (BinaryReader reader = new BinaryReader(moduleFile.OpenReadStream()))
            {
                fileBytes = reader.ReadBytes((int)moduleFile.Length);
            }

            // This wraps the raw bytes with the uploaded file name and marks them as a module
            // resource, the form AddNewModulePackage expects.
            var resourceFile = new ResourceFile()
            {
                Filename = moduleFile.FileName,
                FileContents = fileBytes,
                ResourceFileType = ResourceFileType.Module,
            };

            // It stays null only if the service call throws. Every catch below returns before the
            // success path runs, so on that path it always holds the service result.
            IEnumerable<Module> modules = null;
            try
            {
                // Persistence provider, backing store policy and write-behind interval come
                // straight from the form. Omitted int fields bind as 0 and an omitted string binds
                // as null; none of them is checked here.
                IEnumerable<Module> result = await _moduleService.AddNewModulePackage(userId, deploymentKey, resourceFile, status, persistenceProviderName, backingStorePolicy, writeBehindIntervalSecs);
                modules = result;
            }
            catch (DuplicateNameException exception)
            {
                _logger.LogWarning(exception, "User {0} attempted to create a module, but a module by that name already exists.", userId);
                _gridLogger.LogError(userId, deploymentKey, $"An error occurred when adding the module: {exception.Message}");
                return Conflict(exception.Message);
            }
            catch (ApplicationException exception)
            {
                string generalMessage = "An error occurred when adding the module";
                string innerString = string.Empty;

                if (exception.InnerException != null)
                {
                    innerString = exception.InnerException.WriteTo();
                    _gridLogger.LogInformation(userId, deploymentKey, $"{generalMessage}: {innerString}");
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{exception.Message ?? string.Empty}");
                }

                // innerString stays empty when there is no inner exception, so the trailing
                // placeholder is then blank.
                _logger.LogError(exception, "User {0} attempted to add running module, but an error occurred: {1} {2}", userId, exception.Message, innerString);
                return StatusCode(500, $"{generalMessage}. {exception.Message}");
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogWarning(exception, "User {0} was forbidden from adding module", userId);
                return Unauthorized(exception.Message);
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            // Each returned module gets one grid-log line. The wording depends on the status the
            // service reports back, not on the status the client requested.
            if (modules != null && modules.Any())
                foreach (var module in modules)
                {
                    // Added means the package was stored but not deployed; any other returned
                    // status is logged as added and deployed.
                    if (module.Status == ModuleStatus.Added)
                    {
                        _gridLogger.LogInformation(userId, deploymentKey, $"Module added: {module.Name}");
                    }
                    else
                    {
                        _gridLogger.LogInformation(userId, deploymentKey, $"Module added and deployed: {module.Name}");
                    }
                }

            // This projects the stored modules to the public ModuleDetails shape: name, type,
            // status and target runtime only. The 201 points back at this same action.
            return CreatedAtAction(nameof(AddModulePackage), modules.Select(m => new ModuleDetails() { ModuleName = m.Name, ModuleType = m.ModuleType, Status = m.Status, TargetRuntime = m.TargetRuntime}));
        }

        /// <summary>
        /// This endpoint deletes one module by name and answers 204 on success, 404 when the
        /// service reports it missing, 500 on a service failure, 401 when refused and 503 when the
        /// grid is unreachable.
        /// </summary>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}")]
        [SwaggerOperation("DeleteModule")]
        public virtual async Task<IActionResult> DeleteModule([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromQuery]bool? removeInstances, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                // An omitted removeInstances query value counts as false, so instances are kept
                // unless the caller asks for their removal.
                await _moduleService.DeleteModule(userId, deploymentKey, moduleName, removeInstances ?? false);
            }
            catch (KeyNotFoundException exception)
            {
                _logger.LogWarning(exception, "User {0} attempted to delete a module that does not exist: {1}", userId, moduleName);
                return NotFound();
            }
            catch (ApplicationException exception)
            {
                string generalMessage = $"An error occurred when deleting the {moduleName} module";
                string innerString = string.Empty;

                if (exception.InnerException != null)
                {
                    innerString = exception.InnerException.WriteTo();
                    _gridLogger.LogInformation(userId, deploymentKey, $"{generalMessage}: {innerString}");
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{exception.Message ?? string.Empty}");
                }

                _logger.LogError(exception, "User {0} attempted to delete {1} module, but an error occurred: {2} {3}", userId, moduleName, exception.Message, innerString);
                return StatusCode(500, $"{generalMessage}. {exception.Message}");
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogWarning(exception, "User {0} was forbidden from deleting module {1}", userId, moduleName);
                return Unauthorized(exception.Message);
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }

            // This runs only after DeleteModule completed without throwing, because every catch
            // above returns.
            _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} deleted");
            return NoContent();
        }

        /// <summary>
        /// This endpoint deletes every module in the deployment and answers 200 with the deleted
        /// names, or 204 when there was nothing to delete. Only AggregateException and
        /// InvalidOperationException are caught here; there is no grid-unavailable filter in this
        /// action.
        /// </summary>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/all")]
        [SwaggerOperation("DeleteAllModules")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual async Task<IActionResult> DeleteAllModules([FromClaim("emails")][Required]string userId, [FromQuery]bool? removeInstances, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
        
            try
            {
                // As in DeleteModule, a missing removeInstances value means false.
                IEnumerable<string> deletedModules = await _moduleService.DeleteAllModules(userId, deploymentKey, removeInstances ?? false);
                // An empty list returns 204 before anything is written to the grid log.
                if (!deletedModules.Any())
                {
                    return NoContent();
                }
                // Each deleted name is logged twice: once without and once with the module name as
                // an extra argument. The second entry can then be found among that module's
                // messages.
                foreach (string moduleName in deletedModules)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} deleted");
                    _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} deleted", moduleName);
                }

                return Ok(deletedModules);
            }
            catch (AggregateException exception)
            {
                // The as cast yields null when the key is absent or holds another type;
                // successString then stays empty.
                List<string> successes = exception.Data["successes"] as List<string>;
                var generalMessage = "An error occurred when deleting all modules";
                var successString = string.Empty;

                var innerString = string.Empty;

                // With successes ["A", "B"] the suffix becomes " The following models were
                // successfully deleted: A, B". The 500 body then reads "An error occurred when
                // deleting all modules. <message>  The following models were successfully deleted:
                // A, B."
                if (successes != null && successes.Count > 0)
                {
                    successString = $" The following models were successfully deleted: {string.Join(", ", successes.ToArray())}";
                }

                // This looks two levels down: at the cause wrapped inside the aggregate's first
                // inner exception. When that cause exists, its WriteTo text goes to the grid log;
                // otherwise the first inner exception's message is logged.
                if (exception.InnerException?.InnerException != null)
                {
                    innerString = exception.InnerException?.InnerException.WriteTo();
                    _gridLogger.LogInformation(userId, deploymentKey, $"{generalMessage}: {innerString}");
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{exception.InnerException.Message ?? string.Empty}");
                }
                // This is an interpolated string rather than a structured template, so the values
                // are baked into the log message text.
                _logger.LogError(exception, $"{generalMessage} {innerString} {successString}");
                return StatusCode(500, $"{generalMessage}. {exception.Message} {successString}.");
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogWarning(exception, "User {0} was forbidden from deleting all modules", userId);
                return Unauthorized(exception.Message);
            }
        }

        /// <summary>
        /// This endpoint deploys every module in the deployment and answers 200 with the deployed
        /// names, or 204 when none were deployed. It is also marked with RequireActiveUser.
        /// </summary>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/deploy")]
        [RequireActiveUser]
        [SwaggerOperation("DeployAllModules")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual async Task<IActionResult> DeployAllModules([FromClaim("emails")][Required]string userId, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                // The service returns the names it deployed; an empty sequence means nothing was
                // done and yields 204 without any logging.
                IEnumerable<string> deployedModuleNames = await _moduleService.DeployAllModules(userId, deploymentKey);
                if (!deployedModuleNames.Any())
                {
                    return NoContent();
                }
                // Each name is logged twice, as in DeleteAllModules, so the entry also appears
                // under that module's messages.
                foreach (string moduleName in deployedModuleNames)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} deployed.");
                    _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} deployed.", moduleName);
                }

                return Ok(deployedModuleNames);
            }
            catch (AggregateException exception)
            {
                List<string> successes = exception.Data["successes"] as List<string>;
                var generalMessage = "An error occurred when deploying all modules";
                var successString = string.Empty;

                var innerString = string.Empty;

                if (successes != null && successes.Count > 0)
                {
                    successString = $" The following modules were successfully deployed: {string.Join(", ", successes.ToArray())}";
                }

                // The cause two levels down is preferred for the grid log; otherwise the first
                // inner exception's message is used.
                if (exception.InnerException?.InnerException != null)
                {
                    innerString = exception.InnerException?.InnerException.WriteTo();
                    _gridLogger.LogInformation(userId, deploymentKey, $"{generalMessage}: {innerString}");
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{exception.InnerException.Message ?? string.Empty}");
                }
                _logger.LogError(exception, $"{generalMessage} {innerString} {successString}");
                return StatusCode(500, $"{generalMessage}. {exception.Message} {successString}.");
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogWarning(exception, "User {0} was forbidden from deploying all modules", userId);
                return Unauthorized(exception.Message);
            }
        }

        /// <summary>
        /// This endpoint deploys one named module. Here an InvalidOperationException means the
        /// deployment itself was rejected and yields 400, not 401.
        /// </summary>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/deploy")]
        [RequireActiveUser]
        [SwaggerOperation("DeployModule")]
        public virtual async Task<IActionResult> DeployModule([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                await _moduleService.DeployModule(userId, deploymentKey, moduleName);
            }
            catch (KeyNotFoundException exception)
            {
                _logger.LogWarning(exception, "User {0} attempted to deploy a module that does not exist: {1}", userId, moduleName);
                return NotFound();
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogError(exception, "User {0} attempted to deploy module {1}, but an error occurred: {2}", userId, moduleName, exception.Message);
                _gridLogger.LogError(userId, deploymentKey, $"An error occurred when deploying the {moduleName} module: {exception.Message}");
                return BadRequest(exception.Message);
            }
            catch (ApplicationException exception)
            {
                string generalMessage = $"An error occurred when deploying the {moduleName} module";
                string innerString = string.Empty;

                if (exception.InnerException != null)
                {
                    innerString = exception.InnerException.WriteTo();
                    _gridLogger.LogInformation(userId, deploymentKey, $"{generalMessage}: {innerString}");
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{exception.Message ?? string.Empty}");
                }

                _logger.LogError(exception, "User {0} attempted to deploy module {1}, but an error occurred: {2} {3}", userId, moduleName, exception.Message, innerString);
                return StatusCode(500, $"{generalMessage}. {exception.Message}");
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            
            // On success there are two grid-log entries, the second carrying the module name as an
            // extra argument, and the response is 204 with no body.
            _gridLogger.LogInformation(userId, deploymentKey, $"Module deployed: {moduleName}");
            _gridLogger.LogInformation(userId, deploymentKey, $"Module deployed: {moduleName}", moduleName);
            
            return NoContent();
        }

        /// <summary>
        /// This endpoint removes one stored instance of a module by its id. The instance service is
        /// picked by module name before the try block, so an exception from GetService is not
        /// handled by the catch below.
        /// </summary>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/instances/{instanceId}")]
        [SwaggerOperation("DeleteModuleInstanceById")]
        public virtual async Task<IActionResult> DeleteModuleInstanceById([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string instanceId, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            var instanceService = _moduleInstanceServiceFactory.GetService(moduleName);
            try
            {
                // A false result means no instance was removed, and it is reported as 404. Only
                // true leads to the grid-log entry and 204.
                bool result = await instanceService.RemoveAsync(userId, deploymentKey, instanceId);
                if (!result)
                {
                     _logger.LogError($"Error when deleting module instance: {instanceId}");
                    return NotFound();
                }

                // Only this single entry is written, and it carries the module name, so it shows
                // up in that module's message history.
                _gridLogger.LogInformation(userId, deploymentKey, $"Module instance removed: {instanceId}", moduleName);
                return NoContent();
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// This endpoint clears the grid-log history stored for one module and answers 204. No
        /// check is made that the module exists or that any history was present.
        /// </summary>
        [HttpDelete]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/messages")]
        [SwaggerOperation("DeleteModuleMessages")]
        public virtual async Task<IActionResult> DeleteModuleMessages([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                await _gridLogger.ClearLogHistoryAsync(userId, deploymentKey, moduleName);
                return NoContent();
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }
        
        /// <summary>
        /// This endpoint returns statistics for every module in the deployment, with values rounded
        /// for display, or 204 when the service returns none.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/statistics")]
        [RequireActiveUser]
        [SwaggerOperation("GetAllModuleStats")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<ModuleStatistics>))]
        public virtual async Task<IActionResult> GetAllModuleStats([FromClaim("emails")][Required]string userId, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                var moduleStatistics = await _moduleStatisticsService.GetAllModuleStatisticsAsync(userId, deploymentKey);
                
                // An empty result gives 204 instead of an empty JSON array.
                if (!moduleStatistics.Any())
                {
                    return NoContent();
                }
                
                // The statistics objects are changed in place before serialising. Math.Round with
                // no mode rounds half to even, so an average size of 1234.5 becomes 1234 and a
                // rate of 12.3456 becomes 12.35.
                foreach (var stats in moduleStatistics)
                {
                    stats.AverageMessageSize = Math.Round(stats.AverageMessageSize, 0);
                    stats.MessagesPerSecond = Math.Round(stats.MessagesPerSecond, 2);
                }

                return Ok(moduleStatistics);
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// This endpoint returns one module's grid-log messages in the reverse of the order the
        /// logger returns them. The optional "after" query value limits the history by time.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/messages")]
        [RequireActiveUser]
        [SwaggerOperation("GetModuleMessages")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<AlertMessageDetails>))]
        public virtual async Task<IActionResult> GetModuleMessages([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromQuery]long? after, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                // after is read as milliseconds since the Unix epoch, so after=1500 means 1.5
                // seconds past the epoch. The value goes to the logger as a DateTimeOffset.
                if (after.HasValue)
                {
                    IEnumerable<AlertMessageDetails> log = await _gridLogger.GetLogHistoryAsync(userId, deploymentKey, DateTimeOffset.FromUnixTimeMilliseconds(after.Value) , moduleName);
                    return Ok(log.Reverse());
                }

                // Without "after", the full history is requested by passing a null start with the
                // module name as metaCategory.
                IEnumerable<AlertMessageDetails> allMessages = await _gridLogger.GetLogHistoryAsync(userId, deploymentKey, from: null, metaCategory: moduleName);
                return Ok(allMessages.Reverse());
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// This endpoint looks up a module's details synchronously. Unlike most actions it skips
        /// the store connection check and has no grid-unavailable handler.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}")]
        [SwaggerOperation("GetModuleByName")]
        [SwaggerResponse(statusCode:200, type: typeof(ModuleDetails))]
        public virtual IActionResult GetModuleByName([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                // A missing module comes back as KeyNotFoundException (404), and a refusal as
                // InvalidOperationException (401).
                ModuleDetails module = _moduleService.GetModule(userId, deploymentKey, moduleName);
                return Ok(module);
            }
            catch (KeyNotFoundException exception)
            {
                _logger.LogWarning(exception, "User {0} attempted to retrieve a nonexistent module: {1}", userId, moduleName);
                return NotFound();
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogWarning(exception, "User {0} was forbidden from retrieving module {1}", userId, moduleName);
                return Unauthorized(exception.Message);
            }
        }

        /// <summary>
        /// This endpoint returns only the field names of a deployed module's schema, meaning the
        /// keys of the property map.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/fields")]
        [SwaggerOperation("GetModuleFields")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual async Task<IActionResult> GetModuleFields([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                var properties = await _moduleSchemaService.GetPropertiesAsync(userId, deploymentKey, moduleName);
                // No properties is treated as "not deployed" and answered with 404 and an
                // explanatory message, not 204.
                if (!properties.Any())
                {
                    return NotFound($"Cannot complete operation. The module {moduleName} has not been deployed");
                }
                return Ok(properties.Keys);
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// This is the same lookup as GetModuleFields, but it returns the full map of field name to
        /// type instead of just the names.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/fieldsWithType")]
        [SwaggerOperation("GetModuleFieldsWithTypes")]
        [SwaggerResponse(statusCode: 200, type: typeof(IDictionary<string, string>))]
        public virtual async Task<IActionResult> GetModuleFieldsWithTypes([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                var properties = await _moduleSchemaService.GetPropertiesAsync(userId, deploymentKey, moduleName);
                if (!properties.Any())
                {
                    return NotFound($"Cannot complete operation. The module {moduleName} has not been deployed");
                }
                return Ok(properties);
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// This endpoint returns the module payloads of up to five stored instances, as a quick
        /// sample of the module's data.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/sampleInstances")]
        [SwaggerOperation("GetModuleInstanceSample")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<ModuleInstance>))]
        public virtual async Task<IActionResult> GetModuleInstanceSample([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            // The instance service is chosen by module name before the try block, as in
            // DeleteModuleInstanceById.
            var moduleInstanceService = _moduleInstanceServiceFactory.GetService(moduleName);

            try
            {
                var instanceIds = await moduleInstanceService.GetKeysAsync(userId, deploymentKey);
                // A null or empty key list becomes 404, so a module with no instances is reported
                // as not found.
                if (instanceIds == null || instanceIds.Count() == 0)
                {
                    return NotFound();
                }

                // Limit results to 5 entries
                if (instanceIds.Count() > 5)
                {
                    // With 12 ids only the first five returned by GetKeysAsync are kept; with 3
                    // ids all three are used.
                    instanceIds = instanceIds.Take(5);
                }

                List<ModuleInstance> instances = new List<ModuleInstance>();
                foreach (var id in instanceIds)
                {
                    // Each id is fetched one after another. An id whose instance comes back null
                    // is skipped, so fewer than five items may be returned.
                    var instance = await moduleInstanceService.GetAsync(userId, deploymentKey, id);
                    if (instance != null) instances.Add(instance);
                }

                // Only each instance's Module payload is returned, not the wrapping
                // ModuleInstance.
                return Ok(instances.Select(i => i.Module));
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }
        
        /// <summary>
        /// This endpoint runs a query over one module's instances. It is marked Obsolete in favour
        /// of the Query controller, but the route stays active.
        /// </summary>
        [HttpPut]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/query")]
        [RequireActiveUser]
        [SwaggerOperation("QueryModuleInstances")]
        [SwaggerResponse(statusCode: 200, type: typeof(QueryResult))]
        [Obsolete("Please use the Query endpoint in the Query controller instead")]
        public virtual async Task<IActionResult> QueryModuleInstances([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromBody][Required]QuerySpecDetails queryDetails, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);

            // Only an explicitly empty PropertyNames list is rejected here. A null queryDetails
            // makes the comparison null, not false, so this check passes it on.
            if (queryDetails?.PropertyNames.Any() == false)
            {
                return BadRequest("No return properties selected");
            }
            
            // Optional string settings that are null or empty are normalised to string.Empty.
            // IsRunning takes the same value as Continuous. The remaining query and anomaly
            // settings are copied across unchanged.
            QuerySpec querySpec = new QuerySpec()
            {
                ModelName = moduleName,
                RowLimit = queryDetails.RowLimit,
                PropertyNames = queryDetails.PropertyNames,
                Where = queryDetails.Where,
                IsRunning = queryDetails.Continuous,
                QueryName = String.IsNullOrEmpty(queryDetails.QueryName) ? string.Empty : queryDetails.QueryName,
                Continuous = queryDetails.Continuous,
                IconShape = String.IsNullOrEmpty(queryDetails.IconShape) ? string.Empty : queryDetails.IconShape,
                IconColor = String.IsNullOrEmpty(queryDetails.IconColor) ? string.Empty : queryDetails.IconColor,
                IconName = String.IsNullOrEmpty(queryDetails.IconName) ? string.Empty : queryDetails.IconName,
                IconUrl = String.IsNullOrEmpty(queryDetails.IconUrl) ? string.Empty : queryDetails.IconUrl,
                ResultsType = String.IsNullOrEmpty(queryDetails.ResultsType) ? string.Empty : queryDetails.ResultsType,
                AnomalyPropertyNames = queryDetails.AnomalyPropertyNames,
                SaveAnomalyDataIntervalSec = queryDetails.SaveAnomalyDataIntervalSec,
                MaxAnomalyDataPoints = queryDetails.MaxAnomalyDataPoints,
                LastAnomalyCaptureTime = queryDetails.LastAnomalyCaptureTime,
                AnomalyDetectionEnabled = queryDetails.AnomalyDetectionEnabled,
                AIGenerated = queryDetails.AIGenerated,
                RelatesToDigitalTwin = _moduleService.IsDigitalTwin(userId, deploymentKey, moduleName)
            };

            try
            {
                QueryResult queryResult = await _queryService.Query(userId, deploymentKey, querySpec);
                // A result with at least one item returns 200. A null result or one with no items
                // returns 204.
                if (queryResult != null && queryResult.Items.Any())
                {
                    return Ok(queryResult);
                }
                return NoContent();
            }
            catch (ApplicationException exception)
            {
                _gridLogger.LogInformation(userId, deploymentKey, exception.Message);
                _logger.LogError(exception, exception.Message);
                return StatusCode(500, exception.Message);
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }

        /// <summary>
        /// This endpoint returns one module's statistics, with the same rounding as
        /// GetAllModuleStats. A null result from the service means no statistics and gives 404.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/statistics")]
        [RequireActiveUser]
        [SwaggerOperation("GetModuleStatsByName")]
        [SwaggerResponse(statusCode: 200, type: typeof(ModuleStatistics))]
        public virtual async Task<IActionResult> GetModuleStatsByName([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                var moduleStatistics = await _moduleStatisticsService.GetModuleStatisticsAsync(userId, deploymentKey, moduleName);
                if (moduleStatistics is null)
                {
                    return NotFound();
                }
                // Half-to-even rounding: an average size of 2.5 becomes 2, and a rate of 0.125
                // becomes 0.12.
                moduleStatistics.AverageMessageSize = Math.Round(moduleStatistics.AverageMessageSize, 0);
                moduleStatistics.MessagesPerSecond = Math.Round(moduleStatistics.MessagesPerSecond, 2);
                return Ok(moduleStatistics);
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
        }
        
        /// <summary>
        /// This endpoint lists all modules of the deployment synchronously, without the store
        /// connection check. An empty list gives 204 and a refusal gives 401.
        /// </summary>
        [HttpGet]
        [Route("{orgExtId}/{deploymentExtId}")]
        [SwaggerOperation("GetModules")]
        [SwaggerResponse(statusCode:200, type: typeof(IEnumerable<ModuleDetails>))]
        public virtual IActionResult GetModules([FromClaim("emails")][Required]string userId, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                IEnumerable<ModuleDetails> modules = _moduleService.GetModuleDetails(userId, deploymentKey);
                if (!modules.Any())
                {
                    return NoContent();
                }
                return Ok(modules);
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogWarning(exception, "User {0} was forbidden from retrieving all modules", userId);
                return Unauthorized(exception.Message);
            }
        }

        /// <summary>
        /// This endpoint restarts every module in the deployment and answers 200 with the restarted
        /// names, or 204 when none were restarted. Partial failures are reported the same way as in
        /// DeleteAllModules and DeployAllModules.
        /// </summary>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/restart")]
        [SwaggerOperation("RestartAllModules")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual async Task<IActionResult> RestartAllModules([FromClaim("emails")][Required]string userId, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                IEnumerable<string> restartedModuleNames = await _moduleService.RestartAllModules(userId, deploymentKey);
                if (!restartedModuleNames.Any())
                {
                    return NoContent();
                }
                // Each restarted name is logged twice, the second time with the module name, so it
                // also appears in that module's messages.
                foreach (string moduleName in restartedModuleNames)
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} restarted");
                    _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} restarted", moduleName);
                }

                return Ok(restartedModuleNames);
            }
            catch (AggregateException exception)
            {
                List<string> successes = exception.Data["successes"] as List<string>;
                var generalMessage = "An error occurred when restarting all modules";
                var successString = string.Empty;

                var innerString = string.Empty;

                if (successes != null && successes.Count > 0)
                {
                    successString = $" The following modules were successfully restarted: {string.Join(", ", successes.ToArray())}";
                }

                if (exception.InnerException?.InnerException != null)
                {
                    innerString = exception.InnerException?.InnerException.WriteTo();
                    _gridLogger.LogInformation(userId, deploymentKey, $"{generalMessage}: {innerString}");
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{exception.InnerException.Message ?? string.Empty}");
                }
                _logger.LogError(exception, $"{generalMessage} {innerString} {successString}");
                return StatusCode(500, $"{generalMessage}. {exception.Message} {successString}.");
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogWarning(exception, "User {0} was forbidden from restarting all modules", userId);
                return Unauthorized(exception.Message);
            }
        }

        /// <summary>
        /// This endpoint restarts one named module. Its exception mapping matches DeployModule:
        /// missing gives 404, InvalidOperationException gives 400, ApplicationException gives 500,
        /// and an unreachable grid gives 503.
        /// </summary>
        [HttpPost]
        [Route("{orgExtId}/{deploymentExtId}/{moduleName}/restart")]
        [SwaggerOperation("RestartModule")]
        public virtual async Task<IActionResult> RestartModule([FromClaim("emails")][Required]string userId, [FromRoute][Required]string moduleName, [FromRoute][Required]string orgExtId, [FromRoute][Required]string deploymentExtId)
        { 
            IActionResult checkerResult = _storeCheckerService.GetActionResultFromStoreConnection();
            if (checkerResult != null)
            {
                return checkerResult;
            }

            ExternalDeploymentKey deploymentKey = new ExternalDeploymentKey(orgExtId, deploymentExtId);
            
            try
            {
                await _moduleService.RestartModule(userId, deploymentKey, moduleName);
            }
            catch (KeyNotFoundException exception)
            {
                _logger.LogWarning(exception, "User {0} attempted to restart a module that does not exist: {1}", userId, moduleName);
                return NotFound();
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogError(exception, "User {0} attempted to restart module {1}, but an error occurred: {2}", userId, moduleName, exception.Message);
                _gridLogger.LogError(userId, deploymentKey, $"An error occurred when restarting the {moduleName} module: {exception.Message}");
                return BadRequest(exception.Message);
            }
            catch (ApplicationException exception)
            {
                string generalMessage = $"An error occurred when restarting the {moduleName} module";
                string innerString = string.Empty;

                if (exception.InnerException != null)
                {
                    innerString = exception.InnerException.WriteTo();
                    _gridLogger.LogInformation(userId, deploymentKey, $"{generalMessage}: {innerString}");
                }
                else
                {
                    _gridLogger.LogInformation(userId, deploymentKey, $"{exception.Message ?? string.Empty}");
                }

                _logger.LogError(exception, "User {0} attempted to restart module {1}, but an error occurred: {2} {3}", userId, moduleName, exception.Message, innerString);
                return StatusCode(500, $"{generalMessage}. {exception.Message}");
            }
            catch (Exception exception) when (SLHelper.AldaTorUnavailableCatchFilter(exception))
            {
                _logger.LogError(exception, "AldaTor data grid is unavailable");
                return StatusCode(503, "AldaTor data grid is unavailable");
            }
            
            // After a restart that did not throw, two grid-log entries are written (the second
            // tagged with the module name), and the response is 204.
            _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} restarted");
            _gridLogger.LogInformation(userId, deploymentKey, $"{moduleName} restarted", moduleName);
            
            return NoContent();
        }
    }
}

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Aldator.Connectors.Common;
using Aldator.Modules.DataExporter;
using Aldator.Modules.WebService.Api.Attributes;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;
using Aldator.Modules.WebService.ServiceLayer;
using Aldator.Modules.WebService.ServiceLayer.DataExporter;
using Aldator.Modules.WebService.ServiceLayer.DeploymentResource;
using Aldator.Modules.WebService.ServiceLayer.GridLogging;
using Aldator.Modules.WebService.ServiceLayer.MapIcons;
using Aldator.Modules.WebService.ServiceLayer.UiSettings;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;

namespace Aldator.Modules.WebService.Api.Controllers
{
    /// <summary>
    /// Provides endpoints specific to the UI
    /// </summary>
    [ApiController]
    [Route("api/v1/[controller]")]
    [ValidateModelState]
    public class UiController : ControllerBase
    {
        private readonly IUiSettingsService _uiSettingsService;
        private readonly IDataExporterService _dataExporterService;
        private readonly IDeploymentResourceService _deploymentResourceService;
        private readonly DataContext _context;
        private readonly IGridLogger _gridLogger;
        private readonly ILogger<UiController> _logger;

        public UiController(
            DataContext datacontext,
            IUiSettingsService uiSettingsService,
            IDeploymentResourceService deploymentResourceService,
            IDataExporterService dataExporterService,
            IGridLogger gridLogger,
            ILogger<UiController> logger
        )
        {
            _uiSettingsService = uiSettingsService;
            _deploymentResourceService = deploymentResourceService;
            _context = datacontext;
            _dataExporterService = dataExporterService;
            _gridLogger = gridLogger;
            _logger = logger;
        }

        /// <response code="200">IEnumerable&lt;string&gt;</response>
        [HttpGet]
        [Route("runtimes")]
        [SwaggerOperation("GetRuntimes")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual IActionResult GetRuntimes()
        {
            var runtimes = Enum.GetNames(typeof(TargetRuntime)).OrderBy(x => x);
            return Ok(runtimes);
        }

        /// <response code="200">ConnectionDetails</response>
        [HttpGet]
        [Route("connections")]
        [SwaggerOperation("GetConnectionTypes")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual IActionResult GetConnectionTypes()
        {
            return Ok(Enum.GetValues(typeof(ConnectionType)));
        }

        /// <param name="connectionType">The connection type to retrieve information about</param>
        /// <param name="isDigitalTwin">Whether or not the target is a digital twin</param>
        /// <response code="200">ConnectionDetails</response>
        [HttpGet]
        [Route("connections/{connectionType}")]
        [SwaggerOperation("GetConnectionParameters")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<ConnectionParameterDetails>))]
        public virtual IActionResult GetConnectionParameters([FromRoute][Required] string connectionType, [FromQuery] bool? isDigitalTwin)
        {
            return Ok(Utilities.GetConnectionParameters(connectionType, isDigitalTwin ?? false));
        }

        /// <response code="200">List of exporters</response>
        [HttpGet]
        [Route("exporters")]
        [SwaggerOperation("GetDataExporterTypes")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<string>))]
        public virtual IActionResult GetDataExporterTypes()
        {
            var types = _dataExporterService.GetAvailableExporterTypes();
            return Ok(types);
        }

        /// <param name="exporterType">The exporter type to retrieve parameters for.</param>
        /// <response code="200">List of data exporter parameters</response>
        [HttpGet]
        [Route("exporters/{exporterType}")]
        [SwaggerOperation("GetDataExporterParameters")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<DataExporterParameterDetails>))]
        public virtual IActionResult GetDataExporterParameters([FromRoute][Required] string exporterType)
        {
            var parameters = _dataExporterService.GetDataExporterParameters(exporterType);
            return Ok(parameters);
        }

        /// <summary>
        /// Adds or updates a user and deployment specific UI refresh interval settings
        /// </summary>
        /// <param name="userId">The user whose settings are added or updated.</param>
        /// <param name="settings">The refresh interval settings to add or update.</param>
        /// <param name="orgExtId">The external identifier of the organization.</param>
        /// <param name="deploymentExtId">The external identifier of the deployment.</param>
        /// <response code="204">Refresh interval settings were successfully added or updated.</response>
        [HttpPut]
        [Authorize]
        [Route("{orgExtId}/{deploymentExtId}/refreshIntervals")]
        [SwaggerOperation("AddOrUpdateRefreshIntervals")]
        [SwaggerResponse(statusCode: 204, type: typeof(void))]
        public virtual IActionResult AddOrUpdateRefreshIntervals(
            [FromClaim("emails")][Required] string userId,
            [FromBody][Required] RefreshIntervalSettingsDTO settings,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId
        )
        {
            ExternalDeploymentKey externalKey = new(orgExtId, deploymentExtId);

            try
            {
                var modelValidationErrors = _uiSettingsService.ValidateUiRefreshIntervalSettings(settings);

                if (modelValidationErrors.Count() > 0)
                {
                    return BadRequest(string.Join(' ', modelValidationErrors));
                }

                _uiSettingsService.AddOrUpdateRefreshIntervals(userId, externalKey, settings);

                return NoContent();
            }
            catch (InvalidOperationException ioex)
            {
                _logger.LogWarning(ioex, "User {0} was forbidden from modifying UI settings.", userId);
                return Unauthorized(ioex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Issue modifying UI settings.");
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Retrieve a user's refresh interval settings based off their email.
        /// </summary>
        /// <param name="userId">The user to retrieve settings for.</param>
        /// <param name="orgExtId">The external identifier of the organization.</param>
        /// <param name="deploymentExtId">The external identifier of the deployment.</param>
        /// <returns>RefreshIntervalSettingsDTO</returns>
        /// <response code="200">Refresh interval settings were successfully retrieved.</response>
        [HttpGet]
        [Authorize]
        [Route("{orgExtId}/{deploymentExtId}/refreshIntervals")]
        [SwaggerOperation("GetRefreshIntervals")]
        [SwaggerResponse(statusCode: 200, type: typeof(RefreshIntervalSettingsDTO))]
        public virtual IActionResult GetRefreshIntervals([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {
            ExternalDeploymentKey externalKey = new(orgExtId, deploymentExtId);

            try
            {
                var settings = _uiSettingsService.GetRefreshIntervals(userId, externalKey);
                return Ok(settings);
            }
            catch (InvalidOperationException ioex)
            {
                _logger.LogWarning(ioex, "User {0} was forbidden from retrieving UI settings", userId);
                return Unauthorized(ioex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Issue retrieving UI settings.");
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Upload a map icon for use in the deployment.
        /// </summary>
        /// <param name="mapIconDto">The metadata of the resource to add.</param>
        /// <param name="mapIconFile">The resource file to upload.</param>
        /// <param name="orgExtId">The external identifier of the organization.</param>
        /// <param name="deploymentExtId">The external identifier of the deployment.</param>
        /// <param name="userId">The user that is uploading a map icon resource.</param>
        /// <response code="200">Map icon was successfully uploaded</response>
        [HttpPost]
        [Authorize]
        [Route("{orgExtId}/{deploymentExtId}/mapIcons")]
        [Consumes("multipart/form-data")]
        [RequestSizeLimit(102400)]
        [SwaggerOperation("AddMapIcon")]
        [SwaggerResponse(statusCode: 204, type: typeof(void))]
        public virtual IActionResult AddMapIcon(
            [FromClaim("emails")][Required] string userId,
            [FromForm][Required] MapIconDTO mapIconDto,
            [Required] IFormFile mapIconFile,
            [FromRoute][Required] string orgExtId,
            [FromRoute][Required] string deploymentExtId
        )
        {
            ExternalDeploymentKey externalKey = new(orgExtId, deploymentExtId);

            try
            {
                // Populate DTO metadata
                MapIconDTO mapIcon = new();
                mapIcon.IconName = mapIconDto.IconName;

                if (string.IsNullOrEmpty(mapIconDto.IconName))
                {
                    return BadRequest("Icon name cannot be empty.");
                }

                string extension = Path.GetExtension(mapIconFile.FileName);
                switch (extension.ToLower())
                {
                    case ".png":
                        mapIcon.FileType = IconFileType.PNG;
                        break;
                    case ".svg":
                        mapIcon.FileType = IconFileType.SVG;
                        break;
                    case ".gif":
                        mapIcon.FileType = IconFileType.GIF;
                        break;
                    default:
                        return BadRequest("Invalid file type.");
                }

                // Load file contents
                byte[] fileContents;
                using (var binaryReader = new BinaryReader(mapIconFile.OpenReadStream()))
                {
                    fileContents = binaryReader.ReadBytes((int)mapIconFile.Length);
                }

                // Create the resource object
                DeploymentResource resource = new DeploymentResource();
                resource.Name = mapIconDto.IconName;
                resource.Metadata = JsonConvert.SerializeObject(mapIcon);
                resource.FileContent = fileContents;

                _deploymentResourceService.AddOrUpdateResource(userId, externalKey, resource);
                return Ok();
            }
            catch (InvalidOperationException ioex)
            {
                _logger.LogWarning(ioex, "User {0} was forbidden from adding resource.", userId);
                return Unauthorized(ioex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Issue adding resource.");
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Retrieve all map icons from the database.
        /// </summary>
        /// <param name="orgExtId">The external identifier of the organization.</param>
        /// <param name="deploymentExtId">The external identifier of the deployment.</param>
        /// <param name="userId">The user that is retrieving the map icons.</param>
        /// <response code="200">Returns a list of map icons</response>
        [HttpGet]
        [Authorize]
        [Route("{orgExtId}/{deploymentExtId}/mapIcons")]
        [SwaggerOperation("GetAllMapIcons")]
        [SwaggerResponse(statusCode: 200, type: typeof(IEnumerable<MapIconDTO>))]
        public virtual IActionResult GetMapIcons([FromClaim("emails")][Required] string userId, [FromRoute][Required] string orgExtId, [FromRoute][Required] string deploymentExtId)
        {
            ExternalDeploymentKey externalKey = new(orgExtId, deploymentExtId);

            try
            {
                IEnumerable<DeploymentResource> resources = _deploymentResourceService.GetAllResourcesByType(userId, externalKey, ResourceType.MapIcon);

                if (resources != null && resources.Any())
                {
                    return Ok(resources.Select(r => JsonConvert.DeserializeObject<MapIconDTO>(r.Metadata)));
                }
                else
                {
                    return NoContent();
                }
            }
            catch (InvalidOperationException ioex)
            {
                _logger.LogWarning(ioex, "User {0} was forbidden from retrieving map icons", userId);
                return Unauthorized(ioex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Issue retrieving map icons.");
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Retrieve an icon from the database by name for use in deployment.
        /// </summary>
        /// <param name="userId">The user retrieving the map icon resource.</param>
        /// <param name="orgExtId">The external identifier of the organization.</param>
        /// <param name="deploymentExtId">The external identifier of the deployment.</param>
        /// <param name="iconName">The name of the icon to retrieve the resource for.</param>
        /// <response code="200">The image file for the resource</response>
        [HttpGet]
        [Authorize]
        [Route("{orgExtId}/{deploymentExtId}/mapIcons/{iconName}")]
        [SwaggerOperation("GetMapIconByName")]
        [SwaggerResponse(statusCode: 200, type: typeof(File))]
        public virtual IActionResult GetMapIconByName(
            [FromClaim("emails")][Required] string userId,
            [FromRoute][Required] string orgExtId, 
            [FromRoute][Required] string deploymentExtId,
            [FromRoute][Required] string iconName)
        {
            ExternalDeploymentKey externalKey = new(orgExtId, deploymentExtId);

            try
            {
                var resources = _deploymentResourceService.GetResourceByName(userId, externalKey, iconName);

                if (resources != null)
                {
                    var iconDto = JsonConvert.DeserializeObject<MapIconDTO>(resources.Metadata);

                    string mimeType;
                    switch (iconDto.FileType)
                    {
                        case Aldator.Modules.WebService.ServiceLayer.MapIcons.IconFileType.PNG:
                            mimeType = "image/png";
                            break;
                        case Aldator.Modules.WebService.ServiceLayer.MapIcons.IconFileType.GIF:
                            mimeType = "image/gif";
                            break;
                        case Aldator.Modules.WebService.ServiceLayer.MapIcons.IconFileType.SVG:
                            mimeType = "image/svg+xml";
                            // Icons are rendered as images only; scripts and external content inside the SVG are not run or loaded
                            Response.Headers["Content-Security-Policy"] = "default-src 'none'; img-src data:; style-src 'unsafe-inline'; sandbox";
                            break;
                        default:
                            throw new Exception("Unsupported map icon format");
                    }

                    Response.Headers["X-Content-Type-Options"] = "nosniff";
                    return File(resources.FileContent, mimeType);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (InvalidOperationException ioex)
            {
                _logger.LogWarning(ioex, "User {0} was forbidden from retrieving map icon.", userId);
                return Unauthorized(ioex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Issue retrieving map icon.");
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Delete an icon from the database by name for use in deployment.
        /// </summary>
        /// <param name="userId">The user deleting the map icon resource.</param>
        /// <param name="orgExtId">The external identifier of the organization.</param>
        /// <param name="deploymentExtId">The external identifier of the deployment.</param>
        /// <param name="iconName">The name of the icon to delete.</param>
        /// <response code="200">The map icon was successfully deleted</response>
        [HttpDelete]
        [Authorize]
        [Route("{orgExtId}/{deploymentExtId}/mapIcons/{iconName}")]
        [SwaggerOperation("DeleteMapIconByName")]
        [SwaggerResponse(statusCode: 200, type: typeof(RefreshIntervalSettingsDTO))]
        public virtual IActionResult DeleteMapIconByName(
            [FromClaim("emails")][Required] string userId, 
            [FromRoute][Required] string orgExtId, 
            [FromRoute][Required] string iconName, 
            [FromRoute][Required] string deploymentExtId)
        {
            ExternalDeploymentKey externalKey = new(orgExtId, deploymentExtId);

            try
            {
                _deploymentResourceService.DeleteResourceByName(userId, externalKey, iconName);
                return Ok();
            }
            catch (InvalidOperationException ioex)
            {
                _logger.LogWarning(ioex, "User {0} was forbidden from deleting map icon.", userId);
                return Unauthorized(ioex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Issue retrieving map icon.");
                return StatusCode(500, ex.Message);
            }
        }
    }
}

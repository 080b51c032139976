/*
 * A deployment is the unit an organization owns, and the types here hang off it: API keys, stored
 * resources, UI refresh settings and an AI assistant with its notifications. Deployment carries a
 * collection or reference for each kind of child, and each child carries DeploymentId back to it,
 * except AiNotification, which points to its assistant. AiAssistant and UiSettings are one-to-one,
 * so a deployment has at most one of each.
 */
namespace Aldator.Modules.WebService.DataLayer.EfClasses
{
    public class Deployment
    {
        public int DeploymentId { get; set; }
        public string Name { get; set; } = null!;
        public string? Description { get; set; }
        public string? ExternalId { get; set; }
        public int HealthCheck { get; set; }
        /// <summary>
        /// Required foreign key behind Organization.Deployments; DataContext makes Name unique
        /// within one organization only.
        /// </summary>
        public int OrganizationId { get; set; }
        public string? AldatorConnectionString { get; set; }
        /// <summary>
        /// Null when the deployment has no assistant row or the navigation was not loaded; the
        /// relationship is declared in DataContext.
        /// </summary>
        public AiAssistant? AiAssistant { get; set; }
        public UiSettings? UiSettings { get; set; }
        public ICollection<ApiKey> ApiKeys { get; set; } = new List<ApiKey>();
        public ICollection<Connection> Connections { get; set; } = new List<Connection>();
        public ICollection<DataExporter> DataExporters { get; set; } = new List<DataExporter>();
        public ICollection<DeploymentResource> DeploymentResources { get; set; } = new List<DeploymentResource>();
        public ICollection<MessageRecording> MessageRecordings { get; set; } = new List<MessageRecording>();
        public ICollection<Module> Modules { get; set; } = new List<Module>();
        public ICollection<Query> Queries { get; set; } = new List<Query>();
        public ICollection<Simulation> Simulations { get; set; } = new List<Simulation>();
        public ICollection<Widget> Widgets { get; set; } = new List<Widget>();
    }

    public class ApiKey
    {
        public int ApiKeyId { get; set; }
        public int DeploymentId { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// Required and unique across all deployments, capped at 100 characters by DataContext, so
        /// one key value identifies exactly one deployment.
        /// </summary>
        public string KeyValue { get; set; } = null!;
        public Deployment Deployment { get; set; } = null!;
    }

    public class DeploymentResource
    {
        public int DeploymentResourceId { get; set; }
        public int DeploymentId { get; set; }
        /// <summary>
        /// Nullable, unlike ResourceFile.FileContents, so a resource may be saved with only Name
        /// and Metadata.
        /// </summary>
        public byte[]? FileContent { get; set; }
        public string? Metadata { get; set; }
        public string? Name { get; set; }
        public ResourceType Type { get; set; }
    }

    public class UiSettings
    {
        public int UiSettingsId { get; set; }
        public int DeploymentId { get; set; }
        /// <summary>
        /// The model sets no range on these intervals, so zero or negative values are stored as
        /// given.
        /// </summary>
        public int DashboardRefreshIntervalInMilliseconds { get; set; }
        public int DefaultRefreshIntervalInMilliseconds { get; set; }
        public int QueryResultsMapRefreshIntervalInMilliseconds { get; set; }
        public int QueryResultsTableRefreshIntervalInMilliseconds { get; set; }
        public int SimulationRefreshIntervalInMilliseconds { get; set; }
    }

    public class AiAssistant
    {
        public int AiAssistantId { get; set; }
        public bool AiEnabled { get; set; }
        public bool ConsentGiven { get; set; }
        public int DeploymentId { get; set; }
        public int DetectionRefreshInterval { get; set; }
        public int SaveAnomalyDataIntervalSec { get; set; }
        public ICollection<AiNotification> AiNotifications { get; set; } = new List<AiNotification>();
    }

    public class AiNotification
    {
        public int AiNotificationId { get; set; }
        /// <summary>
        /// Foreign key behind AiAssistant.AiNotifications by EF Core's naming convention; Timestamp
        /// and AnomalyStartTime are nullable longs whose unit the model does not fix.
        /// </summary>
        public int AiAssistantId { get; set; }
        public long? AnomalyStartTime { get; set; }
        public long? Timestamp { get; set; }
        public int Type { get; set; }
        public string? GroupName { get; set; }
        public string? InstanceId { get; set; }
        public string? Message { get; set; }
        public string? ModuleName { get; set; }
        public string? Property { get; set; }
        public string? QueryName { get; set; }
        public string? WidgetName { get; set; }
    }
}

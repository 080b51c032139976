/*
 * Entity types for what a deployment contains: data connections and exporters with their
 * name-and-argument parameter rows, message recordings, modules with their stored files, queries,
 * simulations and dashboard widgets. Each row points to its deployment through DeploymentId, and
 * child rows point to their parent through the parent's id, which EF Core's naming convention ties
 * to the matching collection. Names are unique per parent only through the indexes DataContext
 * declares, so one query name can exist in two deployments.
 */
namespace Aldator.Modules.WebService.DataLayer.EfClasses
{
    public class Connection
    {
        /// <summary>
        /// DataContext configures no relationship here, so DeploymentId becomes the foreign key
        /// behind Deployment.Connections by EF Core's convention, and as a non-nullable int it
        /// makes the link required.
        /// </summary>
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; } = null!;
        public int DeploymentId { get; set; }
        public ConnectionStatus Status { get; set; }
        public string? Type { get; set; }
        public ICollection<ConnectionParameter> ConnectionParameters { get; set; } = new List<ConnectionParameter>();
    }

    /// <summary>
    /// Holds one named argument of a connection; DataContext makes ParameterName unique within a
    /// connection, so a second row with the same name and ConnectionId fails on save.
    /// </summary>
    public class ConnectionParameter
    {
        public int ConnectionParameterId { get; set; }
        public int ConnectionId { get; set; }
        public string ParameterName { get; set; } = null!;
        public string? Argument { get; set; }
    }

    public class DataExporter
    {
        public int DataExporterId { get; set; }
        public string DataExporterName { get; set; } = null!;
        public int DeploymentId { get; set; }
        public int Status { get; set; }
        public string? Type { get; set; }
        /// <summary>
        /// Optional link to a widget: a null WidgetId keeps the exporter out of every
        /// Widget.DataExporters list while it still belongs to its deployment.
        /// </summary>
        public int? WidgetId { get; set; }
        public ICollection<DataExporterParameter> DataExporterParameters { get; set; } = new List<DataExporterParameter>();
    }

    public class DataExporterParameter
    {
        public int DataExporterParameterId { get; set; }
        public int DataExporterId { get; set; }
        public string ParameterName { get; set; } = null!;
        public string? Argument { get; set; }
    }

    public class MessageRecording
    {
        /// <summary>
        /// Id, not RecordingId, is the primary key by EF Core's convention; RecordingId is an
        /// ordinary required string with no unique index.
        /// </summary>
        public int Id { get; set; }
        public string RecordingId { get; set; } = null!;
        public string? Name { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset? StopTime { get; set; }
        public DateTimeOffset? ExportTime { get; set; }
        public int Duration { get; set; }
        public int TimeUnit { get; set; }
        public int MaxRecordingSize { get; set; }
        public string? PersistenceProviderData { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Nullable, so a recording can be saved without a deployment, unlike the other types here.
        /// </summary>
        public int? DeploymentId { get; set; }
    }

    public class Module
    {
        public int ModuleId { get; set; }
        public int DeploymentId { get; set; }
        public string Name { get; set; } = null!;
        public string? ModuleConfigurationAsJson { get; set; }
        public int ModuleType { get; set; }
        public ModuleStatus Status { get; set; }
        public TargetRuntime TargetRuntime { get; set; }
        public ICollection<ResourceFile> ResourceFiles { get; set; } = new List<ResourceFile>();
    }

    public class ResourceFile
    {
        public int ResourceFileId { get; set; }
        public int ModuleId { get; set; }
        public string Filename { get; set; } = null!;
        /// <summary>
        /// Required column holding the whole file inside the row, so it is read with every
        /// ResourceFile entity that is loaded.
        /// </summary>
        public byte[] FileContents { get; set; } = null!;
        /// <summary>
        /// Stored as its enum number; DataContext puts it in a unique index together with ModuleId.
        /// </summary>
        public ResourceFileType ResourceFileType { get; set; }
        public string? Parameters { get; set; }
    }

    public class Query
    {
        public int QueryId { get; set; }
        public int DeploymentId { get; set; }
        public string QueryName { get; set; } = null!;
        public string ModelName { get; set; } = null!;
        public string PropertyNamesCollection { get; set; } = null!;
        public string? WhereClause { get; set; }
        public int RowLimit { get; set; }
        public bool Continuous { get; set; }
        public bool IsRunning { get; set; }
        public string? IconShape { get; set; }
        public string? IconColor { get; set; }
        public string? IconName { get; set; }
        public string? IconUrl { get; set; }
        public string? ResultsType { get; set; }
        public bool AIGenerated { get; set; }
        public bool AnomalyDetectionEnabled { get; set; }
        public string? AnomalyPrompt { get; set; }
        public string? AnomalyPropertyNames { get; set; }
        public long LastAnomalyCaptureTime { get; set; }
        public int MaxAnomalyDataPoints { get; set; }
        public int SaveAnomalyDataIntervalSec { get; set; }
        public bool RelatesToDigitalTwin { get; set; }
    }

    public class Simulation
    {
        public int SimulationId { get; set; }
        public int DeploymentId { get; set; }
        public double TargetSpeedup { get; set; }
        public int SimulationType { get; set; }
        /// <summary>
        /// Status and StopReason are plain ints, as is DataExporter.Status, so EF stores any value
        /// written, with no check against SimulationStatus.
        /// </summary>
        public int Status { get; set; }
        public int StopReason { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset StopTime { get; set; }
        public DateTimeOffset EndTime { get; set; }
        public int TimeInterval { get; set; }
        public int TimeUnit { get; set; }
        public string? RecordingId { get; set; }
        public int CheckpointInterval { get; set; }
        /// <summary>
        /// Filled only when the deployment is loaded with the simulation, for example through
        /// Include; otherwise it stays null despite the null! initializer.
        /// </summary>
        public Deployment Deployment { get; set; } = null!;
    }

    public class Widget
    {
        public int WidgetId { get; set; }
        public int DeploymentId { get; set; }
        public string WidgetName { get; set; } = null!;
        public string ModelName { get; set; } = null!;
        public string StateField { get; set; } = null!;
        public string? GroupByField { get; set; }
        public int AggregateFunctionType { get; set; }
        public string? ChartType { get; set; }
        public string? WhereClause { get; set; }
        public int? DisplayIndex { get; set; }
        public int? DisplayRow { get; set; }
        public int? DisplayWidth { get; set; }
        public int? RowSize { get; set; }
        public bool AIGenerated { get; set; }
        public bool AnomalyDetectionEnabled { get; set; }
        public string? AnomalyPrompt { get; set; }
        public long LastAnomalyCaptureTime { get; set; }
        public int MaxAnomalyDataPoints { get; set; }
        public int SaveAnomalyDataIntervalSec { get; set; }
        public bool RelatesToDigitalTwin { get; set; }
        /// <summary>
        /// Exporters whose WidgetId equals this widget's id; the same rows also appear in their
        /// deployment's DataExporters.
        /// </summary>
        public ICollection<DataExporter> DataExporters { get; set; } = new List<DataExporter>();
    }
}

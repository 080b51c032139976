/*
 * Builds the first SQLite schema through Entity Framework Core: Up creates seventeen tables with
 * their keys, foreign keys and indexes, and Down drops the same seventeen tables. The tables form
 * a tree rooted at Organizations. Organizations own Deployments, Deployments own most other
 * tables, and a few tables hang one level lower under AiAssistants, Connection, Module and
 * DataExporters. Up creates each referenced table before any table that points at it, and Down
 * drops tables in the reverse direction. Almost every foreign key cascades on delete, so removing
 * an organization row removes its whole subtree.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SqliteMigrations.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Accounts has no foreign keys, so it can be created first. The Sqlite:Autoincrement
            // annotation makes the integer key an AUTOINCREMENT rowid, so SQLite never reuses the
            // id of a deleted account.
            migrationBuilder.CreateTable(
                name: "Accounts",
                columns: table => new
                {
                    AccountId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AccountName = table.Column<string>(type: "TEXT", nullable: true),
                    DisplayName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only the key is declared here; the uniqueness of AccountName is added by an
                    // index after all the tables exist.
                    table.PrimaryKey("PK_Accounts", x => x.AccountId);
                });

            // Organizations is the root of the ownership tree: Deployments and
            // AccountOrganizations reference it, so it must exist before them. OrgName is the only
            // required text column, and both OrgName and ExternalId get unique indexes further
            // down.
            migrationBuilder.CreateTable(
                name: "Organizations",
                columns: table => new
                {
                    OrganizationId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ActivationStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    EsriKey = table.Column<string>(type: "TEXT", nullable: true),
                    ExternalId = table.Column<string>(type: "TEXT", nullable: true),
                    OpenAIKey = table.Column<string>(type: "TEXT", nullable: true),
                    OrgName = table.Column<string>(type: "TEXT", nullable: false),
                    OrgType = table.Column<int>(type: "INTEGER", nullable: false),
                    ResourceTier = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // OrganizationId is the target of two cascading foreign keys, from
                    // AccountOrganizations and from Deployments.
                    table.PrimaryKey("PK_Organizations", x => x.OrganizationId);
                });

            // Join table linking accounts to organizations, with invitation and role data for each
            // pair. It comes after both Accounts and Organizations because it references them.
            // InviteSent is a DateTime stored as TEXT, which is how the EF Core SQLite provider
            // stores dates. The maxLength of 100 on InvitationCode is model metadata; SQLite does
            // not enforce length on a TEXT column.
            migrationBuilder.CreateTable(
                name: "AccountOrganizations",
                columns: table => new
                {
                    AccountId = table.Column<int>(type: "INTEGER", nullable: false),
                    OrganizationId = table.Column<int>(type: "INTEGER", nullable: false),
                    InvitationCode = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    InvitationStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    InviteSent = table.Column<DateTime>(type: "TEXT", nullable: true),
                    MembershipRole = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the pair (AccountId, OrganizationId), so an account can have at
                    // most one membership row per organization. For example, (3, 5) can exist
                    // once, but a second (3, 5) row is rejected.
                    table.PrimaryKey("PK_AccountOrganizations", x => new { x.AccountId, x.OrganizationId });
                    // Deleting an account removes all of its membership rows.
                    table.ForeignKey(
                        name: "FK_AccountOrganizations_Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "AccountId",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an organization removes all of its membership rows, independently
                    // of the account side.
                    table.ForeignKey(
                        name: "FK_AccountOrganizations_Organizations_OrganizationId",
                        column: x => x.OrganizationId,
                        principalTable: "Organizations",
                        principalColumn: "OrganizationId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Deployments belong to one required organization and are the parent of most tables
            // created after this one. HealthCheck and Name are required; ExternalId, Description
            // and AldatorConnectionString may be null.
            migrationBuilder.CreateTable(
                name: "Deployments",
                columns: table => new
                {
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AldatorConnectionString = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    ExternalId = table.Column<string>(type: "TEXT", nullable: true),
                    HealthCheck = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    OrganizationId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // DeploymentId is referenced by nine tables created below, each through a
                    // cascading foreign key.
                    table.PrimaryKey("PK_Deployments", x => x.DeploymentId);
                    // Cascade means deleting an organization deletes its deployments, and that
                    // delete then cascades on into every table that references a deployment.
                    table.ForeignKey(
                        name: "FK_Deployments_Organizations_OrganizationId",
                        column: x => x.OrganizationId,
                        principalTable: "Organizations",
                        principalColumn: "OrganizationId",
                        onDelete: ReferentialAction.Cascade);
                });

            // One row of AI settings for a deployment. The bool columns are stored as INTEGER 0 or
            // 1, and the unique index on DeploymentId below allows at most one row per deployment.
            // AiNotifications references this table, so it must exist first.
            migrationBuilder.CreateTable(
                name: "AiAssistants",
                columns: table => new
                {
                    AiAssistantId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AiEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ConsentGiven = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    DetectionRefreshInterval = table.Column<int>(type: "INTEGER", nullable: false),
                    SaveAnomalyDataIntervalSec = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // AiAssistantId is the parent key for AiNotifications.
                    table.PrimaryKey("PK_AiAssistants", x => x.AiAssistantId);
                    // Deleting a deployment deletes its assistant, and through the next level of
                    // cascade, that assistant's notifications.
                    table.ForeignKey(
                        name: "FK_AiAssistants_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // API keys for a deployment. KeyValue is required and gets a unique index, so the same
            // key string cannot be stored twice, even for two different deployments.
            migrationBuilder.CreateTable(
                name: "ApiKeys",
                columns: table => new
                {
                    ApiKeyId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    KeyValue = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // The key is a surrogate id. Lookups by key string go through the unique
                    // KeyValue index instead.
                    table.PrimaryKey("PK_ApiKeys", x => x.ApiKeyId);
                    // A deployment may hold any number of keys, and they all go with it when it is
                    // deleted.
                    table.ForeignKey(
                        name: "FK_ApiKeys_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Named connections for a deployment. The composite unique index on DeploymentId and
            // ConnectionName below keeps names unique inside one deployment, but two deployments
            // may reuse a name. ConnectionParameter depends on this table.
            migrationBuilder.CreateTable(
                name: "Connection",
                columns: table => new
                {
                    ConnectionId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConnectionName = table.Column<string>(type: "TEXT", nullable: false),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // ConnectionId is the parent key for ConnectionParameter rows.
                    table.PrimaryKey("PK_Connection", x => x.ConnectionId);
                    // Cascade from deployment removes the connections, and through them their
                    // parameters.
                    table.ForeignKey(
                        name: "FK_Connection_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Stores binary content for a deployment in FileContent as a nullable BLOB, so a row
            // may carry only Metadata or Name. No other table references it.
            migrationBuilder.CreateTable(
                name: "DeploymentResources",
                columns: table => new
                {
                    DeploymentResourceId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    FileContent = table.Column<byte[]>(type: "BLOB", nullable: true),
                    Metadata = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // DeploymentResourceId comes from AUTOINCREMENT, so the later unique index on
                    // (DeploymentId, DeploymentResourceId) can never clash on its own.
                    table.PrimaryKey("PK_DeploymentResources", x => x.DeploymentResourceId);
                    // Resources are removed together with their deployment.
                    table.ForeignKey(
                        name: "FK_DeploymentResources_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Modules of a deployment. Name is required and unique per deployment through the
            // index on (DeploymentId, Name). ResourceFile hangs below this table, so it is created
            // first.
            migrationBuilder.CreateTable(
                name: "Module",
                columns: table => new
                {
                    ModuleId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    ModuleType = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    PersistenceProviderName = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    TargetRuntime = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // ModuleId is the parent key for ResourceFile.
                    table.PrimaryKey("PK_Module", x => x.ModuleId);
                    // Deleting a deployment deletes its modules, and then their resource files.
                    table.ForeignKey(
                        name: "FK_Module_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Query settings for a deployment. ModelName, PropertyNamesCollection and QueryName
            // are the required text columns. LastAnomalyCaptureTime is a 64-bit integer and is
            // stored as INTEGER like the 32-bit columns, since SQLite integers hold up to 8 bytes.
            migrationBuilder.CreateTable(
                name: "Query",
                columns: table => new
                {
                    QueryId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AIGenerated = table.Column<bool>(type: "INTEGER", nullable: false),
                    AnomalyDetectionEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AnomalyPrompt = table.Column<string>(type: "TEXT", nullable: true),
                    AnomalyPropertyNames = table.Column<string>(type: "TEXT", nullable: true),
                    Continuous = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    IconColor = table.Column<string>(type: "TEXT", nullable: true),
                    IconName = table.Column<string>(type: "TEXT", nullable: true),
                    IconShape = table.Column<string>(type: "TEXT", nullable: true),
                    IconUrl = table.Column<string>(type: "TEXT", nullable: true),
                    IsRunning = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastAnomalyCaptureTime = table.Column<long>(type: "INTEGER", nullable: false),
                    MaxAnomalyDataPoints = table.Column<int>(type: "INTEGER", nullable: false),
                    ModelName = table.Column<string>(type: "TEXT", nullable: false),
                    PropertyNamesCollection = table.Column<string>(type: "TEXT", nullable: false),
                    QueryName = table.Column<string>(type: "TEXT", nullable: false),
                    ResultsType = table.Column<string>(type: "TEXT", nullable: true),
                    RowLimit = table.Column<int>(type: "INTEGER", nullable: false),
                    SaveAnomalyDataIntervalSec = table.Column<int>(type: "INTEGER", nullable: false),
                    WhereClause = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Rows are identified by QueryId. The index on (DeploymentId, QueryName) keeps
                    // query names unique within one deployment.
                    table.PrimaryKey("PK_Query", x => x.QueryId);
                    // Queries go with their deployment on delete.
                    table.ForeignKey(
                        name: "FK_Query_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds refresh intervals for one deployment, all in required integer columns whose
            // names end in milliseconds. The unique index on DeploymentId below allows at most one
            // settings row per deployment.
            migrationBuilder.CreateTable(
                name: "UiSettings",
                columns: table => new
                {
                    UiSettingsId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DashboardRefreshIntervalInMilliseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    DefaultRefreshIntervalInMilliseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    QueryResultsMapRefreshIntervalInMilliseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    QueryResultsTableRefreshIntervalInMilliseconds = table.Column<int>(type: "INTEGER", nullable: false),
                    SimulationRefreshIntervalInMilliseconds = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // UiSettingsId is also part of a composite unique index with DeploymentId, in
                    // addition to the single-column one.
                    table.PrimaryKey("PK_UiSettings", x => x.UiSettingsId);
                    // Settings are deleted along with their deployment.
                    table.ForeignKey(
                        name: "FK_UiSettings_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Widgets of a deployment. The four layout columns DisplayIndex, DisplayRow,
            // DisplayWidth and RowSize are nullable integers, so a widget can exist without a
            // position. DataExporters may point at a widget, so Widget is created before it.
            migrationBuilder.CreateTable(
                name: "Widget",
                columns: table => new
                {
                    WidgetId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AIGenerated = table.Column<bool>(type: "INTEGER", nullable: false),
                    AggregateFunctionType = table.Column<int>(type: "INTEGER", nullable: false),
                    AnomalyDetectionEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AnomalyPrompt = table.Column<string>(type: "TEXT", nullable: true),
                    ChartType = table.Column<string>(type: "TEXT", nullable: true),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    DisplayIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    DisplayRow = table.Column<int>(type: "INTEGER", nullable: true),
                    DisplayWidth = table.Column<int>(type: "INTEGER", nullable: true),
                    GroupByField = table.Column<string>(type: "TEXT", nullable: true),
                    LastAnomalyCaptureTime = table.Column<long>(type: "INTEGER", nullable: false),
                    MaxAnomalyDataPoints = table.Column<int>(type: "INTEGER", nullable: false),
                    ModelName = table.Column<string>(type: "TEXT", nullable: false),
                    RowSize = table.Column<int>(type: "INTEGER", nullable: true),
                    SaveAnomalyDataIntervalSec = table.Column<int>(type: "INTEGER", nullable: false),
                    StateField = table.Column<string>(type: "TEXT", nullable: false),
                    WhereClause = table.Column<string>(type: "TEXT", nullable: true),
                    WidgetName = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // WidgetId is the target of the optional foreign key from DataExporters.
                    table.PrimaryKey("PK_Widget", x => x.WidgetId);
                    // Deleting a deployment deletes its widgets. Any DataExporters rows of that
                    // deployment are removed by their own cascade from Deployments.
                    table.ForeignKey(
                        name: "FK_Widget_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Notifications for an AI assistant, created after AiAssistants because each row
            // requires one. The text columns use NVARCHAR(4000). Under SQLite type affinity, any
            // type name containing CHAR gets TEXT affinity and the length is not enforced.
            // Timestamp and AnomalyStartTime are nullable 64-bit integers.
            migrationBuilder.CreateTable(
                name: "AiNotifications",
                columns: table => new
                {
                    AiNotificationId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AiAssistantId = table.Column<int>(type: "INTEGER", nullable: false),
                    AnomalyStartTime = table.Column<long>(type: "INTEGER", nullable: true),
                    GroupName = table.Column<string>(type: "NVARCHAR(4000)", nullable: true),
                    InstanceId = table.Column<string>(type: "NVARCHAR(4000)", nullable: true),
                    Message = table.Column<string>(type: "NVARCHAR(4000)", nullable: true),
                    ModuleName = table.Column<string>(type: "NVARCHAR(4000)", nullable: true),
                    Property = table.Column<string>(type: "NVARCHAR(4000)", nullable: true),
                    QueryName = table.Column<string>(type: "NVARCHAR(4000)", nullable: true),
                    Timestamp = table.Column<long>(type: "INTEGER", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    WidgetName = table.Column<string>(type: "NVARCHAR(4000)", nullable: true)
                },
                constraints: table =>
                {
                    // AiNotificationId also leads the composite index on (AiNotificationId,
                    // ModuleName, Timestamp) created below.
                    table.PrimaryKey("PK_AiNotifications", x => x.AiNotificationId);
                    // This is the deepest cascade chain: Organization to Deployment to AiAssistant
                    // to these notifications.
                    table.ForeignKey(
                        name: "FK_AiNotifications_AiAssistants_AiAssistantId",
                        column: x => x.AiAssistantId,
                        principalTable: "AiAssistants",
                        principalColumn: "AiAssistantId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Parameter name and argument pairs for a connection. A ParameterName may appear once
            // per connection because of the composite unique index below.
            migrationBuilder.CreateTable(
                name: "ConnectionParameter",
                columns: table => new
                {
                    ConnectionParameterId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Argument = table.Column<string>(type: "TEXT", nullable: true),
                    ConnectionId = table.Column<int>(type: "INTEGER", nullable: false),
                    ParameterName = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The surrogate key lets the pair (ConnectionId, ParameterName) stay
                    // changeable without touching the key.
                    table.PrimaryKey("PK_ConnectionParameter", x => x.ConnectionParameterId);
                    // Parameters are deleted with their connection, and so also when the owning
                    // deployment or organization is deleted.
                    table.ForeignKey(
                        name: "FK_ConnectionParameter_Connection_ConnectionId",
                        column: x => x.ConnectionId,
                        principalTable: "Connection",
                        principalColumn: "ConnectionId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Files attached to a module. Unlike DeploymentResources, the BLOB and Filename are
            // required here. Parameters uses NVARCHAR(4000), which SQLite treats as TEXT with no
            // length limit.
            migrationBuilder.CreateTable(
                name: "ResourceFile",
                columns: table => new
                {
                    ResourceFileId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FileContents = table.Column<byte[]>(type: "BLOB", nullable: false),
                    Filename = table.Column<string>(type: "TEXT", nullable: false),
                    ModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    Parameters = table.Column<string>(type: "NVARCHAR(4000)", nullable: true),
                    ResourceFileType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The unique index on (ModuleId, ResourceFileType) allows at most one file of
                    // each type per module. For example, module 7 can hold one type-1 row and one
                    // type-2 row, but a second type-1 row is rejected.
                    table.PrimaryKey("PK_ResourceFile", x => x.ResourceFileId);
                    // Files are deleted with their module.
                    table.ForeignKey(
                        name: "FK_ResourceFile_Module_ModuleId",
                        column: x => x.ModuleId,
                        principalTable: "Module",
                        principalColumn: "ModuleId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Exporters belong to a required deployment and may optionally refer to a widget
            // through the nullable WidgetId. Both Deployments and Widget must exist before this
            // table.
            migrationBuilder.CreateTable(
                name: "DataExporters",
                columns: table => new
                {
                    DataExporterId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DataExporterName = table.Column<string>(type: "TEXT", nullable: false),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    WidgetId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // DataExporterId is the parent key for DataExporterParameter.
                    table.PrimaryKey("PK_DataExporters", x => x.DataExporterId);
                    // Deleting a deployment deletes its exporters directly through this cascade.
                    table.ForeignKey(
                        name: "FK_DataExporters_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                    // No onDelete is given, so the action is NoAction. The database neither nulls
                    // nor deletes exporter rows when their widget goes, and while foreign keys are
                    // enforced, a widget that an exporter still references cannot be deleted on
                    // its own. A NULL WidgetId satisfies the constraint.
                    table.ForeignKey(
                        name: "FK_DataExporters_Widget_WidgetId",
                        column: x => x.WidgetId,
                        principalTable: "Widget",
                        principalColumn: "WidgetId");
                });

            // Parameter name and argument pairs for an exporter, mirroring ConnectionParameter. It
            // is created last because it depends on DataExporters.
            migrationBuilder.CreateTable(
                name: "DataExporterParameter",
                columns: table => new
                {
                    DataExporterParameterId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Argument = table.Column<string>(type: "TEXT", nullable: true),
                    DataExporterId = table.Column<int>(type: "INTEGER", nullable: false),
                    ParameterName = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The composite unique index below limits each ParameterName to one row per
                    // exporter.
                    table.PrimaryKey("PK_DataExporterParameter", x => x.DataExporterParameterId);
                    // Parameters follow their exporter on delete, whether the delete started at
                    // the exporter, the deployment or the organization.
                    table.ForeignKey(
                        name: "FK_DataExporterParameter_DataExporters_DataExporterId",
                        column: x => x.DataExporterId,
                        principalTable: "DataExporters",
                        principalColumn: "DataExporterId",
                        onDelete: ReferentialAction.Cascade);
                });

            // InvitationCode is nullable, and a SQLite unique index treats NULLs as distinct. So
            // any number of memberships may have no code, but two equal non-null codes are
            // rejected.
            migrationBuilder.CreateIndex(
                name: "IX_AccountOrganizations_InvitationCode",
                table: "AccountOrganizations",
                column: "InvitationCode",
                unique: true);

            // The primary key leads with AccountId, so it cannot serve lookups or cascade checks
            // by OrganizationId alone; this index covers that column.
            migrationBuilder.CreateIndex(
                name: "IX_AccountOrganizations_OrganizationId",
                table: "AccountOrganizations",
                column: "OrganizationId");

            // AccountName is nullable, so the same NULL rule applies: many accounts may lack a
            // name, but two accounts cannot share one.
            migrationBuilder.CreateIndex(
                name: "IX_Accounts_AccountName",
                table: "Accounts",
                column: "AccountName",
                unique: true);

            // At most one AiAssistants row may exist for a given deployment.
            migrationBuilder.CreateIndex(
                name: "IX_AiAssistants_DeploymentId",
                table: "AiAssistants",
                column: "DeploymentId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AiAssistants_DeploymentId_AiAssistantId",
                table: "AiAssistants",
                columns: new[] { "DeploymentId", "AiAssistantId" },
                unique: true);

            // Supports finding the notifications of an assistant and the cascade delete from
            // AiAssistants.
            migrationBuilder.CreateIndex(
                name: "IX_AiNotifications_AiAssistantId",
                table: "AiNotifications",
                column: "AiAssistantId");

            // Non-unique composite index over the notification key, ModuleName and Timestamp.
            migrationBuilder.CreateIndex(
                name: "IX_AiNotifications_AiNotificationId_ModuleName_Timestamp",
                table: "AiNotifications",
                columns: new[] { "AiNotificationId", "ModuleName", "Timestamp" });

            // The unique index on KeyValue does not start with DeploymentId, so the foreign key
            // column gets its own index here.
            migrationBuilder.CreateIndex(
                name: "IX_ApiKeys_DeploymentId",
                table: "ApiKeys",
                column: "DeploymentId");

            // Guarantees no two rows share a KeyValue across the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_ApiKeys_KeyValue",
                table: "ApiKeys",
                column: "KeyValue",
                unique: true);

            // Because it leads with DeploymentId, this index also serves lookups by deployment, so
            // Connection needs no separate DeploymentId index.
            migrationBuilder.CreateIndex(
                name: "IX_Connection_DeploymentId_ConnectionName",
                table: "Connection",
                columns: new[] { "DeploymentId", "ConnectionName" },
                unique: true);

            // It leads with ConnectionId, so it also covers the foreign key to Connection.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectionParameter_ConnectionId_ParameterName",
                table: "ConnectionParameter",
                columns: new[] { "ConnectionId", "ParameterName" },
                unique: true);

            // It leads with DataExporterId, so it also covers the foreign key to DataExporters.
            migrationBuilder.CreateIndex(
                name: "IX_DataExporterParameter_DataExporterId_ParameterName",
                table: "DataExporterParameter",
                columns: new[] { "DataExporterId", "ParameterName" },
                unique: true);

            // Exporter names are unique within a deployment, and this index also covers the
            // DeploymentId foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_DataExporters_DeploymentId_DataExporterName",
                table: "DataExporters",
                columns: new[] { "DeploymentId", "DataExporterName" },
                unique: true);

            // Covers the optional foreign key to Widget; rows with NULL WidgetId are indexed too.
            migrationBuilder.CreateIndex(
                name: "IX_DataExporters_WidgetId",
                table: "DataExporters",
                column: "WidgetId");

            // The composite starts with DeploymentId, so it covers the foreign key to Deployments.
            migrationBuilder.CreateIndex(
                name: "IX_DeploymentResources_DeploymentId_DeploymentResourceId",
                table: "DeploymentResources",
                columns: new[] { "DeploymentId", "DeploymentResourceId" },
                unique: true);

            // ExternalId is unique across every deployment, not just within one organization, and
            // nullable values may repeat as NULL.
            migrationBuilder.CreateIndex(
                name: "IX_Deployments_ExternalId",
                table: "Deployments",
                column: "ExternalId",
                unique: true);

            // Deployment names are unique within an organization. For example, two organizations
            // may each have a deployment called the same name, but one organization cannot have
            // two.
            migrationBuilder.CreateIndex(
                name: "IX_Deployments_OrganizationId_Name",
                table: "Deployments",
                columns: new[] { "OrganizationId", "Name" },
                unique: true);

            // Module names are unique within a deployment, and the index covers the DeploymentId
            // foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_Module_DeploymentId_Name",
                table: "Module",
                columns: new[] { "DeploymentId", "Name" },
                unique: true);

            // Same NULL-tolerant uniqueness as for Deployments.ExternalId, but for organizations.
            migrationBuilder.CreateIndex(
                name: "IX_Organizations_ExternalId",
                table: "Organizations",
                column: "ExternalId",
                unique: true);

            // OrgName is required, so every organization must have a distinct name.
            migrationBuilder.CreateIndex(
                name: "IX_Organizations_OrgName",
                table: "Organizations",
                column: "OrgName",
                unique: true);

            // Query names are unique per deployment, and the index covers the DeploymentId foreign
            // key.
            migrationBuilder.CreateIndex(
                name: "IX_Query_DeploymentId_QueryName",
                table: "Query",
                columns: new[] { "DeploymentId", "QueryName" },
                unique: true);

            // Enforces the one-file-per-type-per-module rule and covers the ModuleId foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_ResourceFile_ModuleId_ResourceFileType",
                table: "ResourceFile",
                columns: new[] { "ModuleId", "ResourceFileType" },
                unique: true);

            // Limits each deployment to one UiSettings row.
            migrationBuilder.CreateIndex(
                name: "IX_UiSettings_DeploymentId",
                table: "UiSettings",
                column: "DeploymentId",
                unique: true);

            // Composite unique index used alongside the single-column one above.
            migrationBuilder.CreateIndex(
                name: "IX_UiSettings_DeploymentId_UiSettingsId",
                table: "UiSettings",
                columns: new[] { "DeploymentId", "UiSettingsId" },
                unique: true);

            // Widget names are unique per deployment. This is the last index, and Up ends with the
            // full schema in place.
            migrationBuilder.CreateIndex(
                name: "IX_Widget_DeploymentId_WidgetName",
                table: "Widget",
                columns: new[] { "DeploymentId", "WidgetName" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes dependents before their parents. AccountOrganizations goes first
            // because it references both Accounts and Organizations. SQLite drops a table's
            // indexes together with the table, so no DropIndex calls are needed.
            migrationBuilder.DropTable(
                name: "AccountOrganizations");

            // Notifications are dropped before AiAssistants, which they reference.
            migrationBuilder.DropTable(
                name: "AiNotifications");

            // ApiKeys has no dependents and only references Deployments, which is dropped later.
            migrationBuilder.DropTable(
                name: "ApiKeys");

            // Dropped ahead of Connection, its parent.
            migrationBuilder.DropTable(
                name: "ConnectionParameter");

            // Dropped ahead of DataExporters, its parent.
            migrationBuilder.DropTable(
                name: "DataExporterParameter");

            // Leaf table under Deployments.
            migrationBuilder.DropTable(
                name: "DeploymentResources");

            // Leaf table under Deployments.
            migrationBuilder.DropTable(
                name: "Query");

            // Dropped ahead of Module, its parent.
            migrationBuilder.DropTable(
                name: "ResourceFile");

            // Leaf table under Deployments.
            migrationBuilder.DropTable(
                name: "UiSettings");

            // Accounts is safe to drop now because AccountOrganizations, its only dependent, is
            // already gone.
            migrationBuilder.DropTable(
                name: "Accounts");

            // AiNotifications is already dropped, so nothing references AiAssistants any more.
            migrationBuilder.DropTable(
                name: "AiAssistants");

            // ConnectionParameter is already dropped.
            migrationBuilder.DropTable(
                name: "Connection");

            // DataExporters is dropped before Widget because of its WidgetId foreign key, and
            // after DataExporterParameter.
            migrationBuilder.DropTable(
                name: "DataExporters");

            // ResourceFile is already dropped.
            migrationBuilder.DropTable(
                name: "Module");

            // Widget can go only after DataExporters, the table that references it.
            migrationBuilder.DropTable(
                name: "Widget");

            // Every table that references Deployments has been dropped by this point.
            migrationBuilder.DropTable(
                name: "Deployments");

            // Organizations is the root of the tree, so it is dropped last, after Deployments and
            // AccountOrganizations.
            migrationBuilder.DropTable(
                name: "Organizations");
        }
    }
}

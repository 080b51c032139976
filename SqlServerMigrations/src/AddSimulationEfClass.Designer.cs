#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Aldator.Modules.WebService.DataLayer.EfCode;

#pragma warning disable 219, 612, 618
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace SqlServerMigrations.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20260326002237_AddSimulationEfClass")]
    partial class AddSimulationEfClass
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.3")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Account", b =>
                {
                    b.Property<int>("AccountId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("AccountId"));

                    b.Property<string>("AccountName")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("AccountId");

                    b.HasIndex("AccountName")
                        .IsUnique()
                        .HasFilter("[AccountName] IS NOT NULL");

                    b.ToTable("Accounts", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AccountOrganization", b =>
                {
                    b.Property<int>("AccountId")
                        .HasColumnType("int");

                    b.Property<int>("OrganizationId")
                        .HasColumnType("int");

                    b.Property<string>("InvitationCode")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<int>("InvitationStatus")
                        .HasColumnType("int");

                    b.Property<DateTime?>("InviteSent")
                        .HasColumnType("datetime2");

                    b.Property<int>("MembershipRole")
                        .HasColumnType("int");

                    b.HasKey("AccountId", "OrganizationId");

                    b.HasIndex("InvitationCode")
                        .IsUnique()
                        .HasFilter("[InvitationCode] IS NOT NULL");

                    b.HasIndex("OrganizationId");

                    b.ToTable("AccountOrganizations", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AiAssistant", b =>
                {
                    b.Property<int>("AiAssistantId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("AiAssistantId"));

                    b.Property<bool>("AiEnabled")
                        .HasColumnType("bit");

                    b.Property<bool>("ConsentGiven")
                        .HasColumnType("bit");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<int>("DetectionRefreshInterval")
                        .HasColumnType("int");

                    b.Property<int>("SaveAnomalyDataIntervalSec")
                        .HasColumnType("int");

                    b.HasKey("AiAssistantId");

                    b.HasIndex("DeploymentId")
                        .IsUnique();

                    b.HasIndex("DeploymentId", "AiAssistantId")
                        .IsUnique();

                    b.ToTable("AiAssistants", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AiNotification", b =>
                {
                    b.Property<int>("AiNotificationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("AiNotificationId"));

                    b.Property<int>("AiAssistantId")
                        .HasColumnType("int");

                    b.Property<long?>("AnomalyStartTime")
                        .HasColumnType("bigint");

                    b.Property<string>("GroupName")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<string>("InstanceId")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<string>("Message")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<string>("ModuleName")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<string>("Property")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<string>("QueryName")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<long?>("Timestamp")
                        .HasColumnType("bigint");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.Property<string>("WidgetName")
                        .HasColumnType("NVARCHAR(4000)");

                    b.HasKey("AiNotificationId");

                    b.HasIndex("AiAssistantId");

                    b.HasIndex("AiNotificationId", "ModuleName", "Timestamp");

                    b.ToTable("AiNotifications", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ApiKey", b =>
                {
                    b.Property<int>("ApiKeyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("ApiKeyId"));

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("KeyValue")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.HasKey("ApiKeyId");

                    b.HasIndex("DeploymentId");

                    b.HasIndex("KeyValue")
                        .IsUnique();

                    b.ToTable("ApiKeys", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Connection", b =>
                {
                    b.Property<int>("ConnectionId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("ConnectionId"));

                    b.Property<string>("ConnectionName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ConnectionId");

                    b.HasIndex("DeploymentId", "ConnectionName")
                        .IsUnique();

                    b.ToTable("Connection", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ConnectionParameter", b =>
                {
                    b.Property<int>("ConnectionParameterId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("ConnectionParameterId"));

                    b.Property<string>("Argument")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ConnectionId")
                        .HasColumnType("int");

                    b.Property<string>("ParameterName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("ConnectionParameterId");

                    b.HasIndex("ConnectionId", "ParameterName")
                        .IsUnique();

                    b.ToTable("ConnectionParameter", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporter", b =>
                {
                    b.Property<int>("DataExporterId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("DataExporterId"));

                    b.Property<string>("DataExporterName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.Property<int?>("WidgetId")
                        .HasColumnType("int");

                    b.HasKey("DataExporterId");

                    b.HasIndex("WidgetId");

                    b.HasIndex("DeploymentId", "DataExporterName")
                        .IsUnique();

                    b.ToTable("DataExporters", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporterParameter", b =>
                {
                    b.Property<int>("DataExporterParameterId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("DataExporterParameterId"));

                    b.Property<string>("Argument")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("DataExporterId")
                        .HasColumnType("int");

                    b.Property<string>("ParameterName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("DataExporterParameterId");

                    b.HasIndex("DataExporterId", "ParameterName")
                        .IsUnique();

                    b.ToTable("DataExporterParameter", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", b =>
                {
                    b.Property<int>("DeploymentId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("DeploymentId"));

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("HealthCheck")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("OrganizationId")
                        .HasColumnType("int");

                    b.Property<string>("AldatorConnectionString")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("DeploymentId");

                    b.HasIndex("ExternalId")
                        .IsUnique()
                        .HasFilter("[ExternalId] IS NOT NULL");

                    b.HasIndex("OrganizationId", "Name")
                        .IsUnique();

                    b.ToTable("Deployments", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DeploymentResource", b =>
                {
                    b.Property<int>("DeploymentResourceId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("DeploymentResourceId"));

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<byte[]>("FileContent")
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("Metadata")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("DeploymentResourceId");

                    b.HasIndex("DeploymentId", "DeploymentResourceId")
                        .IsUnique();

                    b.ToTable("DeploymentResources", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.MessageRecording", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int?>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<int>("Duration")
                        .HasColumnType("int");

                    b.Property<DateTimeOffset?>("ExportTime")
                        .HasColumnType("datetimeoffset");

                    b.Property<int>("MaxRecordingSize")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PersistenceProviderData")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RecordingId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTimeOffset>("StartTime")
                        .HasColumnType("datetimeoffset");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<DateTimeOffset?>("StopTime")
                        .HasColumnType("datetimeoffset");

                    b.Property<int>("TimeUnit")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("DeploymentId");

                    b.ToTable("MessageRecording", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Module", b =>
                {
                    b.Property<int>("ModuleId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("ModuleId"));

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<string>("ModuleConfigurationAsJson")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ModuleType")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<int>("TargetRuntime")
                        .HasColumnType("int");

                    b.HasKey("ModuleId");

                    b.HasIndex("DeploymentId", "Name")
                        .IsUnique();

                    b.ToTable("Module", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Organization", b =>
                {
                    b.Property<int>("OrganizationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("OrganizationId"));

                    b.Property<int>("ActivationStatus")
                        .HasColumnType("int");

                    b.Property<string>("EsriKey")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ExternalId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("OpenAIKey")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OrgName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("OrgType")
                        .HasColumnType("int");

                    b.Property<int>("ResourceTier")
                        .HasColumnType("int");

                    b.HasKey("OrganizationId");

                    b.HasIndex("ExternalId")
                        .IsUnique()
                        .HasFilter("[ExternalId] IS NOT NULL");

                    b.HasIndex("OrgName")
                        .IsUnique();

                    b.ToTable("Organizations", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Query", b =>
                {
                    b.Property<int>("QueryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("QueryId"));

                    b.Property<bool>("AIGenerated")
                        .HasColumnType("bit");

                    b.Property<bool>("AnomalyDetectionEnabled")
                        .HasColumnType("bit");

                    b.Property<string>("AnomalyPrompt")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AnomalyPropertyNames")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Continuous")
                        .HasColumnType("bit");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<string>("IconColor")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("IconName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("IconShape")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("IconUrl")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsRunning")
                        .HasColumnType("bit");

                    b.Property<long>("LastAnomalyCaptureTime")
                        .HasColumnType("bigint");

                    b.Property<int>("MaxAnomalyDataPoints")
                        .HasColumnType("int");

                    b.Property<string>("ModelName")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PropertyNamesCollection")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("QueryName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("RelatesToDigitalTwin")
                        .HasColumnType("bit");

                    b.Property<string>("ResultsType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("RowLimit")
                        .HasColumnType("int");

                    b.Property<int>("SaveAnomalyDataIntervalSec")
                        .HasColumnType("int");

                    b.Property<string>("WhereClause")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("QueryId");

                    b.HasIndex("DeploymentId", "QueryName")
                        .IsUnique();

                    b.ToTable("Query", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ResourceFile", b =>
                {
                    b.Property<int>("ResourceFileId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("ResourceFileId"));

                    b.Property<byte[]>("FileContents")
                        .IsRequired()
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("Filename")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ModuleId")
                        .HasColumnType("int");

                    b.Property<string>("Parameters")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<int>("ResourceFileType")
                        .HasColumnType("int");

                    b.HasKey("ResourceFileId");

                    b.HasIndex("ModuleId", "ResourceFileType")
                        .IsUnique();

                    b.ToTable("ResourceFile", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Simulation", b =>
                {
                    b.Property<int>("SimulationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("SimulationId"));

                    b.Property<int>("CheckpointInterval")
                        .HasColumnType("int");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<DateTimeOffset>("EndTime")
                        .HasColumnType("datetimeoffset");

                    b.Property<string>("RecordingId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SimulationType")
                        .HasColumnType("int");

                    b.Property<DateTimeOffset>("StartTime")
                        .HasColumnType("datetimeoffset");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<int>("StopReason")
                        .HasColumnType("int");

                    b.Property<DateTimeOffset>("StopTime")
                        .HasColumnType("datetimeoffset");

                    b.Property<double>("TargetSpeedup")
                        .HasColumnType("float");

                    b.Property<int>("TimeInterval")
                        .HasColumnType("int");

                    b.Property<int>("TimeUnit")
                        .HasColumnType("int");

                    b.HasKey("SimulationId");

                    b.HasIndex("DeploymentId");

                    b.ToTable("Simulation", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.UiSettings", b =>
                {
                    b.Property<int>("UiSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UiSettingsId"));

                    b.Property<int>("DashboardRefreshIntervalInMilliseconds")
                        .HasColumnType("int");

                    b.Property<int>("DefaultRefreshIntervalInMilliseconds")
                        .HasColumnType("int");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<int>("QueryResultsMapRefreshIntervalInMilliseconds")
                        .HasColumnType("int");

                    b.Property<int>("QueryResultsTableRefreshIntervalInMilliseconds")
                        .HasColumnType("int");

                    b.Property<int>("SimulationRefreshIntervalInMilliseconds")
                        .HasColumnType("int");

                    b.HasKey("UiSettingsId");

                    b.HasIndex("DeploymentId")
                        .IsUnique();

                    b.HasIndex("DeploymentId", "UiSettingsId")
                        .IsUnique();

                    b.ToTable("UiSettings", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Widget", b =>
                {
                    b.Property<int>("WidgetId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("WidgetId"));

                    b.Property<bool>("AIGenerated")
                        .HasColumnType("bit");

                    b.Property<int>("AggregateFunctionType")
                        .HasColumnType("int");

                    b.Property<bool>("AnomalyDetectionEnabled")
                        .HasColumnType("bit");

                    b.Property<string>("AnomalyPrompt")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ChartType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("int");

                    b.Property<int?>("DisplayIndex")
                        .HasColumnType("int");

                    b.Property<int?>("DisplayRow")
                        .HasColumnType("int");

                    b.Property<int?>("DisplayWidth")
                        .HasColumnType("int");

                    b.Property<string>("GroupByField")
                        .HasColumnType("nvarchar(max)");

                    b.Property<long>("LastAnomalyCaptureTime")
                        .HasColumnType("bigint");

                    b.Property<int>("MaxAnomalyDataPoints")
                        .HasColumnType("int");

                    b.Property<string>("ModelName")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("RelatesToDigitalTwin")
                        .HasColumnType("bit");

                    b.Property<int?>("RowSize")
                        .HasColumnType("int");

                    b.Property<int>("SaveAnomalyDataIntervalSec")
                        .HasColumnType("int");

                    b.Property<string>("StateField")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("WhereClause")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("WidgetName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("WidgetId");

                    b.HasIndex("DeploymentId", "WidgetName")
                        .IsUnique();

                    b.ToTable("Widget", (string)null);
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AccountOrganization", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Account", "Account")
                        .WithMany("AccountOrganizations")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Organization", "Organization")
                        .WithMany("OrganizationAccounts")
                        .HasForeignKey("OrganizationId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Account");

                    b.Navigation("Organization");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AiAssistant", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithOne("AiAssistant")
                        .HasForeignKey("Aldator.Modules.WebService.DataLayer.EfClasses.AiAssistant", "DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AiNotification", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.AiAssistant", null)
                        .WithMany("AiNotifications")
                        .HasForeignKey("AiAssistantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ApiKey", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", "Deployment")
                        .WithMany("ApiKeys")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Deployment");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Connection", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithMany("Connections")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ConnectionParameter", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Connection", null)
                        .WithMany("ConnectionParameters")
                        .HasForeignKey("ConnectionId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporter", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithMany("DataExporters")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Widget", null)
                        .WithMany("DataExporters")
                        .HasForeignKey("WidgetId");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporterParameter", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporter", null)
                        .WithMany("DataExporterParameters")
                        .HasForeignKey("DataExporterId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Organization", null)
                        .WithMany("Deployments")
                        .HasForeignKey("OrganizationId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DeploymentResource", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithMany("DeploymentResources")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.MessageRecording", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithMany("MessageRecordings")
                        .HasForeignKey("DeploymentId");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Module", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithMany("Modules")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Query", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithMany("Queries")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ResourceFile", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Module", null)
                        .WithMany("ResourceFiles")
                        .HasForeignKey("ModuleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Simulation", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", "Deployment")
                        .WithMany("Simulations")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Deployment");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.UiSettings", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithOne("UiSettings")
                        .HasForeignKey("Aldator.Modules.WebService.DataLayer.EfClasses.UiSettings", "DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Widget", b =>
                {
                    b.HasOne("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", null)
                        .WithMany("Widgets")
                        .HasForeignKey("DeploymentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Account", b =>
                {
                    b.Navigation("AccountOrganizations");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AiAssistant", b =>
                {
                    b.Navigation("AiNotifications");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Connection", b =>
                {
                    b.Navigation("ConnectionParameters");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporter", b =>
                {
                    b.Navigation("DataExporterParameters");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", b =>
                {
                    b.Navigation("AiAssistant");

                    b.Navigation("ApiKeys");

                    b.Navigation("Connections");

                    b.Navigation("DataExporters");

                    b.Navigation("DeploymentResources");

                    b.Navigation("MessageRecordings");

                    b.Navigation("Modules");

                    b.Navigation("Queries");

                    b.Navigation("Simulations");

                    b.Navigation("UiSettings");

                    b.Navigation("Widgets");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Module", b =>
                {
                    b.Navigation("ResourceFiles");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Organization", b =>
                {
                    b.Navigation("Deployments");

                    b.Navigation("OrganizationAccounts");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Widget", b =>
                {
                    b.Navigation("DataExporters");
                });
#pragma warning restore 612, 618
        }
    }
}

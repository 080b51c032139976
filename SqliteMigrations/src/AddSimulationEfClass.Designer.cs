using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Aldator.Modules.WebService.DataLayer.EfCode;

#nullable disable

namespace SqliteMigrations.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20260326002035_AddSimulationEfClass")]
    partial class AddSimulationEfClass
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "10.0.3");

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Account", b =>
                {
                    b.Property<int>("AccountId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("AccountName")
                        .HasColumnType("TEXT");

                    b.Property<string>("DisplayName")
                        .HasColumnType("TEXT");

                    b.HasKey("AccountId");

                    b.HasIndex("AccountName")
                        .IsUnique();

                    b.ToTable("Accounts");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AccountOrganization", b =>
                {
                    b.Property<int>("AccountId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OrganizationId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InvitationCode")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("InvitationStatus")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("InviteSent")
                        .HasColumnType("TEXT");

                    b.Property<int>("MembershipRole")
                        .HasColumnType("INTEGER");

                    b.HasKey("AccountId", "OrganizationId");

                    b.HasIndex("InvitationCode")
                        .IsUnique();

                    b.HasIndex("OrganizationId");

                    b.ToTable("AccountOrganizations");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AiAssistant", b =>
                {
                    b.Property<int>("AiAssistantId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AiEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ConsentGiven")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DetectionRefreshInterval")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SaveAnomalyDataIntervalSec")
                        .HasColumnType("INTEGER");

                    b.HasKey("AiAssistantId");

                    b.HasIndex("DeploymentId")
                        .IsUnique();

                    b.HasIndex("DeploymentId", "AiAssistantId")
                        .IsUnique();

                    b.ToTable("AiAssistants");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.AiNotification", b =>
                {
                    b.Property<int>("AiNotificationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AiAssistantId")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AnomalyStartTime")
                        .HasColumnType("INTEGER");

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
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WidgetName")
                        .HasColumnType("NVARCHAR(4000)");

                    b.HasKey("AiNotificationId");

                    b.HasIndex("AiAssistantId");

                    b.HasIndex("AiNotificationId", "ModuleName", "Timestamp");

                    b.ToTable("AiNotifications");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ApiKey", b =>
                {
                    b.Property<int>("ApiKeyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT");

                    b.Property<string>("KeyValue")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("ApiKeyId");

                    b.HasIndex("DeploymentId");

                    b.HasIndex("KeyValue")
                        .IsUnique();

                    b.ToTable("ApiKeys");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Connection", b =>
                {
                    b.Property<int>("ConnectionId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ConnectionName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Status")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Type")
                        .HasColumnType("TEXT");

                    b.HasKey("ConnectionId");

                    b.HasIndex("DeploymentId", "ConnectionName")
                        .IsUnique();

                    b.ToTable("Connection");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ConnectionParameter", b =>
                {
                    b.Property<int>("ConnectionParameterId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Argument")
                        .HasColumnType("TEXT");

                    b.Property<int>("ConnectionId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ParameterName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("ConnectionParameterId");

                    b.HasIndex("ConnectionId", "ParameterName")
                        .IsUnique();

                    b.ToTable("ConnectionParameter");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporter", b =>
                {
                    b.Property<int>("DataExporterId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("DataExporterName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Status")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("WidgetId")
                        .HasColumnType("INTEGER");

                    b.HasKey("DataExporterId");

                    b.HasIndex("WidgetId");

                    b.HasIndex("DeploymentId", "DataExporterName")
                        .IsUnique();

                    b.ToTable("DataExporters");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DataExporterParameter", b =>
                {
                    b.Property<int>("DataExporterParameterId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Argument")
                        .HasColumnType("TEXT");

                    b.Property<int>("DataExporterId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ParameterName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("DataExporterParameterId");

                    b.HasIndex("DataExporterId", "ParameterName")
                        .IsUnique();

                    b.ToTable("DataExporterParameter");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Deployment", b =>
                {
                    b.Property<int>("DeploymentId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT");

                    b.Property<int>("HealthCheck")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("OrganizationId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AldatorConnectionString")
                        .HasColumnType("TEXT");

                    b.HasKey("DeploymentId");

                    b.HasIndex("ExternalId")
                        .IsUnique();

                    b.HasIndex("OrganizationId", "Name")
                        .IsUnique();

                    b.ToTable("Deployments");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.DeploymentResource", b =>
                {
                    b.Property<int>("DeploymentResourceId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<byte[]>("FileContent")
                        .HasColumnType("BLOB");

                    b.Property<string>("Metadata")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("DeploymentResourceId");

                    b.HasIndex("DeploymentId", "DeploymentResourceId")
                        .IsUnique();

                    b.ToTable("DeploymentResources");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.MessageRecording", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int?>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Duration")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("ExportTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("MaxRecordingSize")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("PersistenceProviderData")
                        .HasColumnType("TEXT");

                    b.Property<string>("RecordingId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("StartTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("Status")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("StopTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("TimeUnit")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("DeploymentId");

                    b.ToTable("MessageRecording");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Module", b =>
                {
                    b.Property<int>("ModuleId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ModuleConfigurationAsJson")
                        .HasColumnType("TEXT");

                    b.Property<int>("ModuleType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Status")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TargetRuntime")
                        .HasColumnType("INTEGER");

                    b.HasKey("ModuleId");

                    b.HasIndex("DeploymentId", "Name")
                        .IsUnique();

                    b.ToTable("Module");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Organization", b =>
                {
                    b.Property<int>("OrganizationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ActivationStatus")
                        .HasColumnType("INTEGER");

                    b.Property<string>("EsriKey")
                        .HasColumnType("TEXT");

                    b.Property<string>("ExternalId")
                        .HasColumnType("TEXT");

                    b.Property<string>("OpenAIKey")
                        .HasColumnType("TEXT");

                    b.Property<string>("OrgName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("OrgType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ResourceTier")
                        .HasColumnType("INTEGER");

                    b.HasKey("OrganizationId");

                    b.HasIndex("ExternalId")
                        .IsUnique();

                    b.HasIndex("OrgName")
                        .IsUnique();

                    b.ToTable("Organizations");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Query", b =>
                {
                    b.Property<int>("QueryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AIGenerated")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AnomalyDetectionEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AnomalyPrompt")
                        .HasColumnType("TEXT");

                    b.Property<string>("AnomalyPropertyNames")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Continuous")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IconColor")
                        .HasColumnType("TEXT");

                    b.Property<string>("IconName")
                        .HasColumnType("TEXT");

                    b.Property<string>("IconShape")
                        .HasColumnType("TEXT");

                    b.Property<string>("IconUrl")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsRunning")
                        .HasColumnType("INTEGER");

                    b.Property<long>("LastAnomalyCaptureTime")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MaxAnomalyDataPoints")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ModelName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PropertyNamesCollection")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("QueryName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("RelatesToDigitalTwin")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ResultsType")
                        .HasColumnType("TEXT");

                    b.Property<int>("RowLimit")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SaveAnomalyDataIntervalSec")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WhereClause")
                        .HasColumnType("TEXT");

                    b.HasKey("QueryId");

                    b.HasIndex("DeploymentId", "QueryName")
                        .IsUnique();

                    b.ToTable("Query");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.ResourceFile", b =>
                {
                    b.Property<int>("ResourceFileId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<byte[]>("FileContents")
                        .IsRequired()
                        .HasColumnType("BLOB");

                    b.Property<string>("Filename")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("ModuleId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Parameters")
                        .HasColumnType("NVARCHAR(4000)");

                    b.Property<int>("ResourceFileType")
                        .HasColumnType("INTEGER");

                    b.HasKey("ResourceFileId");

                    b.HasIndex("ModuleId", "ResourceFileType")
                        .IsUnique();

                    b.ToTable("ResourceFile");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Simulation", b =>
                {
                    b.Property<int>("SimulationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CheckpointInterval")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("EndTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("RecordingId")
                        .HasColumnType("TEXT");

                    b.Property<int>("SimulationType")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("StartTime")
                        .HasColumnType("TEXT");

                    b.Property<int>("Status")
                        .HasColumnType("INTEGER");

                    b.Property<int>("StopReason")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("StopTime")
                        .HasColumnType("TEXT");

                    b.Property<double>("TargetSpeedup")
                        .HasColumnType("REAL");

                    b.Property<int>("TimeInterval")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TimeUnit")
                        .HasColumnType("INTEGER");

                    b.HasKey("SimulationId");

                    b.HasIndex("DeploymentId");

                    b.ToTable("Simulation");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.UiSettings", b =>
                {
                    b.Property<int>("UiSettingsId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DashboardRefreshIntervalInMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DefaultRefreshIntervalInMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("QueryResultsMapRefreshIntervalInMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("QueryResultsTableRefreshIntervalInMilliseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SimulationRefreshIntervalInMilliseconds")
                        .HasColumnType("INTEGER");

                    b.HasKey("UiSettingsId");

                    b.HasIndex("DeploymentId")
                        .IsUnique();

                    b.HasIndex("DeploymentId", "UiSettingsId")
                        .IsUnique();

                    b.ToTable("UiSettings");
                });

            modelBuilder.Entity("Aldator.Modules.WebService.DataLayer.EfClasses.Widget", b =>
                {
                    b.Property<int>("WidgetId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AIGenerated")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AggregateFunctionType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AnomalyDetectionEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AnomalyPrompt")
                        .HasColumnType("TEXT");

                    b.Property<string>("ChartType")
                        .HasColumnType("TEXT");

                    b.Property<int>("DeploymentId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("DisplayIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("DisplayRow")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("DisplayWidth")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GroupByField")
                        .HasColumnType("TEXT");

                    b.Property<long>("LastAnomalyCaptureTime")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MaxAnomalyDataPoints")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ModelName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("RelatesToDigitalTwin")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("RowSize")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SaveAnomalyDataIntervalSec")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StateField")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("WhereClause")
                        .HasColumnType("TEXT");

                    b.Property<string>("WidgetName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("WidgetId");

                    b.HasIndex("DeploymentId", "WidgetName")
                        .IsUnique();

                    b.ToTable("Widget");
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

/*
 * Maps the entity classes to the web service's tables with EF Core. Relationships are declared
 * here only where a navigation needs it, and the rest follow EF Core's naming conventions on the
 * id properties. Most of the configuration is unique indexes that make a name unique within its
 * parent, such as a query name within a deployment, so a duplicate fails when SaveChanges runs
 * rather than in C#. ConnectionParameter, DataExporterParameter and ResourceFile have no DbSet and
 * are reached through their parents' collections.
 */
using Aldator.Modules.WebService.DataLayer.EfClasses;
using Microsoft.EntityFrameworkCore;

namespace Aldator.Modules.WebService.DataLayer.EfCode
{
    /// <summary>
    /// The web service's database: accounts, organizations, deployments and what each deployment holds.
    /// The model matches the snapshots of the SqlServerMigrations and SqliteMigrations assemblies.
    /// </summary>
    public class DataContext : DbContext
    {
        /// <summary>
        /// The provider is chosen by whoever builds the options; nothing here is tied to one
        /// database except the NVARCHAR column types.
        /// </summary>
        public DataContext(DbContextOptions<DataContext> options) : base(options) { }

        public DbSet<Account> Accounts => Set<Account>();
        public DbSet<AccountOrganization> AccountOrganizations => Set<AccountOrganization>();
        public DbSet<AiAssistant> AiAssistants => Set<AiAssistant>();
        public DbSet<AiNotification> AiNotifications => Set<AiNotification>();
        public DbSet<ApiKey> ApiKeys => Set<ApiKey>();
        public DbSet<DataExporter> DataExporters => Set<DataExporter>();
        public DbSet<Deployment> Deployments => Set<Deployment>();
        public DbSet<DeploymentResource> DeploymentResources => Set<DeploymentResource>();
        public DbSet<Organization> Organizations => Set<Organization>();
        public DbSet<UiSettings> UiSettings => Set<UiSettings>();
        public DbSet<Connection> Connections => Set<Connection>();
        public DbSet<MessageRecording> MessageRecordings => Set<MessageRecording>();
        public DbSet<Module> Modules => Set<Module>();
        public DbSet<Query> Queries => Set<Query>();
        public DbSet<Simulation> Simulations => Set<Simulation>();
        public DbSet<Widget> Widgets => Set<Widget>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Account>(b => {
                // Table names here are the existing ones; changing a ToTable value makes the next
                // migration rename that table.
                b.ToTable("Accounts");
                // AccountName is nullable; SQLite treats nulls as distinct in a unique index and
                // the SQL Server provider filters nulls out by default, so many accounts may lack
                // a name while named ones stay unique.
                b.HasIndex(a => a.AccountName).IsUnique();
            });
            modelBuilder.Entity<AccountOrganization>(b => {
                b.ToTable("AccountOrganizations");
                // Composite key: an account is linked to an organization at most once, so a second
                // invitation for the same pair has to update this row rather than add one.
                b.HasKey(ao => new { ao.AccountId, ao.OrganizationId });
                // Capped at 100 characters and unique across all organizations, so one code
                // resolves to one membership row.
                b.Property(ao => ao.InvitationCode).HasMaxLength(100);
                b.HasIndex(ao => ao.InvitationCode).IsUnique();
                b.HasOne(ao => ao.Account).WithMany(a => a.AccountOrganizations).HasForeignKey(ao => ao.AccountId);
                b.HasOne(ao => ao.Organization).WithMany(o => o.OrganizationAccounts).HasForeignKey(ao => ao.OrganizationId);
            });
            modelBuilder.Entity<Organization>(b => {
                b.ToTable("Organizations");
                b.HasIndex(o => o.OrgName).IsUnique();
                b.HasIndex(o => o.ExternalId).IsUnique();
            });
            modelBuilder.Entity<Deployment>(b => {
                b.ToTable("Deployments");
                b.HasIndex(d => d.ExternalId).IsUnique();
                b.HasIndex(d => new { d.OrganizationId, d.Name }).IsUnique();
                // Deployment has no navigation back to Organization, so the generic
                // HasOne<Organization>() is what ties OrganizationId to Organization.Deployments.
                b.HasOne<Organization>().WithMany(o => o.Deployments).HasForeignKey(d => d.OrganizationId);
                // One-to-one with AiAssistant as the dependent; its non-nullable DeploymentId
                // makes the link required, so EF cascades a deployment's deletion to its
                // assistant, and likewise to its settings row below.
                b.HasOne(d => d.AiAssistant).WithOne().HasForeignKey<AiAssistant>(a => a.DeploymentId);
                b.HasOne(d => d.UiSettings).WithOne().HasForeignKey<UiSettings>(u => u.DeploymentId);
            });
            modelBuilder.Entity<AiAssistant>(b => {
                b.ToTable("AiAssistants");
                b.HasIndex(a => new { a.DeploymentId, a.AiAssistantId }).IsUnique();
            });
            modelBuilder.Entity<AiNotification>(b => {
                b.ToTable("AiNotifications");
                // The names must match AiNotification's properties exactly; a misspelled one would
                // create a separate shadow column instead of setting the type of the existing one.
                foreach (var name in new[] { "GroupName", "InstanceId", "Message", "ModuleName", "Property", "QueryName", "WidgetName" }) {
                    b.Property<string?>(name).HasColumnType("NVARCHAR(4000)");
                }
                b.HasIndex(n => new { n.AiNotificationId, n.ModuleName, n.Timestamp });
            });
            modelBuilder.Entity<ApiKey>(b => {
                b.ToTable("ApiKeys");
                b.Property(k => k.KeyValue).HasMaxLength(100);
                b.HasIndex(k => k.KeyValue).IsUnique();
                b.HasOne(k => k.Deployment).WithMany(d => d.ApiKeys).HasForeignKey(k => k.DeploymentId);
            });
            modelBuilder.Entity<Connection>(b => {
                b.ToTable("Connection");
                b.HasIndex(c => new { c.DeploymentId, c.ConnectionName }).IsUnique();
            });
            modelBuilder.Entity<ConnectionParameter>(b => {
                b.ToTable("ConnectionParameter");
                b.HasIndex(p => new { p.ConnectionId, p.ParameterName }).IsUnique();
            });
            modelBuilder.Entity<DataExporter>(b => {
                b.ToTable("DataExporters");
                b.HasIndex(e => new { e.DeploymentId, e.DataExporterName }).IsUnique();
            });
            modelBuilder.Entity<DataExporterParameter>(b => {
                b.ToTable("DataExporterParameter");
                b.HasIndex(p => new { p.DataExporterId, p.ParameterName }).IsUnique();
            });
            modelBuilder.Entity<DeploymentResource>(b => {
                b.ToTable("DeploymentResources");
                b.HasIndex(r => new { r.DeploymentId, r.DeploymentResourceId }).IsUnique();
            });
            // Only the table name is set; the optional link through the nullable DeploymentId
            // comes from convention.
            modelBuilder.Entity<MessageRecording>(b => b.ToTable("MessageRecording"));
            modelBuilder.Entity<Module>(b => {
                b.ToTable("Module");
                b.HasIndex(m => new { m.DeploymentId, m.Name }).IsUnique();
            });
            modelBuilder.Entity<Query>(b => {
                b.ToTable("Query");
                b.HasIndex(q => new { q.DeploymentId, q.QueryName }).IsUnique();
            });
            modelBuilder.Entity<ResourceFile>(b => {
                b.ToTable("ResourceFile");
                b.Property(f => f.Parameters).HasColumnType("NVARCHAR(4000)");
                // One file per module and file type: saving a second Twin file for the same
                // ModuleId violates this index.
                b.HasIndex(f => new { f.ModuleId, f.ResourceFileType }).IsUnique();
            });
            modelBuilder.Entity<Simulation>(b => {
                b.ToTable("Simulation");
                b.HasOne(s => s.Deployment).WithMany(d => d.Simulations).HasForeignKey(s => s.DeploymentId);
            });
            modelBuilder.Entity<UiSettings>(b => {
                b.ToTable("UiSettings");
                b.HasIndex(u => new { u.DeploymentId, u.UiSettingsId }).IsUnique();
            });
            modelBuilder.Entity<Widget>(b => {
                b.ToTable("Widget");
                b.HasIndex(w => new { w.DeploymentId, w.WidgetName }).IsUnique();
            });
        }
    }
}

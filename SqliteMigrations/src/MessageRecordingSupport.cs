/*
 * Adds the MessageRecording table to the SQLite schema and removes it on rollback. Up creates the
 * table, links each row optionally to a deployment, and indexes that link; Down drops the table.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Aldator.Modules.WebService.DataLayer.EfCode;

#nullable disable

namespace SqliteMigrations.Migrations
{
    public partial class MessageRecordingSupport : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The start, stop and export times are DateTimeOffset values stored as TEXT and are
            // all non-null. RecordingId is the only required string column.
            migrationBuilder.CreateTable(
                name: "MessageRecording",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RecordingId = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    StartTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    TimeUnit = table.Column<int>(type: "INTEGER", nullable: false),
                    Duration = table.Column<int>(type: "INTEGER", nullable: false),
                    StopTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    MaxRecordingSize = table.Column<int>(type: "INTEGER", nullable: false),
                    ExportTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    PersistenceProviderData = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageRecording", x => x.Id);
                    // DeploymentId is nullable, so a recording can exist without a deployment.
                    // Unlike the model's other deployment-owned tables, no cascade is declared
                    // here, so deleting a deployment does not remove its recordings in the
                    // database.
                    table.ForeignKey(
                        name: "FK_MessageRecording_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId");
                });

            // Matches the HasIndex on DeploymentId in the target model and serves lookups of
            // recordings by deployment.
            migrationBuilder.CreateIndex(
                name: "IX_MessageRecording_DeploymentId",
                table: "MessageRecording",
                column: "DeploymentId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table in SQLite also removes its index and foreign key, so no separate
            // DropIndex call is needed.
            migrationBuilder.DropTable(
                name: "MessageRecording");
        }
    }
}

/*
 * Creates, and on rollback removes, a SQL Server table that stores message recordings, each
 * optionally linked to a deployment. Up builds the table with its identity key and foreign key,
 * then indexes the foreign key column; Down drops the whole table.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SqlServerMigrations.Migrations
{
    /// <inheritdoc />
    public partial class MessageRecordingSupport : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column seeded at 1 and stepping by 1. RecordingId is required, but
            // as nvarchar(max) it cannot serve as an index key column.
            migrationBuilder.CreateTable(
                name: "MessageRecording",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    RecordingId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StartTime = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    Duration = table.Column<int>(type: "int", nullable: false),
                    TimeUnit = table.Column<int>(type: "int", nullable: false),
                    StopTime = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    MaxRecordingSize = table.Column<int>(type: "int", nullable: false),
                    ExportTime = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    PersistenceProviderData = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    DeploymentId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageRecording", x => x.Id);
                    // DeploymentId is nullable, so a recording may exist without a deployment. No
                    // delete action is given, so a referenced deployment cannot be deleted. The
                    // Deployments table must already exist when this runs.
                    table.ForeignKey(
                        name: "FK_MessageRecording_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId");
                });

            // Indexes the foreign key column for lookups by deployment and for the key checks made
            // when deployments are deleted.
            migrationBuilder.CreateIndex(
                name: "IX_MessageRecording_DeploymentId",
                table: "MessageRecording",
                column: "DeploymentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its key, foreign key and index, so no separate drops
            // are needed. All recorded rows are lost.
            migrationBuilder.DropTable(
                name: "MessageRecording");
        }
    }
}

/*
 * Adds the Simulation table to the SQL Server schema and removes it on rollback. Up creates the
 * table with an identity key and a required link to Deployments, then indexes that link; Down
 * drops the table along with its key, foreign key and index. The partial class's model snapshot
 * lists the same columns and relationship.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace SqlServerMigrations.Migrations
{
    /// <inheritdoc />
    public partial class AddSimulationEfClass : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column except RecordingId is non-nullable, so inserts must give StopTime and
            // EndTime values even before a run ends; the identity seed "1, 1" starts SimulationId
            // at 1 and steps by 1.
            migrationBuilder.CreateTable(
                name: "Simulation",
                columns: table => new
                {
                    SimulationId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DeploymentId = table.Column<int>(type: "int", nullable: false),
                    TargetSpeedup = table.Column<double>(type: "float", nullable: false),
                    SimulationType = table.Column<int>(type: "int", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    StopReason = table.Column<int>(type: "int", nullable: false),
                    StartTime = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    StopTime = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    EndTime = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    TimeInterval = table.Column<int>(type: "int", nullable: false),
                    TimeUnit = table.Column<int>(type: "int", nullable: false),
                    RecordingId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CheckpointInterval = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Simulation", x => x.SimulationId);
                    // Cascade makes deleting a deployment row also delete its simulations.
                    table.ForeignKey(
                        name: "FK_Simulation_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index is not unique, so one deployment can own many simulations.
            migrationBuilder.CreateIndex(
                name: "IX_Simulation_DeploymentId",
                table: "Simulation",
                column: "DeploymentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every stored simulation row.
            migrationBuilder.DropTable(
                name: "Simulation");
        }
    }
}

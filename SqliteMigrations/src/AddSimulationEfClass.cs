/*
 * Creates the Simulation table, in which each row belongs to one deployment, and drops it again on
 * rollback. Up builds the table, its cascading link to Deployments and an index on DeploymentId;
 * Down removes all of it with a single drop.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SqliteMigrations.Migrations
{
    /// <inheritdoc />
    public partial class AddSimulationEfClass : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // StartTime, StopTime and EndTime are non-nullable, so every row stores a value for
            // each of them; RecordingId is the only column that may be null.
            migrationBuilder.CreateTable(
                name: "Simulation",
                columns: table => new
                {
                    SimulationId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SimulationType = table.Column<int>(type: "INTEGER", nullable: false),
                    TargetSpeedup = table.Column<double>(type: "REAL", nullable: false),
                    TimeUnit = table.Column<int>(type: "INTEGER", nullable: false),
                    TimeInterval = table.Column<int>(type: "INTEGER", nullable: false),
                    CheckpointInterval = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    StopTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    StopReason = table.Column<int>(type: "INTEGER", nullable: false),
                    RecordingId = table.Column<string>(type: "TEXT", nullable: true),
                    DeploymentId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // With Sqlite:Autoincrement, SQLite does not reuse the ids of deleted rows.
                    table.PrimaryKey("PK_Simulation", x => x.SimulationId);
                    // The Deployments table must exist before this runs; deleting a deployment
                    // deletes its simulations.
                    table.ForeignKey(
                        name: "FK_Simulation_Deployments_DeploymentId",
                        column: x => x.DeploymentId,
                        principalTable: "Deployments",
                        principalColumn: "DeploymentId",
                        onDelete: ReferentialAction.Cascade);
                });

            // The index is not unique, so one deployment can have many simulations, matching the
            // one-to-many relation in the model.
            migrationBuilder.CreateIndex(
                name: "IX_Simulation_DeploymentId",
                table: "Simulation",
                column: "DeploymentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index and foreign key, and discards every stored
            // simulation row.
            migrationBuilder.DropTable(
                name: "Simulation");
        }
    }
}

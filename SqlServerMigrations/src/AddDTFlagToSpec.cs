/*
 * Adds a required boolean RelatesToDigitalTwin column to the Widget and Query tables, and Down
 * removes both columns again.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SqlServerMigrations.Migrations
{
    /// <inheritdoc />
    public partial class AddDTFlagToSpec : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default false fills it for rows that already
            // exist when it is added.
            migrationBuilder.AddColumn<bool>(
                name: "RelatesToDigitalTwin",
                table: "Widget",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "RelatesToDigitalTwin",
                table: "Query",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops the column, so any flag values set after Up are lost.
            migrationBuilder.DropColumn(
                name: "RelatesToDigitalTwin",
                table: "Widget");

            migrationBuilder.DropColumn(
                name: "RelatesToDigitalTwin",
                table: "Query");
        }
    }
}

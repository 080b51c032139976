/*
 * Changes the Type column of the DataExporters table from a required INTEGER to a nullable TEXT
 * column, and Down reverses the change.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SqliteMigrations.Migrations
{
    /// <inheritdoc />
    public partial class ChangeDataExporterTypeToString : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Setting nullable to true lets rows hold no Type value, while oldClrType and oldType
            // describe the integer column being replaced.
            migrationBuilder.AlterColumn<string>(
                name: "Type",
                table: "DataExporters",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "INTEGER");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Restores a non-null INTEGER column, and defaultValue 0 gives rows a value so the NOT
            // NULL constraint can hold.
            migrationBuilder.AlterColumn<int>(
                name: "Type",
                table: "DataExporters",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);
        }
    }
}

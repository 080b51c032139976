/*
 * Lets the StopTime and ExportTime datetimeoffset columns of the MessageRecording table hold NULL,
 * matching the nullable DateTimeOffset? properties in the target model. Up relaxes both columns.
 * Down makes them NOT NULL again and gives each a default value.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SqlServerMigrations.Migrations
{
    /// <inheritdoc />
    public partial class MsgRecNullableColumns : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only nullability changes here; the SQL type stays datetimeoffset both before and
            // after.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "StopTime",
                table: "MessageRecording",
                type: "datetimeoffset",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetimeoffset");

            // ExportTime gets the same change as StopTime, and the two calls touch separate
            // columns, so their order does not matter.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ExportTime",
                table: "MessageRecording",
                type: "datetimeoffset",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetimeoffset");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The default is year 1, January 1, midnight at zero offset, which equals
            // DateTimeOffset.MinValue.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "StopTime",
                table: "MessageRecording",
                type: "datetimeoffset",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetimeoffset",
                oldNullable: true);

            // ExportTime is reverted the same way as StopTime, with the same default.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ExportTime",
                table: "MessageRecording",
                type: "datetimeoffset",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetimeoffset",
                oldNullable: true);
        }
    }
}

/*
 * Makes the StopTime and ExportTime columns of the MessageRecording table nullable, keeping both
 * as SQLite TEXT columns. Down undoes this by making them required again, with a default value.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace SqliteMigrations.Migrations
{
    /// <inheritdoc />
    public partial class MsgRecNullableColumns : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only nullability changes here, so a recording can now store no stop time. The old
            // type and CLR type match the new ones.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "StopTime",
                table: "MessageRecording",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");

            // ExportTime gets the same change, so rows can now hold no export time.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ExportTime",
                table: "MessageRecording",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Going back to non-null needs a default. This one equals DateTimeOffset.MinValue:
            // year 1, midnight, zero offset.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "StopTime",
                table: "MessageRecording",
                type: "TEXT",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);

            // ExportTime is restored the same way and gets the same minimum-date default.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "ExportTime",
                table: "MessageRecording",
                type: "TEXT",
                nullable: false,
                defaultValue: new DateTimeOffset(new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), new TimeSpan(0, 0, 0, 0, 0)),
                oldClrType: typeof(DateTimeOffset),
                oldType: "TEXT",
                oldNullable: true);
        }
    }
}

/*
 * Adds three nullable columns to the Terminals table through an EF Core migration whose column
 * types (jsonb, timestamp without time zone) are PostgreSQL types; Down drops those same three
 * columns to reverse it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using TelviDor.Domain.Entities;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20261028102119_TerminalThemeLocalSettings")]
    public partial class TerminalThemeLocalSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is nullable, existing terminal rows stay valid and read back as
            // null.
            migrationBuilder.AddColumn<string>(
                name: "LocalSettings",
                table: "Terminals",
                type: "jsonb",
                nullable: true);

            // This type keeps no time zone offset, so the DateTime value is stored as given.
            migrationBuilder.AddColumn<DateTime>(
                name: "LocalSettingsUpdatedAt",
                table: "Terminals",
                type: "timestamp without time zone",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Theme",
                table: "Terminals",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any data stored in these columns.
            migrationBuilder.DropColumn(
                name: "LocalSettings",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "LocalSettingsUpdatedAt",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "Theme",
                table: "Terminals");
        }
    }
}

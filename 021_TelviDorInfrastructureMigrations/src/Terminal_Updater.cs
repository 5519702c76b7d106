/*
 * Adds three columns to the Terminals table through an Entity Framework Core migration, and Down
 * removes exactly those three again, so rolling back restores the earlier table shape.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20251121105553_Terminal_Updater")]
    public partial class Terminal_Updater : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the table get null here.
            migrationBuilder.AddColumn<string>(
                name: "AppVersion",
                table: "Terminals",
                type: "text",
                nullable: true);

            // Also nullable, and this timestamp type stores the value with no time zone offset.
            migrationBuilder.AddColumn<DateTime>(
                name: "LastUpdateRequestedAt",
                table: "Terminals",
                type: "timestamp without time zone",
                nullable: true);

            // Not nullable, so the default of 0 is written into every existing row when the column
            // is added.
            migrationBuilder.AddColumn<int>(
                name: "UpdateStage",
                table: "Terminals",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards whatever values were stored in them.
            migrationBuilder.DropColumn(
                name: "AppVersion",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "LastUpdateRequestedAt",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "UpdateStage",
                table: "Terminals");
        }
    }
}

/*
 * An EF Core migration bound to TelviDorDbContext that adds two nullable text columns,
 * LocalSettings and Settings, to the Terminals table in Up and drops them in Down, so rolling back
 * reverses the schema change.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20261028102119_TerminalThemeLocalSettings")]
    public partial class TerminalThemeLocalSettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is nullable with no default, existing Terminals rows simply get
            // null.
            migrationBuilder.AddColumn<string>(
                name: "LocalSettings",
                table: "Terminals",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Settings",
                table: "Terminals",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any values stored in them.
            migrationBuilder.DropColumn(
                name: "LocalSettings",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "Settings",
                table: "Terminals");
        }
    }
}

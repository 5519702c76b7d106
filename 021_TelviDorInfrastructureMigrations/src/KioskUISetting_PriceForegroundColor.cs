/*
 * EF Core migration for the PostgreSQL-backed context that adds a nullable text column
 * PriceForegroundColor to KioskUISetting, and removes it again on rollback.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240603090503_KioskUISetting_PriceForegroundColor")]
    public partial class KioskUISetting_PriceForegroundColor : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no default and get NULL.
            migrationBuilder.AddColumn<string>(
                name: "PriceForegroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up exactly; any colors already stored in this column are lost.
            migrationBuilder.DropColumn(
                name: "PriceForegroundColor",
                table: "KioskUISetting");
        }
    }
}

/*
 * Entity Framework Core migration that adds a non-nullable boolean SplitTakeAwayAndTableOrder
 * column to the PrinterSettings table on upgrade and removes it on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240124103413_SettingSplitTakeAwayAndTable")]
    public partial class SettingSplitTakeAwayAndTable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows get false from the default value, so the column can be non-nullable
            // without failing on a table that already holds data.
            migrationBuilder.AddColumn<bool>(
                name: "SplitTakeAwayAndTableOrder",
                table: "PrinterSettings",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards the stored values, so running Up again resets every row
            // to false.
            migrationBuilder.DropColumn(
                name: "SplitTakeAwayAndTableOrder",
                table: "PrinterSettings");
        }
    }
}

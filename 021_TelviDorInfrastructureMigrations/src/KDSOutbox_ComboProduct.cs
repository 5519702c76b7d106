/*
 * Entity Framework Core migration for PostgreSQL that adds two nullable columns to the Terminals
 * table, a text column and an integer array column, and drops both again when rolled back.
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
    [Migration("20260529061849_KDSOutbox_ComboProduct")]
    public partial class KDSOutbox_ComboProduct : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing Terminals rows need no default and hold NULL after upgrading.
            migrationBuilder.AddColumn<string>(
                name: "KDSComboProductsJson",
                table: "Terminals",
                type: "text",
                nullable: true);

            // The Npgsql provider maps a C# int array directly to a PostgreSQL integer[] column.
            migrationBuilder.AddColumn<int[]>(
                name: "KDSPrintProductIds",
                table: "Terminals",
                type: "integer[]",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any values stored in these columns, and re-running Up restores
            // them empty.
            migrationBuilder.DropColumn(
                name: "KDSComboProductsJson",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "KDSPrintProductIds",
                table: "Terminals");
        }
    }
}

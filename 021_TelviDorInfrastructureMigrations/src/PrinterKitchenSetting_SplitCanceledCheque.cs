/*
 * Adds a required boolean SplitCanceledCheque column to the PrinterKitchenSetting table when
 * applied, and removes it again when rolled back.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230919124536_PrinterKitchenSetting_SplitCanceledCheque")]
    public partial class PrinterKitchenSetting_SplitCanceledCheque : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of false is what gets written into rows
            // already in the table when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "SplitCanceledCheque",
                table: "PrinterKitchenSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored values, so re-applying Up afterwards starts
            // every row at false again.
            migrationBuilder.DropColumn(
                name: "SplitCanceledCheque",
                table: "PrinterKitchenSetting");
        }
    }
}

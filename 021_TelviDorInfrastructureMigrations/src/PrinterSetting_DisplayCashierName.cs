/*
 * Adds a required boolean DisplayCashierName column to the PrinterSettings table when Entity
 * Framework Core applies this migration, and drops it again when the migration is reverted.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240907100133_PrinterSetting_DisplayCashierName")]
    public partial class PrinterSetting_DisplayCashierName : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, rows that already exist need a value, so the
            // default fills every existing row with true.
            migrationBuilder.AddColumn<bool>(
                name: "DisplayCashierName",
                table: "PrinterSettings",
                type: "boolean",
                nullable: false,
                defaultValue: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored values, so applying Up again resets every
            // row to true.
            migrationBuilder.DropColumn(
                name: "DisplayCashierName",
                table: "PrinterSettings");
        }
    }
}

/*
 * Renames the PrinterView column to OrderType in the PrinterSettings and OrderNumberProviders
 * tables when the migration is applied, and renames both back on rollback, so Up and Down must
 * stay exact mirrors.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240522094601_PrinterView_Replace_OrdeType")]
    public partial class PrinterView_Replace_OrdeType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
             // A rename keeps the existing column values, which dropping and re-adding the column
             // would lose.
             migrationBuilder.RenameColumn(
                name: "PrinterView",
                table: "PrinterSettings",
                newName: "OrderType");

            // This rename touches a different table, so the order of the two calls does not
            // matter.
            migrationBuilder.RenameColumn(
                name: "PrinterView",
                table: "OrderNumberProviders",
                newName: "OrderType");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each name here must match the one Up produced, or rollback fails.
            migrationBuilder.RenameColumn(
                name: "OrderType",
                table: "PrinterSettings",
                newName: "PrinterView");

            migrationBuilder.RenameColumn(
                name: "OrderType",
                table: "OrderNumberProviders",
                newName: "PrinterView");
        }
    }
}

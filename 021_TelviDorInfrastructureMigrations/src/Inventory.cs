/*
 * Undoes the inventory write-off schema by dropping four tables, one DropTable call each, when
 * this migration is reverted.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Inventory : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run from item histories down to the write-offs table; the order matters if any
            // of these tables holds foreign keys to another.
            migrationBuilder.DropTable(
                name: "InventoryWriteoffItemHistories");

            migrationBuilder.DropTable(
                name: "InventoryWriteoffItems");

            migrationBuilder.DropTable(
                name: "InventoryWriteoffHistories");

            migrationBuilder.DropTable(
                name: "InventoryWriteoffs");
        }
    }
}

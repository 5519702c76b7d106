/*
 * Reverts the modifier schema by dropping five modifier tables and then the ProductType and
 * CategoryType columns, so any rows or values stored in them are lost.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Modifier_Module : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "OrderItemModifiers");

            migrationBuilder.DropTable(
                name: "PreOrderItemModifiers");

            migrationBuilder.DropTable(
                name: "ProductModifiers");

            migrationBuilder.DropTable(
                name: "RemovedOrderItemModifiers");

            // ProductModifierGroups is dropped only after the other four modifier tables.
            migrationBuilder.DropTable(
                name: "ProductModifierGroups");

            // Products keeps its rows; only this column's values are discarded.
            migrationBuilder.DropColumn(
                name: "ProductType",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "CategoryType",
                table: "ProductCategories");
        }
    }
}

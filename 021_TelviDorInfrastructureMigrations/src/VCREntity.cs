/*
 * Reverts an Entity Framework Core migration by dropping the OrderVCRRefunds and OrderVCRSales
 * tables when the database is rolled back past it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class VCREntity : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also deletes its stored rows, so this rollback loses all refund and
            // sale data.
            migrationBuilder.DropTable(
                name: "OrderVCRRefunds");

            migrationBuilder.DropTable(
                name: "OrderVCRSales");
        }
    }
}

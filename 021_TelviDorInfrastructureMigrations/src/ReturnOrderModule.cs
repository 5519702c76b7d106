/*
 * Undoes the return-order schema by dropping four tables, with OrderReturns dropped last after its
 * line and payment tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class ReturnOrderModule : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Ingredient lines are dropped first, ahead of the return lines they are named under.
            migrationBuilder.DropTable(
                name: "OrderReturnIngredientLines");

            migrationBuilder.DropTable(
                name: "OrderReturnLines");

            migrationBuilder.DropTable(
                name: "OrderReturnPayments");

            // Dropped last, once the other three tables are already removed.
            migrationBuilder.DropTable(
                name: "OrderReturns");
        }
    }
}

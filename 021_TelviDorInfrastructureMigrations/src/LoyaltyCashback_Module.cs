/*
 * Rolls back the loyalty cashback schema when Entity Framework Core reverts this migration,
 * dropping five tables: allowed order types, allowed payment methods, cashback settings, excluded
 * categories and excluded products.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class LoyaltyCashback_Module : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable deletes the table with all its rows, so reverting loses any stored
            // loyalty configuration.
            migrationBuilder.DropTable(
                name: "LoyaltyAllowedOrderTypes");

            migrationBuilder.DropTable(
                name: "LoyaltyAllowedPaymentMethods");

            migrationBuilder.DropTable(
                name: "LoyaltyCashbackSettings");

            migrationBuilder.DropTable(
                name: "LoyaltyExcludedCategories");

            migrationBuilder.DropTable(
                name: "LoyaltyExcludedProducts");
        }
    }
}

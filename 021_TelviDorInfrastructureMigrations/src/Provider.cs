/*
 * Reverts the Provider schema change by detaching Incomes from Providers, dropping both provider
 * tables, then removing ProviderId from Incomes.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Provider : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Goes first, because Providers cannot be dropped while this constraint on Incomes
            // still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_Incomes_Providers_ProviderId",
                table: "Incomes");

            migrationBuilder.DropTable(
                name: "ProviderPaymentTransactions");

            migrationBuilder.DropTable(
                name: "Providers");

            migrationBuilder.DropIndex(
                name: "IX_Incomes_ProviderId",
                table: "Incomes");

            // Runs after DropIndex, since the column cannot be removed while an index still covers
            // it.
            migrationBuilder.DropColumn(
                name: "ProviderId",
                table: "Incomes");
        }
    }
}

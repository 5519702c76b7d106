/*
 * Rolls the schema back by dropping five MarketPlace tables, modifiers first and groups last, then
 * removing the EatsId column from YandexOrderDetail.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class MP : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also deletes its rows, so this rollback discards all stored
            // marketplace data.
            migrationBuilder.DropTable(
                name: "MarketPlaceModifiers");

            migrationBuilder.DropTable(
                name: "MarketPlaceModifierGroups");

            migrationBuilder.DropTable(
                name: "MarketPlaceProducts");

            migrationBuilder.DropTable(
                name: "MarketPlaceCategories");

            migrationBuilder.DropTable(
                name: "MarketPlaceGroups");

            // Any EatsId values already stored are lost with the column.
            migrationBuilder.DropColumn(
                name: "EatsId",
                table: "YandexOrderDetail");
        }
    }
}

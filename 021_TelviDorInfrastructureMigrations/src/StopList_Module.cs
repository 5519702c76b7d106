/*
 * Rolls back the stop-list schema through EF Core's migration builder. Down drops four stop-list
 * tables, then removes one column each from Workers, Orders and ApplicationSetting.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class StopList_Module : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table deletes its rows too, so queued failures and stop-list data cannot
            // be recovered by reapplying the migration.
            migrationBuilder.DropTable(
                name: "FailedStopListQueue");

            migrationBuilder.DropTable(
                name: "ProductsStopList");

            migrationBuilder.DropTable(
                name: "StopListDocumentItems");

            migrationBuilder.DropTable(
                name: "StopListDocuments");

            // The column drops run after the table drops and discard any stored flag or external
            // order values.
            migrationBuilder.DropColumn(
                name: "CanWorkWithStopList",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "ExternalOrderId",
                table: "Orders");

            migrationBuilder.DropColumn(
                name: "UseStopList",
                table: "ApplicationSetting");
        }
    }
}

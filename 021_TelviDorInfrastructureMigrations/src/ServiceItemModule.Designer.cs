using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    partial class ServiceItemModule
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_Tables_Services_ServiceId",
                table: "Tables");

            migrationBuilder.DropTable(
                name: "OrderServiceItemIntervals");

            migrationBuilder.DropTable(
                name: "RateScheduleIntervals");

            migrationBuilder.DropTable(
                name: "OrderServiceItems");

            migrationBuilder.DropTable(
                name: "TariffModifications");

            migrationBuilder.DropTable(
                name: "RateSchedules");

            migrationBuilder.DropTable(
                name: "Tariffs");

            migrationBuilder.DropTable(
                name: "Services");

            migrationBuilder.DropIndex(
                name: "IX_Tables_ServiceId",
                table: "Tables");

            migrationBuilder.DropColumn(
                name: "CanCancelOrRestoreService",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "CanSetService",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "CanStartService",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "CanStopService",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "ServiceId",
                table: "Tables");

            migrationBuilder.DropColumn(
                name: "HasService",
                table: "Orders");

            migrationBuilder.DropColumn(
                name: "ServiceItemCost",
                table: "Orders");
        }
    }
}

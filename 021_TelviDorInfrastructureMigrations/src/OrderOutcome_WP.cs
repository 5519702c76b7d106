/*
 * An EF Core migration that lets OrderOutComes rows reference a worker personal order as well as
 * an order. Up makes OrderId optional, adds an Entity column and a nullable WorkerPersonalOrderId
 * column with an index and a restrict-delete foreign key, and then runs a SQL backfill on
 * SemiProductCreationContainers. Down reverses the schema changes and restores OrderId as required
 * with cascade delete, but it leaves the backfilled data as it is.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class OrderOutcome_WP : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The existing key is dropped before OrderId is altered, and it is re-added below with
            // Restrict, where Down shows it was Cascade before.
            migrationBuilder.DropForeignKey(
                name: "FK_OrderOutComes_Orders_OrderId",
                table: "OrderOutComes");

            migrationBuilder.AlterColumn<int>(
                name: "OrderId",
                table: "OrderOutComes",
                type: "integer",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "integer");

            // The column is non-nullable, so the default of 0 is what gives existing rows a value.
            migrationBuilder.AddColumn<int>(
                name: "Entity",
                table: "OrderOutComes",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing rows can keep no worker personal order.
            migrationBuilder.AddColumn<int>(
                name: "WorkerPersonalOrderId",
                table: "OrderOutComes",
                type: "integer",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderOutComes_WorkerPersonalOrderId",
                table: "OrderOutComes",
                column: "WorkerPersonalOrderId");

            migrationBuilder.AddForeignKey(
                name: "FK_OrderOutComes_Orders_OrderId",
                table: "OrderOutComes",
                column: "OrderId",
                principalTable: "Orders",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_OrderOutComes_WorkerPersonalOrders_WorkerPersonalOrderId",
                table: "OrderOutComes",
                column: "WorkerPersonalOrderId",
                principalTable: "WorkerPersonalOrders",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Only rows with Status 1 and a null AcceptedAt are changed: AcceptedAt is copied from
            // CreatedAt and AcceptedWorkerId from WorkerId. Rows already accepted keep their
            // values, so a second run changes nothing.
            var sql = @"Update ""SemiProductCreationContainers"" set ""AcceptedAt""= ""CreatedAt"", ""AcceptedWorkerId"" = ""WorkerId"" where ""Status"" = 1 and ""AcceptedAt"" is null ";

            migrationBuilder.Sql(sql);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both keys and the index are removed before their columns are dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_OrderOutComes_Orders_OrderId",
                table: "OrderOutComes");

            migrationBuilder.DropForeignKey(
                name: "FK_OrderOutComes_WorkerPersonalOrders_WorkerPersonalOrderId",
                table: "OrderOutComes");

            migrationBuilder.DropIndex(
                name: "IX_OrderOutComes_WorkerPersonalOrderId",
                table: "OrderOutComes");

            migrationBuilder.DropColumn(
                name: "Entity",
                table: "OrderOutComes");

            migrationBuilder.DropColumn(
                name: "WorkerPersonalOrderId",
                table: "OrderOutComes");

            // OrderId becomes required again, with 0 as the column default.
            migrationBuilder.AlterColumn<int>(
                name: "OrderId",
                table: "OrderOutComes",
                type: "integer",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "integer",
                oldNullable: true);

            // Re-created with Cascade, which matches the state before Up.
            migrationBuilder.AddForeignKey(
                name: "FK_OrderOutComes_Orders_OrderId",
                table: "OrderOutComes",
                column: "OrderId",
                principalTable: "Orders",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}

/*
 * Renames the completion timestamp column in OrderItems and RemovedOrderItems, adds a nullable
 * StartedCookingAt timestamp to both tables and a boolean ApplicationSetting flag, then sets
 * OrderItemState 1 to 2 in OrderItems. Down reverses the column changes in reverse order.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240126101041_OrderItemCookingState")]
    public partial class OrderItemCookingState : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Renaming rather than dropping and re-adding keeps existing completion timestamps.
            migrationBuilder.RenameColumn(
                name: "CompletedDate",
                table: "RemovedOrderItems",
                newName: "CompletedDateAt");

            migrationBuilder.RenameColumn(
                name: "CompletedDate",
                table: "OrderItems",
                newName: "CompletedDateAt");

            // Nullable, so rows that already exist get NULL because they have no recorded cooking
            // start.
            migrationBuilder.AddColumn<DateTime>(
                name: "StartedCookingAt",
                table: "RemovedOrderItems",
                type: "timestamp without time zone",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "StartedCookingAt",
                table: "OrderItems",
                type: "timestamp without time zone",
                nullable: true);

            // A non-nullable column needs a default so that existing ApplicationSetting rows can
            // be filled, and they get false.
            migrationBuilder.AddColumn<bool>(
                name: "GroupingNewOrderItemsInCookingScreen",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Double quotes keep the identifiers' case. Only OrderItems is updated: a row with
            // state 1 becomes 2, rows already at 2 stay unchanged, and RemovedOrderItems rows keep
            // state 1.
            var sql = "Update \"OrderItems\" set \"OrderItemState\" = 2 where \"OrderItemState\" = 1";
            migrationBuilder.Sql(sql);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any values written to them after Up ran.
            migrationBuilder.DropColumn(
                name: "StartedCookingAt",
                table: "RemovedOrderItems");

            migrationBuilder.DropColumn(
                name: "StartedCookingAt",
                table: "OrderItems");

            migrationBuilder.DropColumn(
                name: "GroupingNewOrderItemsInCookingScreen",
                table: "ApplicationSetting");

            // These renames restore the column names that were in place before Up.
            migrationBuilder.RenameColumn(
                name: "CompletedDateAt",
                table: "RemovedOrderItems",
                newName: "CompletedDate");

            migrationBuilder.RenameColumn(
                name: "CompletedDateAt",
                table: "OrderItems",
                newName: "CompletedDate");
        }
    }
}

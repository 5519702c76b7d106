/*
 * Schema migration for the TelviDor database context that adds support for joining orders and
 * moving order items between orders. Up renames one worker permission column and adds four boolean
 * permission flags to Workers. It adds union-tracking columns to Orders and move-tracking columns
 * to OrderItems, with an index and a foreign key from OrderItems back to Orders. Down undoes these
 * steps in roughly reverse order.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations {
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250519102129_Order_Union_Module")]
    public partial class Order_Union_Module : Migration {
        /// <summary>
        /// The rename must run before the closing SQL update, because that statement writes to the
        /// column under its new name CanViewShiftData and copies each worker's TransactionsAccess
        /// value into it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder) {
            // Change HaveAccessToUserCards -> CanViewShiftData
            migrationBuilder.RenameColumn(
                name: "HaveAccessToUserCards",
                table: "Workers",
                newName: "CanViewShiftData");
            
            // Each new permission flag is non-nullable with a default of false, so existing worker
            // rows get false and gain none of the new permissions.
            migrationBuilder.AddColumn<bool>(
                name: "CanMoveOrderItemsToAnotherOrder",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: false);
            migrationBuilder.AddColumn<bool>(
                name: "CanSeperateOrders",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: false);
            migrationBuilder.AddColumn<bool>(
                name: "CanSplitOrderBetweenGuests",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: false);
            migrationBuilder.AddColumn<bool>(
                name: "CanUnionOrders",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: false);
            // Existing orders start with IsUnioned false, and their two union columns below start
            // as null.
            migrationBuilder.AddColumn<bool>(
                name: "IsUnioned",
                table: "Orders",
                type: "boolean",
                nullable: false,
                defaultValue: false);
            // Unlike FromOrderId, this column gets no index or foreign key here, so the database
            // does not check that the value matches an existing order.
            migrationBuilder.AddColumn<int>(
                name: "UnionedMainOrderId",
                table: "Orders",
                type: "integer",
                nullable: true);
            // The jsonb column is a PostgreSQL JSON type and maps to a string on the .NET side, so
            // any JSON parsing happens outside the database.
            migrationBuilder.AddColumn<string>(
                name: "UnionedTablesIdList",
                table: "Orders",
                type: "jsonb",
                nullable: true);
            migrationBuilder.AddColumn<int>(
                name: "FromOrderId",
                table: "OrderItems",
                type: "integer",
                nullable: true);
            // Timestamp without time zone keeps no offset, so readers must agree on which clock
            // the stored values use.
            migrationBuilder.AddColumn<DateTime>(
                name: "MovedFromOrderAt",
                table: "OrderItems",
                type: "timestamp without time zone",
                nullable: true);
            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_FromOrderId",
                table: "OrderItems",
                column: "FromOrderId");
            // Restrict blocks deleting an order while any order item still points to it through
            // FromOrderId.
            migrationBuilder.AddForeignKey(
                name: "FK_OrderItems_Orders_FromOrderId",
                table: "OrderItems",
                column: "FromOrderId",
                principalTable: "Orders",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
            // Change shift access data
            migrationBuilder.Sql("update \"Workers\" set \"CanViewShiftData\" = \"TransactionsAccess\";");
        }
        protected override void Down(MigrationBuilder migrationBuilder) {
            // The foreign key is dropped first because it depends on the FromOrderId column and
            // its index, which are dropped below.
            migrationBuilder.DropForeignKey(
                name: "FK_OrderItems_Orders_FromOrderId",
                table: "OrderItems");
            migrationBuilder.DropIndex(
                name: "IX_OrderItems_FromOrderId",
                table: "OrderItems");
            migrationBuilder.DropColumn(
                name: "CanMoveOrderItemsToAnotherOrder",
                table: "Workers");
            migrationBuilder.DropColumn(
                name: "CanSeperateOrders",
                table: "Workers");
            migrationBuilder.DropColumn(
                name: "CanSplitOrderBetweenGuests",
                table: "Workers");
            migrationBuilder.DropColumn(
                name: "CanUnionOrders",
                table: "Workers");
            migrationBuilder.DropColumn(
                name: "IsUnioned",
                table: "Orders");
            migrationBuilder.DropColumn(
                name: "UnionedMainOrderId",
                table: "Orders");
            migrationBuilder.DropColumn(
                name: "UnionedTablesIdList",
                table: "Orders");
            migrationBuilder.DropColumn(
                name: "FromOrderId",
                table: "OrderItems");
            migrationBuilder.DropColumn(
                name: "MovedFromOrderAt",
                table: "OrderItems");
            // The rename back comes last, mirroring the first step of Up.
            migrationBuilder.RenameColumn(
                name: "CanViewShiftData",
                table: "Workers",
                newName: "HaveAccessToUserCards");
        }
    }
}

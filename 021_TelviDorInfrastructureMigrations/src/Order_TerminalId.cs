/*
 * Extends three order-related tables so each row can point to the terminal that created it and the
 * terminal that last updated it. Up adds a pair of nullable integer columns to RemovedOrderItems,
 * Orders and OrderItems, indexes each column, and then links each one to Terminals.Id with a
 * foreign key that clears the reference when that terminal is deleted. Down undoes this in reverse
 * dependency order: foreign keys first, then indexes, then columns. The Migration attribute's
 * identifier places this step in the ordered history EF Core applies.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250723090447_Order_TerminalId")]
    public partial class Order_TerminalId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The columns are nullable so existing rows receive NULL without needing a default
            // value, and because the SetNull delete rule below must be able to write NULL into
            // them.
            migrationBuilder.AddColumn<int>(
                name: "CreatedTerminalId",
                table: "RemovedOrderItems",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "LastUpdatedTerminalId",
                table: "RemovedOrderItems",
                type: "integer",
                nullable: true);

            // Orders gets the same creator and last-updater pair as RemovedOrderItems, with
            // identical type and nullability, so all three tables follow one pattern.
            migrationBuilder.AddColumn<int>(
                name: "CreatedTerminalId",
                table: "Orders",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "LastUpdatedTerminalId",
                table: "Orders",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "CreatedTerminalId",
                table: "OrderItems",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "LastUpdatedTerminalId",
                table: "OrderItems",
                type: "integer",
                nullable: true);

            // Each new column gets its own index. Lookups of rows by terminal, and the SetNull
            // updates run when a terminal is deleted, can then use the index.
            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_CreatedTerminalId",
                table: "RemovedOrderItems",
                column: "CreatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_LastUpdatedTerminalId",
                table: "RemovedOrderItems",
                column: "LastUpdatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_CreatedTerminalId",
                table: "Orders",
                column: "CreatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_LastUpdatedTerminalId",
                table: "Orders",
                column: "LastUpdatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_CreatedTerminalId",
                table: "OrderItems",
                column: "CreatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_LastUpdatedTerminalId",
                table: "OrderItems",
                column: "LastUpdatedTerminalId");

            // Foreign keys come last in Up because they need the new columns to exist first. When
            // a Terminals row is deleted, every referencing row has its column set to NULL,
            // instead of the delete being blocked or the order data being removed.
            migrationBuilder.AddForeignKey(
                name: "FK_OrderItems_Terminals_CreatedTerminalId",
                table: "OrderItems",
                column: "CreatedTerminalId",
                principalTable: "Terminals",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            migrationBuilder.AddForeignKey(
                name: "FK_OrderItems_Terminals_LastUpdatedTerminalId",
                table: "OrderItems",
                column: "LastUpdatedTerminalId",
                principalTable: "Terminals",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            migrationBuilder.AddForeignKey(
                name: "FK_Orders_Terminals_CreatedTerminalId",
                table: "Orders",
                column: "CreatedTerminalId",
                principalTable: "Terminals",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            migrationBuilder.AddForeignKey(
                name: "FK_Orders_Terminals_LastUpdatedTerminalId",
                table: "Orders",
                column: "LastUpdatedTerminalId",
                principalTable: "Terminals",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            // RemovedOrderItems gets the same two references and delete rule, so its rows keep
            // their other data when a terminal is deleted and lose only the terminal links.
            migrationBuilder.AddForeignKey(
                name: "FK_RemovedOrderItems_Terminals_CreatedTerminalId",
                table: "RemovedOrderItems",
                column: "CreatedTerminalId",
                principalTable: "Terminals",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            migrationBuilder.AddForeignKey(
                name: "FK_RemovedOrderItems_Terminals_LastUpdatedTerminalId",
                table: "RemovedOrderItems",
                column: "LastUpdatedTerminalId",
                principalTable: "Terminals",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys are dropped first because each one references a column that is removed
            // further down. The names must match those given in Up exactly, since the drop is by
            // name.
            migrationBuilder.DropForeignKey(
                name: "FK_OrderItems_Terminals_CreatedTerminalId",
                table: "OrderItems");

            migrationBuilder.DropForeignKey(
                name: "FK_OrderItems_Terminals_LastUpdatedTerminalId",
                table: "OrderItems");

            migrationBuilder.DropForeignKey(
                name: "FK_Orders_Terminals_CreatedTerminalId",
                table: "Orders");

            migrationBuilder.DropForeignKey(
                name: "FK_Orders_Terminals_LastUpdatedTerminalId",
                table: "Orders");

            migrationBuilder.DropForeignKey(
                name: "FK_RemovedOrderItems_Terminals_CreatedTerminalId",
                table: "RemovedOrderItems");

            migrationBuilder.DropForeignKey(
                name: "FK_RemovedOrderItems_Terminals_LastUpdatedTerminalId",
                table: "RemovedOrderItems");

            // Indexes are removed once no constraint depends on them and before their columns are
            // dropped, again by the exact names created in Up.
            migrationBuilder.DropIndex(
                name: "IX_RemovedOrderItems_CreatedTerminalId",
                table: "RemovedOrderItems");

            migrationBuilder.DropIndex(
                name: "IX_RemovedOrderItems_LastUpdatedTerminalId",
                table: "RemovedOrderItems");

            migrationBuilder.DropIndex(
                name: "IX_Orders_CreatedTerminalId",
                table: "Orders");

            migrationBuilder.DropIndex(
                name: "IX_Orders_LastUpdatedTerminalId",
                table: "Orders");

            migrationBuilder.DropIndex(
                name: "IX_OrderItems_CreatedTerminalId",
                table: "OrderItems");

            migrationBuilder.DropIndex(
                name: "IX_OrderItems_LastUpdatedTerminalId",
                table: "OrderItems");

            // Dropping the columns discards any terminal references recorded since Up ran. Rolling
            // back and then reapplying leaves every existing row with NULL in both columns.
            migrationBuilder.DropColumn(
                name: "CreatedTerminalId",
                table: "RemovedOrderItems");

            migrationBuilder.DropColumn(
                name: "LastUpdatedTerminalId",
                table: "RemovedOrderItems");

            migrationBuilder.DropColumn(
                name: "CreatedTerminalId",
                table: "Orders");

            migrationBuilder.DropColumn(
                name: "LastUpdatedTerminalId",
                table: "Orders");

            migrationBuilder.DropColumn(
                name: "CreatedTerminalId",
                table: "OrderItems");

            // OrderItems is the last table handled, which completes the reversal of all six
            // columns added in Up.
            migrationBuilder.DropColumn(
                name: "LastUpdatedTerminalId",
                table: "OrderItems");
        }
    }
}

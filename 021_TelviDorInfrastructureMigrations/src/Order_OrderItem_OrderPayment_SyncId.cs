/*
 * Gives every row in four order-related PostgreSQL tables a SyncId uuid that is unique within its
 * table. Up runs in a fixed order: it loads pgcrypto, adds each column as nullable, fills existing
 * rows with random values, and only then builds the unique indexes. Down removes the indexes and
 * then the columns.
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
    [Migration("20260706063428_Order_OrderItem_OrderPayment_SyncId")]
    public partial class Order_OrderItem_OrderPayment_SyncId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Ensure pgcrypto extension for gen_random_uuid()
            migrationBuilder.Sql("CREATE EXTENSION IF NOT EXISTS pgcrypto;");

            // Add nullable SyncId columns first
            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "RemovedOrderItems",
                type: "uuid",
                nullable: true);

            // Orders gets the same nullable column. It has no database default, so rows inserted
            // after this migration have a SyncId only when the application supplies one.
            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "Orders",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "OrderPayments",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "OrderItems",
                type: "uuid",
                nullable: true);

            // Backfill existing rows: SET SyncId = gen_random_uuid()
            migrationBuilder.Sql(
                "UPDATE \"RemovedOrderItems\" SET \"SyncId\" = gen_random_uuid() WHERE \"SyncId\" IS NULL;");
            // Each row gets its own value from gen_random_uuid. The IS NULL filter leaves already
            // assigned values alone if the statement runs again.
            migrationBuilder.Sql(
                "UPDATE \"Orders\"             SET \"SyncId\" = gen_random_uuid() WHERE \"SyncId\" IS NULL;");
            migrationBuilder.Sql(
                "UPDATE \"OrderPayments\"      SET \"SyncId\" = gen_random_uuid() WHERE \"SyncId\" IS NULL;");
            migrationBuilder.Sql(
                "UPDATE \"OrderItems\"         SET \"SyncId\" = gen_random_uuid() WHERE \"SyncId\" IS NULL;");

            // Create unique indexes (EF Core standard naming: IX_{Table}_{Column})
            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_SyncId",
                table: "RemovedOrderItems",
                column: "SyncId",
                unique: true);

            // These indexes must come after the backfill so that existing rows already hold
            // distinct random values. The columns stay nullable, and a PostgreSQL unique index
            // still accepts any number of rows whose SyncId is NULL.
            migrationBuilder.CreateIndex(
                name: "IX_Orders_SyncId",
                table: "Orders",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderPayments_SyncId",
                table: "OrderPayments",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_SyncId",
                table: "OrderItems",
                column: "SyncId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Indexes are dropped first, in the same table order Up created them, before their
            // columns are removed.
            migrationBuilder.DropIndex(
                name: "IX_RemovedOrderItems_SyncId",
                table: "RemovedOrderItems");

            migrationBuilder.DropIndex(
                name: "IX_Orders_SyncId",
                table: "Orders");

            migrationBuilder.DropIndex(
                name: "IX_OrderPayments_SyncId",
                table: "OrderPayments");

            migrationBuilder.DropIndex(
                name: "IX_OrderItems_SyncId",
                table: "OrderItems");

            // Dropping the columns discards every SyncId value, so applying Up again generates new
            // random ones rather than restoring the old values. The pgcrypto extension stays
            // installed.
            migrationBuilder.DropColumn(name: "SyncId", table: "RemovedOrderItems");
            migrationBuilder.DropColumn(name: "SyncId", table: "Orders");
            migrationBuilder.DropColumn(name: "SyncId", table: "OrderPayments");
            migrationBuilder.DropColumn(name: "SyncId", table: "OrderItems");
        }
    }
}

/*
 * Adds a nullable uuid SyncId column, each with its own unique index, to both the
 * AccountTransactions and AccountTransactionHistories tables; Down drops the indexes and then the
 * columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace TelviDor.Infrastructure.Migrations
{

    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(TelviDor.Infrastructure.Context.TelviDorDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20260224122813_AccountTransaction_SyncId")]
    public partial class AccountTransaction_SyncId : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the table get NULL and need no default value.
            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "AccountTransactions",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "AccountTransactionHistories",
                type: "uuid",
                nullable: true);

            // Once a row has a SyncId, no other row in this table can hold the same value; the
            // histories table is indexed separately, so one value may appear once in each table.
            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_SyncId",
                table: "AccountTransactions",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactionHistories_SyncId",
                table: "AccountTransactionHistories",
                column: "SyncId",
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The indexes are dropped first because each depends on a SyncId column removed below.
            migrationBuilder.DropIndex(
                name: "IX_AccountTransactions_SyncId",
                table: "AccountTransactions");

            migrationBuilder.DropIndex(
                name: "IX_AccountTransactionHistories_SyncId",
                table: "AccountTransactionHistories");

            // Any SyncId values stored since Up ran are lost here.
            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "AccountTransactions");

            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "AccountTransactionHistories");
        }
    }
}

/*
 * Adds a nullable integer AccountTransactionId column to the PrePayments, PayedOrderDebts,
 * OrderReturnPayments and OrderPayments tables, indexes each one, and ties each to
 * AccountTransactions.Id with a restricting foreign key. Up works in three passes: first all four
 * columns, then their indexes, then the foreign keys, so each step finds what it depends on
 * already in place. Down undoes the same objects in reverse: constraints first, then indexes, then
 * columns. Entity Framework Core runs Up when migrating forward past this migration and Down when
 * rolling back below it.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260313083008_AccountTransactionId_PaymentModule")]
    public partial class AccountTransactionId_PaymentModule : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable so existing rows can take the new column without a default value; they hold
            // null until a transaction is linked. The foreign keys added later accept these nulls
            // because null references are not checked.
            migrationBuilder.AddColumn<int>(
                name: "AccountTransactionId",
                table: "PrePayments",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "AccountTransactionId",
                table: "PayedOrderDebts",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "AccountTransactionId",
                table: "OrderReturnPayments",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "AccountTransactionId",
                table: "OrderPayments",
                type: "integer",
                nullable: true);

            // Each foreign key column gets its own index so that finding payment rows by
            // transaction, and the reference check run when an AccountTransactions row is deleted,
            // need not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_AccountTransactionId",
                table: "PrePayments",
                column: "AccountTransactionId");

            migrationBuilder.CreateIndex(
                name: "IX_PayedOrderDebts_AccountTransactionId",
                table: "PayedOrderDebts",
                column: "AccountTransactionId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnPayments_AccountTransactionId",
                table: "OrderReturnPayments",
                column: "AccountTransactionId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderPayments_AccountTransactionId",
                table: "OrderPayments",
                column: "AccountTransactionId");

            // Restrict makes deleting an AccountTransactions row fail while any payment row still
            // points at it. The link must be cleared or the payment removed first; nothing
            // cascades or is set to null. The foreign keys come last in Up because they need both
            // the new column and the principal table's key.
            migrationBuilder.AddForeignKey(
                name: "FK_OrderPayments_AccountTransactions_AccountTransactionId",
                table: "OrderPayments",
                column: "AccountTransactionId",
                principalTable: "AccountTransactions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_OrderReturnPayments_AccountTransactions_AccountTransactionId",
                table: "OrderReturnPayments",
                column: "AccountTransactionId",
                principalTable: "AccountTransactions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_PayedOrderDebts_AccountTransactions_AccountTransactionId",
                table: "PayedOrderDebts",
                column: "AccountTransactionId",
                principalTable: "AccountTransactions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_PrePayments_AccountTransactions_AccountTransactionId",
                table: "PrePayments",
                column: "AccountTransactionId",
                principalTable: "AccountTransactions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign keys are dropped before the indexes and columns they rely on, mirroring
            // Up in reverse.
            migrationBuilder.DropForeignKey(
                name: "FK_OrderPayments_AccountTransactions_AccountTransactionId",
                table: "OrderPayments");

            migrationBuilder.DropForeignKey(
                name: "FK_OrderReturnPayments_AccountTransactions_AccountTransactionId",
                table: "OrderReturnPayments");

            migrationBuilder.DropForeignKey(
                name: "FK_PayedOrderDebts_AccountTransactions_AccountTransactionId",
                table: "PayedOrderDebts");

            migrationBuilder.DropForeignKey(
                name: "FK_PrePayments_AccountTransactions_AccountTransactionId",
                table: "PrePayments");

            // The indexes go before their columns, since each index is built on the column dropped
            // below.
            migrationBuilder.DropIndex(
                name: "IX_PrePayments_AccountTransactionId",
                table: "PrePayments");

            migrationBuilder.DropIndex(
                name: "IX_PayedOrderDebts_AccountTransactionId",
                table: "PayedOrderDebts");

            migrationBuilder.DropIndex(
                name: "IX_OrderReturnPayments_AccountTransactionId",
                table: "OrderReturnPayments");

            migrationBuilder.DropIndex(
                name: "IX_OrderPayments_AccountTransactionId",
                table: "OrderPayments");

            // Dropping the columns discards every stored transaction link in the four tables.
            // Running Up again restores the columns but leaves them all null.
            migrationBuilder.DropColumn(
                name: "AccountTransactionId",
                table: "PrePayments");

            migrationBuilder.DropColumn(
                name: "AccountTransactionId",
                table: "PayedOrderDebts");

            migrationBuilder.DropColumn(
                name: "AccountTransactionId",
                table: "OrderReturnPayments");

            migrationBuilder.DropColumn(
                name: "AccountTransactionId",
                table: "OrderPayments");
        }
    }
}

/*
 * Reverts the schema changes for accounts, account transactions and terminals, undoing them in
 * dependency order. Foreign keys are removed first so the tables and columns they refer to can be
 * dropped. Tables go next, then the indexes on the added columns, and finally the columns
 * themselves. Running it discards all rows in the dropped tables and every value held in the
 * dropped columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Account_And_Transaction : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These foreign keys must go before the objects they link;
            // FK_WorkerShifts_Terminals_TerminalId ties WorkerShifts to Terminals, which is
            // dropped below.
            migrationBuilder.DropForeignKey(
                name: "FK_PayedOrderDebts_WorkerShifts_WorkerShiftId",
                table: "PayedOrderDebts");

            migrationBuilder.DropForeignKey(
                name: "FK_WorkerShifts_Terminals_TerminalId",
                table: "WorkerShifts");

            migrationBuilder.DropForeignKey(
                name: "FK_WorkerShifts_Workers_WorkerClosedId",
                table: "WorkerShifts");

            migrationBuilder.DropTable(
                name: "AccountTransactionHistoreis");

            migrationBuilder.DropTable(
                name: "Terminals");

            migrationBuilder.DropTable(
                name: "AccountTransactions");

            migrationBuilder.DropTable(
                name: "Accounts");

            // Each index is dropped before the column it covers, because a database can refuse to
            // drop a column that an index is still built on.
            migrationBuilder.DropIndex(
                name: "IX_WorkerShifts_TerminalId",
                table: "WorkerShifts");

            migrationBuilder.DropIndex(
                name: "IX_WorkerShifts_WorkerClosedId",
                table: "WorkerShifts");

            migrationBuilder.DropIndex(
                name: "IX_PayedOrderDebts_WorkerShiftId",
                table: "PayedOrderDebts");

            // These five WorkerShifts columns hold shift cash totals, the terminal link and the
            // closing worker; their stored values are lost.
            migrationBuilder.DropColumn(
                name: "CashAtEndOfShift",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "CashAtStartOfShift",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "TerminalId",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "TotalExternalAmount",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "WorkerClosedId",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "TransactionsAccess",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "DisplayInTheCash",
                table: "PaymentTransactionCategoryItems");

            migrationBuilder.DropColumn(
                name: "TransactionCategoryType",
                table: "PaymentTransactionCategoryItems");

            migrationBuilder.DropColumn(
                name: "IsMain",
                table: "PaymentTransactionCategories");

            // WorkerShiftId can be removed here because its foreign key and index were both
            // dropped earlier in this method.
            migrationBuilder.DropColumn(
                name: "WorkerShiftId",
                table: "PayedOrderDebts");

            migrationBuilder.DropColumn(
                name: "ApplicationCashboxType",
                table: "ApplicationSetting");
        }
    }
}

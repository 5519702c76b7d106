/*
 * An Entity Framework Core migration for TelviDorDbContext. Up adds a required IsMigrated flag to
 * WorkerShifts, adds optional SyncId uuid columns with unique indexes to WorkerShifts, PrePayments
 * and PreOrders, and links AccountTransactions to WorkerShifts through two optional foreign key
 * columns. Down undoes these steps in reverse dependency order: it drops the foreign keys, then
 * the indexes, then the columns.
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
    [Migration("20260502090857_TransactionV2_Module")]
    public partial class TransactionV2_Module : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows need a value when it is added. The
            // default of false supplies that value.
            migrationBuilder.AddColumn<bool>(
                name: "IsMigrated",
                table: "WorkerShifts",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // SyncId is nullable, so rows that already exist in these three tables get null
            // instead of a generated value.
            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "WorkerShifts",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "PrePayments",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "PreOrders",
                type: "uuid",
                nullable: true);

            // AccountTransactions gets two separate nullable references to WorkerShifts,
            // FromWorkerShiftId and WorkerShiftId. A transaction can therefore point to one shift,
            // both shifts or neither.
            migrationBuilder.AddColumn<int>(
                name: "FromWorkerShiftId",
                table: "AccountTransactions",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "WorkerShiftId",
                table: "AccountTransactions",
                type: "integer",
                nullable: true);

            // These indexes are unique, so a second row with the same non-null SyncId in the same
            // table is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_WorkerShifts_SyncId",
                table: "WorkerShifts",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_SyncId",
                table: "PrePayments",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_SyncId",
                table: "PreOrders",
                column: "SyncId",
                unique: true);

            // These indexes are not unique, because many transactions may reference the same
            // shift. They back the two foreign keys created below.
            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_FromWorkerShiftId",
                table: "AccountTransactions",
                column: "FromWorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_WorkerShiftId",
                table: "AccountTransactions",
                column: "WorkerShiftId");

            // The foreign keys are added only after their columns exist. With Restrict, deleting a
            // WorkerShift that is still referenced in either column fails, rather than cascading
            // to the transaction or clearing the reference.
            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactions_WorkerShifts_FromWorkerShiftId",
                table: "AccountTransactions",
                column: "FromWorkerShiftId",
                principalTable: "WorkerShifts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactions_WorkerShifts_WorkerShiftId",
                table: "AccountTransactions",
                column: "WorkerShiftId",
                principalTable: "WorkerShifts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraints come off first, before the indexes and columns they depend on, which
            // mirrors the Up steps in reverse.
            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactions_WorkerShifts_FromWorkerShiftId",
                table: "AccountTransactions");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactions_WorkerShifts_WorkerShiftId",
                table: "AccountTransactions");

            migrationBuilder.DropIndex(
                name: "IX_WorkerShifts_SyncId",
                table: "WorkerShifts");

            migrationBuilder.DropIndex(
                name: "IX_PrePayments_SyncId",
                table: "PrePayments");

            migrationBuilder.DropIndex(
                name: "IX_PreOrders_SyncId",
                table: "PreOrders");

            migrationBuilder.DropIndex(
                name: "IX_AccountTransactions_FromWorkerShiftId",
                table: "AccountTransactions");

            migrationBuilder.DropIndex(
                name: "IX_AccountTransactions_WorkerShiftId",
                table: "AccountTransactions");

            // Dropping these columns discards their data, so a rollback loses the IsMigrated
            // flags, the SyncId values and the transaction-to-shift links. Reapplying Up does not
            // restore them: it recreates IsMigrated as false and leaves the other columns null.
            migrationBuilder.DropColumn(
                name: "IsMigrated",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "PrePayments");

            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "PreOrders");

            migrationBuilder.DropColumn(
                name: "FromWorkerShiftId",
                table: "AccountTransactions");

            migrationBuilder.DropColumn(
                name: "WorkerShiftId",
                table: "AccountTransactions");
        }
    }
}

/*
 * Removes the link from account transactions to worker shifts: Up drops the foreign key, index and
 * column in that order, and Down restores them in reverse.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240226102446_RemoveWorkerShiftTransaction")]
    public partial class RemoveWorkerShiftTransaction : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the constraint and index first leaves nothing that depends on the column
            // when it is removed.
            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactions_WorkerShifts_WorkerShiftId",
                table: "AccountTransactions");

            migrationBuilder.DropIndex(
                name: "IX_AccountTransactions_WorkerShiftId",
                table: "AccountTransactions");

            // Any shift link stored on existing transaction rows is lost here, and Down cannot
            // bring those values back.
            migrationBuilder.DropColumn(
                name: "WorkerShiftId",
                table: "AccountTransactions");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Nullable so existing rows can take the column back; each comes back as null.
            migrationBuilder.AddColumn<int>(
                name: "WorkerShiftId",
                table: "AccountTransactions",
                type: "integer",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_WorkerShiftId",
                table: "AccountTransactions",
                column: "WorkerShiftId");

            // Restrict blocks deleting a shift that a transaction still references.
            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactions_WorkerShifts_WorkerShiftId",
                table: "AccountTransactions",
                column: "WorkerShiftId",
                principalTable: "WorkerShifts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}

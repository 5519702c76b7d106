using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240228095510_AccountTransactinoHistory_Rename")]
    public partial class AccountTransactinoHistory_Rename : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistoreis_Accounts_AccountId",
                table: "AccountTransactionHistoreis");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistoreis_AccountTransactions_AccountTran~",
                table: "AccountTransactionHistoreis");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistoreis_PaymentTransactionCategoryItems~",
                table: "AccountTransactionHistoreis");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistoreis_Workers_WorkerId",
                table: "AccountTransactionHistoreis");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistoreis_Workers_WorkerUpdatedId",
                table: "AccountTransactionHistoreis");

            migrationBuilder.DropPrimaryKey(
                name: "PK_AccountTransactionHistoreis",
                table: "AccountTransactionHistoreis");

            migrationBuilder.RenameTable(
                name: "AccountTransactionHistoreis", newName: "AccountTransactionHistories");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistoreis_WorkerUpdatedId",
                table: "AccountTransactionHistories",
                newName: "IX_AccountTransactionHistories_WorkerUpdatedId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistoreis_WorkerId",
                table: "AccountTransactionHistories",
                newName: "IX_AccountTransactionHistories_WorkerId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistoreis_PaymentTransactionCategoryItemId",
                table: "AccountTransactionHistories",
                newName: "IX_AccountTransactionHistories_PaymentTransactionCategoryItemId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistoreis_AccountTransactionId",
                table: "AccountTransactionHistories",
                newName: "IX_AccountTransactionHistories_AccountTransactionId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistoreis_AccountId",
                table: "AccountTransactionHistories",
                newName: "IX_AccountTransactionHistories_AccountId");

            migrationBuilder.AddPrimaryKey(
                name: "PK_AccountTransactionHistories",
                table: "AccountTransactionHistories",
                column: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistories_Accounts_AccountId",
                table: "AccountTransactionHistories",
                column: "AccountId",
                principalTable: "Accounts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistories_AccountTransactions_AccountTran~",
                table: "AccountTransactionHistories",
                column: "AccountTransactionId",
                principalTable: "AccountTransactions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistories_PaymentTransactionCategoryItems~",
                table: "AccountTransactionHistories",
                column: "PaymentTransactionCategoryItemId",
                principalTable: "PaymentTransactionCategoryItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistories_Workers_WorkerId",
                table: "AccountTransactionHistories",
                column: "WorkerId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistories_Workers_WorkerUpdatedId",
                table: "AccountTransactionHistories",
                column: "WorkerUpdatedId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistories_Accounts_AccountId",
                table: "AccountTransactionHistories");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistories_AccountTransactions_AccountTran~",
                table: "AccountTransactionHistories");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistories_PaymentTransactionCategoryItems~",
                table: "AccountTransactionHistories");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistories_Workers_WorkerId",
                table: "AccountTransactionHistories");

            migrationBuilder.DropForeignKey(
                name: "FK_AccountTransactionHistories_Workers_WorkerUpdatedId",
                table: "AccountTransactionHistories");

            migrationBuilder.DropPrimaryKey(
                name: "PK_AccountTransactionHistories",
                table: "AccountTransactionHistories");

            migrationBuilder.RenameTable(
                name: "AccountTransactionHistories",
                 newName: "AccountTransactionHistoreis");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistories_WorkerUpdatedId",
                table: "AccountTransactionHistoreis",
                newName: "IX_AccountTransactionHistoreis_WorkerUpdatedId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistories_WorkerId",
                table: "AccountTransactionHistoreis",
                newName: "IX_AccountTransactionHistoreis_WorkerId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistories_PaymentTransactionCategoryItemId",
                table: "AccountTransactionHistoreis",
                 newName: "IX_AccountTransactionHistoreis_PaymentTransactionCategoryItemId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistories_AccountTransactionId",
                table: "AccountTransactionHistoreis",
                newName: "IX_AccountTransactionHistoreis_AccountTransactionId");

            migrationBuilder.RenameIndex(
                name: "IX_AccountTransactionHistories_AccountId",
                table: "AccountTransactionHistoreis",
                 newName: "IX_AccountTransactionHistoreis_AccountId");

            migrationBuilder.AddPrimaryKey(
                name: "PK_AccountTransactionHistoreis",
                table: "AccountTransactionHistoreis",
                 column: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistoreis_Accounts_AccountId",
                table: "AccountTransactionHistoreis",
                column: "AccountId",
                principalTable: "Accounts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistoreis_AccountTransactions_AccountTran~",
                table: "AccountTransactionHistoreis",
                column: "AccountTransactionId",
                principalTable: "AccountTransactions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistoreis_PaymentTransactionCategoryItems~",
                table: "AccountTransactionHistoreis",
                column: "PaymentTransactionCategoryItemId",
                principalTable: "PaymentTransactionCategoryItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistoreis_Workers_WorkerId",
                table: "AccountTransactionHistoreis",
                column: "WorkerId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AccountTransactionHistoreis_Workers_WorkerUpdatedId",
                table: "AccountTransactionHistoreis",
                column: "WorkerUpdatedId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}

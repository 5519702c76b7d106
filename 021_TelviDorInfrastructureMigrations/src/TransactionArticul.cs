/*
 * Adds a non-nullable integer ArticulId column to the PaymentTransactionCategoryItems and
 * PaymentTransactionCategories tables. Down drops both columns again.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240311114607_TransactionArticul")]
    public partial class TransactionArticul : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 gives existing rows a value, which a non-nullable column on a
            // non-empty table requires.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "PaymentTransactionCategoryItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "PaymentTransactionCategories",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any stored ArticulId values, and running Up again refills them
            // only with 0.
            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "PaymentTransactionCategoryItems");

            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "PaymentTransactionCategories");
        }
    }
}

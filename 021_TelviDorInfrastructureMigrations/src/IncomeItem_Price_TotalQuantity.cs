/*
 * Reshapes the IncomeItems table with EF Core migrations. Up renames Count to Quantity, adds two
 * required decimal columns and an optional link to IngredientPackings, then backfills one new
 * column from Quantity. Down undoes these steps in reverse order.
 */
#nullable disable

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240822133319_IncomeItem_Price_TotalQuantity")]
    public partial class IncomeItem_Price_TotalQuantity : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Renaming keeps the stored values. The raw SQL at the end refers to the new name, so
            // this step must come before it.
            migrationBuilder.RenameColumn(
                name: "Count",
                table: "IncomeItems",
                newName: "Quantity");

            // The default of 0 lets a NOT NULL column be added to a table that already has rows.
            // The backfill below then overwrites it.
            migrationBuilder.AddColumn<decimal>(
                name: "IncomedQuantity",
                table: "IncomeItems",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: "IngredientMaxPrice",
                table: "IncomeItems",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0m);

            // The column is nullable so existing rows are valid without a packing.
            migrationBuilder.AddColumn<int>(
                name: "IngredientPackingId",
                table: "IncomeItems",
                type: "integer",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_IncomeItems_IngredientPackingId",
                table: "IncomeItems",
                column: "IngredientPackingId");

            // Restrict means a packing that is still referenced by an income item cannot be
            // deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_IncomeItems_IngredientPackings_IngredientPackingId",
                table: "IncomeItems",
                column: "IngredientPackingId",
                principalTable: "IngredientPackings",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // This copies each existing row's Quantity into IncomedQuantity. For example, a row
            // with Quantity 5 ends up with IncomedQuantity 5. It runs once and only backfills rows
            // that exist now.
            migrationBuilder.Sql(@"Update ""IncomeItems"" SET ""IncomedQuantity"" = ""Quantity""");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint is removed first, then the index, so that nothing still depends on
            // IngredientPackingId when that column is dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_IncomeItems_IngredientPackings_IngredientPackingId",
                table: "IncomeItems");

            migrationBuilder.DropIndex(
                name: "IX_IncomeItems_IngredientPackingId",
                table: "IncomeItems");

            // Dropping these columns discards their values.
            migrationBuilder.DropColumn(
                name: "IncomedQuantity",
                table: "IncomeItems");

            migrationBuilder.DropColumn(
                name: "IngredientMaxPrice",
                table: "IncomeItems");

            migrationBuilder.DropColumn(
                name: "IngredientPackingId",
                table: "IncomeItems");

            // This goes last and restores the original column name, keeping its data.
            migrationBuilder.RenameColumn(
                name: "Quantity",
                table: "IncomeItems",
                newName: "Count");
        }
    }
}

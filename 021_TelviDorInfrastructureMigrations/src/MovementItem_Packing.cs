/*
 * Adds an optional link from each movement item to an ingredient packing and a required total
 * quantity, then fills that total for rows that already exist. The steps run in order: add the two
 * columns, index and constrain the link, then copy each row's Quantity into TotalQuantity.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240827083210_MovementItem_Packing")]
    public partial class MovementItem_Packing : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows without a packing remain valid.
            migrationBuilder.AddColumn<int>(
                name: "IngredientPackingId",
                table: "MovementItems",
                type: "integer",
                nullable: true);

            // The 0 default gives existing rows a value until the backfill below overwrites it.
            migrationBuilder.AddColumn<decimal>(
                name: "TotalQuantity",
                table: "MovementItems",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.CreateIndex(
                name: "IX_MovementItems_IngredientPackingId",
                table: "MovementItems",
                column: "IngredientPackingId");

            // Restrict blocks deleting a packing that movement items still reference.
            migrationBuilder.AddForeignKey(
                name: "FK_MovementItems_IngredientPackings_IngredientPackingId",
                table: "MovementItems",
                column: "IngredientPackingId",
                principalTable: "IngredientPackings",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Must run after the column exists; a row with Quantity 3 gets TotalQuantity 3.
            migrationBuilder.Sql("Update \"MovementItems\" Set \"TotalQuantity\" = \"Quantity\" ");
        }
    }
}

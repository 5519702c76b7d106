/*
 * An Entity Framework Core migration that adds integer Priority columns to ProductGroupItems and
 * ProductCategoryGroupItems, plus a nullable ProductCategoryGroupItemId on ProductGroupItems that
 * references ProductCategoryGroupItems.Id. Up makes the changes, and Down undoes them in reverse
 * order, removing the key and index before the column they depend on.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using TelviDor.Infrastructure.Context;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240617092643_ProductGroupItem_Priority")]
    public partial class ProductGroupItem_Priority : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, existing rows need a value when it is added, so
            // each one gets 0.
            migrationBuilder.AddColumn<int>(
                name: "Priority",
                table: "ProductGroupItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Nullable, so existing rows need no value and a product group item may have no
            // category group item.
            migrationBuilder.AddColumn<int>(
                name: "ProductCategoryGroupItemId",
                table: "ProductGroupItems",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "Priority",
                table: "ProductCategoryGroupItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Indexes the new foreign key column so lookups and joins by category group item do
            // not scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_ProductGroupItems_ProductCategoryGroupItemId",
                table: "ProductGroupItems",
                column: "ProductCategoryGroupItemId");

            // With Restrict, deleting a ProductCategoryGroupItems row that is still referenced
            // fails instead of cascading or nulling.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductGroupItems_ProductCategoryGroupItems_ProductCategory~",
                table: "ProductGroupItems",
                column: "ProductCategoryGroupItemId",
                principalTable: "ProductCategoryGroupItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The name must match the one used in Up exactly. The key is dropped before the index
            // and column it uses.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductGroupItems_ProductCategoryGroupItems_ProductCategory~",
                table: "ProductGroupItems");

            migrationBuilder.DropIndex(
                name: "IX_ProductGroupItems_ProductCategoryGroupItemId",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "Priority",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "ProductCategoryGroupItemId",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "Priority",
                table: "ProductCategoryGroupItems");
        }
    }
}

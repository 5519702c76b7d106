/*
 * Adds a price and a title column to product group items and fills them from each item's product,
 * with a Down step that drops both columns. The columns must exist before the copy runs, so the
 * AddColumn calls come first.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240423105644_ProductGroupItem_Price_Title")]
    public partial class ProductGroupItem_Price_Title : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows get 0 through the default, so the non-null constraint holds before the
            // copy.
            migrationBuilder.AddColumn<decimal>(
                name: "Price",
                table: "ProductGroupItems",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<string>(
                name: "Title",
                table: "ProductGroupItems",
                type: "text",
                nullable: true);
            // This UPDATE ... FROM join copies each product's Price and Title onto its items.
            // Items with no matching product keep Price 0 and a null Title.
            migrationBuilder.Sql(@"Update ""ProductGroupItems"" p Set ""Price"" = pp.""Price"" , ""Title"" =pp.""Title"" from ""Products"" pp where pp.""Id"" = p.""ProductId"" ");

        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards the copied values, and reapplying Up copies them again
            // from Products.
            migrationBuilder.DropColumn(
                name: "Price",
                table: "ProductGroupItems");

            migrationBuilder.DropColumn(
                name: "Title",
                table: "ProductGroupItems");
        }
    }
}

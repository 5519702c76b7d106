/*
 * EF Core schema migration that adds a non-nullable boolean ForceActive column to
 * ProductGroupItems and ProductCategoryGroupItems, plus an IsActive column to
 * ProductCategoryGroupItems. Down drops exactly those three columns.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250215101206_ProductGroup_ForceActive")]
    public partial class ProductGroup_ForceActive : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, the default value fills every existing row, so
            // each current row gets false.
            migrationBuilder.AddColumn<bool>(
             name: "ForceActive",
             table: "ProductGroupItems",
             type: "boolean",
             nullable: false,
             defaultValue: false);
            migrationBuilder.AddColumn<bool>(
             name: "ForceActive",
             table: "ProductCategoryGroupItems",
             type: "boolean",
             nullable: false,
             defaultValue: false);
            // Unlike the ForceActive columns, IsActive defaults to true, so existing category
            // group items start with the value true.
            migrationBuilder.AddColumn<bool>(
              name: "IsActive",
              table: "ProductCategoryGroupItems",
              type: "boolean",
              nullable: false,
              defaultValue: true);
        }

        /// <summary>
        /// Dropping the columns discards whatever values they held, so reapplying Up later restores
        /// only the defaults.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "ForceActive", table: "ProductGroupItems");
            migrationBuilder.DropColumn(
                name: "ForceActive", table: "ProductCategoryGroupItems");
            migrationBuilder.DropColumn(
                name: "IsActive", table: "ProductCategoryGroupItems");
        }
    }
}

/*
 * Entity Framework Core migration that adds a nullable text Hash column to the ProductGroups table
 * when applied, and drops that column again when rolled back.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240529094024_ProductGroup_Hash")]
    public partial class ProductGroup_Hash : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Inserts that omit Hash get this one fixed string instead of null, so all such rows
            // share the same value until they are updated.
            migrationBuilder.AddColumn<string>(
                name: "Hash",
                table: "ProductGroups",
                type: "text",
                nullable: true,
                defaultValue: "6EE2F4DE-5E28-4272-8C6E-8C240A756F33");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up, and any stored Hash values are lost.
            migrationBuilder.DropColumn(
                name: "Hash",
                table: "ProductGroups");
        }
    }
}

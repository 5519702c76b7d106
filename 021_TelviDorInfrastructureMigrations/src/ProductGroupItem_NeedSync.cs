/*
 * Adds a required boolean NeedSync column to the ProductGroupItems table through Npgsql, and drops
 * it when the migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240514113950_ProductGroupItem_NeedSync")]
    public partial class ProductGroupItem_NeedSync : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills existing rows, so the non-null constraint holds without a
            // separate data update.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "ProductGroupItems",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping loses any NeedSync values set since Up ran; reapplying Up resets every row
            // to false.
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "ProductGroupItems");
        }
    }
}

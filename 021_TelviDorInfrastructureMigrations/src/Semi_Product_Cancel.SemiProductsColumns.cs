/*
 * Adds three nullable columns, Cancel, ReplyCounter and RestrictDate, to the SemiProducts table
 * through EF Core's migration builder, and Down drops the same three so the schema returns to its
 * earlier shape. The identifier in the Migration attribute orders this step among the context's
 * other migrations.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230708093252_Semi_Product_Cancel")]
    public partial class Semi_Product_Cancel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable with no default, so rows already in SemiProducts get null here rather than
            // making the column add fail.
            migrationBuilder.AddColumn<bool>(
                name: "Cancel",
                table: "SemiProducts",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ReplyCounter",
                table: "SemiProducts",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "RestrictDate",
                table: "SemiProducts",
                type: "timestamp with time zone",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any values stored in these columns, so rolling back and then
            // reapplying leaves them null.
            migrationBuilder.DropColumn(
                name: "Cancel",
                table: "SemiProducts");

            migrationBuilder.DropColumn(
                name: "ReplyCounter",
                table: "SemiProducts");

            migrationBuilder.DropColumn(
                name: "RestrictDate",
                table: "SemiProducts");
        }
    }
}

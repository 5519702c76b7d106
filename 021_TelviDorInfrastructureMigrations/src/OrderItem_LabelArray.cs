/*
 * Adds a required PostgreSQL text-array Labels column to OrderItems and fills it by splitting each
 * non-empty Label on spaces; rolling back drops Labels.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class OrderItem_LabelArray : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The "{}" default gives existing rows an empty array, so NOT NULL holds even where
            // Label is null or empty.
            migrationBuilder.AddColumn<string[]>(
                name: "Labels",
                table: "OrderItems",
                type: "text[]",
                nullable: false,
                defaultValue: "{}"
            );

            // Backfill from legacy space-separated Label into Labels[].
            const string backfill = @"
                UPDATE ""OrderItems""
                SET ""Labels"" = string_to_array(""Label"", ' ')
                WHERE ""Label"" IS NOT NULL AND ""Label"" <> ''";
            // string_to_array splits on every single space, so "red big" becomes {red,big}, while
            // "a  b" becomes {a,"",b}.
            migrationBuilder.Sql(backfill);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Label is only read by Up, so it keeps its old text; anything held only in Labels is
            // lost.
            migrationBuilder.DropColumn(
                name: "Labels",
                table: "OrderItems");
        }
    }
}

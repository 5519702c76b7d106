/*
 * Limits each product to one open recipe snapshot, meaning one with a null ToDate. The SQL step
 * closes surplus open rows, then the ProductId index is rebuilt as unique over open rows only, and
 * the Title column is dropped.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260121063902_RecipeSnapshot_Unique")]
    public partial class RecipeSnapshot_Unique : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // For each product with several open rows, every row except the highest Id gets ToDate
            // set to now; open Ids 3 and 9 leave only 9 open. This must precede the unique index,
            // whose creation would fail on duplicates.
            migrationBuilder.Sql(@"

UPDATE ""RecipeSnapshoots""

SET ""ToDate"" = NOW()

WHERE ""Id"" IN(
    SELECT rs.""Id""

    FROM ""RecipeSnapshoots"" rs

    JOIN(
        SELECT ""ProductId"", MAX(""Id"") AS ""MainId""

        FROM ""RecipeSnapshoots""

        WHERE ""ToDate"" IS NULL

        GROUP BY ""ProductId""

        HAVING COUNT(*) > 1
    ) m ON rs.""ProductId"" = m.""ProductId""

    WHERE rs.""Id"" <> m.""MainId"" AND rs.""ToDate"" IS NULL
);");

            // The new index reuses this name, so the old one goes first.
            migrationBuilder.DropIndex(
                name: "IX_RecipeSnapshoots_ProductId",
                table: "RecipeSnapshoots");

            migrationBuilder.DropColumn(
                name: "Title",
                table: "RecipeSnapshoots");

            // The filter limits uniqueness to open rows, so closed snapshots may share a
            // ProductId.
            migrationBuilder.CreateIndex(
                name: "IX_RecipeSnapshoots_ProductId",
                table: "RecipeSnapshoots",
                column: "ProductId",
                unique: true,
                filter: @"""ToDate"" IS NULL");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Swaps back to the plain non-unique index on ProductId.
            migrationBuilder.DropIndex(
                name: "IX_RecipeSnapshoots_ProductId",
                table: "RecipeSnapshoots");

            migrationBuilder.CreateIndex(
                name: "IX_RecipeSnapshoots_ProductId",
                table: "RecipeSnapshoots",
                column: "ProductId");
        }
    }
}

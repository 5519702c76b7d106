/*
 * Adds a required numeric PortionYield column to RecipeSnapshoots and fills it from Recipes,
 * matching first on ProductId and then on IngredientId. Down removes the column along with its
 * data.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250725064544_RecipeSnaphot_PortionYield")]
    public partial class RecipeSnaphot_PortionYield : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 lets existing rows meet NOT NULL; snapshots with no matching recipe
            // keep 0.
            migrationBuilder.AddColumn<decimal>(
                name: "PortionYield",
                table: "RecipeSnapshoots",
                type: "numeric",
                nullable: false,
                defaultValue: 0m);

            // The two updates run in order, so a snapshot matching by both ProductId and
            // IngredientId ends up with the ingredient recipe's value.
            migrationBuilder.Sql(@"
        UPDATE ""RecipeSnapshoots"" rs
        SET ""PortionYield"" = r.""PortionYield""
        FROM ""Recipes"" r
        WHERE rs.""ProductId"" IS NOT NULL
          AND r.""ProductId"" = rs.""ProductId"";

        UPDATE ""RecipeSnapshoots"" rs
        SET ""PortionYield"" = r.""PortionYield""
        FROM ""Recipes"" r
        WHERE rs.""IngredientId"" IS NOT NULL
          AND r.""IngredientId"" = rs.""IngredientId"";
    ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards the copied values; running Up again copies them again
            // from Recipes.
            migrationBuilder.DropColumn(
                name: "PortionYield",
                table: "RecipeSnapshoots");
        }
    }
}

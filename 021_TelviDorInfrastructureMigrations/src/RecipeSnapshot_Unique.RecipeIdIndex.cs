/*
 * Swaps the non-unique index on RecipeSnapshots.RecipeId for a unique index of the same name, so
 * each RecipeId can appear in at most one snapshot row; Down restores the plain index.
 */
#nullable disable

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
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
            // The old index goes first because the new one reuses its name.
            migrationBuilder.DropIndex(
                name: "IX_RecipeSnapshots_RecipeId",
                table: "RecipeSnapshots");

            // If rows already share a RecipeId, creating this index fails and the migration stops.
            migrationBuilder.CreateIndex(
                name: "IX_RecipeSnapshots_RecipeId",
                table: "RecipeSnapshots",
                column: "RecipeId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_RecipeSnapshots_RecipeId",
                table: "RecipeSnapshots");

            // Without unique, several snapshots may share a RecipeId again.
            migrationBuilder.CreateIndex(
                name: "IX_RecipeSnapshots_RecipeId",
                table: "RecipeSnapshots",
                column: "RecipeId");
        }
    }
}

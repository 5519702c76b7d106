/*
 * EF Core migration for the TelviDor context that renames the worker-deleted reference on
 * IngredientCreations to a worker-canceled reference, adds NeedSync flags to IngredientCreations
 * and IngredientSelfPrices, and adds an integer Status backfilled from IsCanceled. Down undoes the
 * schema steps in reverse order.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231124084746_SemiProductStatusAdded")]
    public partial class SemiProductStatusAdded : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint name embeds the old column name, so it is dropped before the rename
            // and recreated under the new name at the end of Up.
            migrationBuilder.DropForeignKey(
                name: "FK_IngredientCreations_Workers_WorkerDeletedId",
                table: "IngredientCreations");

            migrationBuilder.RenameColumn(
                name: "WorkerDeletedId",
                table: "IngredientCreations",
                newName: "WorkerCanceledId");

            migrationBuilder.RenameIndex(
                name: "IX_IngredientCreations_WorkerDeletedId",
                table: "IngredientCreations",
                newName: "IX_IngredientCreations_WorkerCanceledId");

            // With defaultValue true, every row that already exists is flagged as needing sync
            // when the column is created.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "IngredientSelfPrices",
                type: "boolean",
                nullable: false,
                defaultValue: true);
            
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "IngredientCreations",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // Existing rows first get 0, which the SQL below then overwrites, so this column must
            // exist before that SQL runs.
            migrationBuilder.AddColumn<int>(
                name: "Status",
                table: "IngredientCreations",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddForeignKey(
                name: "FK_IngredientCreations_Workers_WorkerCanceledId",
                table: "IngredientCreations",
                column: "WorkerCanceledId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Names are double-quoted because PostgreSQL folds unquoted identifiers to lower case.
            // Example: an IsCanceled false row gets 1, a true row gets 2, and a row matching
            // neither stays 0.
            var sql = @"Update ""IngredientCreations"" Set ""Status"" =1 where ""IsCanceled"" = false; Update ""IngredientCreations"" Set ""Status"" =2 where ""IsCanceled"" = true";

            migrationBuilder.Sql(sql);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key is removed first so the column rename below can restore the old
            // name, and is recreated against it at the end.
            migrationBuilder.DropForeignKey(
                name: "FK_IngredientCreations_Workers_WorkerCanceledId",
                table: "IngredientCreations");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "IngredientSelfPrices");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "IngredientCreations");
            
            // Dropping Status discards the backfilled values; IsCanceled is not touched by this
            // migration.
            migrationBuilder.DropColumn(
                name: "Status",
                table: "IngredientCreations");

            migrationBuilder.RenameColumn(
                name: "WorkerCanceledId",
                table: "IngredientCreations",
                newName: "WorkerDeletedId");

            migrationBuilder.RenameIndex(
                name: "IX_IngredientCreations_WorkerCanceledId",
                table: "IngredientCreations",
                newName: "IX_IngredientCreations_WorkerDeletedId");

            migrationBuilder.AddForeignKey(
                name: "FK_IngredientCreations_Workers_WorkerDeletedId",
                table: "IngredientCreations",
                column: "WorkerDeletedId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}

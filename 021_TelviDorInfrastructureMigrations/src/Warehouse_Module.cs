/*
 * Reverts a schema change on a PostgreSQL database through EF Core's MigrationBuilder, which EF
 * Core runs when this migration is rolled back. The method works in dependency order: it removes
 * foreign keys first, then the IngredientWarehouses table and the indexes, then the added columns,
 * and then renames columns back. Next it re-adds the removed columns with defaults and makes the
 * ProductId columns non-nullable again. Only then does it rebuild the unique indexes and cascade
 * foreign keys that depend on those restored columns.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Warehouse_Module : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These constraints are dropped before any index or column they involve. Later drops
            // then act on columns that no constraint still refers to.
            migrationBuilder.DropForeignKey(
                name: "FK_Incomes_Warehouses_WarehouseId",
                table: "Incomes");

            migrationBuilder.DropForeignKey(
                name: "FK_IngredientSelfPrices_Warehouses_WarehouseId",
                table: "IngredientSelfPrices");

            migrationBuilder.DropForeignKey(
                name: "FK_IngredientWriteoffs_Warehouses_WarehouseId",
                table: "IngredientWriteoffs");

            migrationBuilder.DropForeignKey(
                name: "FK_InventoryWriteoffs_Warehouses_WarehouseId",
                table: "InventoryWriteoffs");

            migrationBuilder.DropForeignKey(
                name: "FK_Movements_Warehouses_WarehouseId",
                table: "Movements");

            migrationBuilder.DropForeignKey(
                name: "FK_OrderOutComeItems_Warehouses_WarehouseId",
                table: "OrderOutComeItems");

            migrationBuilder.DropForeignKey(
                name: "FK_Products_Warehouses_WarehouseId",
                table: "Products");

            // Recipes and RecipeSnapshoots each lose two constraints here. The Ingredients link
            // goes away for good, while the Products link is dropped only so that ProductId can be
            // altered and the constraint re-added at the end.
            migrationBuilder.DropForeignKey(
                name: "FK_Recipes_Ingredients_IngredientId",
                table: "Recipes");

            migrationBuilder.DropForeignKey(
                name: "FK_Recipes_Products_ProductId",
                table: "Recipes");

            migrationBuilder.DropForeignKey(
                name: "FK_RecipeSnapshoots_Ingredients_IngredientId",
                table: "RecipeSnapshoots");

            migrationBuilder.DropForeignKey(
                name: "FK_RecipeSnapshoots_Products_ProductId",
                table: "RecipeSnapshoots");

            // SemiProductCreationContainers has two separate constraints to Warehouses, one for
            // each direction column. Both are removed before FromWarehouseId and ToWarehouseId are
            // dropped further down.
            migrationBuilder.DropForeignKey(
                name: "FK_SemiProductCreationContainers_Warehouses_FromWarehouseId",
                table: "SemiProductCreationContainers");

            migrationBuilder.DropForeignKey(
                name: "FK_SemiProductCreationContainers_Warehouses_ToWarehouseId",
                table: "SemiProductCreationContainers");

            // Dropping the table discards all of its rows. No step in this method copies that data
            // anywhere first.
            migrationBuilder.DropTable(
                name: "IngredientWarehouses");

            migrationBuilder.DropIndex(
                name: "IX_SemiProductCreationContainers_FromWarehouseId",
                table: "SemiProductCreationContainers");

            migrationBuilder.DropIndex(
                name: "IX_SemiProductCreationContainers_ToWarehouseId",
                table: "SemiProductCreationContainers");

            migrationBuilder.DropIndex(
                name: "IX_RecipeSnapshoots_IngredientId",
                table: "RecipeSnapshoots");

            migrationBuilder.DropIndex(
                name: "IX_Recipes_IngredientId",
                table: "Recipes");

            migrationBuilder.DropIndex(
                name: "IX_Products_WarehouseId",
                table: "Products");

            migrationBuilder.DropIndex(
                name: "IX_OrderOutComeItems_WarehouseId",
                table: "OrderOutComeItems");

            migrationBuilder.DropIndex(
                name: "IX_Movements_WarehouseId",
                table: "Movements");

            migrationBuilder.DropIndex(
                name: "IX_InventoryWriteoffs_WarehouseId",
                table: "InventoryWriteoffs");

            migrationBuilder.DropIndex(
                name: "IX_IngredientWriteoffs_WarehouseId",
                table: "IngredientWriteoffs");

            migrationBuilder.DropIndex(
                name: "IX_IngredientSelfPrices_WarehouseId",
                table: "IngredientSelfPrices");

            // This index is rebuilt below with unique: true. If two IngredientRecipes rows share
            // an IngredientId at rollback time, that CreateIndex call fails.
            migrationBuilder.DropIndex(
                name: "IX_IngredientRecipes_IngredientId",
                table: "IngredientRecipes");

            migrationBuilder.DropIndex(
                name: "IX_Incomes_WarehouseId",
                table: "Incomes");

            // IsDeleted, IsMain and Title are removed together with their values. ArticulId is
            // renamed further down rather than dropped, so its values survive as IngredientId.
            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "Warehouses");

            migrationBuilder.DropColumn(
                name: "IsMain",
                table: "Warehouses");

            migrationBuilder.DropColumn(
                name: "Title",
                table: "Warehouses");

            // The flag is removed from every UnitTypes row. Nothing records its old values.
            migrationBuilder.DropColumn(
                name: "SystemUnitType",
                table: "UnitTypes");

            // SemiProductCreations keeps only PortionYield, which is renamed back to Count below.
            // ContainerQuantity is dropped with its data.
            migrationBuilder.DropColumn(
                name: "ContainerQuantity",
                table: "SemiProductCreations");

            migrationBuilder.DropColumn(
                name: "FromWarehouseId",
                table: "SemiProductCreationContainers");

            migrationBuilder.DropColumn(
                name: "ToWarehouseId",
                table: "SemiProductCreationContainers");

            // The matching foreign keys and indexes were already removed above, so these column
            // drops do not collide with a live constraint.
            migrationBuilder.DropColumn(
                name: "IngredientId",
                table: "RecipeSnapshoots");

            migrationBuilder.DropColumn(
                name: "IngredientId",
                table: "Recipes");

            migrationBuilder.DropColumn(
                name: "PortionYield",
                table: "Recipes");

            migrationBuilder.DropColumn(
                name: "TotalYield",
                table: "Recipes");

            // Gross and the two loss columns are dropped from RecipeItems, while Net, Yield and
            // QuantityInPackaging are kept and renamed below. In RecipeItemSnapshoots, by
            // contrast, the loss columns are renamed, so their data stays.
            migrationBuilder.DropColumn(
                name: "ColdPreparationLoss",
                table: "RecipeItems");

            migrationBuilder.DropColumn(
                name: "Gross",
                table: "RecipeItems");

            migrationBuilder.DropColumn(
                name: "HotPreparationLoss",
                table: "RecipeItems");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "ColdPreparationLoss",
                table: "OrderOutComeItems");

            migrationBuilder.DropColumn(
                name: "HotPreparationLoss",
                table: "OrderOutComeItems");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "OrderOutComeItems");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "Movements");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "InventoryWriteoffs");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "IngredientWriteoffs");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "IngredientSelfPrices");

            // The ingredient cost and weight values are discarded here. They are not moved into
            // another column.
            migrationBuilder.DropColumn(
                name: "AverageSelfPrice",
                table: "Ingredients");

            migrationBuilder.DropColumn(
                name: "WeightPerUnitKg",
                table: "Ingredients");

            migrationBuilder.DropColumn(
                name: "WarehouseId",
                table: "Incomes");

            // Renaming keeps the existing values, so each Warehouses row reuses its ArticulId as
            // IngredientId. That value must then satisfy both the unique index and the Ingredients
            // foreign key created at the end.
            migrationBuilder.RenameColumn(
                name: "ArticulId",
                table: "Warehouses",
                newName: "IngredientId");

            // Count takes over PortionYield's values as they are, with no conversion.
            migrationBuilder.RenameColumn(
                name: "PortionYield",
                table: "SemiProductCreations",
                newName: "Count");

            // Snapshot columns map by position. QuantityInPackaging becomes TotalCount,
            // HotPreparationLoss becomes LossCount and ColdPreparationLoss becomes ConsumeCount.
            migrationBuilder.RenameColumn(
                name: "QuantityInPackaging",
                table: "RecipeItemSnapshoots",
                newName: "TotalCount");

            migrationBuilder.RenameColumn(
                name: "HotPreparationLoss",
                table: "RecipeItemSnapshoots",
                newName: "LossCount");

            migrationBuilder.RenameColumn(
                name: "ColdPreparationLoss",
                table: "RecipeItemSnapshoots",
                newName: "ConsumeCount");

            // RecipeItems uses a different mapping from the snapshots. Yield becomes TotalCount,
            // QuantityInPackaging becomes LossCount and Net becomes ConsumeCount.
            migrationBuilder.RenameColumn(
                name: "Yield",
                table: "RecipeItems",
                newName: "TotalCount");

            migrationBuilder.RenameColumn(
                name: "QuantityInPackaging",
                table: "RecipeItems",
                newName: "LossCount");

            migrationBuilder.RenameColumn(
                name: "Net",
                table: "RecipeItems",
                newName: "ConsumeCount");

            // Because the column is non-nullable, every existing warehouse row is filled with
            // 0.00. The numeric(18,2) type keeps two decimal places, for example 12.345 is stored
            // as 12.35.
            migrationBuilder.AddColumn<decimal>(
                name: "Count",
                table: "Warehouses",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0.0m);

            // Existing rows receive year 1, January 1, midnight in both Created and LastUpdated.
            // The type is a timestamp without time zone, so no offset is stored.
            migrationBuilder.AddColumn<DateTime>(
                name: "Created",
                table: "Warehouses",
                type: "timestamp without time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<DateTime>(
                name: "LastUpdated",
                table: "Warehouses",
                type: "timestamp without time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            // ProductId goes back to non-nullable in both RecipeSnapshoots and Recipes, with 0 as
            // the default. Any row whose ProductId has no match in Products makes the foreign keys
            // added below fail.
            migrationBuilder.AlterColumn<int>(
                name: "ProductId",
                table: "RecipeSnapshoots",
                type: "integer",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "integer",
                oldNullable: true);

            migrationBuilder.AlterColumn<int>(
                name: "ProductId",
                table: "Recipes",
                type: "integer",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "integer",
                oldNullable: true);

            // The column is added to RecipeItemSnapshoots and RecipeItems alike. Every existing
            // row gets 0, whatever unit type that value means to the application.
            migrationBuilder.AddColumn<int>(
                name: "LossUnitType",
                table: "RecipeItemSnapshoots",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "LossUnitType",
                table: "RecipeItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // The index is unique, so each ingredient can appear in at most one Warehouses row.
            // For example, two warehouse rows whose former ArticulId was 5 make this call fail.
            migrationBuilder.CreateIndex(
                name: "IX_Warehouses_IngredientId",
                table: "Warehouses",
                column: "IngredientId",
                unique: true);

            // This rebuilds the index dropped earlier, now as unique. Its success depends on
            // IngredientRecipes holding no duplicate IngredientId values.
            migrationBuilder.CreateIndex(
                name: "IX_IngredientRecipes_IngredientId",
                table: "IngredientRecipes",
                column: "IngredientId",
                unique: true);

            // With Cascade, deleting a product also deletes its Recipes rows. The constraint just
            // below does the same for RecipeSnapshoots.
            migrationBuilder.AddForeignKey(
                name: "FK_Recipes_Products_ProductId",
                table: "Recipes",
                column: "ProductId",
                principalTable: "Products",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_RecipeSnapshoots_Products_ProductId",
                table: "RecipeSnapshoots",
                column: "ProductId",
                principalTable: "Products",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // This comes last because it needs both the renamed IngredientId column and its unique
            // index in place. Cascade means deleting an ingredient removes its warehouse row.
            migrationBuilder.AddForeignKey(
                name: "FK_Warehouses_Ingredients_IngredientId",
                table: "Warehouses",
                column: "IngredientId",
                principalTable: "Ingredients",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}

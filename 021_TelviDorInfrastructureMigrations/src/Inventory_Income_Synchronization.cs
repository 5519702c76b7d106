/*
 * An Entity Framework Core migration that reshapes the write-off and income tables for PostgreSQL.
 * In IngredientWriteoffs, Up renames the deleted-worker column, timestamp and index to canceled
 * versions and re-creates that worker foreign key under the new name. It adds ArticulId, NeedSync,
 * status and IngredientSelfPrice columns across several tables, plus a nullable canceled-worker
 * reference with an index on InventoryWriteoffs. Finally, raw SQL fills the new status columns
 * from IsDeleted. Down drops the added keys, index and columns, then renames the columns back, so
 * values in the dropped columns are lost.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Inventory_Income_Synchronization : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint is dropped before the rename so it can be re-created at the end of Up
            // under a name matching WorkerCanceledId.
            migrationBuilder.DropForeignKey(
                name: "FK_IngredientWriteoffs_Workers_WorkerDeletedId",
                table: "IngredientWriteoffs");

            // A rename keeps the stored values, so each existing row's worker id now sits in
            // WorkerCanceledId.
            migrationBuilder.RenameColumn(
                name: "WorkerDeletedId",
                table: "IngredientWriteoffs",
                newName: "WorkerCanceledId");

            // Existing timestamps carry over unchanged into CanceledAt.
            migrationBuilder.RenameColumn(
                name: "DeletedAt",
                table: "IngredientWriteoffs",
                newName: "CanceledAt");

            // Only the index is renamed, so its contents are kept rather than rebuilt.
            migrationBuilder.RenameIndex(
                name: "IX_IngredientWriteoffs_WorkerDeletedId",
                table: "IngredientWriteoffs",
                newName: "IX_IngredientWriteoffs_WorkerCanceledId");

            // The column is non-nullable, so the default of 0 is what every existing row receives;
            // no foreign key is created for ArticulId in this migration.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "InventoryWriteoffs",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Nullable with no default, so existing rows get NULL here.
            migrationBuilder.AddColumn<DateTime>(
                name: "CanceledAt",
                table: "InventoryWriteoffs",
                type: "timestamp without time zone",
                nullable: true);

            // Nullable so existing rows need no worker; the index and foreign key for this column
            // are added further down in Up.
            migrationBuilder.AddColumn<int>(
                name: "CanceledWorkerId",
                table: "InventoryWriteoffs",
                type: "integer",
                nullable: true);

            // The 0 default only fills existing rows until the SQL at the end of Up sets them to 1
            // or 2 from IsDeleted.
            migrationBuilder.AddColumn<int>(
                name: "InventoryStatus",
                table: "InventoryWriteoffs",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Existing rows start with NeedSync set to false.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "InventoryWriteoffs",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "InventoryWriteoffItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // numeric(18,2) holds 18 digits, 2 of them after the point, so PostgreSQL stores
            // 12.345 as 12.35; existing rows get 0.
            migrationBuilder.AddColumn<decimal>(
                name: "IngredientSelfPrice",
                table: "InventoryWriteoffItems",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0m);

            // Existing history item rows get 0, like the other ArticulId columns.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "InventoryWriteoffItemHistories",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "InventoryWriteoffHistories",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Existing history rows get false.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "InventoryWriteoffHistories",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Existing ingredient write-off rows get 0 as their ArticulId.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "IngredientWriteoffs",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Same precision and zero default as the item-level IngredientSelfPrice.
            migrationBuilder.AddColumn<decimal>(
                name: "IngredientSelfPrice",
                table: "IngredientWriteoffs",
                type: "numeric(18,2)",
                precision: 18,
                scale: 2,
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "IngredientWriteoffs",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // The 0 default is overwritten for existing rows by the first SQL statement at the end
            // of Up.
            migrationBuilder.AddColumn<int>(
                name: "Status",
                table: "IngredientWriteoffs",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "Incomes",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // The 0 default is overwritten for existing rows by the Incomes SQL statement below.
            migrationBuilder.AddColumn<int>(
                name: "IncomeStatus",
                table: "Incomes",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Indexes the new CanceledWorkerId column that the foreign key below points from.
            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffs_CanceledWorkerId",
                table: "InventoryWriteoffs",
                column: "CanceledWorkerId");

            // Restrict makes deleting a Workers row fail while any ingredient write-off still
            // names it in WorkerCanceledId.
            migrationBuilder.AddForeignKey(
                name: "FK_IngredientWriteoffs_Workers_WorkerCanceledId",
                table: "IngredientWriteoffs",
                column: "WorkerCanceledId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Same Restrict rule for InventoryWriteoffs; NULL values are allowed because the
            // column is nullable.
            migrationBuilder.AddForeignKey(
                name: "FK_InventoryWriteoffs_Workers_CanceledWorkerId",
                table: "InventoryWriteoffs",
                column: "CanceledWorkerId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // This must run after the Status column exists. Two statements in one call map
            // IsDeleted false to 1 and true to 2, so a row with IsDeleted = true ends with Status
            // = 2.
            migrationBuilder.Sql("Update \"IngredientWriteoffs\" Set \"Status\" =1 where \"IsDeleted\" = false; Update \"IngredientWriteoffs\" Set \"Status\" =2 where \"IsDeleted\" = true");

            // Same mapping for Incomes: not deleted becomes 1, deleted becomes 2.
            migrationBuilder.Sql("Update \"Incomes\" Set \"IncomeStatus\" =1 where \"IsDeleted\" = false; Update \"Incomes\" Set \"IncomeStatus\" =2 where \"IsDeleted\" = true");

            // Same mapping for InventoryWriteoffs into InventoryStatus.
            migrationBuilder.Sql("Update \"InventoryWriteoffs\" Set \"InventoryStatus\" =1 where \"IsDeleted\" = false; Update \"InventoryWriteoffs\" Set \"InventoryStatus\" =2 where \"IsDeleted\" = true");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys go first because their columns are renamed or dropped later in Down.
            migrationBuilder.DropForeignKey(
                name: "FK_IngredientWriteoffs_Workers_WorkerCanceledId",
                table: "IngredientWriteoffs");

            migrationBuilder.DropForeignKey(
                name: "FK_InventoryWriteoffs_Workers_CanceledWorkerId",
                table: "InventoryWriteoffs");

            // The index is removed before the column it covers is dropped.
            migrationBuilder.DropIndex(
                name: "IX_InventoryWriteoffs_CanceledWorkerId",
                table: "InventoryWriteoffs");

            // Each column dropped from here on loses its data. Up does not rebuild these values,
            // so re-applying Up resets them to defaults and recomputes the status columns from
            // IsDeleted.
            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "InventoryWriteoffs");

            migrationBuilder.DropColumn(
                name: "CanceledAt",
                table: "InventoryWriteoffs");

            migrationBuilder.DropColumn(
                name: "CanceledWorkerId",
                table: "InventoryWriteoffs");

            migrationBuilder.DropColumn(
                name: "InventoryStatus",
                table: "InventoryWriteoffs");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "InventoryWriteoffs");

            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "InventoryWriteoffItems");

            migrationBuilder.DropColumn(
                name: "IngredientSelfPrice",
                table: "InventoryWriteoffItems");

            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "InventoryWriteoffItemHistories");

            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "InventoryWriteoffHistories");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "InventoryWriteoffHistories");

            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "IngredientWriteoffs");

            migrationBuilder.DropColumn(
                name: "IngredientSelfPrice",
                table: "IngredientWriteoffs");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "IngredientWriteoffs");

            // Dropping Status discards the values backfilled from IsDeleted; IsDeleted itself is
            // untouched.
            migrationBuilder.DropColumn(
                name: "Status",
                table: "IngredientWriteoffs");

            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "Incomes");

            migrationBuilder.DropColumn(
                name: "IncomeStatus",
                table: "Incomes");

            // The rename back runs after the new foreign keys are gone, so no constraint
            // references the canceled column names.
            migrationBuilder.RenameColumn(
                name: "WorkerCanceledId",
                table: "IngredientWriteoffs",
                newName: "WorkerDeletedId");

            migrationBuilder.RenameColumn(
                name: "CanceledAt",
                table: "IngredientWriteoffs",
                newName: "DeletedAt");

            // Restores the old index name so it matches the model before this migration.
            migrationBuilder.RenameIndex(
                name: "IX_IngredientWriteoffs_WorkerCanceledId",
                table: "IngredientWriteoffs",
                newName: "IX_IngredientWriteoffs_WorkerDeletedId");

            // The original constraint is re-created only once the column is named WorkerDeletedId
            // again, with the same Restrict rule as before.
            migrationBuilder.AddForeignKey(
                name: "FK_IngredientWriteoffs_Workers_WorkerDeletedId",
                table: "IngredientWriteoffs",
                column: "WorkerDeletedId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}

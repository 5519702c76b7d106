/*
 * Entity Framework Core migration that adds three nullable text columns to Warehouses and turns
 * the single warehouse link on Movements into a source and destination pair. Up renames
 * WarehouseId to FromWarehouseId with its index and foreign key, then adds a nullable
 * ToWarehouseId with its own index and foreign key, both with Restrict on delete. Down drops the
 * constraints and added columns first, then renames the source column back and restores its
 * original foreign key.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250221111921_Movement_Inner")]
    public partial class Movement_Inner : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Warehouses columns are nullable, so existing rows get null and need no default
            // value.
            migrationBuilder.AddColumn<string>(
                name: "CompanyId",
                table: "Warehouses",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CompanyName",
                table: "Warehouses",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "OrgCode",
                table: "Warehouses",
                type: "text",
                nullable: true);

            // The old constraint is dropped before the rename and added back further down under a
            // name that matches FromWarehouseId.
            migrationBuilder.DropForeignKey(
                name: "FK_Movements_Warehouses_WarehouseId",
                table: "Movements");

            // A rename keeps the stored values: a movement with WarehouseId 5 ends up with
            // FromWarehouseId 5.
            migrationBuilder.RenameColumn(
                name: "WarehouseId",
                table: "Movements",
                newName: "FromWarehouseId");

            migrationBuilder.RenameIndex(
                name: "IX_Movements_WarehouseId",
                table: "Movements",
                newName: "IX_Movements_FromWarehouseId");

            migrationBuilder.AddForeignKey(
                name: "FK_Movements_Warehouses_FromWarehouseId",
                table: "Movements",
                column: "FromWarehouseId",
                principalTable: "Warehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Being nullable, ToWarehouseId is null on every existing movement, and the foreign
            // key accepts a null value.
            migrationBuilder.AddColumn<int>(
                name: "ToWarehouseId",
                table: "Movements",
                type: "integer",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_Movements_ToWarehouseId",
                table: "Movements",
                column: "ToWarehouseId");

            // With Restrict, deleting a warehouse still named as a destination is rejected while
            // such movements exist.
            migrationBuilder.AddForeignKey(
                name: "FK_Movements_Warehouses_ToWarehouseId",
                table: "Movements",
                column: "ToWarehouseId",
                principalTable: "Warehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both foreign keys are removed first, so no constraint still refers to a column that
            // is dropped or renamed below.
            migrationBuilder.DropForeignKey(
                name: "FK_Movements_Warehouses_FromWarehouseId",
                table: "Movements");

            migrationBuilder.DropForeignKey(
                name: "FK_Movements_Warehouses_ToWarehouseId",
                table: "Movements");

            migrationBuilder.DropIndex(
                name: "IX_Movements_ToWarehouseId",
                table: "Movements");

            // Dropping these columns discards their data, and running Up again brings them back
            // only as nulls.
            migrationBuilder.DropColumn(
                name: "CompanyId",
                table: "Warehouses");

            migrationBuilder.DropColumn(
                name: "CompanyName",
                table: "Warehouses");

            migrationBuilder.DropColumn(
                name: "OrgCode",
                table: "Warehouses");

            // Each movement's destination warehouse is lost when this column is dropped.
            migrationBuilder.DropColumn(
                name: "ToWarehouseId",
                table: "Movements");

            // The source column is renamed back, so every movement keeps its warehouse.
            migrationBuilder.RenameColumn(
                name: "FromWarehouseId",
                table: "Movements",
                newName: "WarehouseId");

            migrationBuilder.RenameIndex(
                name: "IX_Movements_FromWarehouseId",
                table: "Movements",
                newName: "IX_Movements_WarehouseId");

            // The restored constraint uses the same Restrict rule as the one Up removed.
            migrationBuilder.AddForeignKey(
                name: "FK_Movements_Warehouses_WarehouseId",
                table: "Movements",
                column: "WarehouseId",
                principalTable: "Warehouses",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}

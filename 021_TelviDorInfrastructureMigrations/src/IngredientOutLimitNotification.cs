/*
 * Changes the database schema through Entity Framework Core. Up adds a required boolean
 * NotifyOutOfLimit to Ingredients, makes
 * IngredientCreationIngredientItems.IngredientCreationItemId non-nullable, and switches its
 * foreign key from restrict to cascade delete. Down undoes each of these steps in the same order.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231027135519_IngredientOutLimitNotification")]
    public partial class IngredientOutLimitNotification : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign key is removed before its column is altered and recreated afterwards, so
            // the constraint never covers the column while its nullability changes.
            migrationBuilder.DropForeignKey(
                name: "FK_IngredientCreationIngredientItems_IngredientCreationItems_I~",
                table: "IngredientCreationIngredientItems");

            // Existing ingredient rows receive false, since a non-nullable column needs a value
            // for every row.
            migrationBuilder.AddColumn<bool>(
                name: "NotifyOutOfLimit",
                table: "Ingredients",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Rows need a non-null id from now on. Any row given the default 0 must match an
            // existing IngredientCreationItems Id, or the foreign key added next cannot be
            // created.
            migrationBuilder.AlterColumn<int>(
                name: "IngredientCreationItemId",
                table: "IngredientCreationIngredientItems",
                type: "integer",
                nullable: false,
                defaultValue: 0,
                oldClrType: typeof(int),
                oldType: "integer",
                oldNullable: true);

            // With cascade, deleting an IngredientCreationItems row also deletes the
            // IngredientCreationIngredientItems rows that point to it.
            migrationBuilder.AddForeignKey(
                name: "FK_IngredientCreationIngredientItems_IngredientCreationItems_I~",
                table: "IngredientCreationIngredientItems",
                column: "IngredientCreationItemId",
                principalTable: "IngredientCreationItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_IngredientCreationIngredientItems_IngredientCreationItems_I~",
                table: "IngredientCreationIngredientItems");

            migrationBuilder.DropColumn(
                name: "NotifyOutOfLimit",
                table: "Ingredients");

            // Null is allowed again, so no default value is needed here.
            migrationBuilder.AlterColumn<int>(
                name: "IngredientCreationItemId",
                table: "IngredientCreationIngredientItems",
                type: "integer",
                nullable: true,
                oldClrType: typeof(int),
                oldType: "integer");

            // Restrict brings back the old rule: deleting a parent row that is still referenced is
            // rejected.
            migrationBuilder.AddForeignKey(
                name: "FK_IngredientCreationIngredientItems_IngredientCreationItems_I~",
                table: "IngredientCreationIngredientItems",
                column: "IngredientCreationItemId",
                principalTable: "IngredientCreationItems",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}

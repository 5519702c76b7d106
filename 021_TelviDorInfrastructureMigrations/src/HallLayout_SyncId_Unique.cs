/*
 * Schema migration that removes Label from OrderItems and makes SyncId unique in the three hall
 * layout tables; Down drops those indexes and re-adds Label as nullable text.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20251218061539_HallLayout_SyncId_Unique")]
    public partial class HallLayout_SyncId_Unique : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored labels, and Down recreates the column empty,
            // not the old values.
            migrationBuilder.DropColumn(
                name: "Label",
                table: "OrderItems");

            // Each unique index creation fails if its table already holds duplicate SyncId values,
            // so existing rows must be deduplicated before Up runs.
            migrationBuilder.CreateIndex(
                name: "IX_HallLayoutsSetting_SyncId",
                table: "HallLayoutsSetting",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HallLayouts_SyncId",
                table: "HallLayouts",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HallLayoutElements_SyncId",
                table: "HallLayoutElements",
                column: "SyncId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Once these indexes are dropped, duplicate SyncId values can be stored again.
            migrationBuilder.DropIndex(
                name: "IX_HallLayoutsSetting_SyncId",
                table: "HallLayoutsSetting");

            migrationBuilder.DropIndex(
                name: "IX_HallLayouts_SyncId",
                table: "HallLayouts");

            migrationBuilder.DropIndex(
                name: "IX_HallLayoutElements_SyncId",
                table: "HallLayoutElements");

            // Nullable, so existing OrderItems rows can take the new column without a default
            // value.
            migrationBuilder.AddColumn<string>(
                name: "Label",
                table: "OrderItems",
                type: "text",
                nullable: true);
        }
    }
}

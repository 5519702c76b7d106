/*
 * Entity Framework Core migration that removes five string color columns from the KioskUISetting
 * table when applied and re-creates them when reverted. Up and Down name the same table and the
 * same five columns, so reverting after applying returns the schema to its earlier shape, though
 * not its data.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Remove_KioskSettingSomeProperties : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each DropColumn removes the column together with its stored values, so color
            // settings held in these five columns are lost once Up runs.
            migrationBuilder.DropColumn(
                name: "CartNotiifcationIconBackgroundColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "CartNotiifcationIconForegroundColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "LanguageItemBorderdColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "ModalHeaderBackgroundColor",
                table: "KioskUISetting");

            migrationBuilder.DropColumn(
                name: "ModalHeaderForegroundColor",
                table: "KioskUISetting");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Restored columns are nullable text, which lets them be added to a table that already
            // has rows; every existing row gets null, not the values Up discarded.
            migrationBuilder.AddColumn<string>(
                name: "CartNotiifcationIconBackgroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CartNotiifcationIconForegroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "LanguageItemBorderdColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModalHeaderBackgroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);

            // Last restore, matching the final DropColumn in Up, so each column Up drops has
            // exactly one AddColumn here.
            migrationBuilder.AddColumn<string>(
                name: "ModalHeaderForegroundColor",
                table: "KioskUISetting",
                type: "text",
                nullable: true);
        }
    }
}

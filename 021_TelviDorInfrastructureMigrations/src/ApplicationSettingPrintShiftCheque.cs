/*
 * Adds two required boolean settings columns to the ApplicationSetting table through an Entity
 * Framework Core migration: Up creates them, and Down drops the same two columns to undo it.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240226122459_ApplicationSettingPrintShiftCheque")]
    public partial class ApplicationSettingPrintShiftCheque : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is NOT NULL, the default fills every existing row, so each one
            // starts with false here.
            migrationBuilder.AddColumn<bool>(
                name: "PrintShiftInfromationWhenItsOpened",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Unlike the first column, this one defaults to true, so existing rows start with it
            // switched on.
            migrationBuilder.AddColumn<bool>(
                name: "PrintShiftOrderInfromationWhenItsClosed",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards whatever values rows held in them.
            migrationBuilder.DropColumn(
                name: "PrintShiftInfromationWhenItsOpened",
                table: "ApplicationSetting");

            migrationBuilder.DropColumn(
                name: "PrintShiftOrderInfromationWhenItsClosed",
                table: "ApplicationSetting");
        }
    }
}

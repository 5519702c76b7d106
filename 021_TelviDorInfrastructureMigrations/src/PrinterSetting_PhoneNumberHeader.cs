/*
 * Adds three non-nullable columns to the PrinterSettings table when applied, and removes the same
 * three when rolled back. Existing rows receive the given defaults, so no separate backfill step
 * is needed.
 */
#nullable disable

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230818085518_PrinterSetting_PhoneNumberHeader")]
    public partial class PrinterSetting_PhoneNumberHeader : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A non-nullable column added to a table that already has rows needs a default, so
            // existing rows get 0 here.
            migrationBuilder.AddColumn<int>(
                name: "HeaderPhoneNumberFontWeight",
                table: "PrinterSettings",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Existing rows start with a font size of 0.0 until they are updated.
            migrationBuilder.AddColumn<double>(
                name: "HeaderPhoneNumberTextFontSize",
                table: "PrinterSettings",
                type: "double precision",
                nullable: false,
                defaultValue: 0.0);

            // Existing rows start as false.
            migrationBuilder.AddColumn<bool>(
                name: "ShowPhoneNumberInsteadOfOrderNumber",
                table: "PrinterSettings",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any values stored in them; reapplying Up brings back
            // only the defaults.
            migrationBuilder.DropColumn(
                name: "HeaderPhoneNumberFontWeight",
                table: "PrinterSettings");

            migrationBuilder.DropColumn(
                name: "HeaderPhoneNumberTextFontSize",
                table: "PrinterSettings");

            migrationBuilder.DropColumn(
                name: "ShowPhoneNumberInsteadOfOrderNumber",
                table: "PrinterSettings");
        }
    }
}

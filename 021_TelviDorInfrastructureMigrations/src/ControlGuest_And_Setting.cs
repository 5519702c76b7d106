/*
 * Adds three non-null columns to existing tables: a boolean on Workers, a boolean on
 * PrinterKitchenSetting and an integer on ApplicationSetting. Down drops the same three columns,
 * returning the schema to its earlier shape.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240613064703_ControlGuest_And_Setting")]
    public partial class ControlGuest_And_Setting : Migration
    {
        /// <summary>
        /// Each column is non-nullable, so rows already in the table take the given default when
        /// the column is added.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "ControlGuestCount",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Defaults to true, unlike ControlGuestCount, so existing printer setting rows start
            // with the flag on.
            migrationBuilder.AddColumn<bool>(
                name: "DisplayGuestIdentity",
                table: "PrinterKitchenSetting",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // Existing ApplicationSetting rows start with CartVersion 0.
            migrationBuilder.AddColumn<int>(
                name: "CartVersion",
                table: "ApplicationSetting",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <summary>
        /// Dropping discards any stored values, so running Up again restores only the defaults, not
        /// earlier data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "ControlGuestCount",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "DisplayGuestIdentity",
                table: "PrinterKitchenSetting");

            migrationBuilder.DropColumn(
                name: "CartVersion",
                table: "ApplicationSetting");
        }
    }
}

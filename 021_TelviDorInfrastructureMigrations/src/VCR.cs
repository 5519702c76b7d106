/*
 * Schema migration for TelviDorDbContext that renames the device and setting tables, then adds
 * flag, integer and company text columns to them under their new names.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231114120741_VCR")]
    public partial class VCR : Migration
    {
        /// <summary>
        /// The renames run first because every AddColumn below targets the new table names, so
        /// moving them later would point those calls at tables that do not exist yet.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameTable(
                name: "RegosDevices",
                newName: "VCRDevices");

            migrationBuilder.RenameTable(
                name: "RegosSetting",
                newName: "VCRSettings");

            // Non-nullable with a default, so existing device rows get false rather than breaking
            // the not-null rule.
            migrationBuilder.AddColumn<bool>(
                name: "IdentifyOnlyByToken",
                table: "VCRDevices",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsActive",
                table: "VCRSettings",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Existing setting rows receive IsActive false and VCR 0 through these defaults.
            migrationBuilder.AddColumn<int>(
                name: "VCR",
                table: "VCRSettings",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // These text columns are nullable with no default, so existing rows hold null in them.
            migrationBuilder.AddColumn<string>(
                name: "CompanyName",
                table: "VCRSettings",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CompnayAddress",
                table: "VCRSettings",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CompnayINN",
                table: "VCRSettings",
                type: "text",
                nullable: true);
        }
    }
}

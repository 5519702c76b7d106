/*
 * Adds three non-nullable boolean columns to the database schema and removes them on rollback. Up
 * adds two flags to MxikPrefixes and one to ApplicationSetting, and Down drops those same three
 * columns.
 */
#nullable disable
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
namespace TelviDor.Infrastructure.Migrations;
[DbContext(typeof(TelviDorDbContext))]
[Migration("20260924101826_MxikCache_CashRestricted")]
public partial class MxikCache_CashRestricted : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Because the column is non-nullable, the default is needed to fill rows that already
        // exist, so every current prefix starts with false.
        migrationBuilder.AddColumn<bool>(
            name: "CashRestricted",
            table: "MxikPrefixes",
            type: "boolean",
            nullable: false,
            defaultValue: false);
        migrationBuilder.AddColumn<bool>(
            name: "ScanNotRequired",
            table: "MxikPrefixes",
            type: "boolean",
            nullable: false,
            defaultValue: false);
        // Unlike the two prefix flags, this default is true, so existing settings rows come out
        // with IsCatering set.
        migrationBuilder.AddColumn<bool>(
            name: "IsCatering",
            table: "ApplicationSetting",
			type: "boolean",
            nullable: false,
            defaultValue: true);
    }

    /// <summary>
    /// Dropping the columns discards whatever values were stored in them, so a later Up restores
    /// only the defaults.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropColumn(
            name: "CashRestricted",
            table: "MxikPrefixes");
        migrationBuilder.DropColumn(
            name: "ScanNotRequired",
            table: "MxikPrefixes");
        migrationBuilder.DropColumn(
            name: "IsCatering",
            table: "ApplicationSetting");
    }
}

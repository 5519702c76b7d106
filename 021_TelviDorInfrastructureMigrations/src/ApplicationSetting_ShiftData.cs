/*
 * Adds an integer ShiftClosedData column to ApplicationSetting and fills it from the existing
 * PrintShiftOrderInfromationWhenItsClosed flag; Down removes the column again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Migrations;


namespace TelviDor.Infrastructure.Migrations;

[DbContext(typeof(TelviDorDbContext))]
[Migration("20240607111925_ApplicationSetting_ShiftData")]
public partial class ApplicationSetting_ShiftData : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The column must exist before the backfill statements below can reference it; existing
        // rows start at 0.
        migrationBuilder.AddColumn<int>(
            name: "ShiftClosedData",
            table: "ApplicationSetting",
            type: "integer",
            nullable: false,
            defaultValue: 0);

        var sqlAllDontShow = @"Update ""ApplicationSetting"" Set ""ShiftClosedData"" = 0 where ""PrintShiftOrderInfromationWhenItsClosed"" = false";
        // Rows whose flag is true become 2; rows with a null flag match neither statement and keep
        // 0.
        var sqlAllShow = @"Update ""ApplicationSetting"" Set ""ShiftClosedData"" = 2 where ""PrintShiftOrderInfromationWhenItsClosed"" = true";

        migrationBuilder.Sql(sqlAllDontShow);
        migrationBuilder.Sql(sqlAllShow);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Only the new column is dropped, and the boolean flag is left as it is.
        migrationBuilder.DropColumn(
            name: "ShiftClosedData",
            table: "ApplicationSetting");
    }
}

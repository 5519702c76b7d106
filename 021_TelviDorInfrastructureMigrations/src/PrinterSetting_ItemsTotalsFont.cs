/*
 * Adds four non-nullable font size and weight columns to the PrinterSettings table in Up and drops
 * the same four in Down. EF Core runs Up when the migration is applied and Down when it is
 * reverted, and the attributes bind it to TelviDorDbContext under its migration id.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace TelviDor.Infrastructure.Migrations;

/// <inheritdoc />
[DbContext(typeof(TelviDorDbContext))]
[Migration("20260306051900_PrinterSetting_ItemsTotalsFont")]
public partial class PrinterSetting_ItemsTotalsFont : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The column is non-nullable, so rows already in the table are filled with 14.0 and the
        // add succeeds.
        migrationBuilder.AddColumn<double>(
            name: "ItemsFontSize",
            table: "PrinterSettings",
            type: "double precision",
            nullable: false,
            defaultValue: 14.0);

        // Existing rows get 400 as the item weight.
        migrationBuilder.AddColumn<int>(
            name: "ItemsFontWeight",
            table: "PrinterSettings",
            type: "integer",
            nullable: false,
            defaultValue: 400);

        // The totals size defaults to 16.0, two above the item size.
        migrationBuilder.AddColumn<double>(
            name: "TotalsFontSize",
            table: "PrinterSettings",
            type: "double precision",
            nullable: false,
            defaultValue: 16.0);

        // The totals weight defaults to 700, higher than the item weight's 400.
        migrationBuilder.AddColumn<int>(
            name: "TotalsFontWeight",
            table: "PrinterSettings",
            type: "integer",
            nullable: false,
            defaultValue: 700);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping a column discards its stored values, and reapplying Up brings back only the
        // defaults.
        migrationBuilder.DropColumn(
            name: "ItemsFontSize",
            table: "PrinterSettings");

        migrationBuilder.DropColumn(
            name: "ItemsFontWeight",
            table: "PrinterSettings");

        migrationBuilder.DropColumn(
            name: "TotalsFontSize",
            table: "PrinterSettings");

        // This is the last of the four columns that Up added.
        migrationBuilder.DropColumn(
            name: "TotalsFontWeight",
            table: "PrinterSettings");
    }
}

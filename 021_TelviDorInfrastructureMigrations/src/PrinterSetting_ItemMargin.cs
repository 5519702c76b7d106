/*
 * An Entity Framework Core migration that gives the PrinterSettings table a non-nullable
 * floating-point ItemVerticalMargin column in Up and removes it again in Down.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260308164111_PrinterSetting_ItemMargin")]
    public partial class PrinterSetting_ItemMargin : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows need a value; each one receives 3.
            migrationBuilder.AddColumn<double>(
                name: "ItemVerticalMargin",
                table: "PrinterSettings",
                type: "double precision",
                nullable: false,
                defaultValue: 3);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored margins, and re-running Up resets every row
            // to 3.
            migrationBuilder.DropColumn(
                name: "ItemVerticalMargin",
                table: "PrinterSettings");
        }
    }
}

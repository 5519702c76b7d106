/*
 * Adds a required boolean PrintHallTitle column to PrinterKitchenSetting, and Down drops it again.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
[DbContext(typeof(TelviDorDbContext))]
[Migration("20230719064814_KitchenSetting_HallTitle")]
public partial class KitchenSetting_HallTitle : Migration
{
protected override void Up(MigrationBuilder migrationBuilder)
{
// The false default fills existing rows, which a non-null column needs.
migrationBuilder.AddColumn<bool>(
name: "PrintHallTitle",
table: "PrinterKitchenSetting",
type: "boolean",
nullable: false,
defaultValue: false);
}

protected override void Down(MigrationBuilder migrationBuilder)
{
// Values stored in the column are lost, so running Up again resets every row to false.
migrationBuilder.DropColumn(
name: "PrintHallTitle",
table: "PrinterKitchenSetting");
}
}
}

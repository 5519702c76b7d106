using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250603123909_QuavonoPrinterSetting")]
    public partial class QuavonoPrinterSetting : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "QuavonoText",
                table: "PrinterSettings",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<double>(
                name: "QuavonoTextFontSize",
                table: "PrinterSettings",
                type: "double precision",
                nullable: false,
                defaultValue: 0.0);

            migrationBuilder.AddColumn<int>(
                name: "QuavonoTextFontWeight",
                table: "PrinterSettings",
                type: "integer",
                nullable: false,
                defaultValue: 0);
            var sqlString = $"Update \"PrinterSettings\" set \"QuavonoText\" = \'Сканируйте qr код и оплатите заказ\',\"QuavonoTextFontSize\" = 14, \"QuavonoTextFontWeight\" = 700 ";
            migrationBuilder.Sql(sqlString);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "QuavonoText",
                table: "PrinterSettings");

            migrationBuilder.DropColumn(
                name: "QuavonoTextFontSize",
                table: "PrinterSettings");

            migrationBuilder.DropColumn(
                name: "QuavonoTextFontWeight",
                table: "PrinterSettings");
        }
    }
}

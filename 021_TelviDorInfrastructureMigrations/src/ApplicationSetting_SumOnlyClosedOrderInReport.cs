/*
 * Entity Framework Core migration that adds a non-nullable boolean SumOnlyClosedOrderInReport
 * column to the ApplicationSetting table, and drops it again on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230920053737_ApplicationSetting_SumOnlyClosedOrderInReport")]
    public partial class ApplicationSetting_SumOnlyClosedOrderInReport : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive false, since a non-nullable column needs a value for every row
            // already in the table.
            migrationBuilder.AddColumn<bool>(
                name: "SumOnlyClosedOrderInReport",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards the stored values, so rolling back and then reapplying
            // resets every row to false.
            migrationBuilder.DropColumn(
                name: "SumOnlyClosedOrderInReport",
                table: "ApplicationSetting");
        }
    }
}

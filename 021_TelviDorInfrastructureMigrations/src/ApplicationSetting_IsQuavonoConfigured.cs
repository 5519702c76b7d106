/*
 * EF Core migration for TelviDorDbContext: Up adds a non-nullable boolean column to
 * ApplicationSetting, and Down drops it again.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240808093721_ApplicationSetting_IsQuavonoConfigured")]
    public partial class ApplicationSetting_IsQuavonoConfigured : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills in existing rows, which a non-nullable column added to a
            // populated table needs.
            migrationBuilder.AddColumn<bool>(
                name: "IsQuavonoSettingConfigurated",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Stored values are lost, and rerunning Up recreates the column with every row false.
            migrationBuilder.DropColumn(
                name: "IsQuavonoSettingConfigurated",
                table: "ApplicationSetting");
        }
    }
}

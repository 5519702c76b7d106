/*
 * Adds a required boolean column, UseNewCustomerSelection, to the ApplicationSetting table, and
 * Down removes it again. Up must run before any code reads the column.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260707100001_AppSetting_UseNewCustomerSelection")]
    public partial class AppSetting_UseNewCustomerSelection : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows need a default to be filled in. Each of
            // them reads false until it is changed.
            migrationBuilder.AddColumn<bool>(
                name: "UseNewCustomerSelection",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any values stored in it since Up ran.
            migrationBuilder.DropColumn(
                name: "UseNewCustomerSelection",
                table: "ApplicationSetting");
        }
    }
}

/*
 * Adds a required boolean NeedSync column to the ApplicationSetting table when the migration is
 * applied, and removes it again when the migration is reverted.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250719090428_AppSetting_NeedSync")]
    public partial class AppSetting_NeedSync : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of true is needed to fill rows that
            // already exist when it is added.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: true
            );
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so running Up again sets every row
            // back to true.
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "ApplicationSetting"
            );
        }
    }
}

/*
 * An Entity Framework Core migration for the TelviDorDbContext model that adds a required integer
 * TableClickStrategy column to ApplicationSetting in Up, and removes it again in Down.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250708132042_AppSetting_TableClickStrategy")]
    public partial class AppSetting_TableClickStrategy : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills rows that already exist, so the NOT NULL column can be added
            // to a populated table.
            migrationBuilder.AddColumn<int>(
                name: "TableClickStrategy",
                table: "ApplicationSetting",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored values, and running Up again resets every
            // row to 0.
            migrationBuilder.DropColumn(
                name: "TableClickStrategy",
                table: "ApplicationSetting");
        }
    }
}

/*
 * Adds a required boolean column CanCloseShiftIfAnyInOpenState to the ApplicationSetting table,
 * and Down removes it again; the attributes bind this step to TelviDorDbContext.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240301061759_ApplicationSetting_CanCloseShiftIfAnyOrderOpenState")]
    public partial class ApplicationSetting_CanCloseShiftIfAnyOrderOpenState : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive false, because a non-nullable column needs a value for each of
            // them.
            migrationBuilder.AddColumn<bool>(
                name: "CanCloseShiftIfAnyInOpenState",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so running Up again resets every row
            // to false.
            migrationBuilder.DropColumn(
                name: "CanCloseShiftIfAnyInOpenState",
                table: "ApplicationSetting");
        }
    }
}

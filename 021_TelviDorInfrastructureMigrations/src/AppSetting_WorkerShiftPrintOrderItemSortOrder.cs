/*
 * Entity Framework Core migration that adds a required integer column,
 * WorkerShiftPrintItemSortType, to the ApplicationSetting table in Up and drops it again in Down.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260106090808_AppSetting_WorkerShiftPrintOrderItemSortOrder")]
    public partial class AppSetting_WorkerShiftPrintOrderItemSortOrder : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, existing rows need a value, so each one gets the
            // default 0 when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "WorkerShiftPrintItemSortType",
                table: "ApplicationSetting",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every stored value, so applying Up again resets all rows to 0.
            migrationBuilder.DropColumn(
                name: "WorkerShiftPrintItemSortType",
                table: "ApplicationSetting");
        }
    }
}

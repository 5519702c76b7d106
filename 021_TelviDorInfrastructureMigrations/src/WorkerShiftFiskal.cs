/*
 * Schema migration for TelviDorDbContext. Up adds a nullable integer column to WorkerShifts and
 * non-null boolean columns to Workers and ApplicationSetting. Down drops those same three columns
 * to restore the prior schema.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240803101244_WorkerShiftFiskal")]
    public partial class WorkerShiftFiskal : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This column is nullable with no default, so shift rows that already exist get NULL
            // here rather than a placeholder id.
            migrationBuilder.AddColumn<int>(
                name: "FiskalZReportId",
                table: "WorkerShifts",
                type: "integer",
                nullable: true);

            // A non-null column needs a default so existing rows can be filled; every current
            // worker row starts as false, and the same holds for ApplicationSetting below.
            migrationBuilder.AddColumn<bool>(
                name: "CanCloseOrOpenZReport",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "CloseAndOpenZReportInFiskal",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any values written to them since Up ran.
            migrationBuilder.DropColumn(
                name: "FiskalZReportId",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "CanCloseOrOpenZReport",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "CloseAndOpenZReportInFiskal",
                table: "ApplicationSetting");
        }
    }
}

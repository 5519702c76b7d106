/*
 * Adds two required boolean flags to the ApplicationSetting table and removes them again on
 * rollback. Up adds both columns with a default of false, and Down drops the same two columns.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;


#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250827101420_ApplicationSetting_RestOrderNumberAndClearStopList")]
    public partial class ApplicationSetting_RestOrderNumberAndClearStopList : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of false is what gets written into rows
            // that already exist, leaving the flag off for them.
            migrationBuilder.AddColumn<bool>(
                name: "ClearStopListWhenShiftClosed",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Uses the same default of false as the column above.
            migrationBuilder.AddColumn<bool>(
                name: "ResetOrderNumbersWhenShiftClosed",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any stored flag values, so running Up again brings
            // both back as false.
            migrationBuilder.DropColumn(
                name: "ClearStopListWhenShiftClosed",
                table: "ApplicationSetting");

            migrationBuilder.DropColumn(
                name: "ResetOrderNumbersWhenShiftClosed",
                table: "ApplicationSetting");
        }
    }
}

/*
 * Adds a non-nullable boolean CanCloseShiftIfAnyOrderOpenState column to the ApplicationSetting
 * table, and Down removes it so the schema can be rolled back.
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
    [Migration("20240301061759_ApplicationSetting_CanCloseShiftIfAnyOrderOpenState")]
    public partial class ApplicationSetting_CanCloseShiftIfAnyOrderOpenState : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of false fills existing rows, which a non-nullable column needs in order
            // to be added.
            migrationBuilder.AddColumn<bool>(
                name: "CanCloseShiftIfAnyOrderOpenState",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards the stored values, so running Up again resets every row
            // to false.
            migrationBuilder.DropColumn(
                name: "CanCloseShiftIfAnyOrderOpenState",
                table: "ApplicationSetting");
        }
    }
}

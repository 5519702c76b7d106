/*
 * Adds a non-null boolean IsMandatoryMarkingScanDeferredAllowed column to the ApplicationSetting
 * table when applied, and drops it on rollback.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260319090829_AppSetting_IsMandatoryMarkingScanDeferredAllowed")]
    public partial class AppSetting_IsMandatoryMarkingScanDeferredAllowed : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows are filled with false, because PostgreSQL cannot add a non-null column
            // to a table that already holds rows without a default value.
            migrationBuilder.AddColumn<bool>(
                name: "IsMandatoryMarkingScanDeferredAllowed",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards the stored values, so rolling back and reapplying
            // resets every row to false.
            migrationBuilder.DropColumn(
                name: "IsMandatoryMarkingScanDeferredAllowed",
                table: "ApplicationSetting");
        }
    }
}

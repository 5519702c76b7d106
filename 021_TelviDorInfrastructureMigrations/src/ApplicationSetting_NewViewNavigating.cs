/*
 * Schema migration that adds a required boolean setting column to the ApplicationSetting table in
 * Up and drops it again in Down.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240629095151_ApplicationSetting_NewViewNavigating")]
    public partial class ApplicationSetting_NewViewNavigating : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, rows already in the table need a value when it
            // is added, and defaultValue fills each of them with true.
            migrationBuilder.AddColumn<bool>(
                name: "AutoNavigateNewCompleteOrderView",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored value, so rolling back and reapplying Up
            // resets all rows to true.
            migrationBuilder.DropColumn(
                name: "AutoNavigateNewCompleteOrderView",
                table: "ApplicationSetting");
        }
    }
}

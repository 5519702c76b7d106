/*
 * Adds a nullable text column for a mobile app background image path to the ApplicationSetting
 * table, and removes it again on rollback.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231027090742_ApplicationSetting_MobileAppBgImage")]
    public partial class ApplicationSetting_MobileAppBgImage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable lets existing rows take the new column without needing a default
            // value.
            migrationBuilder.AddColumn<string>(
                name: "MobileAppBackgroundImagePath",
                table: "ApplicationSetting",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Mirrors Up so a rollback restores the earlier schema, and it discards any paths
            // already stored in this column.
            migrationBuilder.DropColumn(
                name: "MobileAppBackgroundImagePath",
                table: "ApplicationSetting");
        }
    }
}

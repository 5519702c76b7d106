/*
 * Reverts the hall layout schema change: Down drops the four layout tables, then removes the
 * IsActive column from Tables and the IsActive and Priority columns from Halls.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class HallLayout_Module : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "HallLayoutElements");

            migrationBuilder.DropTable(
                name: "HallLayoutGlobalSetting");

            migrationBuilder.DropTable(
                name: "HallLayoutsSetting");

            migrationBuilder.DropTable(
                name: "HallLayouts");

            // Column removals run after the table drops; existing Tables and Halls rows keep their
            // other data but lose these values permanently.
            migrationBuilder.DropColumn(
                name: "IsActive",
                table: "Tables");

            migrationBuilder.DropColumn(
                name: "IsActive",
                table: "Halls");

            migrationBuilder.DropColumn(
                name: "Priority",
                table: "Halls");
        }
    }
}

/*
 * EF Core migration that adds three nullable text columns, HostUrl, Token and WebSocketUrl, to the
 * QrchikSettings table in Up, and drops those same three columns in Down so that the schema
 * returns to its prior shape.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260902064256_QrchikSetting_UrlSetting")]
    public partial class QrchikSetting_UrlSetting : Migration
    {
        /// <summary>
        /// The columns are nullable, so existing QrchikSettings rows need no default value and
        /// simply hold null after this step.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "HostUrl",
                table: "QrchikSettings",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Token",
                table: "QrchikSettings",
                type: "text",
                nullable: true);
                
            migrationBuilder.AddColumn<string>(
                name: "WebSocketUrl",
                table: "QrchikSettings",
                type: "text",
                nullable: true);
        }

        /// <summary>
        /// Dropping the columns discards any values stored in them, so rolling back and then
        /// reapplying leaves all three columns null.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "HostUrl",
                table: "QrchikSettings");

            migrationBuilder.DropColumn(
                name: "Token",
                table: "QrchikSettings");
                
            migrationBuilder.DropColumn(
                name: "WebSocketUrl",
                table: "QrchikSettings");
        }
    }
}

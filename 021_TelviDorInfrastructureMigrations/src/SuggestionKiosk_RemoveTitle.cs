/*
 * Drops the English, Russian and Uzbek title columns from KioskSuggestionProducts, and on rollback
 * adds them back as nullable text columns.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240524065758_SuggestionKiosk_RemoveTitle")]
    public partial class SuggestionKiosk_RemoveTitle : Migration
    {
        /// <summary>
        /// Dropping these columns also deletes the titles stored in them, and this migration saves
        /// no copy first.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "TitleEn",
                table: "KioskSuggestionProducts");

            migrationBuilder.DropColumn(
                name: "TitleRu",
                table: "KioskSuggestionProducts");

            migrationBuilder.DropColumn(
                name: "TitleUz",
                table: "KioskSuggestionProducts");
        }

        /// <summary>
        /// The columns are restored as nullable because existing rows get no value for them. Every
        /// title therefore comes back null, and a rollback does not recover the old data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "TitleEn",
                table: "KioskSuggestionProducts",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "TitleRu",
                table: "KioskSuggestionProducts",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "TitleUz",
                table: "KioskSuggestionProducts",
                type: "text",
                nullable: true);
        }
    }
}

/*
 * An Entity Framework Core migration that adds a required boolean SendOrderItems column to the
 * TelegramSettings table in Up, and removes it again in Down.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231113052619_TelegramSetting_SendOrderItems")]
    public partial class TelegramSetting_SendOrderItems : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of false is written into rows that
            // already exist.
            migrationBuilder.AddColumn<bool>(
                name: "SendOrderItems",
                table: "TelegramSettings",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored SendOrderItems value.
            migrationBuilder.DropColumn(
                name: "SendOrderItems",
                table: "TelegramSettings");
        }
    }
}

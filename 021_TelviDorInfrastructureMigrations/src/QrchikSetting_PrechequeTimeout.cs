/*
 * EF Core migration that adds a required integer PrechequeTimeout column to QrchikSettings and
 * sets the row with Id 1 to 20; Down removes the column again.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260902071453_QrchikSetting_PrechequeTimeout")]
    public partial class QrchikSetting_PrechequeTimeout : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows need a default; they receive 0.
            migrationBuilder.AddColumn<int>(
                name: "PrechequeTimeout",
                table: "QrchikSettings",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Must follow AddColumn because the column has to exist first; only the Id 1 row gets
            // 20, and other rows stay at 0.
            migrationBuilder.UpdateData(
                table: "QrchikSettings",
                keyColumn: "Id",
                keyValue: 1,
                column: "PrechequeTimeout",
                value: 20);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored timeouts.
            migrationBuilder.DropColumn(
                name: "PrechequeTimeout",
                table: "QrchikSettings");
        }
    }
}

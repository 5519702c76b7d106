/*
 * Adds non-nullable integer columns Seats and Style to the HallLayoutElements table, and Down
 * drops them again.
 */
#nullable disable

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20261021065403_HallLayoutElementStyleSeats")]
    public partial class HallLayoutElementStyleSeats : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows are filled with 0 when it is added.
            migrationBuilder.AddColumn<int>(
                name: "Seats",
                table: "HallLayoutElements",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Style is filled the same way, so existing elements start at 0.
            migrationBuilder.AddColumn<int>(
                name: "Style",
                table: "HallLayoutElements",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards stored Seats values; rerunning Up restores the column with 0, not
            // the old data.
            migrationBuilder.DropColumn(
                name: "Seats",
                table: "HallLayoutElements");

            // Style values are lost the same way.
            migrationBuilder.DropColumn(
                name: "Style",
                table: "HallLayoutElements");
        }
    }
}

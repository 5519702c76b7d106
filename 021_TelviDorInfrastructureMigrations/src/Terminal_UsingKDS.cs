/*
 * Entity Framework Core migration that adds a required true/false IsUsingKDS column to the
 * Terminals table in Up and removes it again in Down, so the schema matches the TelviDorDbContext
 * model.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260109112809_Terminal_UsingKDS")]
    public partial class Terminal_UsingKDS : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the false default gives every existing Terminals row
            // a value when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "IsUsingKDS",
                table: "Terminals",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so reapplying Up resets every row to
            // false.
            migrationBuilder.DropColumn(
                name: "IsUsingKDS",
                table: "Terminals");
        }
    }
}

/*
 * Adds four nullable text columns to the CustomerAddresses table and removes them on rollback. EF
 * Core runs Up when applying this migration and Down when reverting it, and the attributes bind it
 * to TelviDorDbContext and order it by its identifier.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250614101705_CustomerAddress_Additional")]
    public partial class CustomerAddress_Additional : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows need no default value and simply hold null in each new
            // column.
            migrationBuilder.AddColumn<string>(
                name: "AddressComment",
                table: "CustomerAddresses",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Entrance",
                table: "CustomerAddresses",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "FlatNumber",
                table: "CustomerAddresses",
                type: "text",
                nullable: true);

            // The floor is typed as text, not as a number, so any string value is accepted.
            migrationBuilder.AddColumn<string>(
                name: "FloorNumber",
                table: "CustomerAddresses",
                type: "text",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the same four columns that Up adds, and any data stored in them is lost.
            migrationBuilder.DropColumn(
                name: "AddressComment",
                table: "CustomerAddresses");

            migrationBuilder.DropColumn(
                name: "Entrance",
                table: "CustomerAddresses");

            migrationBuilder.DropColumn(
                name: "FlatNumber",
                table: "CustomerAddresses");

            migrationBuilder.DropColumn(
                name: "FloorNumber",
                table: "CustomerAddresses");
        }
    }
}

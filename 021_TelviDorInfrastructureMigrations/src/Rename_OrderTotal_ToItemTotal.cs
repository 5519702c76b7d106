/*
 * Entity Framework Core migration that renames the Orders table's Total column to ItemTotal when
 * applied, and renames it back when reverted. Up and Down must stay exact mirrors so that rolling
 * back restores the earlier schema.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240415092614_Rename_OrderTotal_ToItemTotal")]
    public partial class Rename_OrderTotal_ToItemTotal : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Renaming in place keeps the column's stored values and type, which a drop-and-add
            // would lose.
            migrationBuilder.RenameColumn(
                name: "Total",
                table: "Orders",
                newName: "ItemTotal");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Swaps name and newName from Up, so a rollback after Up ends with the column called
            // Total again.
            migrationBuilder.RenameColumn(
                name: "ItemTotal",
                table: "Orders",
                newName: "Total");
        }
    }
}

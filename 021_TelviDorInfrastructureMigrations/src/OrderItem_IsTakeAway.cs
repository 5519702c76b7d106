/*
 * Adds a non-nullable boolean IsTakeAway column to both the RemovedOrderItems and OrderItems
 * tables through Entity Framework Core migrations, and Down drops both columns to undo it.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240123111529_OrderItem_IsTakeAway")]
    public partial class OrderItem_IsTakeAway : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of false is needed because the column is non-nullable, so rows that
            // already exist get false.
            migrationBuilder.AddColumn<bool>(
                name: "IsTakeAway",
                table: "RemovedOrderItems",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // OrderItems gets the same column definition as RemovedOrderItems.
            migrationBuilder.AddColumn<bool>(
                name: "IsTakeAway",
                table: "OrderItems",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored IsTakeAway values, so rolling back loses
            // that data.
            migrationBuilder.DropColumn(
                name: "IsTakeAway",
                table: "RemovedOrderItems");

            migrationBuilder.DropColumn(
                name: "IsTakeAway",
                table: "OrderItems");
        }
    }
}

/*
 * Adds a required integer ArticulId column to the IncomeItems table when the migration is applied,
 * and removes it when the migration is rolled back.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240109074015_IncomeItem_ArticulId")]
    public partial class IncomeItem_ArticulId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, the default of 0 fills it on rows that already
            // exist.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "IncomeItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column loses its stored values, so reapplying Up gives 0 again.
            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "IncomeItems");
        }
    }
}

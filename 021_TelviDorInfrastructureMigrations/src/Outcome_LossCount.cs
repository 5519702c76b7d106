/*
 * Adds a nullable integer LossCount column to the Outcomes table when applied, and drops it again
 * on rollback, so Up and Down are exact inverses.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240420052551_Outcome_LossCount")]
    public partial class Outcome_LossCount : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is nullable, existing rows get null and no default value is
            // needed.
            migrationBuilder.AddColumn<int>(
                name: "LossCount",
                table: "Outcomes",
                type: "integer",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored LossCount values, so reapplying Up leaves
            // them null.
            migrationBuilder.DropColumn(
                name: "LossCount",
                table: "Outcomes");
        }
    }
}

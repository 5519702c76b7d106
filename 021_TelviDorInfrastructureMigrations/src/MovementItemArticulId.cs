/*
 * Adds a required integer ArticulId column to the MovementItems table when the migration is
 * applied, and drops it again when the migration is reverted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDor.Infrastructure.Context.TelviDorDbContext))]
    [Migration("20231123102401_MovementItemArticulId")]
    public partial class MovementItemArticulId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills existing rows, since a NOT NULL column cannot be added to a
            // populated PostgreSQL table without one.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "MovementItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards all stored ArticulId values, so reverting and
            // reapplying leaves every row at 0.
            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "MovementItems");
        }
    }
}

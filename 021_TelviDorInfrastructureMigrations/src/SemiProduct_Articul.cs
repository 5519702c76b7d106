/*
 * EF Core migration that adds a required integer ArticulId column to SemiProductCreations and
 * SemiProductCreationItems, and drops both columns again when rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240320113736_SemiProduct_Articul")]
    public partial class SemiProduct_Articul : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of 0 is what lets the ALTER succeed on a
            // table that already has rows: every existing creation gets ArticulId 0.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "SemiProductCreations",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Item rows get the same column with no foreign key or index, so 0 is not checked
            // against any other table.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "SemiProductCreationItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any ArticulId values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "SemiProductCreations");

            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "SemiProductCreationItems");
        }
    }
}

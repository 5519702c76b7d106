/*
 * An Entity Framework Core migration that extends the Terminals table with six device and login
 * columns and links LastLoginWorkerId to Workers through an index and a foreign key. Up adds the
 * columns before the index and constraint that depend on them, and Down removes them in the
 * reverse order.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250723063311_Termianl_Prop")]
    public partial class Termianl_Prop : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "DeviceName",
                table: "Terminals",
                type: "text",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "LastIpAddress",
                table: "Terminals",
                type: "text",
                nullable: true);

            // Nullable so that terminals with no recorded login can exist, and so that the SetNull
            // delete rule below has a value to assign.
            migrationBuilder.AddColumn<int>(
                name: "LastLoginWorkerId",
                table: "Terminals",
                type: "integer",
                nullable: true);

            // Declared NOT NULL with a default, so rows already in Terminals receive the default
            // value and the column can be added to a populated table.
            migrationBuilder.AddColumn<string>(
                name: "OSFamily",
                table: "Terminals",
                type: "character varying(20)",
                maxLength: 20,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "OSName",
                table: "Terminals",
                type: "character varying(100)",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "OSVersion",
                table: "Terminals",
                type: "character varying(50)",
                maxLength: 50,
                nullable: true);

            // Indexes the foreign key column so that looking up terminals by worker, and applying
            // the delete rule when a worker row is removed, can use an index.
            migrationBuilder.CreateIndex(
                name: "IX_Terminals_LastLoginWorkerId",
                table: "Terminals",
                column: "LastLoginWorkerId");

            // With SetNull, deleting a worker clears LastLoginWorkerId on its terminals instead of
            // deleting those terminals or rejecting the delete.
            migrationBuilder.AddForeignKey(
                name: "FK_Terminals_Workers_LastLoginWorkerId",
                table: "Terminals",
                column: "LastLoginWorkerId",
                principalTable: "Workers",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint is dropped first because it depends on the index and column that are
            // removed next.
            migrationBuilder.DropForeignKey(
                name: "FK_Terminals_Workers_LastLoginWorkerId",
                table: "Terminals");

            migrationBuilder.DropIndex(
                name: "IX_Terminals_LastLoginWorkerId",
                table: "Terminals");

            // Dropping these columns discards their stored values, and reapplying Up recreates
            // them only as empty or default columns.
            migrationBuilder.DropColumn(
                name: "DeviceName",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "LastIpAddress",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "LastLoginWorkerId",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "OSFamily",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "OSName",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "OSVersion",
                table: "Terminals");
        }
    }
}

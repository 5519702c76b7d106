/*
 * Adds one non-nullable boolean column to Terminals and one to Orders as an Entity Framework Core
 * migration. Up creates both columns, and Down drops the same two so the schema returns to its
 * prior shape.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250619072426_TableOrderAwaiting")]
    public partial class TableOrderAwaiting : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, the default of false fills rows that already
            // exist, which lets the column be added to a populated table.
            migrationBuilder.AddColumn<bool>(
                name: "AcceptAwaitingTableOrderNotification",
                table: "Terminals",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Existing orders likewise start with false here.
            migrationBuilder.AddColumn<bool>(
                name: "AwaitingEmptyTable",
                table: "Orders",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any stored values, so running Up again resets every row to false.
            migrationBuilder.DropColumn(
                name: "AcceptAwaitingTableOrderNotification",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "AwaitingEmptyTable",
                table: "Orders");
        }
    }
}

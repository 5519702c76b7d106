/*
 * Schema migration that drops the numeric OrderTotal column from OrderLines on upgrade and
 * re-creates it on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Rename_OrderTotal_ToItemTotal : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored value in it, so a later rollback cannot
            // bring the old values back.
            migrationBuilder.DropColumn(
                name: "OrderTotal",
                table: "OrderLines");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The column is re-added as non-nullable, so the default of 0 fills each existing row
            // instead of its former total.
            migrationBuilder.AddColumn<decimal>(
                name: "OrderTotal",
                table: "OrderLines",
                type: "numeric",
                nullable: false,
                defaultValue: 0m);
        }
    }
}

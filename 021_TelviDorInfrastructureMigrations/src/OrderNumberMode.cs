/*
 * Entity Framework Core migration that adds a required integer Mode column to OrderNumberProviders
 * and indexes Orders on Closed and Created; Down undoes all three steps.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

namespace TelviDor.Infrastructure.Migrations
{
    public partial class OrderNumberMode : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows already in the table get 0, because a non-nullable column needs a value for
            // them.
            migrationBuilder.AddColumn<int>(
                name: "Mode",
                table: "OrderNumberProviders",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Down drops these indexes by the same names, so renaming one here means changing it
            // there too.
            migrationBuilder.CreateIndex(
                name: "IX_Orders_Closed",
                table: "Orders",
                column: "Closed");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_Created",
                table: "Orders",
                column: "Created");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_Orders_Closed",
                table: "Orders");

            migrationBuilder.DropIndex(
                name: "IX_Orders_Created",
                table: "Orders");

            // Dropping the column discards every stored Mode value.
            migrationBuilder.DropColumn(
                name: "Mode",
                table: "OrderNumberProviders");
        }
    }
}

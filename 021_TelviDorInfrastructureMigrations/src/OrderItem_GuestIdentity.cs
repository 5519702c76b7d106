/*
 * Adds a non-nullable integer GuestIdentity column to both the RemovedOrderItems and OrderItems
 * tables, and Down drops both again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240611061212_OrderItem_GuestIdentity")]
    public partial class OrderItem_GuestIdentity : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills this column in rows that already exist, so adding a NOT NULL
            // column succeeds on a populated table.
            migrationBuilder.AddColumn<int>(
                name: "GuestIdentity",
                table: "RemovedOrderItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "GuestIdentity",
                table: "OrderItems",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any GuestIdentity values stored since Up ran.
            migrationBuilder.DropColumn(
                name: "GuestIdentity",
                table: "RemovedOrderItems");

            migrationBuilder.DropColumn(
                name: "GuestIdentity",
                table: "OrderItems");
        }
    }
}

/*
 * An Entity Framework Core migration that adds a required integer column, RemovedState, to the
 * RemovedOrderItems table, and drops it again on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20250626111036_RemovedOrderItem_State")]
    public partial class RemovedOrderItem_State : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {

            // The column is non-nullable, so the default of 1 gives every existing row a value.
            migrationBuilder.AddColumn<int>(
                name: "RemovedState",
                table: "RemovedOrderItems",
                type: "integer",
                nullable: false,
                defaultValue: 1);

        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {

            // Rolling back discards every stored RemovedState value.
            migrationBuilder.DropColumn(
                name: "RemovedState",
                table: "RemovedOrderItems");
        }
    }
}

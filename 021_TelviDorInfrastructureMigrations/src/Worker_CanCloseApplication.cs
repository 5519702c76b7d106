/*
 * Entity Framework Core migration that adds a required boolean CanCloseApplication column to the
 * Workers table and drops it on rollback.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250317102403_Worker_CanCloseApplication")]
    public partial class Worker_CanCloseApplication : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default gives rows already in Workers a value, which the non-nullable
            // column needs.
            migrationBuilder.AddColumn<bool>(
                name: "CanCloseApplication",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards every stored flag, so reapplying Up resets all rows to false.
            migrationBuilder.DropColumn(
                name: "CanCloseApplication",
                table: "Workers");
        }
    }
}

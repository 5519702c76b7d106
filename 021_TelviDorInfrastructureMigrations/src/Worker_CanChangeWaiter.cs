/*
 * Schema migration for the database behind TelviDorDbContext: Up adds a worker flag, narrows the
 * order waiter percentage to fixed precision, then sets the flag by worker type; Down reverses
 * both schema changes.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250407095433_Worker_CanChangeWaiter")]
    public partial class Worker_CanChangeWaiter : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows need a value for a non-nullable column, so each one starts as true.
            migrationBuilder.AddColumn<bool>(
                name: "CanChangeWaiter",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: true);
            
            // numeric(16,5) keeps at most 11 digits before the point and 5 after.
            migrationBuilder.AlterColumn<decimal>(
                name: "WaiterPercent",
                table: "Orders",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "numeric");
            
            // AND binds before OR, so this matches WorkerType 1, or WorkerType 2 with
            // CanSeeSetting true.
            migrationBuilder.Sql("Update \"Workers\" set \"CanChangeWaiter\" =true where \"WorkerType\" = 1 or \"WorkerType\" = 2 and \"CanSeeSetting\" =true" );
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored flag value.
            migrationBuilder.DropColumn(
                name: "CanChangeWaiter",
                table: "Workers");
            
            migrationBuilder.AlterColumn<decimal>(
                name: "WaiterPercent",
                table: "Orders",
                type: "numeric",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");
        }
    }
}

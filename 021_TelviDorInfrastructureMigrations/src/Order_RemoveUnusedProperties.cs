/*
 * Removes three columns and one index from the Orders table as an Entity Framework Core migration,
 * and Down puts them back. Up drops the index before its column, and Down recreates the columns
 * before rebuilding that index.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

namespace TelviDor.Infrastructure.Migrations;

[DbContext(typeof(TelviDorDbContext))]
[Migration("20260413091841_Order_RemoveUnusedProperties")]
public partial class Order_RemoveUnusedProperties : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The index covers RegosDeviceId, so it goes first, before that column is dropped.
        migrationBuilder.DropIndex(
            name: "IX_Orders_RegosDeviceId",
            table: "Orders");

        migrationBuilder.DropColumn(
            name: "CallCenterOrderPayed",
            table: "Orders");

        migrationBuilder.DropColumn(
            name: "RegosDeviceId",
            table: "Orders");

        migrationBuilder.DropColumn(
            name: "SendTax",
            table: "Orders");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Restoring a column does not bring back values lost in Up. Every existing row gets false
        // here, and RegosDeviceId below comes back as null.
        migrationBuilder.AddColumn<bool>(
            name: "CallCenterOrderPayed",
            table: "Orders",
            type: "boolean",
            nullable: false,
            defaultValue: false);

        migrationBuilder.AddColumn<int>(
            name: "RegosDeviceId",
            table: "Orders",
            type: "integer",
            nullable: true);

        migrationBuilder.AddColumn<bool>(
            name: "SendTax",
            table: "Orders",
            type: "boolean",
            nullable: false,
            defaultValue: false);

        // The index can be rebuilt only once RegosDeviceId exists again.
        migrationBuilder.CreateIndex(
            name: "IX_Orders_RegosDeviceId",
            table: "Orders",
            column: "RegosDeviceId");
    }
}

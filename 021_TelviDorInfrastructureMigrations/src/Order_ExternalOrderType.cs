/*
 * Replaces the boolean IsExternal column on Orders with an integer ExternalOrder column; Up fills
 * the new column from ArticulId, and Down reverses the schema change.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231218072005_Order_ExternalOrderType")]
    public partial class Order_ExternalOrderType : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column first discards the old flag values, so the new column is derived
            // from ArticulId instead.
            migrationBuilder.DropColumn(
                name: "IsExternal",
                table: "Orders");

            migrationBuilder.AddColumn<int>(
                name: "ExternalOrder",
                table: "Orders",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // This must run after AddColumn. For example, a row with ArticulId 5 gets 1, while a
            // row with ArticulId 0 keeps the default 0.
            string query = "update \"Orders\" Set \"ExternalOrder\" = 1 where \"ArticulId\" > 0";
            migrationBuilder.Sql(query);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "ExternalOrder",
                table: "Orders");

            // Every row comes back false, because ExternalOrder values are not carried over.
            migrationBuilder.AddColumn<bool>(
                name: "IsExternal",
                table: "Orders",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }
    }
}

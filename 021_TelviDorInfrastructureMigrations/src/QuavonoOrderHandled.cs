/*
 * Migration that adds a required boolean Handled column to QuavonoOrders and marks every existing
 * row as handled; Down drops the column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20240307090452_QuavonoOrderHandled")]
    public partial class QuavonoOrderHandled : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default lets the non-null column be added to a populated table; rows
            // inserted after this migration start unhandled.
            migrationBuilder.AddColumn<bool>(name: "Handled", table: "QuavonoOrders", type: "boolean", nullable: false, defaultValue: false);

            // Runs after AddColumn, which must come first; it overrides that default for
            // pre-existing rows only.
            string sql = @"Update ""QuavonoOrders"" Set ""Handled"" =true" ;
                migrationBuilder.Sql(sql);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Discards stored flags, so reapplying Up resets all rows to true.
            migrationBuilder.DropColumn(name: "Handled", table: "QuavonoOrders");
        }
    }
}

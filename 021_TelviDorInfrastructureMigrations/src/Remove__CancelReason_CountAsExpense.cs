/*
 * An Entity Framework Core migration whose Up drops CountAsExpense from CancelReasons and whose
 * Down adds it back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class Remove__CancelReason_CountAsExpense : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so Down cannot bring them back.
            migrationBuilder.DropColumn(
               name: "CountAsExpense",
               table: "CancelReasons");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // After a rollback every existing row reads false, because the default is what fills
            // this non-nullable column on rows already in the table.
            migrationBuilder.AddColumn<bool>(
               name: "CountAsExpense",
               table: "CancelReasons",
               type: "boolean",
               nullable: false,
               defaultValue: false);
        }
    }
}

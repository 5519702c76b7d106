/*
 * Shifts stored order status codes 3 through 7 up by one, leaving code 3 unused, through one
 * UPDATE over every Orders row; Down changes no data.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250327123848_NewOrderStatus_Ready")]
    public partial class NewOrderStatus_Ready : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each CASE branch reads the row's value from before the update, so the shifts don't
            // chain: a row at 3 ends at 4, not 8, and codes outside 3–7 keep their value.
            var sql = @"
               UPDATE ""Orders""
   SET ""OrderStatus"" =
       CASE
           WHEN ""OrderStatus"" = 3 THEN 4
           WHEN ""OrderStatus"" = 4 THEN 5
           WHEN ""OrderStatus"" = 5 THEN 6
           WHEN ""OrderStatus"" = 6 THEN 7
           WHEN ""OrderStatus"" = 7 THEN 8
           ELSE ""OrderStatus""
       END;
            ";

            migrationBuilder.Sql(sql);
        }
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}

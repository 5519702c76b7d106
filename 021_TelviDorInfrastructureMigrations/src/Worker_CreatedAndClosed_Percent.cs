/*
 * Adds two required percent columns to Orders and fills them from the order item that belongs to
 * the worker who closed or created each order. Reverting the migration drops both columns and the
 * copied values.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations;

[DbContext(typeof(TelviDorDbContext))]
[Migration("20250409054037_Worker_CreatedAndClosed_Percent")]
public partial class Worker_CreatedAndClosed_Percent : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Default 0 lets a non-null column be added to existing rows, so any order the backfill
        // below misses keeps 0. numeric(16,5) allows 11 digits before the point and 5 after, e.g.
        // 12.34567.
        migrationBuilder.AddColumn<decimal>(
            name: "WorkerClosedPercent",
            table: "Orders",
            type: "numeric(16,5)",
            nullable: false,
            defaultValue: 0m);

        migrationBuilder.AddColumn<decimal>(
            name: "WorkerCreatedPercent",
            table: "Orders",
            type: "numeric(16,5)",
            nullable: false,
            defaultValue: 0m);

        // This must run after the AddColumn calls because it writes a new column. sub.OrderId
        // comes from the item side of the left join. If an order has no item whose WorkerId equals
        // WorkerCloseId, OrderId is null, no Orders row matches, and that order keeps 0.
        migrationBuilder.Sql(
                    @"UPDATE ""Orders""
                            SET ""WorkerClosedPercent"" = COALESCE(sub.""WorkerPercent"",0)
                            FROM(
                                SELECT oi.""OrderId"", COALESCE(oi.""WorkerPercent"",0) as ""WorkerPercent""
                                FROM ""Orders"" o
                                LEFT JOIN ""OrderItems"" oi 
                                ON o.""Id"" = oi.""OrderId"" AND oi.""WorkerId"" = o.""WorkerCloseId""
                                WHERE o.""WorkerCloseId"" IS NOT NULL
                            ) AS sub
                            WHERE ""Orders"".""Id"" = sub.""OrderId""");

        // The same backfill, keyed on WorkerCreateId, fills the creating worker's percent.
        migrationBuilder.Sql(
                    @"UPDATE ""Orders""
                            SET ""WorkerCreatedPercent"" = COALESCE(sub.""WorkerPercent"",0)
                            FROM(
                                SELECT oi.""OrderId"", COALESCE(oi.""WorkerPercent"",0) as ""WorkerPercent""
                                FROM ""Orders"" o
                                LEFT JOIN ""OrderItems"" oi 
                                ON o.""Id"" = oi.""OrderId"" AND oi.""WorkerId"" = o.""WorkerCreateId""
                                WHERE o.""WorkerCreateId"" IS NOT NULL
                            ) AS sub
                            WHERE ""Orders"".""Id"" = sub.""OrderId""");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropColumn(
            name: "WorkerClosedPercent",
            table: "Orders");

        migrationBuilder.DropColumn(
            name: "WorkerCreatedPercent",
            table: "Orders");
    }
}

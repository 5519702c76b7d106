using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20250909121216_StopList_UniqueProduct")]
    public partial class StopList_UniqueProduct : Migration
    {
        /// <summary>
        /// Among rows with equal LastUpdatedAt, ROW_NUMBER keeps an arbitrary one. In PostgreSQL,
        /// NULLS LAST makes dated rows win over a row with null LastUpdatedAt.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // 1) Удаляем дубликаты: оставляем самую свежую запись по (LastUpdatedAt) для каждого ProductId
            var cleanSql = @"WITH ranked AS (
    SELECT
        ""Id"",
        ""ProductId"",
        ""LastUpdatedAt"",
        ROW_NUMBER() OVER (PARTITION BY ""ProductId"" ORDER BY ""LastUpdatedAt"" DESC NULLS LAST) AS rn
    FROM ""ProductsStopList""
)
DELETE FROM ""ProductsStopList""
WHERE ""Id"" IN (
    SELECT  ""Id"" FROM ranked WHERE rn > 1
);
";
            // This must run before the unique index is created, or index creation fails on any
            // remaining duplicate ProductId.
            migrationBuilder.Sql(cleanSql);

            // 2) Ломаем старый обычный индекс по ProductId и создаём уникальный
            migrationBuilder.DropIndex(
                name: "IX_ProductsStopList_ProductId",
                table: "ProductsStopList");

            // The new index reuses the old name, so the old one has to be dropped first.
            migrationBuilder.CreateIndex(
                name: "IX_ProductsStopList_ProductId",
                table: "ProductsStopList",
                column: "ProductId",
                unique: true);
        }

        /// <summary>
        /// This only relaxes the index. Rows deleted in Up are not restored.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_ProductsStopList_ProductId",
                table: "ProductsStopList");

            migrationBuilder.CreateIndex(
                name: "IX_ProductsStopList_ProductId",
                table: "ProductsStopList",
                column: "ProductId",
                unique: false);
        }
    }
}

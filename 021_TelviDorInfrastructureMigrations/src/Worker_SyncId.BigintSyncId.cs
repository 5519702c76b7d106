/*
 * Adds a required bigint SyncId column to Workers, gives existing rows distinct values, and then
 * makes the column unique. The unique index must come after the renumbering step. Down undoes
 * these steps in reverse order.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20261007070950_Worker_SyncId")]
    public partial class Worker_SyncId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 lets a non-null column be added to a table that already has rows.
            migrationBuilder.AddColumn<long>(
                name: "SyncId",
                table: "Workers",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            // Every existing row gets SyncId 0 from the column default, so existing rows are
            // numbered with distinct values before the unique index is created.
            migrationBuilder.Sql(@"UPDATE ""Workers"" AS w SET ""SyncId"" = s.rn FROM (SELECT ctid, row_number() OVER () AS rn FROM ""Workers"") AS s WHERE w.ctid = s.ctid;");

            // Created only after renumbering, because two or more rows left at 0 would make the
            // unique index fail.
            migrationBuilder.CreateIndex(
                name: "IX_Workers_SyncId",
                table: "Workers",
                column: "SyncId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped before the column, which reverses the order used in Up.
            migrationBuilder.DropIndex(
                name: "IX_Workers_SyncId",
                table: "Workers");

            // Discards the assigned SyncId values, so running Up again numbers the rows afresh.
            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "Workers");
        }
    }
}

/*
 * Adds a nullable uuid SyncId column with a unique index to both Products and ProductCategories,
 * and creates a WebEvnovikSettingsKV key/value table with a unique index on Key. Up then copies
 * three columns from the WebEvnovikSetting row with the lowest Id into that table, one text row
 * per key. Down drops the new table, indexes and columns, so the copied values are lost, while
 * WebEvnovikSetting still holds them.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260417055015_Product_and_Category_SyncId")]
    public partial class Product_and_Category_SyncId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows get NULL and no default value is needed.
            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "Products",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "ProductCategories",
                type: "uuid",
                nullable: true);

            // Id is an identity-by-default column, so the INSERT ... SELECT statements below can
            // leave it out and PostgreSQL assigns it.
            migrationBuilder.CreateTable(
                name: "WebEvnovikSettingsKV",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Key = table.Column<string>(type: "text", nullable: true),
                    Value = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebEvnovikSettingsKV", x => x.Id);
                });

            // PostgreSQL treats NULLs as distinct in a unique index by default, so existing rows
            // without a SyncId don't collide; only non-null values must be unique.
            migrationBuilder.CreateIndex(
                name: "IX_Products_SyncId",
                table: "Products",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProductCategories_SyncId",
                table: "ProductCategories",
                column: "SyncId",
                unique: true);

            // Key is nullable, but each non-null key can appear only once; the three inserts below
            // each use a different key.
            migrationBuilder.CreateIndex(
                name: "IX_WebEvnovikSettingsKV_Key",
                table: "WebEvnovikSettingsKV",
                column: "Key",
                unique: true);

            // Copies only the row with the lowest Id; if WebEvnovikSetting is empty, nothing is
            // inserted and the key is simply absent.
            migrationBuilder.Sql(@"
        INSERT INTO ""WebEvnovikSettingsKV"" (""Key"", ""Value"")
        SELECT 'PrintersSynced', CAST(""PrintersSynced"" AS text)
        FROM ""WebEvnovikSetting""
        ORDER BY ""Id""
        LIMIT 1;
    ");
            // Value is NOT NULL, so the cast source column must be non-null in that row, or this
            // insert fails.
            migrationBuilder.Sql(@"
        INSERT INTO ""WebEvnovikSettingsKV"" (""Key"", ""Value"")
        SELECT 'SyncedOrderServiceItem', CAST(""SyncedOrderServiceItem"" AS text)
        FROM ""WebEvnovikSetting""
        ORDER BY ""Id""
        LIMIT 1;
    ");
            // These copies must run after the unique index exists and after the table is created;
            // the old WebEvnovikSetting table is left unchanged.
            migrationBuilder.Sql(@"
        INSERT INTO ""WebEvnovikSettingsKV"" (""Key"", ""Value"")
        SELECT 'SyncedHallsAndTables', CAST(""SyncedHallsAndTables"" AS text)
        FROM ""WebEvnovikSetting""
        ORDER BY ""Id""
        LIMIT 1;
    ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its primary key and its Key index, so that index
            // needs no separate DropIndex.
            migrationBuilder.DropTable(
                name: "WebEvnovikSettingsKV");

            migrationBuilder.DropIndex(
                name: "IX_Products_SyncId",
                table: "Products");

            migrationBuilder.DropIndex(
                name: "IX_ProductCategories_SyncId",
                table: "ProductCategories");

            // Any SyncId values are discarded here; running Up again recreates the column as NULL
            // for every row.
            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "ProductCategories");
        }
    }
}

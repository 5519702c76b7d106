/*
 * Adds a non-null boolean flag to WebEvnovikSetting and a non-null uuid SyncId column to
 * OrderServiceItems and OrderServiceItemIntervals, then fills the SyncId of every existing row
 * with a value generated for that row. Down removes all three columns, so the generated values are
 * lost.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250527072603_ServiceItem_SyncId")]
    public partial class ServiceItem_SyncId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing settings rows get false, so the flag starts unset for each of them.
            migrationBuilder.AddColumn<bool>(
                name: "SyncedOrderServiceItem",
                table: "WebEvnovikSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // A non-null column needs a default for rows that already exist; the UPDATE statements
            // below overwrite it.
            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "OrderServiceItems",
                type: "uuid",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            migrationBuilder.AddColumn<Guid>(
                name: "SyncId",
                table: "OrderServiceItemIntervals",
                type: "uuid",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // This must run after the AddColumn calls. random() and clock_timestamp() are
            // evaluated per row, and md5 gives 32 hex digits that PostgreSQL casts to uuid.
            migrationBuilder.Sql($@" UPDATE ""OrderServiceItemIntervals""
                                    SET ""SyncId"" = md5(random()::text || clock_timestamp()::text)::uuid");

            migrationBuilder.Sql($@" UPDATE ""OrderServiceItems""
                                    SET ""SyncId"" = md5(random()::text || clock_timestamp()::text)::uuid");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "SyncedOrderServiceItem",
                table: "WebEvnovikSetting");

            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "OrderServiceItems");

            migrationBuilder.DropColumn(
                name: "SyncId",
                table: "OrderServiceItemIntervals");
        }
    }
}

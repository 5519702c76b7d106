/*
 * Adds a required integer DeviceType column to Terminals and fills it from OSFamily; Down removes
 * it. The column gets default 0 so existing rows meet NOT NULL, and the UPDATE must run after the
 * column exists. OSFamily is cast to text, so both stored numbers and names match: '2' or
 * 'Android' gives 2, while '1', 'Windows' or anything else, including NULL, gives 1.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250912162441_Terminal_AppDeviceType")]
    public partial class Terminal_AppDeviceType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // 1) Add column with safe default
            migrationBuilder.AddColumn<int>(
                name: "DeviceType",
                table: "Terminals",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // 2) Backfill from OSFamily
            migrationBuilder.Sql(@"
        UPDATE ""Terminals""
        SET ""DeviceType"" = CASE
            WHEN (""OSFamily"")::text IN ('1','Windows')                  THEN 1  -- Desktop
            WHEN (""OSFamily"")::text IN ('2','3','Android','IOS')       THEN 2  -- Mobile
            ELSE 1  -- по умолчанию Desktop
        END;
    ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column loses any DeviceType values changed after the backfill; running
            // Up again only recomputes them from OSFamily.
            migrationBuilder.DropColumn(
                name: "DeviceType",
                table: "Terminals");
        }
    }
}

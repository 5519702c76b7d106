/*
 * Changes the ApplicationSetting table's schema: Up drops one boolean setting column and renames
 * another, keeping its values, and Down reverses both steps in the opposite order.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations;

/// <inheritdoc />
[DbContext(typeof(TelviDorDbContext))]
[Migration("20260110053510_ApplicationSetting_AutoAcceptExternalOrder")]
public partial class ApplicationSetting_AutoAcceptExternalOrder : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Dropping the column discards its stored values in every row.
        migrationBuilder.DropColumn(
            name: "AutoAcceptCallCenterOrder",
            table: "ApplicationSetting");

        // Renaming keeps each row's existing value, unlike dropping and re-adding.
        migrationBuilder.RenameColumn(
            name: "AutoCompleteCallCenterOrder",
            table: "ApplicationSetting",
            newName: "AutoCompleteExternalOrder");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.RenameColumn(
            name: "AutoCompleteExternalOrder",
            table: "ApplicationSetting",
            newName: "AutoCompleteCallCenterOrder");

        // The re-added column is non-nullable with default false, so existing rows get false, not
        // their values from before Up.
        migrationBuilder.AddColumn<bool>(
            name: "AutoAcceptCallCenterOrder",
            table: "ApplicationSetting",
            type: "boolean",
            nullable: false,
            defaultValue: false);
    }
}

/*
 * Entity Framework Core migration that adds two non-nullable columns to the PreOrderSetting table
 * in Up and drops both in Down, so applying and then reverting it leaves the table as it was.
 */
using System;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1861 // Avoid constant arrays as arguments

namespace TelviDor.Infrastructure.Migrations;

/// <inheritdoc />
[DbContext(typeof(TelviDorDbContext))]
[Migration("20241024105427_PreOrderNotificationSetting")]
public partial class PreOrderNotificationSetting : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The false default fills rows that already exist, which a non-nullable column needs.
        migrationBuilder.AddColumn<bool>(
            name: "AutoAccept",
            table: "PreOrderSetting",
            type: "boolean",
            nullable: false,
            defaultValue: false);

        // Existing rows get a zero-length interval as their value.
        migrationBuilder.AddColumn<TimeSpan>(
            name: "AutoAcceptBeforeReservedAt",
            table: "PreOrderSetting",
            type: "interval",
            nullable: false,
            defaultValue: new TimeSpan(0, 0, 0, 0, 0));
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping these columns discards any values stored in them since Up ran.
        migrationBuilder.DropColumn(
            name: "AutoAccept",
            table: "PreOrderSetting");

        migrationBuilder.DropColumn(
            name: "AutoAcceptBeforeReservedAt",
            table: "PreOrderSetting");
    }
}

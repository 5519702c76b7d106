/*
 * Adds a required boolean column IsPieceSaleByWeightProhibited to the ApplicationSetting table
 * when applied, and drops it again when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250313053746_Setting_IsPieceSaleByWeightProhibited")]
    public partial class Setting_IsPieceSaleByWeightProhibited : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows need a value: defaultValue false fills
            // every existing settings row with false.
            migrationBuilder.AddColumn<bool>(
                name: "IsPieceSaleByWeightProhibited",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored values. Reapplying Up recreates it with
            // every row set to false.
            migrationBuilder.DropColumn(
                name: "IsPieceSaleByWeightProhibited",
                table: "ApplicationSetting");
        }
    }
}

/*
 * Adds a required boolean column UseFiskalPreCheque to the ApplicationSetting table in Up, and
 * Down drops it again so the schema change can be rolled back.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260317153746_ApplicationSetting_UseFiskalPreCheque")]
    public partial class ApplicationSetting_UseFiskalPreCheque : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, the false default fills rows that already exist
            // when the column is added, so they satisfy the constraint.
            migrationBuilder.AddColumn<bool>(
                                name: "UseFiskalPreCheque",
                                table: "ApplicationSetting",
                                type: "boolean",
                                nullable: false,
                                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any values stored in it. Running Up again brings back
            // false in every row.
            migrationBuilder.DropColumn(
                name: "UseFiskalPreCheque",
                table: "ApplicationSetting");
        }
    }
}

/*
 * Adds two non-nullable boolean columns, one on Terminals and one on ApplicationSetting, when the
 * migration is applied, and drops them again when it is rolled back.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250603110516_QuavonoPaymentAcceptNotification")]
    public partial class QuavonoPaymentAcceptNotification : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing Terminals rows are filled with false, so every current terminal starts with
            // this flag off.
            migrationBuilder.AddColumn<bool>(
                name: "AcceptQuavonoPaymentNotification",
                table: "Terminals",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Unlike the Terminals flag, existing ApplicationSetting rows default to true.
            migrationBuilder.AddColumn<bool>(
                name: "PrintSuccessfulQuavonoPaymentReceipt",
                table: "ApplicationSetting",
                type: "boolean",
                nullable: false,
                defaultValue: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any values stored in it since Up ran.
            migrationBuilder.DropColumn(
                name: "AcceptQuavonoPaymentNotification",
                table: "Terminals");

            // Drops the second column added by Up.
            migrationBuilder.DropColumn(
                name: "PrintSuccessfulQuavonoPaymentReceipt",
                table: "ApplicationSetting");
        }
    }
}

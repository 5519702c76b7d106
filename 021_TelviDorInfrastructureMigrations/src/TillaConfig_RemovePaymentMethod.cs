/*
 * EF Core migration that removes the payment method link from TillaSettings. Up drops the foreign
 * key, then its index, then the PaymentMethodId column; Down rebuilds them in the opposite order,
 * so each constraint exists only while its column does.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260617102700_TillaConfig_RemovePaymentMethod")]
    public partial class TillaConfig_RemovePaymentMethod : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first because the column cannot be dropped while a foreign key
            // still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_TillaSettings_PaymentMethods_PaymentMethodId",
                table: "TillaSettings");

            migrationBuilder.DropIndex(
                name: "IX_TillaSettings_PaymentMethodId",
                table: "TillaSettings");

            migrationBuilder.DropColumn(
                name: "PaymentMethodId",
                table: "TillaSettings");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Existing rows get 0 because the column is non-nullable and its old values are not
            // kept.
            migrationBuilder.AddColumn<int>(
                name: "PaymentMethodId",
                table: "TillaSettings",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.CreateIndex(
                name: "IX_TillaSettings_PaymentMethodId",
                table: "TillaSettings",
                column: "PaymentMethodId");

            // Cascade means deleting a PaymentMethods row also deletes the TillaSettings rows that
            // point to it.
            migrationBuilder.AddForeignKey(
                name: "FK_TillaSettings_PaymentMethods_PaymentMethodId",
                table: "TillaSettings",
                column: "PaymentMethodId",
                principalTable: "PaymentMethods",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}

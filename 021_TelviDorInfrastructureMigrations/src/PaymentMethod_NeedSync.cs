/*
 * Replaces the ArticulId column of PaymentMethods with a required boolean NeedSync column, and
 * Down reverses this. The two operations in Down run in the opposite order to Up.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240717090158_PaymentMethod_NeedSync")]
    /// <inheritdoc />
    public partial class PaymentMethod_NeedSync : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored ArticulId value, and Down cannot bring
            // them back.
            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "PaymentMethods");

            // Because the column is non-nullable, existing rows need a value, and the default
            // fills each one with true.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "PaymentMethods",
                type: "boolean",
                nullable: false,
                defaultValue: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "PaymentMethods");

            // The column is recreated as nullable, so every existing row gets null rather than its
            // earlier value.
            migrationBuilder.AddColumn<string>(
                name: "ArticulId",
                table: "PaymentMethods",
                type: "text",
                nullable: true);
        }
    }
}

/*
 * Adds two required boolean flags to the PaymentMethods table, then sets both to true for two rows
 * chosen by GuidId. Down removes both columns.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260212135310_PaymentMethod_IsFical")]
    public partial class PaymentMethod_IsFical : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A default of false fills every existing row, which a non-nullable column needs when
            // the table already holds data.
            migrationBuilder.AddColumn<bool>(
                name: "IsFiscal",
                table: "PaymentMethods",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsFiscalizedExternally",
                table: "PaymentMethods",
                type: "boolean",
                nullable: false,
                defaultValue: false);
            // Double quotes keep the mixed-case identifiers exact. Only rows matching either
            // GuidId get both flags; all others keep false.
            string str = "Update \"PaymentMethods\" set \"IsFiscal\" =true , \"IsFiscalizedExternally\" =true "
                + "where \"GuidId\" = 'C4AAD2B3-8D99-4BD2-9647-8806136556CF' or \"GuidId\" = '6A71A746-DF4D-4AE8-8612-5C4A84E39FDC' ";
            migrationBuilder.Sql(str);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns also discards the flags set in Up. Reapplying Up restores them
            // only through its update.
            migrationBuilder.DropColumn(
                name: "IsFiscal",
                table: "PaymentMethods");

            migrationBuilder.DropColumn(
                name: "IsFiscalizedExternally",
                table: "PaymentMethods");
        }
    }
}

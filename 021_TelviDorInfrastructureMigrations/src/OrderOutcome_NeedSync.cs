/*
 * Adds a non-null NeedSync flag to OrderOutComes, then raw SQL marks rows in it and in two payment
 * category tables as needing sync; Down removes only the new column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240420104603_OrderOutcome_NeedSync")]
    public partial class OrderOutcome_NeedSync : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills every existing row, so the column can be non-null; the
            // updates below then set some rows to true.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "OrderOutComes",
                type: "boolean",
                nullable: false,
                defaultValue: false);


            // The condition compares each row's Created date with the first day of the month
            // before that same row's Created.
            var script = @"update ""OrderOutComes"" set ""NeedSync"" = true where Date(""Created"") >= Date(date_trunc('month', ""Created"" - interval '1' month))";

            migrationBuilder.Sql(script);

            // These tables get no column here, so these updates fail unless NeedSync already
            // exists on them; every row is set to true.
            var script2 = @"update ""PaymentTransactionCategories"" set ""NeedSync""=true";
            var script3 = @"update ""PaymentTransactionCategoryItems"" set ""NeedSync""=true";
            migrationBuilder.Sql(script2);
            migrationBuilder.Sql(script3);


        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {


            // The true values written to the two category tables stay after rollback.
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "OrderOutComes");
        }
    }
}

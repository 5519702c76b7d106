/*
 * Moves sixteen quantity, loss and yield columns spread over six tables from PostgreSQL double
 * precision to fixed-point numeric(16,5), and back again on rollback. Up first runs raw SQL that
 * overwrites oversized values in three of those columns, then issues one AlterColumn per column.
 * The order matters because EF Core runs migration operations in sequence, so the rewrites land
 * before the type changes that would otherwise reject those rows with a numeric overflow. Down
 * applies the inverse AlterColumn calls for the same sixteen columns and has no step that undoes
 * the value rewrites.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250301121802_OrderItem_ToDecimal")]
    public partial class OrderItem_ToDecimal : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // numeric(16,5) keeps 16 digits with 5 after the point, which leaves 11 before it, so
            // the largest storable value is 99999999999.99999. Any Count above eleven nines is
            // replaced with 0.001 before the cast: 123456789012 (twelve integer digits) becomes
            // 0.001, while 99999999999 itself is left as is. The test is strict greater-than, so
            // 99999999999.5 is replaced too even though it would still fit. The doubled quotes
            // inside the verbatim string produce quoted identifiers, which PostgreSQL needs in
            // order to match the mixed-case table and column names.
            migrationBuilder.Sql(@"Update ""OrderItems"" set ""Count"" = 0.001 where ""Count"" > 99999999999");
            // Applies the same threshold and replacement to removed order items, whose Count
            // column gets the same numeric(16,5) type below.
            migrationBuilder.Sql(@"Update ""RemovedOrderItems"" set ""Count"" = 0.001 where ""Count"" > 99999999999");
            // Guards TotalConsumeCount, and it has to run before that column's AlterColumn further
            // down. Otherwise a single oversized row would make that type change fail and stop the
            // migration.
            migrationBuilder.Sql(@"Update ""OrderOutComeItems"" set ""TotalConsumeCount"" = 0.001 where ""TotalConsumeCount"" > 99999999999");

            // Each AlterColumn changes the column type in place, and PostgreSQL converts every
            // stored double to numeric, rounding to five decimal places. For example, 2.1234567 is
            // stored as 2.12346 and 0.1 as 0.10000. nullable: false keeps the columns NOT NULL,
            // and oldClrType/oldType describe the mapping the operation starts from.
            migrationBuilder.AlterColumn<decimal>(
                name: "Count",
                table: "RemovedOrderItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            // The RecipeItemSnapshoots and RecipeItems columns have no value rewrite beforehand.
            // They convert only if every stored magnitude is below 100000000000.
            migrationBuilder.AlterColumn<decimal>(
                name: "QuantityInPackaging",
                table: "RecipeItemSnapshoots",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "HotPreparationLoss",
                table: "RecipeItemSnapshoots",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "ColdPreparationLoss",
                table: "RecipeItemSnapshoots",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "Yield",
                table: "RecipeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "QuantityInPackaging",
                table: "RecipeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "Net",
                table: "RecipeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "HotPreparationLoss",
                table: "RecipeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "Gross",
                table: "RecipeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "ColdPreparationLoss",
                table: "RecipeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            // ProductComboItems.Count also has no preceding update, so its values must already fit
            // in eleven integer digits.
            migrationBuilder.AlterColumn<decimal>(
                name: "Count",
                table: "ProductComboItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            // The third SQL statement already clamped TotalConsumeCount, so this cast sees no
            // value above 99999999999. LossCount and the two loss columns that follow have no such
            // step.
            migrationBuilder.AlterColumn<decimal>(
                name: "TotalConsumeCount",
                table: "OrderOutComeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "LossCount",
                table: "OrderOutComeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "HotPreparationLoss",
                table: "OrderOutComeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            migrationBuilder.AlterColumn<decimal>(
                name: "ColdPreparationLoss",
                table: "OrderOutComeItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");

            // OrderItems.Count is converted last in Up. The first SQL statement already replaced
            // its out-of-range values with 0.001, which is stored as 0.00100.
            migrationBuilder.AlterColumn<decimal>(
                name: "Count",
                table: "OrderItems",
                type: "numeric(16,5)",
                nullable: false,
                oldClrType: typeof(double),
                oldType: "double precision");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Converts back to double precision, covering the same column set as Up. Rows that had
            // been set to 0.001 stay 0.001, since nothing records their former values. Decimals
            // such as 0.1 become the nearest binary double rather than exactly 0.1. The nullable
            // argument is omitted, and AlterColumn defaults it to false, so the columns stay NOT
            // NULL.
            migrationBuilder.AlterColumn<double>(
                name: "Count",
                table: "RemovedOrderItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "QuantityInPackaging",
                table: "RecipeItemSnapshoots",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "HotPreparationLoss",
                table: "RecipeItemSnapshoots",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "ColdPreparationLoss",
                table: "RecipeItemSnapshoots",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "Yield",
                table: "RecipeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "QuantityInPackaging",
                table: "RecipeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "Net",
                table: "RecipeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "HotPreparationLoss",
                table: "RecipeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "Gross",
                table: "RecipeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "ColdPreparationLoss",
                table: "RecipeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "Count",
                table: "ProductComboItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "TotalConsumeCount",
                table: "OrderOutComeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "LossCount",
                table: "OrderOutComeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "HotPreparationLoss",
                table: "OrderOutComeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            migrationBuilder.AlterColumn<double>(
                name: "ColdPreparationLoss",
                table: "OrderOutComeItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");

            // This is the last inverse step; after it, all sixteen columns are back to double
            // precision.
            migrationBuilder.AlterColumn<double>(
                name: "Count",
                table: "OrderItems",
                type: "double precision",
                oldClrType: typeof(decimal),
                oldType: "numeric(16,5)");
        }
    }
}

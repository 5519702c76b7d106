/*
 * Adds a non-nullable boolean column named NeedSync, defaulting to true, to 25 tables, and removes
 * the same 25 columns when the migration is reverted. Entity Framework Core runs Up when the
 * database is updated to this migration and Down when it is rolled back past it. The DbContext
 * attribute binds the migration to TelviDorDbContext, and the Migration attribute's id sets where
 * it falls among that context's other migrations. Up and Down list the same tables in the same
 * order, so any table added to or removed from one list must be changed in the other to keep the
 * two directions matched.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230814152418_Need_Sync")]
    public partial class Need_Sync : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is non-nullable, every row already in the table needs a value
            // when the column is added; defaultValue true gives each existing row true, and the
            // default stays on the column for later inserts that leave NeedSync out. For example,
            // a WorkerShifts table holding 10 rows comes out of this step with 10 rows whose
            // NeedSync is true. The type is given as the provider column type name "boolean"
            // rather than left for the provider to infer from bool.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "WorkerShifts",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // Same column definition as WorkerShifts. Each AddColumn touches only its own table,
            // so the order of these calls does not matter.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Workers",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Warehouses",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Tables",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Shifts",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // Rows already in RemovedOrderItems are flagged true like every other table here, not
            // just rows created after the migration.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "RemovedOrderItems",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Recipes",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "RecipeItems",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Providers",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // ProviderPaymentTransactions and PaymentTransactions each get their own NeedSync
            // column. A flag on one row says nothing about related rows in the other table.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "ProviderPaymentTransactions",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Products",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "ProductCategories",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "PaymentTransactions",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "PaymentTransactionCategoryItems",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "PaymentTransactionCategories",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // The table name is used exactly as spelled here. A rename that reaches only the
            // entity mapping would leave this step pointing at a table that does not exist.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "PayedOrderDebts",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Orders",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // Orders and OrderItems are flagged independently, so an order and its items each
            // start as true but can later hold different values.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "OrderItems",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "OrderDebts",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Ingredients",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Incomes",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "IncomeItems",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Halls",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "Customers",
                type: "boolean",
                nullable: false,
                defaultValue: true);

            // Last of the 25 additions. Any table added to this list also needs a matching
            // DropColumn in Down, or a rollback leaves its column in place.
            migrationBuilder.AddColumn<bool>(
                name: "NeedSync",
                table: "CustomerAddresses",
                type: "boolean",
                nullable: false,
                defaultValue: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses Up by dropping each NeedSync column. Every value stored in these
            // columns is lost. Applying Up again afterwards resets every row to true instead of
            // restoring the earlier values.
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "WorkerShifts");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Workers");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Warehouses");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Tables");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Shifts");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "RemovedOrderItems");

            // This migration creates no index or constraint on these columns, so each drop here
            // stands on its own.
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Recipes");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "RecipeItems");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Providers");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "ProviderPaymentTransactions");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "ProductCategories");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "PaymentTransactions");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "PaymentTransactionCategoryItems");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "PaymentTransactionCategories");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "PayedOrderDebts");

            // The table names in Down must match those in Up exactly. A name that differs would
            // try to drop a column that was never added.
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Orders");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "OrderItems");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "OrderDebts");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Ingredients");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Incomes");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "IncomeItems");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Halls");

            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "Customers");

            // Final drop, mirroring the CustomerAddresses addition. After this call the 25 tables
            // have the same columns they had before Up ran.
            migrationBuilder.DropColumn(
                name: "NeedSync",
                table: "CustomerAddresses");
        }
    }
}

/*
 * Entity Framework Core schema migration that renames the IncomeState column of Incomes to
 * IncomeType and adds a required integer ArticulId column to Providers. Down reverses both
 * changes.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20230710120150_ProviderArticul_Income_Type")]
    public partial class ProviderArticul_Income_Type : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn(
                name: "IncomeState",
                table: "Incomes",
                newName: "IncomeType");

            // Existing Providers rows receive 0, because a non-nullable column needs a value for
            // rows already present.
            migrationBuilder.AddColumn<int>(
                name: "ArticulId",
                table: "Providers",
                type: "integer",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses Up's steps in the opposite order: the added column is dropped first,
            // then the rename is reverted.
            migrationBuilder.DropColumn(
                name: "ArticulId",
                table: "Providers");

            migrationBuilder.RenameColumn(
                name: "IncomeType",
                table: "Incomes",
                newName: "IncomeState");
        }
    }
}

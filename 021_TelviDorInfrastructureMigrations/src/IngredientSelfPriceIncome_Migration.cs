/*
 * Entity Framework Core migration that uses raw SQL to copy each IngredientSelfPrices row's
 * IncomeId into its ModelId column.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231002154857_IngredientSelfPriceIncome_Migration")]
    public partial class IngredientSelfPriceIncome_Migration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // With no WHERE clause, every row's ModelId is overwritten.
            migrationBuilder.Sql("UPDATE public.\"IngredientSelfPrices\" SET \"ModelId\" = \"IncomeId\"");
        }

        /// <summary>
        /// Rolling back leaves the copied ModelId values in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}

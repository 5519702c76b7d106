/*
 * Declares an Entity Framework Core migration tied to TelviDorDbContext by attributes, whose
 * timestamped identifier orders it among the context's migrations.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20231002165636_IngredientSelfPrice_IncomeOut")]
    public partial class IngredientSelfPrice_IncomeOut : Migration
    {
        /// <summary>
        /// The empty parameterless constructor lets EF Core create the migration without arguments.
        /// </summary>
        public IngredientSelfPrice_IncomeOut()
        {
        }
    }
}

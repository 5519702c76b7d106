using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations;

[DbContext(typeof(TelviDorDbContext))]
[Migration("20240822133319_IncomeItem_Price_TotalQuantity")]
public partial class IncomeItem_Price_TotalQuantity : Migration
{
    /// <summary>
    /// The attributes above tie this migration to TelviDorDbContext; the constructor has no body.
    /// </summary>
    public IncomeItem_Price_TotalQuantity()
    {
    }
}

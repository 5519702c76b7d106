using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230919124536_PrinterKitchenSetting_SplitCanceledCheque")]
    public partial class PrinterKitchenSetting_SplitCanceledCheque : Migration
    {
    }
}

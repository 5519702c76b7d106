#pragma warning disable CA1814

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240420104603_OrderOutcome_NeedSync")]
    public partial class OrderOutcome_NeedSync : Migration
    {
       
    }
}

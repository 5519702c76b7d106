using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260514121425_Remove__CancelReason_CountAsExpense")]
    public partial class Remove__CancelReason_CountAsExpense : Migration
    {
    }
}

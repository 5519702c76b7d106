using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260929124914_AppSetting_AskGuestCountOnNewTableOrder")]
    public partial class AppSetting_AskGuestCountOnNewTableOrder : Migration
    {
    }
}

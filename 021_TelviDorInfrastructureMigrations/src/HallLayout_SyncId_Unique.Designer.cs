using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20251218061539_HallLayout_SyncId_Unique")]
    public partial class HallLayout_SyncId_Unique : Microsoft.EntityFrameworkCore.Migrations.Migration
    {

    }
}

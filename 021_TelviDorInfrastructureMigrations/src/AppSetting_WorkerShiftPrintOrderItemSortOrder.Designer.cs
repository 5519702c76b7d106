using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260106090808_AppSetting_WorkerShiftPrintOrderItemSortOrder")]
    public partial class AppSetting_WorkerShiftPrintOrderItemSortOrder
    {
    }
}

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;


namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240829111200_AppSetting_DayTransitionInReports")]
    public partial class AppSetting_DayTransitionInReports : Migration
    {
        
    }
}

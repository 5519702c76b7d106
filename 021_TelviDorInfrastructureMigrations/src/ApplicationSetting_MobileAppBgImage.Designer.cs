using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(Context.TelviDorDbContext))]
    [Migration("20231027090742_ApplicationSetting_MobileAppBgImage")]
    public partial class ApplicationSetting_MobileAppBgImage : Migration
    {
    }
}

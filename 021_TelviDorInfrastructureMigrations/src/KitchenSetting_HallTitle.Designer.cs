using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20230719064814_KitchenSetting_HallTitle")]
    public partial class KitchenSetting_HallTitle : Migration
    {
    }
}

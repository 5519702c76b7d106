using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class Setting_СompletedOrderRestoreRestrictionHours : Migration
    {
    }
}

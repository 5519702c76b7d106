using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace TelviDor.Infrastructure.Migrations
{
    public partial class ApplicationSetting_SumOnlyClosedOrderInReport : Migration
    {
    }
}

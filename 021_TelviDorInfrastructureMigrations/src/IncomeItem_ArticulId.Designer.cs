#pragma warning disable 1591
namespace TelviDor.Infrastructure.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
    using TelviDor.Infrastructure.Context;

    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240109074015_IncomeItem_ArticulId")]
    public partial class IncomeItem_ArticulId : Migration
    {
    }
}

namespace TelviDor.Infrastructure.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
    using TelviDor.Infrastructure.Context;

    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240126101041_OrderItemCookingState")]
    public partial class OrderItemCookingState : Migration
    {

    }
}

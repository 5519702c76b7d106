namespace TelviDor.Infrastructure.Migrations
{
using Microsoft.EntityFrameworkCore.Migrations;

[Microsoft.EntityFrameworkCore.Infrastructure.DbContextAttribute(typeof(TelviDor.Infrastructure.Context.TelviDorDbContext))]
[Microsoft.EntityFrameworkCore.Migrations.MigrationAttribute("20250119145437_Order_Version")]
public partial class Order_Version : Migration
{
}
}

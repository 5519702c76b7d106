namespace TelviDor.Infrastructure.Migrations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

[DbContext(typeof(TelviDorDbContext))]
[Migration("20250301121802_OrderItem_ToDecimal")]
public partial class OrderItem_ToDecimal : Migration
{
   
}

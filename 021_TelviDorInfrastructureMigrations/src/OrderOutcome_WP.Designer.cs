using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using TelviDor.Domain.Enums;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20241210062532_OrderOutcome_WP")]
    public partial class OrderOutcome_WP : Migration
    {
    }
}

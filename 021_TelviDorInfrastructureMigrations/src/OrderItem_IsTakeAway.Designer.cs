using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240123111529_OrderItem_IsTakeAway")]
    public partial class OrderItem_IsTakeAway : Migration
    {
        public OrderItem_IsTakeAway()
        {
        }
    }
}

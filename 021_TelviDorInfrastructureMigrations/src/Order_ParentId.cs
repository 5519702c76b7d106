using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240704065707_Order_ParentId")]
    public partial class Order_ParentId : Migration
    {
        /// <summary>
        /// Empty constructor; the attributes bind this migration to TelviDorDbContext, and its
        /// identifier orders it among the other migrations.
        /// </summary>
        public Order_ParentId()
        {
        }
    }
}

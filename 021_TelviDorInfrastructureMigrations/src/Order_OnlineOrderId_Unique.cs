using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class Order_OnlineOrderId_Unique : Migration
    {
    }
}

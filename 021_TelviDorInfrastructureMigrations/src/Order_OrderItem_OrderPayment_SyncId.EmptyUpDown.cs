using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations;

/// <inheritdoc />
[DbContext(typeof(TelviDorDbContext))]
[Migration("20260706063428_Order_OrderItem_OrderPayment_SyncId")]
public partial class Order_OrderItem_OrderPayment_SyncId : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}

#nullable disable
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20251119060508_PaymentMethod_IsAvailableOnPos")]
    public partial class PaymentMethod_IsAvailableOnPos : Migration
    {
    }
}

namespace TelviDor.Infrastructure.Migrations;

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

/// <inheritdoc />
[DbContext(typeof(TelviDorDbContext))]
[Migration("20240629092644_PaymentMethod_Enum_Replace")]
public partial class PaymentMethod_Enum_Replace : Migration
{
}

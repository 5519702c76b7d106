using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace TelviDor.Infrastructure.Migrations;


[DbContext(typeof(TelviDorDbContext))]
[Migration("20250604052522_Worker_CancelQuavonoPayment")]
public partial class Worker_CancelQuavonoPayment : Migration
{
}

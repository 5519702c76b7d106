using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations;

/// <inheritdoc />
[DbContext(typeof(TelviDorDbContext))]
[Migration("20240708100348_WorkerAccess_Split_PrePayment")]
public partial class WorkerAccess_Split_PrePayment : Migration
{
}

using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20260114105959_Worker_CanWorkerWithTakeAwayInTable")]
    public partial class Worker_CanWorkerWithTakeAwayInTable : Migration
    {
    }
}

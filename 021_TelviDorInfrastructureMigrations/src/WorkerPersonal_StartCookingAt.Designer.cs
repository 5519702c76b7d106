using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240422072556_WorkerPersonal_StartCookingAt")]
    public partial class WorkerPersonal_StartCookingAt : Migration
    {

    }
}

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class StopList_Module : Migration
    {
    }
}
